using Android.OS;
using Android.Widget;
using Android.App;
using System;
using System.IO;
using System.Net;

using BELRAVIO.PCL.ViewModel;

using Wikitude.Architect;
using Android.Content;
using Android.Runtime;
using BELRAVIO.PCL.Models;


namespace BELRAVIO.Droid
{
    [Activity(Label = "")]
    public class ARActivity : Activity
    {
        protected ArchitectView architectView;
        const string WIKITUDE_SDK_KEY = "YOUR_WIKITUDE_SDK_KEY";
        /// <summary>
        /// Relative path of the AR world that OnPostCreate passes to ArchitectView.Load.
        /// </summary>
        private string WORLD_URL = "RA/index.html";
        public BELRAVIO.PCL.Models.Reference reference;

	public DetailViewModel Vm { get; set; }

        protected override async void OnCreate(Bundle bundle)
        {
	    base.OnCreate(bundle);
			SetContentView(Resource.Layout.ARView);
            this.ActionBar.Hide();

            //On lance le bon tracker pour la page html
            String model = this.Intent.GetStringExtra("model");
            String marker = this.Intent.GetStringExtra("marker");
            String reference = this.Intent.GetStringExtra("reference");

            
                
                this.Title = "";
				// On Android, Personal maps to the app's private files directory.
				String personalDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				String raDirectory = "RA";
				// CreateDirectory returns the existing folder when it is already there, so this
				// test passes on every launch. It also creates any missing parent folders for the
				// nested paths below.
				if (Directory.CreateDirectory(Path.Combine(personalDir, raDirectory)).Exists)
				{
					Directory.CreateDirectory(Path.Combine(personalDir, raDirectory + "/assets"));
					Directory.CreateDirectory(Path.Combine(personalDir, raDirectory +"/"+reference+ "/assets"));
				}
            

            if (model.StartsWith("http://"))
            {
                try
                {

					Directory.CreateDirectory(Path.Combine(personalDir, "temp"));


					WebClient client = new WebClient();
					Uri uriMarker = new Uri(marker);
					// The downloads run off the UI thread; each gives the whole response body as a
					// byte array.
					var bytesMarker = await client.DownloadDataTaskAsync(uriMarker);

					var localPathMarker = "RA/" + reference + "/assets/marker.wtc";
					var fullpathMarker = Path.Combine(personalDir, localPathMarker);
					if (File.Exists(fullpathMarker))
					{
						File.Delete(fullpathMarker);
					}
					File.WriteAllBytes(fullpathMarker, bytesMarker);

					if (File.Exists(Path.Combine(personalDir,"RA/" + reference + "/assets/model.wt3"))  )
					{
						File.Delete(Path.Combine(personalDir,"RA/" + reference + "/assets/model.wt3"));
					}
                
                    if (!File.Exists(Path.Combine(personalDir, reference + "/RA/assets/model.wt3")))
                    {
						WebClient client2 = new WebClient();
						Uri uriModel = new Uri(model);
						var bytesModel = await client2.DownloadDataTaskAsync(uriModel);

						var localPathModel = "RA/" + reference + "/assets/model.wt3";
						var fullpathModel = Path.Combine(personalDir, localPathModel);
						if (File.Exists(fullpathModel))
						{
							File.Delete(fullpathModel);
						}
						File.WriteAllBytes(fullpathModel, bytesModel);

						// File.Copy without overwrite throws when the target exists, so the shared
						// copies are deleted before copying.
						if (File.Exists(Path.Combine(personalDir, raDirectory + "/assets/model.wt3")))
                        {
							File.Delete(Path.Combine(personalDir, raDirectory + "/assets/model.wt3"));
                        }
                        if (File.Exists(Path.Combine(personalDir, raDirectory + "/assets/marker.wtc")))
                        {
							File.Delete(Path.Combine(personalDir, raDirectory + "/assets/marker.wtc"));
                        }

						File.Copy(Path.Combine(personalDir, raDirectory + "/"+reference+"/assets/model.wt3"), Path.Combine(personalDir, raDirectory + "/assets/model.wt3"));
						File.Copy(Path.Combine(personalDir, raDirectory + "/"+reference+ "/assets/marker.wtc"), Path.Combine(personalDir, raDirectory + "/assets/marker.wtc"));

                        if (IsFinishing)
                        {
                            return;
                        }
                        this.launchRA();
                        // The downloads end after OnPostCreate and OnResume: the view catches up here.
                        if (architectView != null)
                        {
                            architectView.OnPostCreate();
                            architectView.Load(WORLD_URL);
                            architectView.OnResume();
                        }
                    }
                }
                catch (WebException)
                {
                    Toast.MakeText(this, GetString(Resource.String.msg_error_scan_reference_connection).Trim(), ToastLength.Long).Show();
                    Finish();
                }
            }
            else
            {

				// Deleted first for the same reason: the File.Copy calls below would throw on an
				// existing target.
				if (File.Exists(Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/model.wt3")))
				{
					File.Delete(Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/model.wt3"));
				}
				if (File.Exists(Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/marker.wtc")))
				{
					File.Delete(Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/marker.wtc"));
				}
				// In this branch model and marker are source file paths, and copying them keeps a
				// per-reference copy.
				File.Copy(model, Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/model.wt3"));
				File.Copy(marker, Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/marker.wtc"));

				if (File.Exists(Path.Combine(personalDir, raDirectory + "/assets/model.wt3")))
				{
					File.Delete(Path.Combine(personalDir, raDirectory + "/assets/model.wt3"));
				}
				if (File.Exists(Path.Combine(personalDir, raDirectory + "/assets/marker.wtc")))
				{
					File.Delete(Path.Combine(personalDir, raDirectory + "/assets/marker.wtc"));
				}

				File.Copy(Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/model.wt3"), Path.Combine(personalDir, raDirectory + "/assets/model.wt3"));
				File.Copy(Path.Combine(personalDir, raDirectory + "/" + reference + "/assets/marker.wtc"), Path.Combine(personalDir, raDirectory + "/assets/marker.wtc"));
                this.launchRA();
            }
        }

        private void launchRA()
        {
            architectView = this.FindViewById<ArchitectView>(Resource.Id.architectView);
            int requiredFeatures = ArchitectView.FeatureImageTracking;
            var config = new StartupConfiguration(WIKITUDE_SDK_KEY, requiredFeatures);

			// The device's supported-feature mask must contain every bit of requiredFeatures. For
			// example, a mask of 3 gives 3 & 2 = 2 and passes, while a mask of 1 gives 1 & 2 = 0
			// and shows the toast.
			if ((ArchitectView.getSupportedFeaturesForDevice(Android.App.Application.Context) & requiredFeatures) == requiredFeatures)
			{
				architectView.OnCreate(config);
			}
			else
			{
				// A null view makes every lifecycle override below skip its forwarding.
				architectView = null;
				Android.Widget.Toast.MakeText(this, Resource.String.camera_error, ToastLength.Long).Show();
			}
        }

		/// <summary>
		/// Prints every file under path to the console, then recurses into each subfolder. When
		/// path is absolute, GetDirectories returns absolute paths, and Path.Combine returns its
		/// second argument unchanged.
		/// </summary>
		private void enumerateDirectories(string path)
		{
			System.Console.WriteLine("DIRECTORI : " + path);
			foreach(var file in Directory.GetFiles(path))
			{
					System.Console.WriteLine(file);
			}

			foreach (var directory in Directory.GetDirectories(path))
			{
				enumerateDirectories(Path.Combine(path,directory));
			}
		}

       

        /// <summary>
        /// Forwards the resume to the ArchitectView; the pause, destroy and low-memory overrides
        /// below do the same for their events.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (architectView != null)
            {
                
                architectView.OnResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (architectView != null)
            {
                architectView.OnPause();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (architectView != null)
            {
                architectView.OnDestroy();
            }
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            if (architectView != null)
            {
                architectView.OnLowMemory();
            }
        }

        /// <summary>
        /// Finishes the view's set-up and then loads the world. Each call has its own try, so a
        /// failure in OnPostCreate still lets Load run; errors are only written to the console.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // if available starts performing some possibly time consuming initialization
            if (architectView != null) {

                try {
                    architectView.OnPostCreate();
                } catch (Exception e) {
                    Console.WriteLine(e.ToString());
                }

                try {
                    architectView.Load (WORLD_URL);
                } catch (Exception e) {
                    Console.WriteLine(e.ToString());
                }
            }
        }
    }
}
