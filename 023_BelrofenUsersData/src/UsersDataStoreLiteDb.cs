/*
 * Stores users and their authentication tags in LiteDB, either in a file opened in shared mode
 * (optionally read-only) or in an in-memory stream. Users and tags live in separate collections.
 * The static mapper setup makes a user's AuthTags a reference list into the tags collection, so
 * reads load tags with Include and writes insert tag documents separately from the user. Public
 * write methods validate their arguments, refuse read-only mode and hold one process-wide lock,
 * then run their inserts, updates or deletes inside a LiteDB transaction. The connection is opened
 * lazily, and indexes are created once per schema version; LiteDB errors inside the data methods
 * are rethrown as UsersDataStoreException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LiteDB;
using Belrofen.Common;
using Belrofen.Model;
// ReSharper disable LoopCanBePartlyConvertedToQuery

namespace Belrofen.Users.Data;

// ReSharper disable once InconsistentNaming
internal class UsersDataStoreLiteDb : IUsersDataStore, IDisposable
{
    /// <summary>
    /// Compared with the database's stored UserVersion at startup: a writable file whose stored
    /// value is lower gets its indexes ensured and is then stamped with this value, so raising it
    /// makes existing files rerun index creation once.
    /// </summary>
    private const int DatabaseVersion = 13;

    /// <summary>
    /// Full-path connection string in LiteDB shared mode, which lets more than one process open the
    /// same file.
    /// </summary>
    private readonly string _connectionString;
    /// <summary>
    /// The writable string with ReadOnly=true appended; the Database getter uses it when the store
    /// was opened read-only.
    /// </summary>
    private readonly string _readOnlyConnectionString;
    private readonly bool _readOnly;

    /// <summary>
    /// Absolute path of the database file; null for the in-memory store.
    /// </summary>
    private readonly string? _dbFile;
    /// <summary>
    /// Guards lazy creation of the LiteDatabase and the one-time initialisation of this instance.
    /// </summary>
    private readonly object _instanceLock = new();
    private bool _initialised;
    /// <summary>
    /// Backing stream for the in-memory store; when set, the Database getter opens over it instead
    /// of a file.
    /// </summary>
    private readonly MemoryStream? _dbMem;

    private const string UserCollection = "users";
    private const string UserTagCollection = "tags";

    /// <summary>
    /// Created on first use by the Database getter and disposed in Dispose.
    /// </summary>
    private LiteDatabase? _database;
    /// <summary>
    /// Static, so every instance in the process serialises its data calls through this one lock,
    /// even instances pointing at different files.
    /// </summary>
    private static readonly object _staticLock;
    private bool disposedValue;

    static UsersDataStoreLiteDb()
    {
        _staticLock = new object();

        // Registers AuthTags on the global mapper as references into the tags collection: a user
        // document holds only references, tag documents are inserted by the methods below, and
        // reads need Include to load them. Doing it in the static constructor puts the mapping in
        // place before any instance touches a database.
        BsonMapper
            .Global
            .Entity<User>()
            .DbRef(x => x.AuthTags, UserTagCollection);
    }

    public UsersDataStoreLiteDb(string dbFile, bool readOnly = false)
    {
        // An empty path is rejected with the same exception as a null one.
        if (string.IsNullOrEmpty(dbFile))
        {
            throw new ArgumentNullException(nameof(dbFile));
        }
            
        // Resolves a relative path against the current directory, so the connection string and
        // LastUpdate both use one absolute file.
        _dbFile = Path.GetFullPath(dbFile);
        _connectionString = "filename=" + _dbFile + ";Connection=shared";
        _readOnlyConnectionString = _connectionString + ";ReadOnly=true";
        _readOnly = readOnly;

        // For a writable store this opens the file now, so open and index errors surface from the
        // constructor as UsersDataStoreException; a read-only store opens lazily on its first
        // call.
        InitialiseDatabase();
    }

    public UsersDataStoreLiteDb()
    {
        // The in-memory store is marked initialised and InitialiseDatabase is never called for it,
        // so no indexes are created and UserVersion is left as it is.
        _dbMem = new MemoryStream();
        _initialised = true;
    }

    /// <summary>
    /// Runs once from the file constructor. Read-only stores skip it because they cannot write
    /// indexes or the version stamp.
    /// </summary>
    private void InitialiseDatabase()
    {
        if (_initialised)
            return;

        //Don't need to do any of the initialisation if we're read-only
        if (_readOnly)
        {
            _initialised = true;
            return;
        }

        try
        {
            // The Database getter takes this same lock again; Monitor locks are re-entrant for the
            // owning thread, so the nesting does not deadlock.
            lock (_instanceLock)
            {
                var userCollection = Database!.GetCollection<User>(UserCollection);
                var tagCollection = Database!.GetCollection<UserTag>(UserTagCollection);

                // Version the database
                if (Database!.UserVersion < DatabaseVersion)
                {
                    // EnsureIndex leaves an existing index in place, so rerunning this after a
                    // version bump only adds what is missing.
                    EnsureIndexes(userCollection);
                    EnsureIndexes(tagCollection);
                    // The version is stamped only after both index sets succeed, so a failure
                    // leaves the old value and the next start tries again.
                    Database.UserVersion = DatabaseVersion;
                }
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to initialise database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Indexes the three user fields that lookups and the exists check filter on.
    /// </summary>
    private void EnsureIndexes(ILiteCollection<User> collection)
    {
        collection.EnsureIndex(x => x.Username);
        collection.EnsureIndex(x => x.SourceId);
        collection.EnsureIndex(x => x.Email);
    }

    /// <summary>
    /// Indexes the tag fields used by the clash checks and by the per-user tag deletes.
    /// </summary>
    private void EnsureIndexes(ILiteCollection<UserTag> collection)
    {
        collection.EnsureIndex(x => x.TagId);
        collection.EnsureIndex(x => x.UserId);
        collection.EnsureIndex(x => x.TagType);
    }

    /// <summary>
    /// Creates the LiteDatabase on first access under the instance lock. It opens over the memory
    /// stream if there is one, otherwise over the file with the read-only or writable connection
    /// string. UtcDate makes stored dates read back as UTC.
    /// </summary>
    private LiteDatabase Database
    {
        get
        {
            lock (_instanceLock)
            {
                if (_database != null) 
                    return _database;
                if (_dbMem != null)
                {
                    _database = new LiteDatabase(_dbMem) { UtcDate = true };
                }
                else
                {
                    _database = new LiteDatabase(_readOnly ? _readOnlyConnectionString : _connectionString)
                    {
                        UtcDate = true
                    };
                }

                return _database;
            }
        }
    }

    /// <summary>
    /// Gives the user a new ObjectId and timestamps, stamps its tags, rejects a SourceId, Email or
    /// tag already held by another user, and then inserts. It returns a fresh read with the tags
    /// loaded.
    /// </summary>
    public User AddUser(User user)
    {
        if (user == null)
        {
            throw new ArgumentNullException(nameof(user));
        }

        // One of SourceId or Email is enough.
        if (string.IsNullOrEmpty(user.SourceId) && string.IsNullOrEmpty(user.Email))
        {
            throw new ArgumentNullException("Must provide either SourceId or Email", nameof(user));
        }

        if (_readOnly)
        {
            throw new UsersDataStoreException("User database is in read-only mode", null);
        }

        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);
                var userTags = Database!.GetCollection<UserTag>(UserTagCollection);

                // The Id is set first so that CheckTags can write it into each tag's UserId.
                user.Id = ObjectId.NewObjectId().ToString();
                user.CreationDate = user.ModifiedDate = DateTime.UtcNow;

                // Throws TagAssignedException if any tag's TagId and TagType, ignoring case,
                // already belong to a different user.
                CheckTags(user, userTags);

                if (UserExists(user, users)) 
                    throw new ItemExistsException("User already exists - SourceId: " + user.SourceId + ", Email: " + user.Email, null);

                // All checks run before the transaction opens, so a rejected user writes nothing,
                // though the passed object and its tags have already had ids and dates set.
                Database.BeginTrans();

                // Add any user tags
                if (user.AuthTags != null && user.AuthTags.Any())
                    userTags.InsertBulk(user.AuthTags);

                // Add user
                users.Insert(user);
                                         
                Database.Commit();

                // Reads the stored user back with Include so the returned object has its tags
                // resolved from the tags collection.
                return users.Include(x => x.AuthTags).FindById(user.Id);
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to add user entry to database: " + ex.Message, ex);
        }
    }

    public void AddUsers(IEnumerable<User> usersToAdd)
    {
        if (usersToAdd == null)
        {
            throw new ArgumentNullException(nameof(usersToAdd));
        }

        if (_readOnly)
        {
            throw new UsersDataStoreException("User database is in read-only mode", null);
        }

        // Materialises the input once so the duplicate check and the loop see the same users; an
        // array is used as it is.
        var enumerable = usersToAdd as User[] ?? usersToAdd.ToArray();
        if (!enumerable.Any())
            return;

        // Catches clashes inside the batch itself, which the per-user database checks below cannot
        // see because nothing is inserted until the end.
        CheckDuplicates(enumerable);

        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);
                var userTags = Database!.GetCollection<UserTag>(UserTagCollection);

                // One timestamp shared by every user in the batch.
                var creationDate = DateTime.UtcNow;
                var tagsToInsert = new List<UserTag>();
                foreach (var user in enumerable)
                {
                    user.Id = ObjectId.NewObjectId().ToString();
                    user.CreationDate = user.ModifiedDate = creationDate;

                    // Check for tag duplication within the database (can still happen if
                    // multiple importers run at once, or manually added users match auto-discovered
                    // users).
                    CheckTags(user, userTags);
                    if (user.AuthTags != null)
                        tagsToInsert.AddRange(user.AuthTags);

                    // Every user is checked before any insert, so one clash aborts the whole
                    // batch: with three users where the third's Email is already stored, the first
                    // two are not inserted either.
                    if (UserExists(user, users)) 
                        throw new ItemExistsException("User already exists - SourceId: " + user.SourceId + ", Email: " + user.Email, null);
                }

                // Tags and then users are bulk inserted in batches of 5000 inside one transaction.
                Database.BeginTrans();

                // Add any user tags
                if (tagsToInsert.Any())
                    userTags.InsertBulk(tagsToInsert, 5000);

                // Add users
                users.InsertBulk(enumerable, 5000);
                                         
                Database.Commit();
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to add user entries to database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Keys are compared case-insensitively, so SourceIds "Abc" and "ABC" both become "abc" and
    /// clash. Nulls are skipped but empty strings are kept, so two users with SourceId "" also
    /// clash. The tag key is TagId and TagType lowercased and joined.
    /// </summary>
    private static void CheckDuplicates(IEnumerable<User> usersToAdd)
    {
        // Check for duplicate SourceIds (a user without one clashes with nobody)
        var sourceIds = usersToAdd.Where(u => u.SourceId != null).Select(u => u.SourceId.ToLowerInvariant()).ToList();
        // A distinct count below the total means some key repeats: ["a","b","a"] gives 2 against
        // 3.
        if (sourceIds.Distinct().Count() != sourceIds.Count)
            throw new ItemExistsException("Duplicate SourceIds in users", null);

        // Check for duplicate emails
        var emails = usersToAdd.Where(u => u.Email != null).Select(u => u.Email.ToLowerInvariant()).ToList();
        if (emails.Distinct().Count() != emails.Count)
            throw new ItemExistsException("Duplicate Emails in users", null);

        // Check for duplicate tags
        var tags = usersToAdd
            .Where(u => u.AuthTags != null)
            .SelectMany(u => u.AuthTags!.Select(t => t.TagId.ToLower() + t.TagType.ToLower()));
        // tags is a deferred query, so Distinct and Count each enumerate it.
        if (tags.Distinct().Count() != tags.Count())
            throw new ItemExistsException("Duplicate Tags in users", null);
    }

    /// <summary>
    /// Appends one tag to an existing user and stores both the tag document and the user's updated
    /// reference list.
    /// </summary>
    public User AddTagToUser(string userId, UserTag userTag)
    {
        if (string.IsNullOrEmpty(userId))
        {
            throw new ArgumentNullException(nameof(User));
        }

        if (userTag == null)
        {
            throw new ArgumentNullException(userId);
        }

        if (string.IsNullOrEmpty(userTag.TagId))
        {
            throw new ArgumentNullException(nameof(userTag.TagId));
        }

        if (string.IsNullOrEmpty(userTag.TagType))
        {
            throw new ArgumentNullException(nameof(userTag.TagType));
        }

        if (_readOnly)
        {
            throw new UsersDataStoreException("User database is in read-only mode", null);
        }

        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);
                var userTags = Database!.GetCollection<UserTag>(UserTagCollection);
                                                                        
                // Loads the user with its tags so the new tag joins the existing list and the
                // update keeps every reference.
                var currentUser = users.Include(x => x.AuthTags).FindById(userId);
                if (currentUser == null)
                {
                    throw new ItemNotFoundException("User not found: " + userId, null);
                }
                
                // This overload excludes no user, so a tag already on this same user also counts
                // as assigned.
                if (TagAssigned(userTag, userTags))
                {
                    throw new TagAssignedException($"Tag '{userTag.TagId} - {userTag.TagType}' is already assigned", null);
                }

                var time = DateTime.UtcNow;
                userTag.Id = ObjectId.NewObjectId().ToString();
                userTag.UserId = currentUser.Id;
                userTag.CreationDate = userTag.ModifiedDate = time;

                currentUser.AuthTags ??= new List<UserTag>();
                currentUser.AuthTags.Add(userTag);
                currentUser.ModifiedDate = time;

                // The tag insert and the user update commit together in one transaction.
                Database.BeginTrans();
                userTags.Insert(userTag);
                users.Update(currentUser);
                Database.Commit();

                // Returns the in-memory user built here, not a fresh read.
                return currentUser;
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to update user entry in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Runs the tag checks of CheckTags without the lock, a transaction or the read-only check. As
    /// a side effect, each tag gets a new Id, the user's Id as UserId, and current dates. If the
    /// user has no Id, the excluded id is null, so a tag stored under any user counts as a clash.
    /// </summary>
    public void ValidateTags(User user)
    {
        if (user == null)
        {
            throw new ArgumentNullException(nameof(user));
        }

        try
        {
#pragma warning disable CA1806 // Do not ignore method results
            var userTags = Database!.GetCollection<UserTag>(UserTagCollection);
#pragma warning restore CA1806 // Do not ignore method results

            CheckTags(user, userTags);
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to validate tags in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Requires an Id and goes through the batch path, so a single update gets the same checks and
    /// tag replacement.
    /// </summary>
    public void UpdateUser(User userToUpdate)
    {
        if (userToUpdate == null)
        {
            throw new ArgumentNullException(nameof(userToUpdate));
        }

        if (string.IsNullOrEmpty(userToUpdate.Id))
        {
            throw new ArgumentNullException(nameof(Entity<User, string>.Id));
        }

        UpdateUsers(new [] { userToUpdate });
    }

    public void UpdateUsers(IEnumerable<User> usersToUpdate)
    {
        if (usersToUpdate == null)
        {
            throw new ArgumentNullException(nameof(usersToUpdate));
        }

        if (_readOnly)
        {
            throw new UsersDataStoreException("User database is in read-only mode", null);
        }

        var enumerable = usersToUpdate as User[] ?? usersToUpdate.ToArray();
        if (!enumerable.Any())
            return;

        // Rejects repeated SourceIds, Emails or tags within the submitted batch before the
        // database is read.
        CheckDuplicates(enumerable);

        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);
                var userTags = Database!.GetCollection<UserTag>(UserTagCollection);

                var tagsToInsert = new List<UserTag>();

                foreach (var user in enumerable)
                {
                    // A missing id aborts the whole batch before anything is written.
                    var oldUser = users.FindById(user.Id);
                    if (oldUser == null)
                    {
                        throw new ItemNotFoundException("User '" + user.Id + "' not found", null);
                    }

                    // The uniqueness check runs only when SourceId or Email changed. This
                    // comparison is case-sensitive, so a change of case alone triggers it.
                    // UserExists then skips this user's own record: changing Email "a@x" to "A@x"
                    // passes unless another user holds that address.
                    if (user.SourceId != oldUser.SourceId || user.Email != oldUser.Email)
                    {
                        if (UserExists(user, users))
                        {
                            throw new ItemExistsException($"User already exists 'SourceId: {user.SourceId}, Email: {user.Email}, Username: {user.Username}'", null);
                        }
                    }

                    // Tags already held by this same user are excluded from the clash check, so
                    // resubmitting a user's current tags passes; they receive fresh ids here.
                    CheckTags(user, userTags);
                    if (user.AuthTags != null)
                        tagsToInsert.AddRange(user.AuthTags);

                    // The creation date is kept from the stored record whatever the caller sent.
                    user.CreationDate = oldUser.CreationDate;
                    user.ModifiedDate = DateTime.UtcNow;
                }

                Database.BeginTrans();
                var userIds = enumerable.Select(u => u.Id).ToList();
                // Deletes every stored tag of these users before inserting the submitted ones, so
                // the AuthTags passed in become the complete tag set; a user sent with null
                // AuthTags ends up with no tags.
                userTags.DeleteMany(t => userIds.Contains(t.UserId));

                // Add any user tags
                if (tagsToInsert.Any())
                    userTags.InsertBulk(tagsToInsert, 5000);

                // Add users
                users.Update(enumerable);
                                         
                Database.Commit();
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to update user entry in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// The existence check runs before the transaction; the user and all its tag documents are then
    /// removed together.
    /// </summary>
    public void DeleteUser(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            throw new ArgumentNullException(nameof(id));
        }

        if (_readOnly)
        {
            throw new UsersDataStoreException("User database is in read-only mode", null);
        }

        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);
                var userTags = Database!.GetCollection<UserTag>(UserTagCollection);

                if (!users.Exists(u => u.Id == id))
                {
                    throw new ItemNotFoundException("User '" + id + "' not found", null);
                }

                Database.BeginTrans();
                users.Delete(id);
                userTags.DeleteMany(t => t.UserId == id);
                Database.Commit();
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to delete user entry in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// The input is enumerated once, inside the already open transaction, and each user is checked
    /// as it is reached.
    /// </summary>
    public void DeleteUsers(IEnumerable<User> usersToDelete)
    {
        if (usersToDelete == null)
        {
            throw new ArgumentNullException(nameof(usersToDelete));
        }

        if (_readOnly)
        {
            throw new UsersDataStoreException("User database is in read-only mode", null);
        }

        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);
                var userTags = Database!.GetCollection<UserTag>(UserTagCollection);

                Database.BeginTrans();
                foreach (var user in usersToDelete)
                {
                    if (!users.Exists(u => u.Id == user.Id))
                    {
                        // Undoes the deletes already made in this loop, so the batch is all or
                        // nothing: for [A, B, X] with X missing, A and B remain stored.
                        Database.Rollback();
                        throw new ItemNotFoundException("User '" + user.Id + "' not found", null);
                    }

                    users.Delete(user.Id);
                    userTags.DeleteMany(t => t.UserId == user.Id);
                }

                Database.Commit();
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to delete user entry in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Returns every user with tags loaded, optionally only those holding at least one tag.
    /// </summary>
    public IEnumerable<User> GetUsers(bool onlyWithTags = false)
    {
        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);
#pragma warning disable CA1806 // Do not ignore method results
                // The result is discarded; the tags collection is fetched before the Include query
                // resolves references into it.
                Database!.GetCollection<UserTag>(UserTagCollection);
#pragma warning restore CA1806 // Do not ignore method results

                var queryResult = users.Include(x => x.AuthTags).Query();
                if (onlyWithTags)
                {
                    queryResult = queryResult.Where(u => u.AuthTags != null && u.AuthTags.Count > 0);
                }

                // The query is materialised first and then sorted in memory by SourceId with
                // AlphaNumericComparator in the current UI culture.
                return queryResult
                    .ToList()
                    .OrderBy(u => u.SourceId, new AlphaNumericComparator(CultureInfo.CurrentUICulture, SortDirection.Ascending))
                    .ToList();
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to get user list from database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Returns the first user whose SourceId or Email matches, ignoring case; a null argument takes
    /// no part in the match, and with both null no user matches and null is returned.
    /// </summary>
    public User? FindUser(string? sourceId = null, string? email = null)
    {
        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);

                return users.Include(x => x.AuthTags)
                    .FindOne(u => sourceId != null && u.SourceId.Equals(sourceId, StringComparison.OrdinalIgnoreCase) || email != null && u.Email.Equals(email, StringComparison.OrdinalIgnoreCase));
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to find user in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Case-insensitive username lookup; a null username matches no user.
    /// </summary>
    public User? FindByUsername(string? username)
    {
        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);

                return users.Include(x => x.AuthTags)
                    .FindOne(u => username != null && u.Username.Equals(username, StringComparison.OrdinalIgnoreCase));
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to find user in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Case-insensitive email lookup; a null email matches no user.
    /// </summary>
    public User? FindByEmail(string? email)
    {
        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);

                return users.Include(x => x.AuthTags)
                    .FindOne(u => email != null && u.Email.Equals(email, StringComparison.OrdinalIgnoreCase));
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to find user in database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Looks up by Id with tags loaded; FindById returns null when no user has that id.
    /// </summary>
    public User GetUser(string id)
    {
        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);

                return users.Include(x => x.AuthTags)
                    .FindById(id);
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to find user in database: " + ex.Message, ex);
        }
    }

    public int UsersCount(bool onlyWithTags = false)
    {
        try
        {
            lock (_staticLock)
            {
                var users = Database!.GetCollection<User>(UserCollection);

                // With onlyWithTags the count uses a predicate on AuthTags; otherwise it counts
                // the whole collection.
                return onlyWithTags ? users.Count(u => u.AuthTags != null && u.AuthTags.Count > 0) : users.Count();
            }
        }
        catch (LiteException ex)
        {
            throw new UsersDataStoreException("Failed to get user count from database: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Reads the database file's last write time from the file system, in UTC.
    /// </summary>
    public DateTime LastUpdate
    {
        get
        {
            return File.GetLastWriteTimeUtc(_dbFile!);
        }
    }

    /// <summary>
    /// Validates each tag and rejects one that another user already holds, then stamps it with a
    /// new ObjectId, the user's Id and the current time. A tag passed in again by an update is
    /// therefore stored under a new id.
    /// </summary>
    private static void CheckTags(User user, ILiteCollection<UserTag> userTags)
    {
        if (user.AuthTags != null)
        {
            var time = DateTime.UtcNow;
            foreach (var authTag in user.AuthTags)
            {
                if (string.IsNullOrEmpty(authTag.TagId))
                {
                    throw new ArgumentNullException(nameof(authTag.TagId));
                }

                if (string.IsNullOrEmpty(authTag.TagType))
                {
                    throw new ArgumentNullException(nameof(authTag.TagType));
                }

                if (TagAssigned(authTag, user.Id!, userTags))
                {
                    throw new TagAssignedException($"Tag '{authTag.TagId} - {authTag.TagType}' is already assigned", null);
                }

                authTag.Id = ObjectId.NewObjectId().ToString();
                authTag.UserId = user.Id!;
                authTag.CreationDate = authTag.ModifiedDate = time;
            }
        }
    }

    private static bool UserExists(User user, ILiteCollection<User> users)
    {
        // True when another record, ignoring case, shares the SourceId or the Email. When user.Id
        // is set, that record itself is skipped; a stored user with a null field never matches on
        // that field.
        return users.Exists(u => (user.Id == null || u.Id != user.Id) && (u.SourceId != null && u.SourceId.Equals(user.SourceId, StringComparison.OrdinalIgnoreCase) || u.Email != null && u.Email.Equals(user.Email, StringComparison.OrdinalIgnoreCase)));
    }

    private static bool TagAssigned(UserTag userTag, ILiteCollection<UserTag> userTags)
    {
        // Matches TagId and TagType together, both ignoring case, against every stored tag
        // regardless of owner.
        return userTags.Exists(t => t.TagId.Equals(userTag.TagId, StringComparison.OrdinalIgnoreCase) && t.TagType.Equals(userTag.TagType, StringComparison.OrdinalIgnoreCase));
    }

    private static bool TagAssigned(UserTag userTag, string excludingUserId, ILiteCollection<UserTag> userTags)
    {
        // Same match, but tags owned by excludingUserId are ignored, so a user never clashes with
        // its own tags.
        return userTags.Exists(t => t.UserId != excludingUserId && t.TagId.Equals(userTag.TagId, StringComparison.OrdinalIgnoreCase) && t.TagType.Equals(userTag.TagType, StringComparison.OrdinalIgnoreCase));
    }

    #region IDisposable implementation

    /// <summary>
    /// Disposes the database only on the first call made with disposing set; a second call returns
    /// at once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposedValue)
            return;

        if (disposing)
        {
            _database?.Dispose();
        }

        disposedValue = true;
    }
        
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
        
    #endregion // IDisposable implementation
}
