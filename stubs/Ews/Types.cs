// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which the package source does not serve:
// ids, addresses, views, search filters, responses, modes and exceptions as the Exchange EWS connector uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum WellKnownFolderName { Calendar }

    public enum DeleteMode { HardDelete, SoftDelete, MoveToDeletedItems }

    public enum SendCancellationsMode { SendToNone, SendOnlyToAll, SendToAllAndSaveCopy }

    public enum ConflictResolutionMode { NeverOverwrite, AutoResolve, AlwaysOverwrite }

    public enum SendInvitationsOrCancellationsMode { SendToNone, SendOnlyToAll, SendOnlyToChanged, SendToAllAndSaveCopy, SendToChangedAndSaveCopy }

    public enum SendInvitationsMode { SendToNone, SendOnlyToAll, SendToAllAndSaveCopy }

    public enum ConnectingIdType { PrincipalName, SID, SmtpAddress }

    public enum ServiceResult { Success, Warning, Error }

    public enum ServiceError { NoError, ErrorItemNotFound, ErrorItemSave, ErrorServerBusy }

    public abstract class ExchangeCredentials
    {
    }

    public class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password)
        {
            User = username;
            Password = password;
        }

        public string User { get; }

        public string Password { get; }
    }

    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            IdType = idType;
            Id = id;
        }

        public ConnectingIdType IdType { get; }

        public string Id { get; }
    }

    public class EmailAddress
    {
        public EmailAddress()
        {
        }

        public EmailAddress(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }

        public string Address { get; set; }

        public static implicit operator EmailAddress(string address) => new EmailAddress(null, address);

        public override string ToString() => string.IsNullOrEmpty(Name) ? Address : $"{Name} <{Address}>";
    }

    public class Attendee : EmailAddress
    {
        public Attendee(string name, string address) : base(name, address)
        {
        }
    }

    public class EmailAddressCollection : Collection<EmailAddress>
    {
    }

    public class AttendeeCollection : IEnumerable<Attendee>
    {
        private readonly List<Attendee> _attendees;

        public AttendeeCollection()
        {
            _attendees = new List<Attendee>();
        }

        internal AttendeeCollection(IEnumerable<Attendee> attendees)
        {
            _attendees = attendees.ToList();
        }

        /// <summary>
        /// Set by the item that holds the collection, so that an added attendee is saved with it.
        /// </summary>
        internal Action Changed { get; set; }

        public int Count => _attendees.Count;

        public Attendee Add(string smtpAddress) => Add(null, smtpAddress);

        public Attendee Add(string name, string smtpAddress)
        {
            var attendee = new Attendee(name, smtpAddress);
            _attendees.Add(attendee);
            Changed?.Invoke();
            return attendee;
        }

        public IEnumerator<Attendee> GetEnumerator() => _attendees.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MessageBody
    {
        public MessageBody(BodyType bodyType, string text)
        {
            BodyType = bodyType;
            Text = text;
        }

        public BodyType BodyType { get; }

        public string Text { get; }

        public override string ToString() => Text;
    }

    public class Mailbox
    {
        public Mailbox(string smtpAddress)
        {
            Address = smtpAddress;
        }

        public string Address { get; }

        public static implicit operator Mailbox(string smtpAddress) => new Mailbox(smtpAddress);
    }

    public class FolderId
    {
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public WellKnownFolderName FolderName { get; }

        public Mailbox Mailbox { get; }
    }

    public class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }

        public override string ToString() => UniqueId;
    }

    public abstract class ViewBase
    {
        public PropertySet PropertySet { get; set; }
    }

    public class CalendarView : ViewBase
    {
        public CalendarView(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; }

        public DateTime EndDate { get; }
    }

    public class ItemView : ViewBase
    {
        public ItemView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(IDictionary<string, object> values);

        public class IsEqualTo : SearchFilter
        {
            private readonly PropertyDefinitionBase _property;
            private readonly object _value;

            public IsEqualTo(PropertyDefinitionBase propertyDefinition, object value)
            {
                _property = propertyDefinition;
                _value = value;
            }

            internal override bool Matches(IDictionary<string, object> values) =>
                values.TryGetValue(_property.Key, out var value) && Equals(value, _value);
        }
    }

    public class FindItemsResults<TItem> : IEnumerable<TItem> where TItem : Item
    {
        internal FindItemsResults(int totalCount, IEnumerable<TItem> items)
        {
            TotalCount = totalCount;
            Items = new Collection<TItem>(items.ToList());
        }

        public int TotalCount { get; }

        public Collection<TItem> Items { get; }

        public IEnumerator<TItem> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ServiceResponse
    {
        internal ServiceResponse(ServiceError errorCode = ServiceError.NoError, string errorMessage = null)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Any error code other than NoError gives Error here, so Warning never appears. The
        /// library takes the result the server reports, and that can be Warning.
        /// </summary>
        public ServiceResult Result => ErrorCode == ServiceError.NoError ? ServiceResult.Success : ServiceResult.Error;

        public ServiceError ErrorCode { get; }

        public string ErrorMessage { get; }

        public Collection<PropertyDefinitionBase> ErrorProperties { get; } = new Collection<PropertyDefinitionBase>();
    }

    public class ServiceResponseCollection<TResponse> : IEnumerable<TResponse> where TResponse : ServiceResponse
    {
        private readonly List<TResponse> _responses;

        internal ServiceResponseCollection(IEnumerable<TResponse> responses)
        {
            _responses = responses.ToList();
        }

        public int Count => _responses.Count;

        public TResponse this[int index] => _responses[index];

        /// <summary>
        /// The worst result of the responses.
        /// </summary>
        public ServiceResult OverallResult => _responses.Count == 0 ? ServiceResult.Success : _responses.Max(r => r.Result);

        public IEnumerator<TResponse> GetEnumerator() => _responses.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ServiceLocalException : Exception
    {
        public ServiceLocalException(string message) : base(message)
        {
        }
    }

    public class ServiceObjectPropertyException : ServiceLocalException
    {
        public ServiceObjectPropertyException(string message, PropertyDefinitionBase propertyDefinition) : base(message)
        {
            PropertyDefinition = propertyDefinition;
        }

        public PropertyDefinitionBase PropertyDefinition { get; }
    }

    public class ServiceResponseException : Exception
    {
        /// <summary>
        /// This stub builds the exception from a bare error code and message. The library builds it
        /// from the failed ServiceResponse, exposes that response as Response and reads ErrorCode
        /// from it.
        /// </summary>
        public ServiceResponseException(ServiceError errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ServiceError ErrorCode { get; }
    }

    /// <summary>
    /// The server's throttling reply: the request may be sent again after BackOffMilliseconds.
    /// </summary>
    public class ServerBusyException : ServiceResponseException
    {
        /// <summary>
        /// The back-off is whatever the caller passes here. In the library it comes from the
        /// server's error details.
        /// </summary>
        public ServerBusyException(string message, int backOffMilliseconds) : base(ServiceError.ErrorServerBusy, message)
        {
            BackOffMilliseconds = backOffMilliseconds;
        }

        public int BackOffMilliseconds { get; }
    }
}
