/*
 * Shows the detail screen for one reference that arrives through navigation. The action bar shows
 * the reference's code, a strip shows its pictures, and an expandable list shows its feature
 * categories. OnCreate builds the category list from the reference: PDF documents become a group
 * placed first, kits become a group added after the existing categories, the home category is
 * moved into a list header, and an empty notices group is appended last. The group and child click
 * handlers find the clicked category by its index in that same list. While the screen is resumed,
 * a listener on the favorites collection shows a toast on each change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidHUD;
using Flurry.Analytics.Portable;
using Square.Picasso;
using BELRAVIO.Droid.Adapters;
using BELRAVIO.Droid.Helpers;
using BELRAVIO.PCL;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.ViewModel;

namespace BELRAVIO.Droid
{
    [Activity(Label = "TechScan", UiOptions = UiOptions.SplitActionBarWhenNarrow, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DetailActivity : ActivityBaseEx
    {
        /// <summary>
        /// Groups handed to FeaturesAdapter. The click handlers read this list by group position,
        /// so it must not be reordered after the adapter is set.
        /// </summary>
        private List<Category> dataList;
        private ImageView favIcon;

        [InjectView(Resource.Id.detail_pager)]
        private readonly LinearLayout pager;

        [InjectView(Resource.Id.lvCategories)]
        private readonly ExpandableListView featureList;

        [InjectView(Resource.Id.detail_productdesc)]
        private readonly TextView productDesc;

        [InjectView(Resource.Id.RAbutton)]
        private readonly Button RAbutton;

        [InjectView(Resource.Id.Troisdbutton)]
        private readonly Button TroisDButton;

        [InjectView(Resource.Id.Space)]
        private readonly View space;

        private ImageView imageBg;

        public DetailViewModel DetailVm { get; set; }

        public MainViewModel MainVm => App.Locator.Main;

        public FavoritesViewModel FavVm => App.Locator.Favorites;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Detail);
            Cheeseknife.Inject(this);

            // The view model comes from the navigation parameters carried by the intent. All later
            // code dereferences DetailVm and its Reference without null checks.
            DetailVm = GlobalNavigation.GetAndRemoveParameter<DetailViewModel>(Intent);

            ActionBar.SetCustomView(Resource.Layout.ActionBarBack);
            ActionBar.SetDisplayShowCustomEnabled(true);

            ActionBar.CustomView.FindViewById<TextView>(Resource.Id.Title).Text = DetailVm.Reference.Code;
            // The redirect label is filled only when RefRedirection has text; a value "X" is shown
            // as "(X)".
            if (!string.IsNullOrEmpty(DetailVm.RefRedirection))
            {
                ActionBar.CustomView.FindViewById<TextView>(Resource.Id.TitleRedirect).Text = "(" + DetailVm.RefRedirection + ")";
            }

            var backBtn = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.Back);
            backBtn.Click += (o, e) => GlobalNavigation.GoBack();

            backBtn.Text = GetString(Resource.String.ApplicationName);

            var home = FindViewById<ImageView>(Resource.Id.Home);
            home.Click += Home_Click;

            var website = FindViewById<ImageView>(Resource.Id.Web);
            website.Click += Web_Click;

            var scan = FindViewById<ImageView>(Resource.Id.Scan);
            scan.Click += Scan_Click;

            favIcon = FindViewById<ImageView>(Resource.Id.Fav);
            favIcon.Click += Fav_Click;

            // The layout's icon is kept unless the reference is already a favorite.
            if (DetailVm.IsFavorite)
            {
                favIcon.SetImageResource(Resource.Drawable.Icon_Fav_Act);
            }

            // Each button is shown only when a document with its exact mime value exists. The
            // spacer is hidden only when both buttons are gone.
            RAbutton.Visibility = DetailVm.Reference.DocumentList.Any(x => x.Mime == "ra") ? ViewStates.Visible : ViewStates.Gone;
            TroisDButton.Visibility = DetailVm.Reference.DocumentList.Any(x => x.Mime == "3d") ? ViewStates.Visible : ViewStates.Gone;
            if (RAbutton.Visibility == ViewStates.Gone && TroisDButton.Visibility == ViewStates.Gone)
            {
                space.Visibility = ViewStates.Gone;
            }

            // With no pictures, one placeholder drawable is shown instead. Codes starting with
            // "CA" use the Cassette drawable and all others use Rouleau. A nonzero resId makes
            // GetImageView show the missing-image text and attach no click handler.
            if (DetailVm.Reference.PictureList.Count == 0)
            {
                var placeholderId = DetailVm.Reference.Code.StartsWith("CA") ? Resource.Drawable.Cassette : Resource.Drawable.Rouleau;

                pager.AddView(GetImageView(string.Empty, placeholderId));
            }
            else
            {
                foreach (var picUrl in DetailVm.Reference.PictureList)
                {
                    pager.AddView(GetImageView(picUrl));
                }
            }

            // ToList makes a new list, so the inserts and removals below leave the reference's own
            // CategoryList untouched.
            dataList = DetailVm.Reference.CategoryList.ToList();

            // Every mime starting with "pdf" becomes a documentation entry. "pdf-ti" is labelled
            // ToolIn and any other pdf mime is labelled Install. Value holds the path that
            // ShowPdfCommand receives on a child click.
            if (DetailVm.Reference.DocumentList.Any(x => x.Mime.StartsWith("pdf")))
            {
                var dataDocs = new Category
                {
                    Code = Constants.CategoryDocuments,
                    Name = Resources.GetString(Resource.String.Documentation),
                    FeatureList = new ObservableCollection<Feature>()
                };
                foreach (var document in DetailVm.Reference.DocumentList.Where(x => x.Mime.StartsWith("pdf")))
                {
                    dataDocs.FeatureList.Add(new Feature
                    {
                        Name = document.Mime == "pdf-ti" ? Resources.GetString(Resource.String.ToolIn) : Resources.GetString(Resource.String.Install),
                        Value = document.Path
                    });
                }
                // Index 0 makes the documentation group the first group in the list.
                dataList.Insert(0, dataDocs);
            }

            // Features are added in KitList order, so feature i matches KitList[i];
            // FeatureList_ChildClick depends on this. A kit sold alone is labelled by its code and
            // any other kit by its generic name.
            if (DetailVm.Reference.KitList.Count != 0)
            {
                var dataKits = new Category
                {
                    Code = Constants.CategoryKit,
                    Name = GetString(Resource.String.ExKits),
                    FeatureList = new ObservableCollection<Feature>()
                };
                foreach (var kit in DetailVm.Reference.KitList)
                {
                    dataKits.FeatureList.Add(new Feature
                    {
                        Name = kit.SoldAlone ? kit.Code : kit.GenericName,
                        Value = kit.Quantity.ToString()
                    });
                }
                dataList.Add(dataKits);
            }

            // The first home category's features become "Name: Value" rows in a header above the
            // groups. Then every category with the home code is removed, so none of them appears
            // as a group.
            if (dataList.Any(x => x.Code == Constants.CategoryHome))
            {
                var header = LayoutInflater.Inflate(Resource.Layout.DetailsHeader, null);
                var accs = header.FindViewById<LinearLayout>(Resource.Id.accView);

                foreach (var acc in dataList.First(x => x.Code == Constants.CategoryHome).FeatureList)
                {
                    var child = LayoutInflater.Inflate(Resource.Layout.DetailAccItem, null);
                    child.FindViewById<TextView>(Resource.Id.accTitle).Text = acc.Name + ": ";
                    child.FindViewById<TextView>(Resource.Id.accValue).Text = acc.Value;
                    accs.AddView(child);
                }

                dataList.RemoveAll(x => x.Code == Constants.CategoryHome);
                featureList.AddHeaderView(header);
            }

            // The notices group has no children. A click on it runs ShowVehiclePickCommand in
            // FeatureList_GroupClick.
            dataList.Add(new Category { Code = Constants.CategoryNotices, FeatureList = new ObservableCollection<Feature>(), Name = GetString(Resource.String.FindCommercial) });

            featureList.SetAdapter(new FeaturesAdapter(this, dataList, DetailVm.Reference.KitList.ToList()));
            featureList.ChildClick += FeatureList_ChildClick;
            // Passing null removes the default expand and collapse arrow.
            featureList.SetGroupIndicator(null);
            featureList.GroupClick += FeatureList_GroupClick;

            productDesc.Text = DetailVm.Reference.Product.Description;

            imageBg = pager.FindViewById<ImageView>(Resource.Id.detail_image_bg);

            // Post delays the padding calculation until after layout. During OnCreate,
            // imageBg.Width is still 0.
            imageBg.Post(new Action(() => DetailActivity_LayoutChange()));
        }

        private void Scan_Click(object sender, EventArgs e)
        {
            // When the scanner is disabled, the error dialog is shown and no navigation happens.
            if (App.Current.ScannerDisabled)
            {
                Dialog.ShowError("Le scanner a besoin de la caméra", "", "OK", () => { });
                
                return;
            }

            AnalyticsApi.LogEvent("ScannButtonInRefViewClicked");
            GlobalNavigation.NavigateTo(ViewModelLocator.ScanPageKey);
        }

        /// <summary>
        /// The branch follows the current IsFavorite state. The icon switches as soon as the
        /// command's Execute call returns, and the HUD is dismissed at the end of the same handler.
        /// </summary>
        private void Fav_Click(object sender, EventArgs e)
        {
            if (DetailVm.IsFavorite)
            {
                AndHUD.Shared.Show(this, Resources.GetString(Resource.String.Del_FavRef), -1, MaskType.Black);
                AnalyticsApi.LogEvent("UnsaveReferenceInFavoriteClicked");
                DetailVm.UnfavRefCommand.Execute(DetailVm.Reference.Code);
                favIcon.SetImageResource(Resource.Drawable.Icon_Fav);
            }
            else
            {
                AndHUD.Shared.Show(this, Resources.GetString(Resource.String.Add_FavRef), -1, MaskType.Black);
                AnalyticsApi.LogEvent("SaveReferenceInFavoriteClicked");
                DetailVm.FavRefCommand.Execute(DetailVm.Reference.Code);
                favIcon.SetImageResource(Resource.Drawable.Icon_Fav_Act);
            }

            AndHUD.Shared.Dismiss(this);
        }

        private void Web_Click(object sender, EventArgs e)
        {
            AnalyticsApi.LogEvent("WebsiteButtonInRefViewClicked");
            // ACTION_VIEW passes the site address to whatever app handles web links.
            var webIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.manufacturer.example/group/site/fr-fr/index.cfm?page=/group/home/marches_et_produits/automobile"));
            StartActivity(webIntent);
        }

        private void Home_Click(object sender, EventArgs e)
        {
            AnalyticsApi.LogEvent("HomeButtonInRefViewClicked");
            // Finish comes before navigating, so this detail screen is not left under the home
            // page.
            Finish();
            GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
        }           

        [InjectOnClick(Resource.Id.RAbutton)]
        private void RAbutton_Click(object sender, EventArgs e)
        {
            // Each "ra" document whose path has a last dot-separated segment of "wtc" goes into
            // the "marker" extra; for example, "a/b.wtc" becomes the marker. Any other path goes
            // into "model". When several documents map to the same key, the later one overwrites
            // the earlier one.
            var intent = new Intent(this, typeof(ARActivity));

            foreach (var document in DetailVm.Reference.DocumentList.Where(x => x.Mime == "ra"))
            {
                var extra = document.Path.Split('.').Last() == "wtc" ? "marker" : "model";
                intent.PutExtra(extra, document.Path);
            }

            intent.PutExtra("reference", DetailVm.Reference.Code);
            StartActivity(intent);
        }

        [InjectOnClick(Resource.Id.Troisdbutton)]
        private void TroisDbutton_Click(object sender, EventArgs e)
        {
            // First throws if there is no "3d" document. The button is visible only when one
            // exists.
            var document = DetailVm.Reference.DocumentList.First(x => x.Mime == "3d");
            var intent = new Intent(this, typeof(TroisDActivity));
            intent.PutExtra("3DURL", document.Path);
            StartActivity(intent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Reset comes after base.OnDestroy and releases the views that Cheeseknife injected.
            Cheeseknife.Reset(this);
        }

        private void DetailActivity_LayoutChange()
        {
            // Centers the first image horizontally. For example, a width of 1080 pixels and an
            // image of 800 give 140 pixels of padding on each side.
            var sideMargin = (Resources.DisplayMetrics.WidthPixels - imageBg.Width)/2;
            pager.SetPadding(sideMargin, 0, sideMargin, 0);
        }

        private void FeatureList_GroupClick(object sender, ExpandableListView.GroupClickEventArgs e)
        {
            // Only the notices group runs a command. Leaving Handled false lets the list still
            // expand or collapse the clicked group as usual.
            if (dataList[e.GroupPosition].Code == Constants.CategoryNotices)
            {
                DetailVm.ShowVehiclePickCommand.Execute(null);
            }

            e.Handled = false;
        }

        private void FeatureList_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // For kits, e.ChildPosition indexes KitList directly, because the kit features were
            // built in KitList order.
            var item = dataList[e.GroupPosition].FeatureList[e.ChildPosition];

            switch (dataList[e.GroupPosition].Code)
            {
                case Constants.CategoryDocuments:
                    DetailVm.ShowPdfCommand.Execute(item.Value);
                    break;
                case Constants.CategoryKit:
                    // A kit that is not sold alone does nothing on click.
                    if (DetailVm.Reference.KitList[e.ChildPosition].SoldAlone)
                    {

						MainVm.ShowRefCommand.Execute(DetailVm.Reference.KitList[e.ChildPosition].Code);
					}
					break;
				case Constants.CategoryMarketing:
					// Only marketing values starting with "http" open in an external app; other
					// values are ignored.
					if (item.Value.StartsWith("http"))
					{
                        var marketIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(item.Value));
                        StartActivity(marketIntent);
					}
					break;
				case Constants.CategoryVideo:
					GlobalNavigation.NavigateTo(ViewModelLocator.WebviewPageKey, item.Value);
					break;
			}

			// Marking the event handled stops the list from applying any default child-click
			// behaviour.
			e.Handled = true;
		}

		private void FavoriteReferences_CollectionChanged(object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// The message is chosen from DetailVm.IsFavorite at the moment the collection changes.
			var resId = DetailVm.IsFavorite ? Resource.String.FavRefAdded : Resource.String.FavRefRemoved;
			Toast.MakeText(this, resId, ToastLength.Short).Show();
		}

		/// <summary>
		/// Builds one picture cell. A resId of 0 means a URL image that can be clicked, and any
		/// other value means a local placeholder with the missing-image caption.
		/// </summary>
		private View GetImageView(string image, int resId = 0)
		{
			var view = LayoutInflater.Inflate(Resource.Layout.DetailImageItem, null);
			var img = view.FindViewById<ImageView>(Resource.Id.detail_image);

			if (resId != 0)
			{
				var name = view.FindViewById<TextView>(Resource.Id.Name);

				name.Text = Resources.GetString(Resource.String.ImageDoesntExist);
			}
			else
			{
				img.Click += ThePic_Click;
				// The tag keeps the URL that ThePic_Click passes to the webview page.
				img.Tag = image;
			}

			// Picasso loads either the resource or the URL, showing the placeholder drawable until
			// loading finishes.
			var display = resId != 0 ? Picasso.Get().Load(resId) : Picasso.Get().Load(image);

			display.Placeholder(Resource.Drawable.placeholder)
				.Into(img);


			return view;
		}

		private void ThePic_Click(object sender, EventArgs e)
		{
			GlobalNavigation.NavigateTo(ViewModelLocator.WebviewPageKey, ((View) sender).Tag.ToString());
		}

		protected override void FinishedInitializing()
	    {
	    }

		protected override void OnPause()
		{
			// Unsubscribing here pairs with the subscription in OnResume. Together they stop
			// handlers from stacking and toasts from appearing while the screen is paused.
			FavVm.FavoriteReferences.CollectionChanged -= FavoriteReferences_CollectionChanged;

			base.OnPause();
		}

		protected override void OnResume()
		{
			FavVm.FavoriteReferences.CollectionChanged += FavoriteReferences_CollectionChanged;
			AnalyticsApi.LogEvent("Access_ReferenceView");
            
			base.OnResume();
		}
	}
}
