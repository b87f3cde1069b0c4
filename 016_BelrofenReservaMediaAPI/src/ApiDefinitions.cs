namespace Belrofen.Reserva.MediaAPI
{
    /// <summary>
    /// Static class containing the different api version definitions
    /// </summary>
    public static class ApiDefinitions
    {
        /// <summary>
        /// V1 definitions
        /// </summary>
        public static class V1
        {            
            /// <summary>
            /// API version
            /// </summary>
            public const string ApiVersion = "1.0";
            /// <summary>
            /// API document
            /// </summary>
            public const string ApiDoc = "mediaApi-v1.0";
            /// <summary>
            /// API title
            /// </summary>
            public const string ApiTitle = "Legacy Reserva Media API";
            /// <summary>
            /// API description
            /// </summary>
            public const string ApiDescription = "Legacy Reserva Media API";            
        }        
    }
}
