/*
 * Lists the favorite references with their code and product description. A tap opens the reference
 * through the main view model's reference command. A long press hands the reference to the
 * favorites view model's delete command. Both look the row up by position in FavoriteReferences,
 * the list the adapter was built from.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using BELRAVIO.Droid.Helpers;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.ViewModel;
using GalaSoft.MvvmLight.Helpers;

namespace BELRAVIO.Droid.Activities
{
    [Activity(Label = "TechScan", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FavoritesActivity : ActivityBaseEx
    {
        [InjectView(Resource.Id.favoritesList)]
        ListView favoritesList;

        public FavoritesViewModel VM => App.Locator.Favorites;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FavoritesView);
            Cheeseknife.Inject(this);

            ActionBar.Title = GetString(Resource.String.favorites);

            favoritesList.Adapter = VM.FavoriteReferences.GetAdapter(GetViewForFavorite);
            // The long press is wired by hand, unlike the tap, which Cheeseknife binds from its
            // attribute.
            favoritesList.ItemLongClick += FavoritesList_ItemLongClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Cheeseknife.Reset(this);
        }

        [InjectOnItemClick(Resource.Id.favoritesList)]
        void FavoritesList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            App.Locator.Main.ShowRefCommand.Execute(VM.FavoriteReferences[e.Position].Code);
        }

        void FavoritesList_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            VM.DeleteFavCommand.Execute(VM.FavoriteReferences[e.Position]);
        }

        View GetViewForFavorite(int position, Reference reference, View convertView)
        {
            // Every row uses the same layout, so a recycled view is refilled instead of inflating
            // a new one. The reference needs a Product, whose description fills the second text.
            View view = convertView ?? this.LayoutInflater.Inflate(Resource.Layout.FavoriteListItem, null);

            ((TextView)view.FindViewById(Resource.Id.favCode)).Text = reference.Code;
            ((TextView)view.FindViewById(Resource.Id.favDesc)).Text = reference.Product.Description;
            return view;
        }

        protected override void FinishedInitializing()
        {
        }
    }
}
