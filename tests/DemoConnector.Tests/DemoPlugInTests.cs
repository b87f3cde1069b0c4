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
        public void EachProgramsOutputCarriesThePlugIns(string program)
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

        [Fact]
        public async Task TheDescriptorLoadsUnlicensedAndRefusesTheConnector()
        {
            Assert.Equal(DemoGuid, (await PlugIn.LoadsUnlicensedAndRefusesTheConnector("Demo")).Guid);
        }
    }
}
