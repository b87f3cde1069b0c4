namespace Belrofen.Model
{
    /// <summary>
    /// Which resources a connection syncs with its data source; each connector names its own kind.
    /// </summary>
    public enum ResourcesToSync
    {
        None = 0,
        Calendars,
        BookableResources,
        ToBrg,
        ResourcesFromReservaToResourceScheduler
    }
}
