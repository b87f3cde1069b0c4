namespace Belrofen.Reserva.Common
{
    /// <summary>
    /// Marker: ConnectorFactory creates every concrete ConnectorDescriptor in a connector assembly
    /// that also carries this interface.
    /// </summary>
    public interface AutoDiscoverThisConnector
    {
    }
}
