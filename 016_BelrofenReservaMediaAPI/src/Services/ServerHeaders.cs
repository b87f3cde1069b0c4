namespace Belrofen.Reserva.MediaAPI.Services
{
   public static class ServerHeaders
   {
      /// <summary>
      /// Holds every header name below. A new header must be added here to be included.
      /// </summary>
      public static string[] AllHeaders = { ServerSupportFeatures, ProductVersion };

      /// <summary>
      /// Server-Supported-Features - list of new server features supported as either true or false. A missing feature is implicitily false
      /// <seealso cref="ServerSupportedFeatures"/>
      /// </summary>
      public const string ServerSupportFeatures = "x-server-supported-features";

      /// <summary>
      /// Product-Version - value of "ProductInfo.VersionNumberAndBuild"
      /// <seealso cref="Belrofen.Common.ProductInfo"/>
      /// </summary>
      public const string ProductVersion = "x-product-version";
   }
}
