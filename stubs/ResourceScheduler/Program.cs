// Stand-in for a Resource Scheduler server: command line of the stand-in program.
// Options: --port N (default 8443), --cert cert.pem --key key.pem (server certificate), --user U --password P
// (the one accepted account), --rooms FILE (lines "id,name[,email]") and/or --room "id,name[,email]" (repeatable).
using System.Security.Cryptography.X509Certificates;

namespace ResourceSchedulerStandIn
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

            if (!options.ContainsKey("cert") || !options.ContainsKey("key") || !options.ContainsKey("user") || !options.ContainsKey("password"))
            {
                Console.Error.WriteLine("usage: ResourceSchedulerStandIn --cert cert.pem --key key.pem --user U --password P [--port 8443] [--rooms FILE] [--room \"id,name[,email]\"]...");
                return 2;
            }

            var scheduler = new Scheduler(ParseRooms(roomLines));
            using var certificate = X509Certificate2.CreateFromPemFile(options["cert"], options["key"]);
            var port = int.Parse(options.GetValueOrDefault("port", "8443"));
            await using var server = await StandInServer.StartAsync(scheduler, certificate, options["user"], options["password"], port);
            Console.WriteLine($"Resource Scheduler stand-in with {scheduler.Resources.Count} rooms at {server.Url}");
            await server.WaitForShutdownAsync();
            return 0;
        }

        /// <summary>
        /// "id,name[,email]" per line; blank lines and lines starting with '#' are skipped.
        /// </summary>
        public static IEnumerable<StandInResource> ParseRooms(IEnumerable<string> lines)
        {
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
            {
                var parts = line.Split(',', 3);
                yield return new StandInResource
                {
                    Id = int.Parse(parts[0]),
                    Description = parts.Length > 1 ? parts[1].Trim() : "",
                    EmailAddress = parts.Length > 2 ? parts[2].Trim() : null
                };
            }
        }
    }
}
