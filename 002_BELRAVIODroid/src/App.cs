/*
 * Starts the application before any activity runs. It records whether the device has a camera and
 * maps the locator's page keys to the activities that show them. It then registers the platform
 * services in the MvvmLight container. Only after that does it create the locator that activities
 * reach through App.Locator.
 */
using System;
using Android.App;
using Android.Runtime;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using BELRAVIO.Droid.Activities;
using BELRAVIO.Droid.Services;
using BELRAVIO.PCL.Services;
using BELRAVIO.PCL.ViewModel;

namespace BELRAVIO.Droid
{
    [Application(Label = "TechScan")]
    public class App : Application
    {
        /// <summary>
        /// Xamarin.Android needs this constructor to create the Application subclass from its Java
        /// peer.
        /// </summary>
        public App(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static App Current { get; private set; }

        public static ViewModelLocator Locator { get; private set; }

        public bool ScannerDisabled { get; private set; }

        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;
            // A device with no camera at all leaves the scanner off; MainActivity then shows an
            // error instead of opening the scan page.
            ScannerDisabled = Android.Hardware.Camera.NumberOfCameras == 0;

            var nav = new NavigationService();
            nav.Configure(ViewModelLocator.HomePageKey, typeof(MainActivity));
            nav.Configure(ViewModelLocator.DetailsPageKey, typeof(DetailActivity));
            nav.Configure(ViewModelLocator.ScanPageKey, typeof(ScanActivity));
            nav.Configure(ViewModelLocator.WebviewPageKey, typeof(WebviewActivity));
            nav.Configure(ViewModelLocator.VehiclePageKey, typeof(VehicleActivity));
            nav.Configure(ViewModelLocator.FavoritesPageKey, typeof(FavoritesActivity));
            nav.Configure(ViewModelLocator.FamiliesPageKey, typeof(FamiliesActivity));
            nav.Configure(ViewModelLocator.ProductsPageKey, typeof(ProductsActivity));
            nav.Configure(ViewModelLocator.NoticesPageKey, typeof(NoticesActivity));
            nav.Configure(ViewModelLocator.PdfPageKey, typeof(PdfActivity));

            // The factory hands out the single navigation service configured above, with all its
            // page mappings.
            SimpleIoc.Default.Register<INavigationService>(() => nav);
            SimpleIoc.Default.Register<IDialogService, DialogService>();
            SimpleIoc.Default.Register<ILoggerService, LoggerService>();
            SimpleIoc.Default.Register<IStorageService, StorageService>();

            Locator = new ViewModelLocator();
        }
    }
}
