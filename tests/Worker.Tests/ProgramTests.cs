using Belrofen.Model;
using Belrofen.Model.Configuration;
using Belrofen.Model.Notifications;
using Belrofen.Reserva.Notifications.Data;
using Belrofen.Reserva.WorkerService;
using MailKit.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Worker.Tests;

public class ProgramTests
{
    /// <summary>
    /// The part of the APIs' update hub the worker calls.
    /// </summary>
    public class TestHub : Hub
    {
        public static readonly List<string> Joined = new();

        public async Task AddToGroup(string groupName)
        {
            await Groups.AddToGroupAsync(Context.ConnectionId, groupName);
            lock (Joined) Joined.Add(groupName);
        }
    }

    private static async Task<bool> WaitFor(Func<bool> condition, int seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end && !condition())
            await Task.Delay(100);
        return condition();
    }

    [Fact]
    public async Task WorkerJoinsTheHubAndMailsANotificationItSends()
    {
        using var sink = new SmtpSink();
        var folder = Path.Combine(Path.GetTempPath(), "worker-program-" + Guid.NewGuid());
        var hubPort = SmtpSink.ClosedPort();

        var web = WebApplication.CreateBuilder();
        web.WebHost.UseUrls($"http://127.0.0.1:{hubPort}");
        web.Services.AddSignalR();
        await using var hubApp = web.Build();
        hubApp.MapHub<TestHub>("/updates");
        await hubApp.StartAsync();

        var settings = new Dictionary<string, string>
        {
            ["appDataPath"] = folder,
            ["logPath"] = folder,
            ["environment"] = "Production",
            ["updateWsUrl"] = $"http://127.0.0.1:{hubPort}/updates",
            ["licenceConfig:licencePath"] = Path.Combine(folder, "licences"),
            ["webSocketConfig:serverGroup"] = "servers",
            ["dataStoreConfig:dataStores:fileStore:dataStoreType"] = "FileStore",
            ["dataStoreConfig:dataStores:fileStore:dataStoreName"] = "files",
        };
        foreach (var store in new[] { "roomFacilities", "connections", "credentials", "devices", "events", "notifications" })
        {
            settings[$"dataStoreConfig:dataStores:{store}:dataStoreType"] = "LiteDb";
            settings[$"dataStoreConfig:dataStores:{store}:dataStoreName"] = $"data/{store}.db";
        }
        var config = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();

        Directory.CreateDirectory(Path.Combine(folder, "data"));
        new NotificationsData(new DataStore { DataStoreType = DataStoreType.LiteDb, DataStoreName = Path.Combine(folder, "data", "notifications.db") })
            .UpdateNotificationSettings(new NotificationSettings
            {
                Enabled = true,
                Sender = new NameEmail { Name = "Rooms", Email = "rooms@example.test" },
                MailServer = new MailServer { Host = "127.0.0.1", Port = sink.Port, SecureSocketOptions = SecureSocketOptions.None }
            });

        try
        {
            using var host = Program.CreateHostBuilder(Array.Empty<string>(), config).Build();
            await host.StartAsync();
            Assert.True(await WaitFor(() => { lock (TestHub.Joined) return TestHub.Joined.Contains("servers"); }));

            // As the web API's test mail: a description and System contacts, to the servers group.
            var hub = hubApp.Services.GetRequiredService<IHubContext<TestHub>>();
            await hub.Clients.Group("servers").SendAsync("SendNotification", "Hello from the hub",
                new List<Contact> { new() { Name = "Admin", Email = "admin@example.test", ContactType = ContactType.Email, NotificationTypes = NotificationType.System } });

            Assert.True(await WaitFor(() => { lock (sink.Messages) return sink.Messages.Any(m => m.Contains("Hello from the hub")); }));
            await host.StopAsync();
        }
        finally
        {
            await hubApp.StopAsync();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
