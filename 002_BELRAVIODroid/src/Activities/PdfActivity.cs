/*
 * Hands the PDF file whose path arrives by navigation to the device's PDF viewer and closes itself
 * at once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using BELRAVIO.Droid.Helpers;

namespace BELRAVIO.Droid.Activities
{
    [Activity(Label = "TechScan", NoHistory = true)]
    public class PdfActivity : ActivityBaseEx
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            string path = GlobalNavigation.GetAndRemoveParameter<string>(Intent);

            // The device's PDF viewer shows the file.
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(path)), "application/pdf");
            StartActivity(intent);
            // Finishing right away, together with NoHistory, keeps this empty activity off the
            // back stack, so Back from the viewer returns to the notices.
            Finish();
        }

        protected override void FinishedInitializing()
        {
        }
    }
}
