/*
 * Shows the families for an id handed over by navigation. The id becomes the title and goes to the
 * view model's data command, and the list is rebuilt whenever the view model reports a new
 * Families value. Header rows get their own layout and ignore clicks. Any other row passes its
 * position to the view model's family command.
 */
using System.ComponentModel;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using BELRAVIO.Droid.Helpers;
using BELRAVIO.PCL.ViewModel;
using GalaSoft.MvvmLight.Helpers;

namespace BELRAVIO.Droid.Activities
{
    [Activity(Label = "TechScan", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FamiliesActivity : ActivityBaseEx
    {
        [InjectView(Resource.Id.familiesList)]
        ListView familiesList;

        public FamiliesViewModel VM => App.Locator.Families;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FamiliesView);
            // Cheeseknife fills the [InjectView] field and wires the [InjectOnItemClick] handler
            // from the layout just set, so it must follow SetContentView.
            Cheeseknife.Inject(this);

            string id = GlobalNavigation.GetAndRemoveParameter<string>(Intent);
            ActionBar.Title = id;

            // Subscribed before the command runs, so a Families change raised during Execute still
            // reaches the list.
            this.VM.PropertyChanged += VM_PropertyChanged;
            this.VM.GetDataCommand.Execute(id);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Cheeseknife.Reset(this);

            // Removing the handler keeps a view model reached through the static locator from
            // calling into this destroyed activity.
            this.VM.PropertyChanged -= VM_PropertyChanged;
        }

        void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.VM.Families))
            {
                familiesList.Adapter = this.VM.Families.GetAdapter((position, family, convertView) => GetListRow(family.IsHeader, family.Label));
            }
        }

        [InjectOnItemClick(Resource.Id.familiesList)]
        void FamiliesList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (!this.VM.Families[e.Position].IsHeader)
            {
                this.VM.ShowFamilyCommand.Execute(e.Position);
            }
        }

        protected override void FinishedInitializing()
        {
        }
    }
}
