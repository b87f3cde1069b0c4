// Stand-in for the portal's session check: command line of the stand-in program.
// Options: --port N (default 8090), --sessions FILE (lines "session id,user id,name,e-mail[,permission;permission...]",
// default the sessions.txt beside the program).
namespace PortalStandIn
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }

            var sessionsFile = options.GetValueOrDefault("sessions", Path.Combine(AppContext.BaseDirectory, "sessions.txt"));
            var sessions = ParseSessions(File.ReadAllLines(sessionsFile)).ToList();
            await using var server = await StandInServer.StartAsync(sessions, int.Parse(options.GetValueOrDefault("port", "8090")));
            Console.WriteLine($"Portal stand-in with {sessions.Count} sessions, validate url {server.ValidateUrl}");
            await server.WaitForShutdownAsync();
            return 0;
        }

        /// <summary>
        /// "session id,user id,name,e-mail[,permission;permission...]" per line; blank lines and lines starting with
        /// '#' are skipped.
        /// </summary>
        public static IEnumerable<PortalSession> ParseSessions(IEnumerable<string> lines)
        {
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
            {
                var parts = line.Split(',', 5).Select(p => p.Trim()).ToArray();
                yield return new PortalSession
                {
                    Id = parts[0],
                    UserId = parts[1],
                    Name = parts[2],
                    Email = parts[3],
                    Permissions = parts.Length > 4 ? parts[4].Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList() : new()
                };
            }
        }
    }
}
