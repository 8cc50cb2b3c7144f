/*
 * Shows the products for the product passed by navigation, with the registration above the list.
 * The view model loads its data first, so Registration and Products are read only after GetData
 * returns. A tap on a non-header row opens that product's reference code through the main view
 * model.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using BELRAVIO.Droid.Helpers;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.ViewModel;
using GalaSoft.MvvmLight.Helpers;

namespace BELRAVIO.Droid.Activities
{
    [Activity(Label = "TechScan", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProductsActivity : ActivityBaseEx
    {
        [InjectView(Resource.Id.productsList)]
        ListView productsList;

        [InjectView(Resource.Id.registration)]
        TextView registration;

        public ProductsViewModel VM => App.Locator.Products;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ProductsView);
            Cheeseknife.Inject(this);

            SimpleProduct product = GlobalNavigation.GetAndRemoveParameter<SimpleProduct>(Intent);
            this.VM.GetData(product);

            registration.Text = this.VM.Registration;
            // Headers and items use different layouts, so each row is inflated anew with the
            // layout its element needs.
            productsList.Adapter = this.VM.Products.GetAdapter((position, product, convertView) => GetListRow(product.IsHeader, product.Label));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Cheeseknife.Reset(this);
        }

        [InjectOnItemClick(Resource.Id.productsList)]
        void ProductsList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Header rows carry no code to open, so taps on them are skipped.
            if (!this.VM.Products[e.Position].IsHeader)
            {
                App.Locator.Main.ShowRefCommand.Execute(this.VM.Products[e.Position].Code);
            }
        }

        protected override void FinishedInitializing()
        {
        }
    }
}
