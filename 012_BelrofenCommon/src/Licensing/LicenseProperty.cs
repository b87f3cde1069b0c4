namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Numbers are implicit from position after Unset = 0. Inserting or reordering entries shifts
    /// every later value, so append new properties at the end.
    /// </summary>
    public enum LicenseProperty
    {
        Unset = 0,
        ActivationCode,
        Checksum,
        SerialNumber,
        UserText,
        TextConnector,
        ExcelConnector,
        ExchangeConnector,
        ScientiaConnector,
        NFSConnector,
        NFSEventsConnector,
        GoogleCalendarConnector,
        SQLConnector,
        XmlConnector,
        WebCaptureConnector,
        OperaConnector,
        DelphiConnector,
        AmadeusConnector,
        AvayaConnector,
        CiscoConnector,
        CelcatConnector,
        GingcoConnector,
        ResourceSchedulerConnector,
        FacilitorConnector,
        DemoConnector,
        MaxActiveConnections,
        MaxOutputLocations,
        XmlOutput,
        EncryptedXmlOutput,
        TextOutput,
        TemplateOutput,
        FtpLocationOutput,
        WebServiceOutput,
        SAASMode,
        Expiry,
        Description,
        NfcAuthorisation,
        FindFreeRoom,
        RoomResources,
        AmadeusProduction,
        AmadeusCredentials,
        RoomAnalytics,
        Dynamic,
    }
}
