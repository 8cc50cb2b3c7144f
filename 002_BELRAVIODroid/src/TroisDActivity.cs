using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Content;

namespace BELRAVIO.Droid
{
    [Activity(Label = "")]

    public class TroisDActivity : Activity
    {
		String url3D;
		WebView webView;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
			SetContentView(Resource.Layout._3DView);
			ActionBar.Hide();
			url3D = this.Intent.GetStringExtra("3DURL");
			url3D = "https://"+url3D;

            this.webView =FindViewById<WebView>(Resource.Id.webView3D);
			webView.Settings.JavaScriptEnabled = true;
			webView.LoadUrl(url3D);
		}
			
    }
}
