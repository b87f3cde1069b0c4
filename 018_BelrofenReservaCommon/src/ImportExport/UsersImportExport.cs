/*
 * Reads and writes users as CSV with the columns id, email, full_name, tag and tag_type. Import
 * parses every row first. Each row is sorted into an add list or an update list by looking the
 * user up in the data store. The lists are passed to AddUsers and UpdateUsers only after the whole
 * file has been read, so a parse failure writes nothing. Store and CSV exceptions are logged at
 * debug level and rethrown as the import's or export's own exception types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using Belrofen.Commom;
using Belrofen.Common;
using Belrofen.Model;
using Serilog;

namespace Belrofen.Reserva.Common.ImportExport
{
    public static class UsersImportExport
    {
        /// <summary>
        /// The property names are the CSV header names that CsvHelper matches, so renaming one
        /// changes the file format for both import and export.
        /// </summary>
        private class ImportExportUser
        {
            public string id { get; set; }
            public string email { get; set; }
            public string full_name { get; set; }
            public string tag { get; set; }
            public string tag_type { get; set; }
        }

        public static async Task<SyncResult> ImportUsers(TextReader importFileReader,
            IUsersDataStore usersData, CancellationToken token = default(CancellationToken))
        {
            try
            {
                var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    TrimOptions = TrimOptions.Trim,
                    MissingFieldFound = args =>
                    {
                        // A missing field at index 0 is reported as a bad header. Any other index
                        // names the missing header. These exceptions are unwrapped by the row
                        // catch below when they arrive as an inner exception.
                        if (args.Index == 0)
                        {
                            throw new ImportUserInvalidHeaderException(
                                "Invalid or missing header. Expecting 'id', 'email', 'full_name', 'tag', 'tag_type'");
                        }
                        // A short data row comes without HeaderNames, so the header at that index is named.
                        throw new ImportUserException($"Missing field(s) ['{string.Join("', '", args.HeaderNames ?? new[] { args.Context.Reader.HeaderRecord[args.Index] })}'] at index '{args.Index}'");
                    }
                };

                var addList = new List<User>();
                var updateList = new List<User>();

                using (var csv = new CsvReader(importFileReader, csvConfig))
                {
                    // The first read loads the header row. ReadHeader records it so that GetRecord
                    // maps columns by name.
                    await csv.ReadAsync().ConfigureAwait(false);
                    csv.ReadHeader();
                    while (await csv.ReadAsync().ConfigureAwait(false))
                    {
                        // Cancellation is checked once per row. Because nothing is stored until
                        // after the loop, cancelling here leaves the store unchanged.
                        token.ThrowIfCancellationRequested();
                        ImportExportUser user;
                        try
                        {
                            user = csv.GetRecord<ImportExportUser>();
                        }
                        catch (CsvHelperException e)
                        {
                            Log.Debug(e, "Error importing CSV");
                            if (e.InnerException is ImportUserException importUserException)
                            {
                                throw importUserException;
                            }
                            throw new ImportUserException(
                                "CSV exception: " + e.Message, e);
                        }
                        // The id column is stored as SourceId. Id stays unset for new users.
                        var model = new User { SourceId = user.id, Email = user.email, FullName = user.full_name};

                        // A tag is attached only when the tag column is non-empty, so each row
                        // carries at most one tag. An empty tag_type defaults to MIFARE Classic.
                        // The raw type text is kept in TagTypeInternal, and TagType holds the
                        // mapped common type.
                        if (!string.IsNullOrEmpty(user.tag))
                        {
                            if (string.IsNullOrEmpty(user.tag_type))
                            {
                                user.tag_type = "MIFARE Classic";
                            }
                            model.AuthTags = new List<UserTag>
                            {
                                new()
                                {
                                    TagId = AuthTagMapping.FormatTagId(user.tag),
                                    TagType = AuthTagMapping.MapTypeToCommonType(user.tag_type),
                                    TagTypeInternal = user.tag_type
                                }
                            };
                        }

                        // Every lookup runs before any write. Two rows for the same new user
                        // therefore both land in addList.
                        var u = usersData.FindUser(model.SourceId, model.Email);
                        if (u != null)
                        {
                            // Updating existing record
                            model.Id = u.Id;
                            updateList.Add(model);
                        }
                        else
                        {
                            addList.Add(model);
                        }                       
                    }
                }

                // Adds run before updates, and each call is skipped for an empty list. If AddUsers
                // throws, UpdateUsers is never called.
                if (addList.Count > 0)
                {
                    usersData.AddUsers(addList);
                }

                if (updateList.Count > 0)
                {
                    usersData.UpdateUsers(updateList);
                }

                // Added and Updated are row counts from the two lists. For example, 3 new rows and
                // 2 matched rows give Added 3 and Updated 2.
                return new SyncResult
                {
                    Success = true, Added = addList.Count, Updated = updateList.Count, SyncTime = DateTime.UtcNow
                };
            }
            catch (TagAssignedException exception)
            {
                // Tag, duplicate-item and edit-not-allowed errors from the store are reported as
                // conflicts. Other store errors at 634 become plain import errors.
                Log.Debug(exception, "Error importing CSV");
                throw new ImportUserConflictException("Error importing CSV: " + exception.Message, exception);
            }
            catch (ItemExistsException exception)
            {
                Log.Debug(exception, "Error importing CSV");
                throw new ImportUserConflictException("Error importing CSV: " + exception.Message, exception);
            }
            catch (ItemEditNotAllowedException exception)
            {
                Log.Debug(exception, "Error importing CSV");
                throw new ImportUserConflictException("Error importing CSV: " + exception.Message, exception);
            }
            catch (UsersDataStoreException exception)
            {
                Log.Debug(exception, "Error importing CSV");
                throw new ImportUserException("Error importing CSV: " + exception.Message, exception);
            }
            catch (CsvHelperException exception)
            {
                Log.Debug(exception, "Error importing CSV");
                // This catches CsvHelper failures outside the per-row parsing, such as reading the
                // header.
                throw new ImportUserException("Error parsing CSV: " + exception.Message, exception);
            }
        }

        public static async Task ExportUsers(TextWriter exportFileWriter,
            IUsersDataStore usersData, CancellationToken token = default(CancellationToken))
        {
            // Cancellation is checked before anything is written, and again for each user in the
            // loop.
            token.ThrowIfCancellationRequested();
            try
            {
                // The final true argument leaves the caller's writer open after the CsvWriter is
                // disposed.
                await using (var csv = new CsvWriter(exportFileWriter, CultureInfo.InvariantCulture,true))
                {
                    // The header comes from ImportExportUser's property names, so exported files
                    // use the same columns the import expects. NextRecordAsync ends the header
                    // line.
                    csv.WriteHeader<ImportExportUser>();
                    await csv.NextRecordAsync().ConfigureAwait(false);

                    var users = usersData.GetUsers(true);

                    foreach (var user in users)
                    {
                        token.ThrowIfCancellationRequested();
                        ImportExportUser exportUser = null;
                        if (user.AuthTags != null && user.AuthTags.Any())
                        {
                            foreach (var tag in user.AuthTags)
                            {
                                exportUser = new ImportExportUser
                                {
                                    id = user.SourceId,
                                    email = user.Email,
                                    full_name = user.FullName,
                                    tag = tag.TagId,
                                    tag_type = tag.TagType,
                                };
                            }
                        }
                        else
                        {
                            exportUser = new ImportExportUser()
                            {
                                id=user.SourceId,
                                email=user.Email,
                                full_name=user.FullName
                            };
                        }

                        // Users with no tags get a row without tag columns.
                        if (exportUser != null)
                        {
                            csv.WriteRecord(exportUser);
                            await csv.NextRecordAsync().ConfigureAwait(false);
                        }
                    }

                    // This flushes buffered rows into the caller's writer. The writer stays open,
                    // so closing it is left to the caller.
                    await csv.FlushAsync().ConfigureAwait(false);
                }
            }
            catch (UsersDataStoreException exception)
            {
                Log.Debug(exception, "Error importing CSV");
                // Store failures while reading users are rethrown as ExportUserException with the
                // store message.
                throw new ExportUserException("CSV exception: " + exception.Message, exception);
            }
            catch (CsvHelperException exception)
            {
                Log.Debug(exception, "Error exporting CSV");
                if (exception.InnerException is ImportUserException importUserException)
                {
                    throw importUserException;
                }
                throw new ExportUserException("CSV exception: " + exception.Message, exception);
            }
        }
    }
}
