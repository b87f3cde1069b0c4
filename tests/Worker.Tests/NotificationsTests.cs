using Belrofen.Model;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.Model.Notifications;
using Belrofen.Reserva.Model.RoomFacilities;
using Belrofen.Reserva.WorkerService.Services;
using Belrofen.Reserva.WorkerService.Tasks;
using MailKit.Security;

namespace Worker.Tests;

public class NotificationsTests : IDisposable
{
    private readonly Stores _stores = new();
    private readonly SmtpSink _sink = new();
    private readonly NotificationsService _service;

    public NotificationsTests()
    {
        // Built without a worker, unlike in the maintenance test.
        _service = new NotificationsService(_stores.Rooms, _stores.Notifications, _stores.Events,
            _stores.Credentials, _stores.Files);
    }

    public void Dispose()
    {
        // The service is disposed before the sink and stores it uses.
        _service.Dispose();
        _sink.Dispose();
        _stores.Dispose();
    }

    private async Task Configure(int port)
    {
        _stores.Notifications.UpdateNotificationSettings(new NotificationSettings
        {
            Enabled = true,
            SendNotificationsOnRoomIssues = true,
            Sender = new NameEmail { Name = "Rooms", Email = "rooms@example.test" },
            MailServer = new MailServer { Host = "127.0.0.1", Port = port, SecureSocketOptions = SecureSocketOptions.None },
            Contacts = new List<Contact>
            {
                new() { Name = "Desk", Email = "desk@example.test", ContactType = ContactType.ServiceDesk, NotificationTypes = NotificationType.Facility }
            }
        });
        // Called after every settings change; the retry test calls Configure a second time to
        // switch the port, and the service picks up the new one here.
        await _service.CheckNotificationsSettings();
    }

    private AssetIssue RaiseIssue()
    {
        var room = _stores.Rooms.AddRoom(new Room { Id = "room-1", Name = "Room 1", Enabled = true });
        var facility = _stores.Rooms.AddFacility(new RoomFacility
        {
            RoomId = room.Id, Type = RoomFacility.FacilityType.Screen, NotifyServiceDesk = true, NotifyOrganiser = false
        });
        return _stores.Rooms.AddIssue(new AssetIssue
        {
            FacilityId = facility.Id, Type = AssetIssue.IssueType.BlankScreen, Description = "Screen stays blank",
            ReporterName = "Ann", ReporterEmail = "ann@example.test"
        });
    }

    [Fact]
    public async Task QueueTaskSendsIssueNotificationToServiceDesk()
    {
        await Configure(_sink.Port);
        var issue = RaiseIssue();

        // The periodic queue task checks issues, then sends what was queued.
        await new NotificationsTask(_service).CheckIssues().ProcessQueue().WithTidy().Run(new CancellationTokenSource());

        var mail = Assert.Single(_sink.Messages);
        Assert.Contains("desk@example.test", mail);
        Assert.Contains("Screen stays blank", mail);
        Assert.Contains("Subject:", mail);
        // After sending, the queue is empty and a notification to the desk is recorded against the
        // issue's Id.
        Assert.Equal(0, _stores.Notifications.QueueCount);
        Assert.True(_stores.Notifications.HaveNotified("desk@example.test", ContactType.ServiceDesk, issue.Id));
    }

    [Fact]
    public async Task FailedSendIsRetriedOnceLater()
    {
        // Points the mail server at a closed port so that every send fails.
        await Configure(SmtpSink.ClosedPort());
        // One item for both groups: both sends fail, and it goes back into the queue once.
        _stores.Notifications.Enqueue(new FacilityIssueNotification
        {
            ItemId = "issue-1", Description = "Lights flicker", NotificationType = NotificationType.Facility,
            Facility = RoomFacility.FacilityType.Lights, Resource = "Room 1", RaisedOn = DateTime.UtcNow,
            Contacts = new List<Contact>
            {
                new() { Email = "desk@example.test", ContactType = ContactType.ServiceDesk, NotificationTypes = NotificationType.Facility },
                new() { Email = "org@example.test", ContactType = ContactType.Organiser, NotificationTypes = NotificationType.Facility }
            }
        });

        await _service.ProcessQueue();

        Assert.Equal(1, _stores.Notifications.QueueCount);
        // The failed item is back in the queue with RetryCount 1.
        Assert.Equal(1, _stores.Notifications.Peek(NotificationType.Facility).RetryCount);

        await Configure(_sink.Port);
        // With the working port, the retried item is sent to both contacts, giving two messages
        // and an empty queue.
        await _service.ProcessQueue();

        Assert.Equal(2, _sink.Messages.Count);
        Assert.Equal(0, _stores.Notifications.QueueCount);
    }

    [Fact]
    public async Task TestNotificationFromWebApiIsSent()
    {
        await Configure(_sink.Port);

        // The web API's test mail addresses System contacts.
        await _service.HandleGeneralNotification("This is a test notification message", new List<Contact>
        {
            new() { Name = "Admin", Email = "admin@example.test", ContactType = ContactType.Email, NotificationTypes = NotificationType.System }
        });
        // HandleGeneralNotification only queues the mail; it is sent here.
        await _service.ProcessQueue();

        var mail = Assert.Single(_sink.Messages);
        Assert.Contains("admin@example.test", mail);
        Assert.Contains("This is a test notification message", mail);
    }
}
