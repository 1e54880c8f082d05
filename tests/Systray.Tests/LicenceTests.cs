/*
 * Validates an activation id against a local licence endpoint and expects a refusal. The id comes
 * back trimmed, the line item is not found and not activatable, the state is NONE, and the message
 * mentions the refusal.
 */
using FnoConnection;
using LicenseCheckUtils;
using Xunit;

namespace Systray.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void TheLicenceServerRefusesAnActivationId()
        {
            var manager = new FlexnetManager(typeof(LicenceTests), "user", "password", "http://127.0.0.1/flexnet/services");
            var data = manager.ValidateActivationId(" 1234-5678-90 ", false);
            Assert.Equal("1234-5678-90", data.ActivationID);
            Assert.False(data.LineItemExists);
            Assert.False(data.Activatable);
            Assert.Equal(ProductState.NONE, data.State);
            Assert.Contains("refused", data.ErrorMessage);
        }
    }
}
