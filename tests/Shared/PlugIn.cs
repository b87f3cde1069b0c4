using Belrofen.Common.Licensing;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Common.Licensing;

namespace Shared.Tests;

public static class PlugIn
{
    /// <summary>
    /// Scanned as a program scans its folder: the named connector's descriptor loads with its logo,
    /// reports unlicensed and refuses to build the connector. Returns the descriptor.
    /// </summary>
    public static async Task<ConnectorDescriptor> LoadsUnlicensedAndRefusesTheConnector(string name)
    {
        var previous = LicenseFactory.Instance;
        LicenseFactory.Instance = new BelrofenLicensingManagerReservaImplementation(new List<LicenseRecord>());
        try
        {
            var factory = new ConnectorFactory();
            factory.LoadDescriptors(AppContext.BaseDirectory);

            var descriptor = Assert.Single(factory.GetAllDescriptors(), d => d.Name == name);
            Assert.StartsWith("<svg", System.Text.Encoding.UTF8.GetString(((AbstractConnectorDescriptor)descriptor).LogoData));
            Assert.False(factory.IsConnectorLicensed(descriptor.Guid));
            var connection = descriptor.GetDefaultConfiguration();
            connection.Id = name;
            await Assert.ThrowsAsync<FeatureNotLicensedException>(() => factory.CreateConnector(connection, null, null, null, null, CancellationToken.None));
            return descriptor;
        }
        finally
        {
            LicenseFactory.Instance = previous;
        }
    }
}
