/*
 * Runs against the shared Connect fixture. It checks that the configuration was loaded online from
 * the server, that product and variant codes are filled in from the server, and that error
 * handling logs a code and posts it as a telemetry metric, once for each exception.
 */
using System.Linq;
using RenriRix.Data;
using RenriRix.Enums;
using RenriRix.Exceptions;
using RenriRix.Handlers;
using Xunit;

namespace RenriRix.Tests
{
    [Collection("Connect")]
    public class ConnectTests
    {
        private readonly ConnectFixture fixture;

        public ConnectTests(ConnectFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Runtime_initializes_and_loads_the_feature_infos_from_the_service()
        {
            // The Online status, together with fallback values being off, shows the configuration
            // came from the server and not from defaults.
            Assert.Equal(ConfigLoadStatus.Online, fixture.LoadStatus);
            Assert.True(ConfigManager.Runtime.IsConnect);
            Assert.False(ConfigManager.Loader.UseConfigFallbackValues);

            var features = ConfigManager.Feature.GetFeatures<FeatureData>();
            Assert.Contains(features, f => f.Key == "BratanoHoods" && f.ModuleKey == "Bratano" && f.IsEnabled);
            // The help URL is the server's Prefix followed by the feature's help path.
            Assert.Equal(fixture.Server.Prefix + "help/welvidor/search/", ConfigManager.Endpoint.GetFeatureHelpUrl("WelvidorSearch"));
        }

        [Fact]
        public void Product_codes_are_read_from_the_service_into_product_data()
        {
            var data = new ProductData
            {
                ProductReference = "0b7d1c52-6a35-4f4e-9a5d-3f6f2c1d9e01",
                VariantReference = "5c2e8f10-91d3-4a8b-b7e6-0d4a9c3f7b22"
            };

            // TryFillDataFields fills the item held inside the set, so the checks afterwards read
            // the same object.
            Assert.True(ProductDataHandler.TryFillDataFields(new ProductDataSet { ProductDataList = { data } }));

            Assert.Equal("KSO-100", data.ProductCode);
            Assert.Equal("KSO-125", data.VariantCode);
        }

        [Fact]
        public void An_error_is_logged_and_sent_as_a_metric_with_its_code()
        {
            ErrorHandler.HandleError(ResourceCode.ErrorQpdDownloadFailedMissingData, false, MessageViewMethod.None);

            // ErrorHandler is static and keeps its logs across tests, so only the last entry is
            // checked.
            Assert.Equal("E315", ErrorHandler.SessionLogs.Last().ErrorCode);
            // The server keeps each request it received as a path paired with its body text.
            Assert.Contains(fixture.Server.Received, r => r.Key == "api/telemetry/metrics" && r.Value.Contains("\"errorcode\":\"E315\""));
        }

        [Fact]
        public void An_exception_is_handled_only_once()
        {
            var e = Factories.GALSARENExceptionFactory.CreateGALSARENException(ResourceCode.ErrorZipUnzipFailed);
            // The count taken beforehand is a baseline, because other tests in the collection may
            // already have logged this code.
            int before = ErrorHandler.SessionLogs.Count(l => l.ErrorCode == e.ErrorCode);

            ErrorHandler.HandleError(e, false, MessageViewMethod.None);
            ErrorHandler.HandleError(e, false, MessageViewMethod.None);

            // Two calls with the same exception object add exactly one log entry.
            Assert.Equal(before + 1, ErrorHandler.SessionLogs.Count(l => l.ErrorCode == e.ErrorCode));
        }
    }
}
