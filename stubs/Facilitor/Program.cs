// Stand-in for a Facilitor API: command line of the stand-in program.
// Options: --key K (the accepted X-FACILITOR-API-Key), --port N (default 8088), --pageSize N (largest list page,
// default 100), --rooms FILE (lines "id,name[,part id;part id...]") and/or --room "id,name[,parts]" (repeatable).
namespace FacilitorStandIn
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

            if (!options.ContainsKey("key"))
            {
                Console.Error.WriteLine("usage: FacilitorStandIn --key K [--port 8088] [--pageSize 100] [--rooms FILE] [--room \"id,name[,part;part]\"]...");
                return 2;
            }

            var rooms = ParseRooms(roomLines).ToList();
            await using var server = await StandInServer.StartAsync(rooms, options["key"],
                int.Parse(options.GetValueOrDefault("pageSize", "100")), int.Parse(options.GetValueOrDefault("port", "8088")));
            Console.WriteLine($"Facilitor stand-in with {rooms.Count} rooms at {server.Url}");
            await server.WaitForShutdownAsync();
            return 0;
        }

        /// <summary>
        /// "id,name[,part;part...]" per line; blank lines and lines starting with '#' are skipped.
        /// </summary>
        public static IEnumerable<StandInRoom> ParseRooms(IEnumerable<string> lines)
        {
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
            {
                var parts = line.Split(',', 3);
                yield return new StandInRoom
                {
                    Id = int.Parse(parts[0]),
                    Name = parts.Length > 1 ? parts[1].Trim() : "",
                    Parts = parts.Length > 2 ? parts[2].Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse).ToList() : new()
                };
            }
        }
    }
}
