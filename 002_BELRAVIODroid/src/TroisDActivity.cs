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
		WebView web_view;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
			SetContentView(Resource.Layout._3DView);
			ActionBar.Hide();
			url3D = this.Intent.GetStringExtra("3DURL");
			url3D = "https://"+url3D;

            this.web_view =FindViewById<WebView>(Resource.Id.webView3D);
			web_view.Settings.JavaScriptEnabled = true;
			web_view.LoadUrl("" + url3D);
		}
			
    }
}
