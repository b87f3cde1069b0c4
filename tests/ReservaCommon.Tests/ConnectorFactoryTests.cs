/*
 * Copies the built SampleConnector.dll into a temporary plugins folder. It checks that
 * ConnectorFactory.LoadDescriptors finds its single descriptor and exposes it by GUID, with its
 * configuration fields and default configuration type. The descriptor is reported as unlicensed,
 * and loading the same folder a second time throws ArgumentException.
 */
using Belrofen.Reserva.Common;

namespace ReservaCommon.Tests
{
    public class ConnectorFactoryTests
    {
        [Fact]
        public void LoadDescriptorsFindsTheConnectorPlugInAndRefusesItsGuidTwice()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "plugins"));
            try
            {
                // LoadDescriptors is given the parent folder; the DLL has to sit in its plugins
                // subfolder.
                File.Copy(Path.Combine(AppContext.BaseDirectory, "SampleConnector.dll"), Path.Combine(folder, "plugins", "SampleConnector.dll"));
                var factory = new ConnectorFactory();

                factory.LoadDescriptors(folder);

                var descriptor = Assert.Single(factory.GetAllDescriptors());
                Assert.Equal("Sample", descriptor.Name);
                // Lookup by GUID returns the very same descriptor instance, not a copy.
                Assert.Same(descriptor, factory.GetDescriptor(descriptor.Guid));
                Assert.False(factory.IsConnectorLicensed(descriptor.Guid));
                Assert.Contains(descriptor.ConfigurationFields, f => f.Name == "url");
                Assert.Equal("SampleConnection", descriptor.GetDefaultConfiguration().GetType().Name);
                Assert.Throws<ArgumentException>(() => factory.LoadDescriptors(folder));
            }
            finally
            {
                // The temporary folder is deleted recursively even when an assertion has failed.
                Directory.Delete(folder, true);
            }
        }
    }
}
