using Belrofen.Common.Licensing;
using Belrofen.Reserva.Common;
using Belrofen.Reserva.Common.Licensing;

namespace DemoConnector.Tests
{
    public class DemoPlugInTests
    {
        private static readonly Guid DemoGuid = new Guid("dad00826-753f-479d-8f04-e9ea5baff9f1");

        /// <summary>
        /// The three programs' builds must carry every connector plug-in (Connectors.targets) and the
        /// packages they need (Demo reads its logo with FileProviders.Embedded, Resource Scheduler
        /// talks SOAP), where ConnectorFactory.LoadDescriptors looks at start.
        /// </summary>
        [Theory]
        [InlineData("016_BelrofenReservaMediaAPI")]
        [InlineData("024_BelrofenReservaWebAPI")]
        [InlineData("025_BelrofenReservaWorkerService")]
        public void EachProgramsOutputCarriesThePlugIn(string program)
        {
            // tests/DemoConnector.Tests/bin/<configuration>/<framework>/
            var testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = testOutput.Parent.Parent.Parent.Parent.Parent.FullName;
            var output = Path.Combine(root, program, "bin", testOutput.Parent.Name, testOutput.Name);

            foreach (var file in new[] { "DemoConnector.dll", "ExchangeEwsConnector.dll", "ExchangeGraphConnector.dll", "FacilitorConnector.dll",
                "ResourceSchedulerConnector.dll", "Microsoft.Extensions.FileProviders.Embedded.dll", "System.ServiceModel.Http.dll" })
            {
                Assert.True(File.Exists(Path.Combine(output, file)), Path.Combine(output, file));
            }
        }

        /// <summary>
        /// Scanned as a program scans its folder: without a licence the descriptor loads, reports
        /// unlicensed and refuses to build the connector.
        /// </summary>
        [Fact]
        public async Task TheDescriptorLoadsUnlicensedAndRefusesTheConnector()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "DemoConnector.dll"), Path.Combine(folder, "DemoConnector.dll"));
            var previous = LicenseFactory.Instance;
            LicenseFactory.Instance = new BelrofenLicensingManagerReservaImplementation(new List<LicenseRecord>());
            try
            {
                var factory = new ConnectorFactory();
                factory.LoadDescriptors(folder);

                var descriptor = Assert.Single(factory.GetAllDescriptors());
                Assert.Equal(DemoGuid, descriptor.Guid);
                Assert.Equal("Demo", descriptor.Name);
                Assert.StartsWith("<svg", System.Text.Encoding.UTF8.GetString(((AbstractConnectorDescriptor)descriptor).LogoData));
                Assert.False(factory.IsConnectorLicensed(DemoGuid));

                var connection = descriptor.GetDefaultConfiguration();
                connection.Id = "demo";
                await Assert.ThrowsAsync<FeatureNotLicensedException>(() => factory.CreateConnector(connection, null, null, null, null, CancellationToken.None));
            }
            finally
            {
                LicenseFactory.Instance = previous;
                Directory.Delete(folder, true);
            }
        }
    }
}
