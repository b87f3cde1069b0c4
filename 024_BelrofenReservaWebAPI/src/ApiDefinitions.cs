/*
 * Holds constant metadata for two API document groups, connection management and room analytics.
 * Each ApiDoc string is the group name that controllers pass to ApiExplorerSettings, so it has to
 * match the document name registered for that group.
 */
namespace Belrofen.Reserva.WebAPI
{
    public static class ApiDefinitions
    {
        public static class Manager
        {
            public const string ApiVersion = "1.0";
            public const string ApiDoc = "connection-manager-v1.0";
            public const string ApiTitle = "Reserva Connection Manager Web API";
            public const string ApiDescription = "Subset of Reserva web API specific to Connection Manager";
        }

        public static class Analytics
        {
            public const string ApiVersion = "1.0";
            public const string ApiDoc = "room-analytics-v1.0";
            public const string ApiTitle = "Reserva Room Analytics Web API";
            public const string ApiDescription = "Subset of Reserva web API specific to Room Analytics";
        }
    }
}
