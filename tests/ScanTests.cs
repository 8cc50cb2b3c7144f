/*
 * Drives a DeviceConsole, shared with the ApiServer of the "server" collection, through text
 * commands and checks the screen text each command returns. Each test opens its own console in a
 * using, so it is disposed when the test ends. The tests cover a recognised picture opening its
 * detail page, a blank scan giving up with a dialog, the stop button going home and a device
 * without camera. Release of the camera is checked throughout by the absence of "camera: open" on
 * the screen.
 */
using System.IO;
using Xunit;

namespace BELRAVIO.Tests
{
    // Scanning a reference with the device's back camera.
    [Collection("server")]
    public class ScanTests
    {
        readonly ApiServer server;

        public ScanTests(ApiServer server) { this.server = server; }

        /// <summary>
        /// Runs once with no extra arguments and once with "--basic-camera", so both camera modes
        /// must recognise the same picture.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("--basic-camera")]
        public void ReferenceOnAPictureOpensItsDetail(string arguments)
        {
            using var device = new DeviceConsole(server, arguments);
            // The test picture is set as camera input before the scan button is tapped.
            device.Do("camera " + Path.Combine(Paths.Repo, "tests", "data", "CA1234.pgm"));
            var screen = device.Do("tap scanButton");
            Assert.StartsWith("=== ScanActivity", screen);
            Assert.Contains("mask: camera preview", screen);
            Assert.Contains("camera: open", screen);
            // Recognition finishes later, so the screen is polled until DetailActivity shows
            // instead of being checked once.
            Wait.Until(() => device.Do("screen").StartsWith("=== DetailActivity"));
            Assert.Contains("Title: CA1234", device.Screen);
            Assert.DoesNotContain("camera: open", device.Screen);
        }

        /// <summary>
        /// Offline, the dialog adds a sentence about the internet connection to the same message.
        /// </summary>
        [Theory]
        [InlineData("online", "dialog: Erreur | Aucune référence n'a été reconnue. | [Retour à l'accueil]")]
        [InlineData("offline", "dialog: Erreur | Aucune référence n'a été reconnue. Vérifiez votre connexion internet. | [Retour à l'accueil]")]
        public void BlankPictureGivesUpAfterFifteenSeconds(string network, string dialog)
        {
            using var device = new DeviceConsole(server);
            device.Do(network);
            device.Do("tap scanButton");
            // No dialog after 10 seconds but one after 16 in all, which brackets the
            // fifteen-second limit from both sides.
            Assert.DoesNotContain("dialog:", device.Do("wait 10"));
            var screen = device.Do("wait 6");
            Assert.Contains(dialog, screen);
            Assert.DoesNotContain("camera: open", screen);
            Assert.StartsWith("=== MainActivity", device.Do("ok"));
        }

        [Fact]
        public void StopButtonGoesHomeAndReleasesTheCamera()
        {
            using var device = new DeviceConsole(server);
            device.Do("tap scanButton");
            // Waits until the camera is really open, so the stop button is tested on an opened
            // camera.
            Wait.Until(() => device.Do("screen").Contains("camera: open"));
            var screen = device.Do("tap stop_button_scan");
            Assert.StartsWith("=== MainActivity", screen);
            Assert.DoesNotContain("camera: open", screen);
        }

        [Fact]
        public void DeviceWithoutCameraSaysTheScannerNeedsOne()
        {
            using var device = new DeviceConsole(server, arguments: "--no-camera");
            var screen = device.Do("tap scanButton");
            Assert.StartsWith("=== MainActivity", screen);
            // The dialog has an empty title, which gives the two spaces after "dialog:".
            Assert.Contains("dialog:  | Le scanner a besoin de la caméra | [OK]", screen);
        }
    }
}
