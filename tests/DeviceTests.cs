using System.IO;
using Xunit;

namespace BELRAVIO.Tests
{
    // The app as it boots on the device console, driven as a user drives it.
    [Collection("server")]
    public class DeviceTests
    {
        readonly ApiServer server;

        public DeviceTests(ApiServer server) { this.server = server; }

        static string Open(DeviceConsole device, string code)
        {
            device.Do("type refField " + code);
            return device.Do("tap refButton");
        }

        [Fact]
        public void StartCopiesTessdataSyncsCatalogueAndShowsHome()
        {
            using var device = new DeviceConsole(server);
            Assert.StartsWith("=== MainActivity", device.Screen);
            Assert.Contains("refField: (Référence)", device.Screen);
            Assert.Equal(new FileInfo(Path.Combine(Paths.Output("Device", "Assets"), "eng.traineddata")).Length,
                new FileInfo(Path.Combine(device.Data, "tessdata", "eng.traineddata")).Length);
            Assert.Contains("REFERENCE_LIST_LAST_UPDATE=2026-11-20", File.ReadAllText(Path.Combine(device.Data, "settings.txt")));
        }

        [Fact]
        public void CodeOpensDetailWithDocumentsAccessoriesKitsAndNotices()
        {
            using var device = new DeviceConsole(server);
            var screen = Open(device, "ca1234");
            Assert.StartsWith("=== DetailActivity", screen);
            Assert.Contains("Title: CA1234", screen);
            Assert.Contains("detail_image: image " + server.Url + "/files/CA1234.png", screen);
            Assert.Contains("detail_productdesc: Kit de distribution", screen);
            Assert.Contains("[0] Vis:  | 2", screen);
            Assert.Contains("group 5 + Trouver une notice", screen);
            Assert.Contains("child 0.1 Instructions outillage | " + server.Url + "/files/CA1234-outil.pdf", device.Do("group lvCategories 0"));
            screen = device.Do("group lvCategories 4");
            Assert.Contains("child 4.0 KT100 | 1", screen);
            Assert.Contains("child 4.1 Courroie | 2", screen);
            Assert.Contains("Title: KT100", device.Do("child lvCategories 4 0"));
        }

        [Theory]
        [InlineData("RL500", "image @drawable/Rouleau", "Name: Image non disponible")]
        [InlineData("CA2000", "image @drawable/Cassette", "Space: (gone)")]
        public void ReferenceWithoutPictureShowsItsPlaceholder(string code, string image, string shown)
        {
            using var device = new DeviceConsole(server);
            var screen = Open(device, code);
            Assert.Contains("detail_image: " + image, screen);
            Assert.Contains(shown, screen);
            Assert.Contains("RAbutton: (gone)", screen);
        }

        [Fact]
        public void RedirectionShowsTypedCodeAndUnknownCodeAMessage()
        {
            using var device = new DeviceConsole(server);
            var screen = Open(device, "xy-998");
            Assert.Contains("Title: CA1234", screen);
            Assert.Contains("TitleRedirect: (XY-998)", screen);
            device.Do("back");
            screen = Open(device, "NOPE");
            Assert.StartsWith("=== MainActivity", screen);
            Assert.Contains("toast: Référence inconnue", screen);
        }

        [Fact]
        public void VehiclePickOpensNoticesThenPdfOrSaysThereAreNone()
        {
            using var device = new DeviceConsole(server);
            Open(device, "CA1234");
            Assert.Contains("brandList: > -- | PEUGEOT | RENAULT", device.Do("group lvCategories 5"));
            Assert.Contains("modelList: > -- | CLIO II | CLIO III", device.Do("select brandList 2"));
            device.Do("select modelList 1");
            Assert.Contains("[0] 43 KW (58 PS) | 03/1998 - 06/2005 | 1149 cm³", device.Do("select typeList 1"));
            var screen = device.Do("item vehicleList 0");
            Assert.StartsWith("=== NoticesActivity", screen);
            Assert.Contains("[0] Courroie de distribution\n  [1] Dépose\n  [2] Repose", screen.Replace("\r", ""));
            var pdf = Path.Combine(device.Data, "pdf", "manual-502.pdf");
            Assert.Contains("intent: android.intent.action.VIEW file://" + pdf + " (application/pdf)", device.Do("item noticesList 2"));
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));

            device.Do("back");
            device.Do("back");
            device.Do("back");
            Open(device, "RL500");
            device.Do("group lvCategories 2");
            device.Do("select brandList 1");
            device.Do("select modelList 1");
            device.Do("select typeList 1");
            Assert.Contains("dialog:  | Erreur | [Aucune notice pour ce véhicule]", device.Do("item vehicleList 0"));
        }

        [Fact]
        public void PictureVideoAndMarketingOpenTheirAddresses()
        {
            using var device = new DeviceConsole(server);
            Open(device, "CA1234");
            var screen = device.Do("tap detail_image");
            Assert.StartsWith("=== WebviewActivity", screen);
            Assert.Contains("actionbar: < TechScan", screen);
            Assert.Contains("simpleImageView: web " + server.Url + "/files/CA1234.png (zoom)", screen);
            Assert.StartsWith("=== DetailActivity", device.Do("up"));
            device.Do("group lvCategories 3");
            Assert.Contains("simpleImageView: web http://www.company.example/automotive/video/CA1234", device.Do("child lvCategories 3 0"));
            device.Do("up");
            device.Do("group lvCategories 2");
            Assert.Contains("intent: android.intent.action.VIEW http://www.company.example/automotive/brochure", device.Do("child lvCategories 2 0"));
        }

        [Fact]
        public void ThreeDViewOpensTheDocumentOverHttps()
        {
            using var device = new DeviceConsole(server);
            Open(device, "CA1234");
            var screen = device.Do("tap Troisdbutton");
            Assert.StartsWith("=== TroisDActivity", screen);
            Assert.Contains("webView3D: web https://" + server.Url.Substring(7) + "/files/CA1234-3d.html", screen);
        }

        [Theory]
        [InlineData("", "architectView: AR resumed, features 2, world RA/index.html")]
        [InlineData("--no-camera", "toast: Cet appareil ne permet pas la réalité augmentée")]
        public void ArViewCopiesModelAndMarkerThenLoadsTheWorldWhenSupported(string arguments, string shown)
        {
            using var device = new DeviceConsole(server, arguments: arguments);
            Open(device, "CA1234");
            var screen = device.Do("tap RAbutton");
            Assert.StartsWith("=== ARActivity", screen);
            Assert.Contains(shown, screen);
            Assert.Equal("placeholder CA1234.wt3", File.ReadAllText(Path.Combine(device.Data, "RA", "assets", "model.wt3")));
            Assert.Equal("placeholder CA1234.wtc", File.ReadAllText(Path.Combine(device.Data, "RA", "CA1234", "assets", "marker.wtc")));
        }

        [Fact]
        public void ServerOutOfReachLeavesTheAppRunning()
        {
            using var own = new ApiServer();
            using var device = new DeviceConsole(own);
            Open(device, "CA1234");
            own.Dispose();
            var screen = device.Do("tap RAbutton");
            Assert.StartsWith("=== DetailActivity", screen);
            Assert.Contains("toast: Vérifiez votre connexion internet.", screen);
            device.Do("back");
            device.Do("type plateField AB-123-CD");
            screen = device.Do("tap plateButton");
            Assert.StartsWith("=== FamiliesActivity", screen);
            Assert.DoesNotContain("crash:", screen);

            using var started = new DeviceConsole(own);
            screen = Open(started, "CA1234");
            Assert.Contains("toast: Référence inconnue", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void FavoriteIsSavedListedOpenedOfflineAndDeleted()
        {
            using var device = new DeviceConsole(server);
            Open(device, "CA1234");
            var screen = device.Do("tap Fav");
            Assert.Contains("Fav: image @drawable/Icon_Fav_Act", screen);
            Assert.Contains("toast: Référence ajoutée aux favoris", screen);
            Assert.True(File.Exists(Path.Combine(device.Data, "pdf", "CA1234-guide.pdf")));
            Assert.True(File.Exists(Path.Combine(device.Data, "img", "CA1234.png")));
            device.Do("back");
            Assert.Contains("[0] CA1234 | Kit de distribution", device.Do("tap favButton"));

            screen = device.Do("item favoritesList 0");
            Assert.Contains("Fav: image @drawable/Icon_Fav_Act", screen);
            Assert.Contains("detail_image: image file://" + Path.Combine(device.Data, "img", "CA1234.png"), screen);
            var pdf = Path.Combine(device.Data, "pdf", "CA1234-guide.pdf");
            Assert.Contains("child 0.0 Notice de montage | " + pdf, device.Do("group lvCategories 0"));
            Assert.Contains("intent: android.intent.action.VIEW file://" + pdf + " (application/pdf)", device.Do("child lvCategories 0 0"));
            device.Do("back");
            Assert.DoesNotContain("[0]", device.Do("longpress favoritesList 0"));
        }

        [Fact]
        public void UnsavingFromTheDetailTellsIt()
        {
            using var device = new DeviceConsole(server);
            Open(device, "RL500");
            device.Do("group lvCategories 0");
            var download = Path.Combine(device.Data, "pdf", "RL500-guide.pdf");
            Assert.Contains("intent: android.intent.action.VIEW file://" + download + " (application/pdf)", device.Do("child lvCategories 0 0"));
            device.Do("tap Fav");
            var screen = device.Do("tap Fav");
            Assert.Contains("Fav: image @drawable/Icon_Fav\n", screen.Replace("\r", ""));
            Assert.Contains("toast: Référence retirée des favoris", screen);
        }

        [Theory]
        [InlineData("AB-123-CD", "[2] Galet tendeur", "[1] CA1234\n===")]
        [InlineData("VF1BB05CF12345678", "[1] Kit de distribution", "[1] CA1234\n  [2] CA2000")]
        public void PlateOrVinListsFamiliesProductsThenOpensAReference(string id, string family, string references)
        {
            using var device = new DeviceConsole(server);
            device.Do("type plateField " + id);
            var screen = device.Do("tap plateButton");
            Assert.StartsWith("=== FamiliesActivity", screen);
            Assert.Contains("[0] Distribution", screen);
            Assert.Contains(family, screen);
            Assert.StartsWith("=== FamiliesActivity", device.Do("item familiesList 0"));
            screen = device.Do("item familiesList 1").Replace("\r", "");
            Assert.Contains("registration: " + id, screen);
            Assert.Contains("[0] Kit de distribution", screen);
            Assert.Contains(references, screen);
            Assert.Contains("Title: CA1234", device.Do("item productsList 1"));
        }
    }
}
