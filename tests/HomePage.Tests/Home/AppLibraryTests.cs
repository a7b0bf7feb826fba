using System.IO;
using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.Localization;
using Xunit;

namespace HomePage.Tests.Home
{
    public class AppLibraryTests
    {
        /// <summary>
        /// The home page routes an app id to the card dialog only when the library names an
        /// existing program for it and its display name holds the card's name.
        /// </summary>
        [Fact]
        public void TheCardAppsOfTheShippedLibraryOpenTheCardDialog()
        {
            using (var container = Composition.Create())
            {
                var library = container.GetExportedValue<IAppLibManager>();
                foreach (var appId in new[] { "32846", "32886" })
                {
                    var app = library.GetAppInfoByAppId(appId, null);
                    Assert.Contains(DialogStrings.GhCardDisplayName, app.DisplayName);
                    Assert.True(app.IsInstalledApp && File.Exists(app.ProgramPath));
                }
            }
        }
    }
}
