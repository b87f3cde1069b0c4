// Stand-in for Microsoft Graph and its sign-in server: command line of the stand-in program.
// Options: --port N (default 8444), --cert cert.pem --key key.pem (server certificate), --tenant T --client-id C
// --client-secret S (the one app), --rooms FILE (lines "id,name,email") and/or --room "id,name,email" (repeatable),
// --page-size N (most rooms per page, default 100).
using System.Security.Cryptography.X509Certificates;

namespace GraphStandIn
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            var roomLines = new List<string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--room")
                {
                    roomLines.Add(args[i + 1]);
                }
                else if (args[i] == "--rooms")
                {
                    roomLines.AddRange(File.ReadAllLines(args[i + 1]));
                }
                else
                {
                    options[args[i].TrimStart('-')] = args[i + 1];
                }
            }

            if (!options.ContainsKey("cert") || !options.ContainsKey("key"))
            {
                Console.Error.WriteLine("usage: GraphStandIn --cert cert.pem --key key.pem [--port 8444] [--tenant T] [--client-id C] [--client-secret S] [--rooms FILE] [--room \"id,name,email\"]... [--page-size N]");
                return 2;
            }

            var tenant = new Tenant();
            tenant.TenantId = options.GetValueOrDefault("tenant", tenant.TenantId);
            tenant.ClientId = options.GetValueOrDefault("client-id", tenant.ClientId);
            tenant.ClientSecret = options.GetValueOrDefault("client-secret", tenant.ClientSecret);
            tenant.RoomPageSize = int.Parse(options.GetValueOrDefault("page-size", tenant.RoomPageSize.ToString()));
            foreach (var line in roomLines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
            {
                var parts = line.Split(',', 3);
                tenant.Rooms.Add(new StandInRoom { Id = parts[0].Trim(), DisplayName = parts[1].Trim(), EmailAddress = parts[2].Trim() });
            }

            using var certificate = X509Certificate2.CreateFromPemFile(options["cert"], options["key"]);
            var port = int.Parse(options.GetValueOrDefault("port", "8444"));
            await using var server = await StandInServer.StartAsync(tenant, certificate, port);
            Console.WriteLine($"Graph stand-in with {tenant.Rooms.Count} rooms at {server.Url} (tenant {tenant.TenantId}, app {tenant.ClientId})");
            await server.WaitForShutdownAsync();
            return 0;
        }
    }
}
