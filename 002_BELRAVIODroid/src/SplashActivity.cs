/*
 * Runs once at launch. It copies eng.traineddata from the app assets into the local tessdata
 * folder when it is missing, which is the file ScanActivity's Tesseract Init reads. It then
 * refreshes the catalogue for the device language, starts analytics, opens MainActivity and
 * finishes itself.
 */
using System;
using System.IO;
using BELRAVIO.PCL;
using BELRAVIO.PCL.ViewModel;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Content.PM;
using Flurry.Analytics.Portable;
using BELRAVIO.Droid.Helpers;
using PCLStorage;

namespace BELRAVIO.Droid
{
	[Activity(Theme = "@style/Theme.Splash", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
	public class SplashActivity : ActivityBaseEx
	{
		protected override void FinishedInitializing()
		{
		}

		protected async override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			IFolder folder = await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("tessdata", PCLStorage.CreationCollisionOption.OpenIfExists);

			// The copy happens only on the first run, or after the file has been removed.
			if (await folder.CheckExistsAsync("eng.traineddata") == PCLStorage.ExistenceCheckResult.NotFound)
			{
				IFile file = await folder.CreateFileAsync("eng.traineddata", PCLStorage.CreationCollisionOption.OpenIfExists);
				using (Stream sr = Assets.Open("eng.traineddata"))
				using (Stream sw = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
				{
					await sr.CopyToAsync(sw);
				}
			}

			// Passes the device's language code, so the data is refreshed for that language before
			// the main screen opens.
			await App.Locator.Main.UpdateData(Java.Util.Locale.Default.Language);
			AnalyticsApi.ApiKey = "YOUR_FLURRY_API_KEY";
			AnalyticsApi.Init(this);
			StartActivity(typeof(MainActivity));
			Finish();
		}
	}
}
