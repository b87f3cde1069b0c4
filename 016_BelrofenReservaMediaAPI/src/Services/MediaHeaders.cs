namespace Belrofen.Reserva.MediaAPI.Services
{
    /// <summary>
    /// Media API request headers
    /// </summary>
    public static class MediaHeaders
    {
        /// <summary>
        /// Serial number
        /// </summary>
        public const string PlayerSerialNumber = "x-player-serial-number";
        /// <summary>
        /// Uptime since OS boot
        /// </summary>
        public const string PlayerUptime = "x-player-uptime";
        /// <summary>
        /// Current time zone
        /// </summary>
        public const string PlayerTimeZone = "x-player-timezone";
        /// <summary>
        /// List of current capabilities
        /// </summary>
        public const string PlayerCapabilities = "x-player-capabilities";
        /// <summary>
        /// Currently playing media
        /// </summary>         
        public const string PlayerCurrentMedia = "x-player-current-media";
        /// <summary>
        /// IP address
        /// </summary>
        public const string PlayerIpAddress = "x-player-ip-address";
        /// <summary>
        /// MAC Address
        /// </summary>
        public const string PlayerMacAddress = "x-player-mac-address";
        /// <summary>
        /// Hardware
        /// </summary>
        public const string PlayerHardware = "x-player-hardware";

    }
}
