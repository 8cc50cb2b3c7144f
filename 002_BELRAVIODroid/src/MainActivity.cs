/*
 * Home screen offering search by reference, by registration plate or by scan, plus the favorites
 * list. Each button reads its field and hands the value to a command of the main view model.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BELRAVIO.Droid.Helpers;
using BELRAVIO.PCL.ViewModel;

namespace BELRAVIO.Droid
{
    [Activity(Label = "TechScan", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : ActivityBaseEx
    {
        [InjectView(Resource.Id.refField)]
        private EditText refField;

        [InjectView(Resource.Id.plateField)]
        private EditText plateField;

        public MainViewModel Vm => App.Locator.Main;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Main);
            Cheeseknife.Inject(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Cheeseknife.Reset(this);
        }

        [InjectOnClick(Resource.Id.refButton)]
        private void RefButton_Click(object sender, EventArgs e)
        {
            // Example: " ab12 " becomes "AB12". If a redirection has Other_Code "AB12" and Code
            // "XY9", the typed code is kept in Vm.Redirection and "XY9" is searched instead. With
            // no redirections loaded, the null-conditional gives null and the typed code is used
            // as is.
            var code = refField.Text.Trim().ToUpper();
            var redirection = Vm.Redirections?.FirstOrDefault(x => x.Other_Code == code);
            if (redirection != null)
            {
                Vm.Redirection = code;
                code = redirection.Code;
            }

            // A code the command refuses gets a short toast instead of opening anything.
            if (Vm.ShowRefCommand.CanExecute(code))
            {
                Vm.ShowRefCommand.Execute(code);
            }
            else
            {
                Toast.MakeText(this, Resource.String.unknownReference, ToastLength.Short).Show();
            }
        }

        [InjectOnClick(Resource.Id.plateButton)]
        private void PlateButton_Click(object sender, EventArgs e)
        {
            // Empty or blank plates are ignored; others are passed on trimmed.
            if (!string.IsNullOrWhiteSpace(plateField.Text))
            {
                Vm.SearchByRegistrationCommand.Execute(plateField.Text.Trim());
            }
        }

        [InjectOnClick(Resource.Id.scanButton)]
        private void ScanButton_Click(object sender, EventArgs e)
        {
            // Checked before the command, so a device without a camera gets a message instead of
            // the scan page.
            if (App.Current.ScannerDisabled)
            {
                Dialog.ShowError("Le scanner a besoin de la caméra", "", "OK", () => { });

                return;
            }

            Vm.ScanCommand.Execute(null);
        }

        [InjectOnClick(Resource.Id.favButton)]
        private void FavButton_Click(object sender, EventArgs e)
        {
            Vm.FavCommand.Execute(null);
        }

        protected override void FinishedInitializing()
        {
        }
    }
}
