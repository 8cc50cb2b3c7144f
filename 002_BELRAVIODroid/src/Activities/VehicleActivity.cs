/*
 * Android screen for choosing a vehicle, first through three spinners (brand, model, type) and
 * then by tapping an entry in a list to load its notices. OnCreate injects the views and builds a
 * custom action bar. It then passes the Reference taken from the intent to the view model from
 * App.Locator and binds adapters to that view model's lists. Spinner picks go to view-model
 * commands, and PropertyChanged for Models or Types refills the matching adapter. Tapping a row
 * shows a progress overlay, asks for notices, and either runs the show command or shows an error
 * dialog.
 */
using Android.App;
using Android.OS;
using BELRAVIO.Droid.Helpers;
using Android.Widget;
using BELRAVIO.PCL.ViewModel;
using GalaSoft.MvvmLight.Helpers;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using AndroidHUD;
using Android.Content.PM;
using BELRAVIO.PCL.Models;
using System;

namespace BELRAVIO.Droid.Activities
{
    [Activity(Label = "TechScan", ScreenOrientation = ScreenOrientation.Portrait, UiOptions = UiOptions.SplitActionBarWhenNarrow)]
    public class VehicleActivity : ActivityBaseEx
    {
        [InjectView(Resource.Id.vehicleList)]
        ListView vehicleList;

        [InjectView(Resource.Id.brandList)]
        Spinner brandList;
        [InjectView(Resource.Id.modelList)]
        Spinner modelList;
        [InjectView(Resource.Id.typeList)]
        Spinner typeList;

        ArrayAdapter<string> brandAdapter;
        ArrayAdapter<string> modelAdapter;
        ArrayAdapter<string> typeAdapter;

        /// <summary>
        /// Each access goes through App.Locator, so the subscribe in OnCreate and the unsubscribe
        /// in OnDestroy only pair up if the locator returns the same instance both times.
        /// </summary>
        public VehicleViewModel VM
        {
            get
            {
                return App.Locator.Vehicle;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.VehicleView);
            Cheeseknife.Inject(this);

            ActionBar.SetCustomView(Resource.Layout.ActionBarCustom);
            ActionBar.SetDisplayShowCustomEnabled(true);

            TextView title = (TextView)ActionBar.CustomView.FindViewById(Resource.Id.ab_title);
            title.Text = GetString(Resource.String.ab_select_vehicle);
            TextView cancelButton = (TextView)ActionBar.CustomView.FindViewById(Resource.Id.ab_cancelButton);
            cancelButton.Click += (o, e) => GlobalNavigation.GoBack();
            cancelButton.Text = GetString(Resource.String.general_cancel);

            // Init must run before the adapters are built, since they are created over VM.Brands,
            // VM.Models and VM.Types as they stand right after Init.
            Reference reference = GlobalNavigation.GetAndRemoveParameter<Reference>(Intent);
            VM.Init(reference);

            brandAdapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerItem, VM.Brands);
            brandAdapter.SetDropDownViewResource(Resource.Layout.SpinnerItemDropDown);
            brandList.Adapter = brandAdapter;

            modelAdapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerItem, VM.Models);
            modelAdapter.SetDropDownViewResource(Resource.Layout.SpinnerItemDropDown);
            modelList.Adapter = modelAdapter;

            typeAdapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerItem, VM.Types);
            typeAdapter.SetDropDownViewResource(Resource.Layout.SpinnerItemDropDown);
            typeList.Adapter = typeAdapter;

            // Rows come from VM.KTypes, and GetViewForVehicle fills each one.
            vehicleList.Adapter = this.VM.KTypes.GetAdapter(GetViewForVehicle);

            this.VM.PropertyChanged += VM_PropertyChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Cheeseknife.Reset(this);

            this.VM.PropertyChanged -= VM_PropertyChanged;
        }


        protected override void OnPause()
        {
            base.OnPause();

            // The success path of a row tap never dismisses its overlay itself, so leaving the
            // screen is what closes it.
            AndHUD.Shared.Dismiss(this);
        }

        [InjectOnItemClick(Resource.Id.vehicleList)]
        async void VehicleList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The overlay stays up while the notices are fetched, so the user cannot start a
            // second tap.
            AndHUD.Shared.Show(this, Resources.GetString(Resource.String.loadingVehicles), -1, MaskType.Clear);

            // e.Position is the tapped row's index in KTypes; the same index goes to
            // ShowNoticesCommand on success.
            bool isSuccess = await this.VM.CheckAndGetNotices(e.Position);

            if (isSuccess)
            {
                this.VM.ShowNoticesCommand.Execute(e.Position);
            }
            else
            {                
                AndHUD.Shared.Dismiss(this);

                await Dialog.ShowError(GetString(Resource.String.general_error), string.Empty,
                   GetString(Resource.String.noticesNotFound), () => { });
            }
        }

        void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.VM.Models))
            {
                // The adapter's contents are replaced rather than the adapter itself. Resetting to
                // item 0 can raise ItemSelected, which sends the first model to the view model.
                this.modelAdapter.Clear();
                this.modelAdapter.AddAll(this.VM.Models);
                this.modelAdapter.NotifyDataSetChanged();
                this.modelList.SetSelection(0);
            }
            else if (e.PropertyName == nameof(this.VM.Types))
            {
                this.typeAdapter.Clear();
                this.typeAdapter.AddAll(this.VM.Types);
                this.typeAdapter.NotifyDataSetChanged();
                this.typeList.SetSelection(0);
            }
        }

        [InjectOnItemSelected(Resource.Id.typeList)]
        void TypeList_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // e.Position indexes VM.Types directly. This only works because the adapter is
            // refilled from VM.Types, in the same order, whenever that list changes.
            this.VM.TypeSelected.Execute(this.VM.Types[e.Position]);
        }

        [InjectOnItemSelected(Resource.Id.modelList)]
        void ModelList_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            this.VM.ModelSelected.Execute(this.VM.Models[e.Position]);
        }

        [InjectOnItemSelected(Resource.Id.brandList)]
        void BrandList_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            this.VM.BrandSelected.Execute(this.VM.Brands[e.Position]);
        }

        View GetViewForVehicle(int position, Ktype vehicle, View convertView)
        {
            try
            {
                // Android passes a recycled row in convertView when it has one, so a layout is
                // only inflated when nothing can be reused.
                View view = convertView ?? this.LayoutInflater.Inflate(Resource.Layout.VehicleListItem, null);

                ((TextView)view.FindViewById(Resource.Id.powerTextView)).Text =
                 string.Format("{0} KW ({1} PS)", vehicle.Power, vehicle.HP);
                ((TextView)view.FindViewById(Resource.Id.dateTextView)).Text =
                    vehicle.CtrDebutFormatted + " - " + vehicle.CtrFinFormatted;
                ((TextView)view.FindViewById(Resource.Id.ccmTextView)).Text = string.Format("{0} cm³", vehicle.CC);
                return view;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected override void FinishedInitializing()
        {
        }
    }
}
