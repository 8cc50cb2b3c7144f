/*
 * Sets up the SimpleIoc container once, in the static constructor, and exposes each view model as
 * a property for bindings. Services and view models are registered by type, and the container
 * builds each by resolving its constructor parameters from other registrations. The REST client is
 * registered through a factory instead. The page key constants name pages for the navigation
 * service, as VehicleViewModel does with NoticesPageKey.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Services;
using System.Net.Http;
using System.Net.Http.Headers;
using Flurry.Analytics.Portable;
using System;
using Refit;
using Newtonsoft.Json;

namespace BELRAVIO.PCL.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        public const String HomePageKey = "HomePage";
        public const String DetailsPageKey = "DetailsPage";
        public const String ScanPageKey = "ScanPage";
        public const String PdfPageKey = "PdfPage";
        public const String WebviewPageKey = "Webview";
        public const String VehiclePageKey = "VehiclePage";
        public const string NoticesPageKey = "NoticesPage";
        public const string FavoritesPageKey = "FavoritesPage";
        public const string FamiliesPageKey = "FamiliesPage";
        public const string ProductsPageKey = "ProductsPage";

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        static ViewModelLocator()
        {
            // A static constructor runs once before the class is first used; an exception here
            // surfaces as TypeInitializationException and leaves the type unusable for the rest of
            // the process.
            try
            {
            // Points ServiceLocator.Current at SimpleIoc.Default, which the view model properties
            // below read from.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
                SimpleIoc.Default.Register<IConnexionService, ConnexionService>();
                SimpleIoc.Default.Register<IDataService, DataService>();
                // Refit builds the IRestApi implementation over an HttpClient that decompresses
                // GZip and sends Accept: application/json. Its base address is the BELRAVIO_API
                // environment variable when set, otherwise Constants.ServerAdress.
                SimpleIoc.Default.Register<IRestApi>(() => RestService.For<IRestApi>(new HttpClient(new HttpClientHandler { AutomaticDecompression = System.Net.DecompressionMethods.GZip })
                {
                    BaseAddress = new Uri(Environment.GetEnvironmentVariable("BELRAVIO_API") ?? Constants.ServerAdress),
                    DefaultRequestHeaders =
                    {
                        Accept = { new MediaTypeWithQualityHeaderValue("application/json")}
                    }
                }));
                // SimpleIoc creates these on first request, so their dependencies need only be
                // registered by the time a view model is first read.
                SimpleIoc.Default.Register<MainViewModel>();
                SimpleIoc.Default.Register<DetailViewModel>();
                SimpleIoc.Default.Register<VehicleViewModel>();
                SimpleIoc.Default.Register<NoticesViewModel>();
                SimpleIoc.Default.Register<FavoritesViewModel>();
                SimpleIoc.Default.Register<FamiliesViewModel>();
                SimpleIoc.Default.Register<ProductsViewModel>();

                // Sets the app version reported to analytics and the session continue timeout.
                AnalyticsApi.SetAppVersion("4.0");
                AnalyticsApi.SetSessionContinueTimeout(30);

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the MainPage view model.
        /// </summary>
        /// <value>
        /// The Main view model.
        /// </value>
        public MainViewModel Main
        {
            get
            {
                // GetInstance without a key returns the one default instance SimpleIoc keeps per
                // type, so each read of these properties yields the same view model.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public DetailViewModel Detail
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DetailViewModel>();
            }
        }

        public VehicleViewModel Vehicle
        {
            get
            {
                return ServiceLocator.Current.GetInstance<VehicleViewModel>();
            }
        }

        public NoticesViewModel Notices
        {
            get
            {
                return ServiceLocator.Current.GetInstance<NoticesViewModel>();
            }
        }

        public FavoritesViewModel Favorites
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FavoritesViewModel>();
            }
        }

        public FamiliesViewModel Families
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FamiliesViewModel>();
            }
        }

        public ProductsViewModel Products
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ProductsViewModel>();
            }
        }
    }
}
