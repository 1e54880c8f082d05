/*
 * Downloads product data from the shared Connect fixture's server after setting a token on the
 * authenticator. It checks the database stream and class of a known product, and the error code
 * thrown for an unknown product reference.
 */
using RenriRix.Data;
using RenriRix.Enums;
using RenriRix.Exceptions;
using RenriRix.Extensions;
using RenriRix.Handlers;
using Xunit;

namespace RenriRix.Tests
{
    [Collection("Connect")]
    public class ProductDataTests
    {
        private static ZenbeRixionInfo Info => new ZenbeRixionInfo { Application = "belvilix", Platform = "autocad_2024" };

        /// <summary>
        /// Taking the fixture makes xUnit start the server first. The token is set on the static
        /// authenticator that both tests use.
        /// </summary>
        public ProductDataTests(ConnectFixture fixture)
        {
            MagiCloudAuthenticationHandler.Authenticator.Token = "token";
        }

        [Fact]
        public void Product_data_is_downloaded_and_read_into_product_data()
        {
            var data = new ProductData { ProductID = "KSO", ProductReference = "0b7d1c52-6a35-4f4e-9a5d-3f6f2c1d9e01" };

            ProductDataHandler.HandleProductDataStreams(data, Info, MagiCloudAuthenticationHandler.Authenticator);

            Assert.True(data.HasQpdStream);
            // This is the same class ID as the supply air device in the sample database tests.
            Assert.Equal(4477761u, data.ClassID);
            Assert.False(data.UseRfa);
        }

        [Fact]
        public void A_product_missing_on_the_server_fails_with_the_missing_data_code()
        {
            var data = new ProductData { ProductID = "X", ProductReference = "no-such-product" };

            var e = Assert.Throws<GALSARENException>(() => ProductDataHandler.HandleProductDataStreams(data, Info, MagiCloudAuthenticationHandler.Authenticator));

            // The exception's code is compared with the code that GetErrorCode gives for the
            // missing-data resource code.
            Assert.Equal(ResourceCode.ErrorQpdDownloadFailedMissingData.GetErrorCode(), e.ErrorCode);
        }
    }
}
