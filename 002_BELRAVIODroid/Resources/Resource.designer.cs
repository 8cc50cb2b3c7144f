// Kept by hand here, as Xamarin.Android would make it from Resources/: one constant per resource name.
namespace BELRAVIO.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int AnimScan = 0x7f020000;
			public const int Cassette = 0x7f020001;
			public const int Icon_Fav = 0x7f020002;
			public const int Icon_Fav_Act = 0x7f020003;
			public const int placeholder = 0x7f020004;
			public const int Rouleau = 0x7f020005;
		}

		public partial class Id
		{
			public const int ab_cancelButton = 0x7f050000;
			public const int ab_title = 0x7f050001;
			public const int accTitle = 0x7f050002;
			public const int accValue = 0x7f050003;
			public const int accView = 0x7f050004;
			public const int architectView = 0x7f050005;
			public const int Back = 0x7f050006;
			public const int brandList = 0x7f050007;
			public const int ccmTextView = 0x7f050008;
			public const int dateTextView = 0x7f050009;
			public const int detail_image = 0x7f05000a;
			public const int detail_image_bg = 0x7f05000b;
			public const int detail_pager = 0x7f05000c;
			public const int detail_productdesc = 0x7f05000d;
			public const int familiesList = 0x7f05000e;
			public const int Fav = 0x7f05000f;
			public const int favButton = 0x7f050010;
			public const int favCode = 0x7f050011;
			public const int favDesc = 0x7f050012;
			public const int favoritesList = 0x7f050013;
			public const int featureName = 0x7f050014;
			public const int featureValue = 0x7f050015;
			public const int groupName = 0x7f050016;
			public const int Home = 0x7f050017;
			public const int itemLabel = 0x7f050018;
			public const int lvCategories = 0x7f050019;
			public const int mask = 0x7f05001a;
			public const int modelList = 0x7f05001b;
			public const int Name = 0x7f05001c;
			public const int noticesList = 0x7f05001d;
			public const int plateButton = 0x7f05001e;
			public const int plateField = 0x7f05001f;
			public const int powerTextView = 0x7f050020;
			public const int productsList = 0x7f050021;
			public const int RAbutton = 0x7f050022;
			public const int refButton = 0x7f050023;
			public const int refField = 0x7f050024;
			public const int registration = 0x7f050025;
			public const int Scan = 0x7f050026;
			public const int scanButton = 0x7f050027;
			public const int scann_in_progress = 0x7f050028;
			public const int simpleImageView = 0x7f050029;
			public const int Space = 0x7f05002a;
			public const int stop_button_scan = 0x7f05002b;
			public const int Title = 0x7f05002c;
			public const int TitleRedirect = 0x7f05002d;
			public const int Troisdbutton = 0x7f05002e;
			public const int typeList = 0x7f05002f;
			public const int vehicleList = 0x7f050030;
			public const int Web = 0x7f050031;
			public const int webView3D = 0x7f050032;
		}

		public partial class Layout
		{
			public const int _3DView = 0x7f030000;
			public const int ActionBarBack = 0x7f030001;
			public const int ActionBarCustom = 0x7f030002;
			public const int ARView = 0x7f030003;
			public const int Detail = 0x7f030004;
			public const int DetailAccItem = 0x7f030005;
			public const int DetailChildItem = 0x7f030006;
			public const int DetailGroupItem = 0x7f030007;
			public const int DetailImageItem = 0x7f030008;
			public const int DetailsHeader = 0x7f030009;
			public const int FamiliesView = 0x7f03000a;
			public const int FavoriteListItem = 0x7f03000b;
			public const int FavoritesView = 0x7f03000c;
			public const int ListHeaderItem = 0x7f03000d;
			public const int ListItem = 0x7f03000e;
			public const int Main = 0x7f03000f;
			public const int NoticesView = 0x7f030010;
			public const int ProductsView = 0x7f030011;
			public const int scan = 0x7f030012;
			public const int SpinnerItem = 0x7f030013;
			public const int SpinnerItemDropDown = 0x7f030014;
			public const int VehicleListItem = 0x7f030015;
			public const int VehicleView = 0x7f030016;
			public const int Webview = 0x7f030017;
		}

		public partial class String
		{
			public const int ApplicationName = 0x7f060000;
			public const int ref_hint = 0x7f060001;
			public const int ref_search = 0x7f060002;
			public const int plate_hint = 0x7f060003;
			public const int plate_search = 0x7f060004;
			public const int scan = 0x7f060005;
			public const int favorites = 0x7f060006;
			public const int unknownReference = 0x7f060007;
			public const int ra = 0x7f060008;
			public const int troisd = 0x7f060009;
			public const int Add_FavRef = 0x7f06000a;
			public const int Del_FavRef = 0x7f06000b;
			public const int FavRefAdded = 0x7f06000c;
			public const int FavRefRemoved = 0x7f06000d;
			public const int Documentation = 0x7f06000e;
			public const int Install = 0x7f06000f;
			public const int ToolIn = 0x7f060010;
			public const int ExKits = 0x7f060011;
			public const int FindCommercial = 0x7f060012;
			public const int ImageDoesntExist = 0x7f060013;
			public const int ab_select_vehicle = 0x7f060014;
			public const int general_cancel = 0x7f060015;
			public const int general_error = 0x7f060016;
			public const int error = 0x7f060017;
			public const int loadingVehicles = 0x7f060018;
			public const int noticesNotFound = 0x7f060019;
			public const int camera_error = 0x7f06001a;
			public const int chargement = 0x7f06001b;
			public const int lecture_reference = 0x7f06001c;
			public const int msg_error_camera = 0x7f06001d;
			public const int msg_error_scan = 0x7f06001e;
			public const int msg_error_scan_reference = 0x7f06001f;
			public const int msg_error_scan_reference_connection = 0x7f060020;
			public const int retour_home_page = 0x7f060021;
			public const int notices_title = 0x7f060022;
			public const int loadingNotice = 0x7f060023;
			public const int noticeNotLoaded = 0x7f060024;
		}

		public partial class Style
		{
			public const int Theme_Splash = 0x7f070000;
		}
	}
}
