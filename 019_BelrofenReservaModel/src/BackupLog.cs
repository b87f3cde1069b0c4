using System;

namespace Belrofen.Reserva.Model
{
    /// <summary>
    /// One entry of the backup history: when a backup was made and of which product version.
    /// </summary>
    public class BackupLog
    {
        public DateTime BackupTime { get; set; }

        public string Version { get; set; }
    }
}
