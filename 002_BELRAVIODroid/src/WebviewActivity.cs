/*
 * Shows a URL from the navigation parameters in a full-screen WebView, with zoom and JavaScript
 * enabled. Because of NoHistory, the activity is not kept once the user leaves it. The action
 * bar's up button goes back through GlobalNavigation.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Flurry.Analytics.Portable;
using BELRAVIO.Droid.Helpers;

namespace BELRAVIO.Droid
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class WebviewActivity : ActivityBaseEx
    {
        [InjectView(Resource.Id.simpleImageView)]
        private WebView webView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Webview);
            
            Cheeseknife.Inject(this);

	        // The URL is taken from the intent's navigation parameters and passed to LoadUrl
	        // without checks.
	        var url = GlobalNavigation.GetAndRemoveParameter<string>(Intent);

	        ActionBar.SetDisplayHomeAsUpEnabled(true);
	        ActionBar.Title = Resources.GetString(Resource.String.ApplicationName);
	        ActionBar.SetIcon(new ColorDrawable(Color.Transparent));
	        
	        webView.Settings.SetSupportZoom(true);
	        webView.Settings.BuiltInZoomControls = true;
	        // Wide viewport together with overview mode shows the page zoomed out to fit the
	        // screen width at first.
	        webView.Settings.UseWideViewPort = true;
	        webView.Settings.LoadWithOverviewMode = true;
			webView.Settings.JavaScriptEnabled = true;
			webView.LoadUrl(url);

			AnalyticsApi.LogEvent("Access_FullScreenImageView");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Cheeseknife.Reset(this);
        }

	    public override bool OnOptionsItemSelected(IMenuItem item)
	    {
		    // android.R.id.home is the action bar's up button enabled in OnCreate. Any other item
		    // goes to the base class.
		    if (item.ItemId == global::Android.Resource.Id.Home)
		    {
				GlobalNavigation.GoBack();

			    return true;
		    }

		    return base.OnOptionsItemSelected(item);
	    }

	    protected override void FinishedInitializing()
	    {
	    }
    }
}
