using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.Connectors.DemoConnector
{
    /// <summary>
    /// The demo connection's own calendar, kept as a JSON file under the app data "demo" folder
    /// (backed up with it). Bookings carry the demo room's SourceId in RoomId; FilledDays records
    /// the room days already given their demo meetings.
    /// </summary>
    internal class DemoCalendar
    {
        public List<EventDetail> Events { get; set; } = new List<EventDetail>();

        public HashSet<string> FilledDays { get; set; } = new HashSet<string>();

        /// <summary>
        /// Reads the calendar, applies the change and writes it back while holding the file
        /// exclusively, so the programs sharing the app data folder never lose each other's changes.
        /// </summary>
        public static T Update<T>(string path, Func<DemoCalendar, T> change)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    using (var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        var json = new StreamReader(stream).ReadToEnd();
                        var calendar = JsonConvert.DeserializeObject<DemoCalendar>(json) ?? new DemoCalendar();
                        var result = change(calendar);

                        stream.SetLength(0);
                        using (var writer = new StreamWriter(stream))
                        {
                            writer.Write(JsonConvert.SerializeObject(calendar));
                        }
                        return result;
                    }
                }
                catch (IOException) when (attempt < 50)
                {
                    // Another program holds the file; wait for it.
                    Thread.Sleep(100);
                }
            }
        }
    }
}
