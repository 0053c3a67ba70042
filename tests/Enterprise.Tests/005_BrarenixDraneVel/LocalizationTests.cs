using Brarenix.DraneVel.Common;
using ClrInterface;
using Xunit;

namespace Enterprise.Tests.BrarenixDraneVel
{
    public class LocalizationTests
    {
        private class HostLocalizer : IBrarenixLocalizer
        {
            public string Localize(string text)
            {
                return text == "(*v*)No camera found" ? "Keine Kamera gefunden" : null;
            }
        }

        [Fact]
        public void MarkedTextLosesItsMarkerUnlessTheHostTranslatesIt()
        {
            LocalizationManager manager = LocalizationManager.Instance;
            Assert.Equal("No camera found", manager.LocalizeString("(*v*)No camera found"));

            manager.Localizer = new HostLocalizer();
            try
            {
                Assert.Equal("Keine Kamera gefunden", manager.LocalizeString("(*v*)No camera found"));
                Assert.Equal("Invalid Camera", manager.LocalizeString("(*v*)Invalid Camera"));
            }
            finally
            {
                manager.Localizer = null;
            }
        }
    }
}
