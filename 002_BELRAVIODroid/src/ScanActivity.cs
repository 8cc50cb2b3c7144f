/*
 * Reads product reference codes from the back camera with Tesseract OCR and opens the matching
 * reference. OnCreate loads the English recognition data that SplashActivity copies into local
 * storage, and limits recognition to the characters used in reference codes. Once the
 * TextureView's surface exists, a background task opens the back camera, picks a preview size and
 * registers this activity for raw preview frames. HandleOnPreviewFrameReady lets at most one
 * decode run at a time, and no more than one every 500 ms. DecodeFrame turns the frame's luminance
 * bytes into a binarised image, reads a band of it and matches its lines against the view model's
 * reference list. The finish flag, set on a match or after 15 seconds, stops all further analysis,
 * and every exit path goes through ShutdownCamera.
 */
using System;
using BELRAVIO.PCL;
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Hardware;
using Android.Util;
using BELRAVIO.Droid.Helpers;
using BELRAVIO.PCL.ViewModel;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Com.Googlecode.Leptonica.Android;
using Android.Views.Animations;
using System.Collections.Generic;
using Plugin.Connectivity;
using Android.Content.PM;
using Java.Lang;
using AndroidHUD;
using PCLStorage;
using Camera = Android.Hardware.Camera;

namespace BELRAVIO.Droid
{
	/// <summary>
	/// NoHistory removes this activity from the back stack once the user leaves it, so Back from
	/// the next screen does not return to a stopped scanner.
	/// </summary>
	[Activity(Label = "Scanner une référence", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
	public class ScanActivity : ActivityBaseEx, ApxLabs.FastAndroidCamera.INonMarshalingPreviewCallback
	{
		/// <summary>
		/// Supplies ReferenceList, which DecodeReference matches against, and ShowRefCommand, which
		/// opens a found reference.
		/// </summary>
		public MainViewModel Vm => App.Locator.Main;
		/// <summary>
		/// Both times are set when the activity object is built. The 15-second limit therefore also
		/// counts camera start-up, and frames arriving in the first 500 ms are skipped.
		/// </summary>
		DateTime startTime = DateTime.UtcNow,
				 lastPreviewAnalysis = DateTime.UtcNow;

		[InjectView(Resource.Id.mask)]
		TextureView mask;
		[InjectView(Resource.Id.scann_in_progress)]
		ImageView scanInProg;
		[InjectView(Resource.Id.stop_button_scan)]
		ImageView stopButton;
		Camera camera;
		Bitmap bmp;
		/// <summary>
		/// One Tesseract engine serves every decode. The single-task gate in
		/// HandleOnPreviewFrameReady keeps it to one frame at a time, and OnDestroy ends it after
		/// the last decode.
		/// </summary>
		Com.Googlecode.Tesseract.Android.TessBaseAPI tessApi;
		/// <summary>
		/// Set once a reference is found or the time limit passes; after that,
		/// HandleOnPreviewFrameReady ignores every frame.
		/// </summary>
		bool finish = false;
		/// <summary>
		/// Display rotation chosen by getCameraDisplayOrientation; DecodeFrame rotates the frame
		/// when it is nonzero.
		/// </summary>
		int degrees;
		/// <summary>
		/// Set from the chosen preview size before the frame callback is registered; DecodeFrame
		/// uses them to lay out the frame's bytes.
		/// </summary>
		int previewWidth;
		int previewHeight;
		/// <summary>
		/// The decode in flight; new frames are dropped while it has not completed.
		/// </summary>
		Task processingTask;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.scan);
			ActionBar.Hide();
			Cheeseknife.Inject(this);

			// The loading HUD stays until Mask_SurfaceTextureAvailable finishes camera setup, or
			// until OnPause hides it.
			AndHUD.Shared.Show(this, Resources.GetString(Resource.String.chargement), maskType: MaskType.Clear);
			Android.Views.Animations.Animation animation = AnimationUtils.LoadAnimation(this, Resource.Drawable.AnimScan);
			scanInProg.StartAnimation(animation);
			stopButton.Click += StopButton_Click;
			mask.SurfaceTextureAvailable += Mask_SurfaceTextureAvailable;
			mask.SurfaceTextureDestroyed += Mask_SurfaceTextureDestroyed;
			tessApi = new Com.Googlecode.Tesseract.Android.TessBaseAPI();

			// Init looks for tessdata/eng.traineddata under the given path, which is where
			// SplashActivity copies the file. If Init fails, no frame is decoded and a dialog leads
			// back to the home page.
			if (!tessApi.Init(FileSystem.Current.LocalStorage.Path, "eng", 0))
			{
				finish = true;
				Dialog.ShowError(Resources.GetString(Resource.String.msg_error_scan), Resources.GetString(Resource.String.error), Resources.GetString(Resource.String.retour_home_page), () =>
					{
						GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
					});
			}
			// Turning off learning, adaptive matching and the system and frequency word lists
			// stops Tesseract from leaning on dictionary words. The whitelist limits output to
			// capitals, digits, '.' and '-'.
			tessApi.SetVariable("classify_enable_learning", "F");
			tessApi.SetVariable("classify_enable_adaptive_matcher", "F");
			tessApi.SetVariable("load_system_dawg", "F");
			tessApi.SetVariable("load_freq_dawg", "F");
			tessApi.SetVariable("tessedit_char_whitelist", "ABCDEFGHIJKLMNOPQRSTUVWXYZ.-0123456789");
		}

		/// <summary>
		/// Releases the camera before leaving, so it is not held while the home page shows.
		/// </summary>
		private void StopButton_Click(object sender, EventArgs e)
		{
			ShutdownCamera();
			Flurry.Analytics.Portable.AnalyticsApi.LogEvent("StopButtonInScannClicked");
			GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// Frees the native Tesseract engine once the decode under way, if any, is over, and clears
		/// the injected views.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			(processingTask ?? Task.CompletedTask).ContinueWith(task => tessApi.End());
			Cheeseknife.Reset(this);
		}

		protected override void OnPause()
		{
			base.OnPause();
			AndHUD.Shared.Dismiss(this);
		}

		protected override void OnResume()
		{
			base.OnResume();
			Flurry.Analytics.Portable.AnalyticsApi.LogEvent("Access_ScannView");
		}

		/// <summary>
		/// The camera calls this for each filled callback buffer. The native memory is wrapped
		/// without a copy, handed on (a decode takes its own copy of the frame), then returned with
		/// AddCallbackBuffer so the camera can fill it again. Without that return, the five queued
		/// buffers would run out and the camera would drop every later frame.
		/// </summary>
		public void OnPreviewFrame(nint data, Camera camera)
		{
			try
			{
				using (var dataBuffer = new ApxLabs.FastAndroidCamera.FastJavaByteArray(data, true))
				{
					HandleOnPreviewFrameReady(dataBuffer);
					camera.AddCallbackBuffer(dataBuffer);
				}

			}
			catch (System.Exception e)
			{
				AsyncErrorHandler.HandleException(e);
			}
		}

		void HandleOnPreviewFrameReady(ApxLabs.FastAndroidCamera.FastJavaByteArray fastArray)
		{
			// If we are already processing a frame, exit
			if (processingTask != null && !processingTask.IsCompleted)
			{

				return;
			}

			// If it has been less than 500 ms since last analysis ignore this request
			// This is effectively going to allow the analysis code to be ran about twice a second
			// Analyzing frames as the camera feeds them to us will drive the CPU through the roof
			if ((DateTime.UtcNow - lastPreviewAnalysis).TotalMilliseconds < 500 || finish)
			{
				
				return;
			}

			lastPreviewAnalysis = DateTime.UtcNow;

			// After 15 seconds without a match the scan ends: finish blocks later frames, the
			// camera is released, and the error text gains an extra sentence when the device is
			// offline.
			if ((lastPreviewAnalysis - startTime).TotalSeconds > 15)
			{
				finish = true;
				ShutdownCamera();
				string msg = Resources.GetString(Resource.String.msg_error_scan_reference);

				if (!CrossConnectivity.Current.IsConnected)
				{
					msg += Resources.GetString(Resource.String.msg_error_scan_reference_connection);
				}
				Dialog.ShowError(msg, Resources.GetString(Resource.String.error), Resources.GetString(Resource.String.retour_home_page), () =>
					{
						GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
					});
			}
			else
			{
				// DecodeFrame is an expensive call which may take a while. Run it on a background thread,
				// on a copy of the frame: the buffer goes back to the camera once this returns.
				byte[] data = new byte[fastArray.Count];
				fastArray.CopyTo(data, 0);
				processingTask = Task.Run(() =>
										  {
											  try
											  {
												  DecodeFrame(data);
											  }
											  catch (System.Exception e)
											  {
												  System.Console.WriteLine(e);
											  }
										  }).ContinueWith((task) =>
														  {
															  if (task.IsFaulted)
															  {
																  Android.Util.Log.Debug("Scanner", "DecodeFrame exception occurs");
															  }
														  }, TaskContinuationOptions.OnlyOnFaulted);
			}
		}

		/// <summary>
		/// Runs on a worker task, on a copy of the frame. It converts its luminance bytes to gray
		/// pixels, rotates the image when degrees is nonzero, binarises it with threshold 100, then
		/// OCRs one horizontal band. The bitmaps and the Pix are recycled before a match is acted on.
		/// </summary>
		void DecodeFrame(byte[] data)
		{
			// Sized to the whole buffer, but ApplyGrayScale fills only the first width×height
			// entries, and those are all that CreateBitmap reads.
			int[] pixels = new int[data.Length];
			ApplyGrayScale(pixels, data, previewWidth, previewHeight);
			bmp = Bitmap.CreateBitmap(pixels, previewWidth, previewHeight, Bitmap.Config.Argb8888);
			Com.Googlecode.Leptonica.Android.Pix image = ReadFile.ReadBitmap(bmp);

			if (degrees != 0)
			{
				image = Rotate.InvokeRotate(image, 90);
			}

			//gris et contraste
			image = GrayQuant.PixThresholdToBinary(image, 100);

			Bitmap binaryBitmap = WriteFile.WriteBitmap(image);

			tessApi.SetImage(binaryBitmap);
			// SetRectangle takes left, top, width and height. The band starts a quarter of the way
			// down and is a quarter of the image tall; for a 720-pixel-high image that is rows 180
			// to 359.
			tessApi.SetRectangle(0, image.Height / 4, image.Width, image.Height / 4);
			string reference = DecodeReference(tessApi.UTF8Text);


			if (!bmp.IsRecycled)
			{
				bmp.Recycle();
				bmp.Dispose();
				bmp = null;
			}

			if (!binaryBitmap.IsRecycled)
			{
				binaryBitmap.Recycle();
				binaryBitmap.Dispose();
				binaryBitmap = null;
			}

			image.Recycle();
			image.Dispose();

			// A match sets finish so no new frame is decoded, shows a status HUD and releases the
			// camera. ShowRefCommand then receives the matched reference.
			if (reference != string.Empty)
			{
				finish = true;
				AndHUD.Shared.Show(this, Resources.GetString(Resource.String.lecture_reference), -1, maskType: MaskType.Clear);
				ShutdownCamera();
				Vm.ShowRefCommand.Execute(reference);
			}
		}

		/// <summary>
		/// Returns the first entry of ReferenceList that an OCR line, with all whitespace removed,
		/// contains; otherwise it returns the empty string. For example, the line "AB 12-34X" is
		/// cleaned to "AB12-34X" and "AB12-34" is returned when the list holds it. Lines are tried in
		/// order, and for each line the list is tried in order.
		/// </summary>
		string DecodeReference(string utf8text)
		{
			string[] linesList = utf8text.Split('\n');

			foreach (string line in linesList)
			{
				string lineClean = Regex.Replace(line, @"\s+", "");
				foreach (string reference in Vm.ReferenceList)
				{
					if (lineClean.Contains(reference))
					{
						Flurry.Analytics.Portable.AnalyticsApi.LogEvent("ScannReferenceFound", new Dictionary<string, string> { {"Reference:", lineClean } });
						return reference;
					}
				}
			}
			return string.Empty;
		}

		protected override void FinishedInitializing()
		{
		}

		/// <summary>
		/// The null check turns repeat calls into no-ops, so the stop button, the timeout, a match
		/// and surface loss can all call this.
		/// </summary>
		public void ShutdownCamera()
		{
			if (camera != null)
			{
				camera.SetPreviewDisplay(null);
				camera.StopPreview();
				camera.SetNonMarshalingPreviewCallback(null);
				camera.Release();
				camera = null;
			}
		}

		/// <summary>
		/// Builds opaque gray ARGB pixels from the first width×height bytes, which in YUV preview
		/// formats such as NV21 are the luminance plane. For example, byte 0x80 becomes 0xFF808080.
		/// </summary>
		public static void ApplyGrayScale(int[] pixels, byte[] data, int width, int height)
		{
			int p, size;
			size = width * height;

			for (int i = 0; i < size; i++)
			{
				p = data[i] & 0xFF;
				pixels[i] = (int)(0xff000000 | (p << 16) | (p << 8) | p);
			}
		}

		//détermine l'orientation "physique" de la caméra, sous forme d'angle
		int getCameraDisplayOrientation(Activity context)
		{
			// The device counts as natural-portrait when height exceeds width at rotation 0 or
			// 180, or width exceeds height at 90 or 270; that case uses the first table and every
			// other case the second. For example, 1080×1920 at Rotation0 gives 90. The method also
			// writes the degrees field.
			var display = context.WindowManager.DefaultDisplay;
			var orientation = display.Rotation;
			DisplayMetrics metrics = new DisplayMetrics();
			display.GetMetrics(metrics);
			var width = metrics.WidthPixels;
			var height = metrics.HeightPixels;
			if (((orientation == SurfaceOrientation.Rotation0 || orientation == SurfaceOrientation.Rotation180) && height > width) || ((orientation == SurfaceOrientation.Rotation90 || orientation == SurfaceOrientation.Rotation270) && width > height))
			{
				switch (orientation)
				{
					case SurfaceOrientation.Rotation0:
						degrees = 90;
						break;
					case SurfaceOrientation.Rotation90:
						degrees = 0;
						break;
					case SurfaceOrientation.Rotation180:
						degrees = 270;
						break;
					case SurfaceOrientation.Rotation270:
						degrees = 180;
						break;
				}
				return degrees;
			}
			switch (orientation)
			{
				case SurfaceOrientation.Rotation0:
					degrees = 0;
					break;
				case SurfaceOrientation.Rotation90:
					degrees = 270;
					break;
				case SurfaceOrientation.Rotation180:
					degrees = 180;
					break;
				case SurfaceOrientation.Rotation270:
					degrees = 90;
					break;
			}
			return degrees;
		}

		//Détection caméra dispo et prise possesion
		void Mask_SurfaceTextureAvailable(object sender, TextureView.SurfaceTextureAvailableEventArgs e)
		{
			// Camera setup runs off the UI thread. The preview-size fields are set before
			// StartPreview, buffers are queued before the callback is registered, and the HUD is
			// dismissed only at the end.
			Task.Run(() =>
					 {
						 int cameraCount = Camera.NumberOfCameras;
						 
						 if (cameraCount == 0)
						 {
							 Flurry.Analytics.Portable.AnalyticsApi.LogError("ScanActivity: Aucune caméra disponible sur le téléphone.", new System.Exception());
							 Dialog.ShowError(Resources.GetString(Resource.String.msg_error_camera), Resources.GetString(Resource.String.error), Resources.GetString(Resource.String.retour_home_page), () =>
						 	 {
						 		 GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
						 	 });
						 }

						 Camera.CameraInfo info = new Camera.CameraInfo();
						 bool cameraAvailable = false;

						 try
						 {
							 for (int i = 0; i < cameraCount; i++)
							 {
								 Camera.GetCameraInfo(i, info);
								 // The first back-facing camera found is opened.
								 if (info.Facing == CameraFacing.Back)
								 {
									 camera = Camera.Open(i);
									 cameraAvailable = true;
									 break;
								 }
							 }
						 }
						 catch (System.Exception ex)
						 {
							 Flurry.Analytics.Portable.AnalyticsApi.LogError("ScanActivity: Impossible d'utiliser la caméra arrière du téléphone.", ex);
							 Dialog.ShowError(Resources.GetString(Resource.String.msg_error_camera), Resources.GetString(Resource.String.error), Resources.GetString(Resource.String.retour_home_page), () =>
							 {
								 GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
							 });
						 }

						 if (!cameraAvailable)
						 {
							 Flurry.Analytics.Portable.AnalyticsApi.LogError("ScanActivity: Caméra arrière indisponible.", new System.Exception());
						 	 Dialog.ShowError(Resources.GetString(Resource.String.msg_error_camera), Resources.GetString(Resource.String.error), Resources.GetString(Resource.String.retour_home_page), () =>
						 	 {
						 		 GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
						 	 });
						 	 return;
						 }
						 else
						 {
						 	camera.SetPreviewTexture(e.Surface);
						 }
	
						 degrees = getCameraDisplayOrientation(this);

						 if (degrees != 0)
						 {
							 camera.SetDisplayOrientation(degrees);
						 }

						 Camera.Parameters parameters = camera.GetParameters();
						 
						 try 
						 {
							 if (parameters.SupportedFocusModes.Contains("continuous-video"))
							 {
								 parameters.FocusMode = "continuous-video";
							 }

							 Camera.Size optimalSize;
							 // PreferredPreviewSizeForVideo is null on devices that report no
							 // preference, and then GetOptimalSize picks the size.
							 if(parameters.PreferredPreviewSizeForVideo == null)
							 {
								 optimalSize = GetOptimalSize(parameters);
							 }
							 else
							 {
								 optimalSize = parameters.PreferredPreviewSizeForVideo;
							 }
							 previewHeight = optimalSize.Height;
							 previewWidth = optimalSize.Width;
							 parameters.SetPreviewSize(previewWidth, previewHeight);

							 if (parameters.IsZoomSupported)
							 {
								 parameters.Zoom = 30;
							 }
							 if (parameters.SupportedFlashModes?.Contains("torch") == true)
							 {
								 parameters.FlashMode = "torch";
							 }
							 camera.SetParameters(parameters);
						 }
						 catch(System.Exception ex)
						 {
							 Flurry.Analytics.Portable.AnalyticsApi.LogError("ScanActivity: Problème pour paramétrer la caméra.", ex);
							 Dialog.ShowError(Resources.GetString(Resource.String.msg_error_camera), Resources.GetString(Resource.String.error), Resources.GetString(Resource.String.retour_home_page), () =>
							 {
								 GlobalNavigation.NavigateTo(ViewModelLocator.HomePageKey);
							 });
							 return;
						 }

						 camera.StartPreview();
						 int bufferQueueLength = 5;
						 // Bytes per frame: for 1280×720 in a 12-bit format such as NV21,
						 // 1280×720×12/8 = 1,382,400.
						 int bufferSize = parameters.PreviewSize.Width * parameters.PreviewSize.Height * ImageFormat.GetBitsPerPixel(parameters.PreviewFormat) / 8;

						 for (uint i = 0; i < bufferQueueLength; i++)
						 {
							 camera.AddCallbackBuffer(new ApxLabs.FastAndroidCamera.FastJavaByteArray(bufferSize));
						 }

						 // Registered last, so frames only arrive once the sizes and buffers are
						 // in place.
						 camera.SetNonMarshalingPreviewCallback(this);

						 AndHUD.Shared.Dismiss(this);
					 });
		}

		/// <summary>
		/// Setting Handled to true lets the TextureView release its SurfaceTexture, after the
		/// camera has stopped drawing to it.
		/// </summary>
		void Mask_SurfaceTextureDestroyed(object sender, TextureView.SurfaceTextureDestroyedEventArgs e)
		{
			ShutdownCamera();
			e.Handled = true;
		}

		/// <summary>
		/// Picks the largest-area supported size that fits within 1.3 times the display in both
		/// dimensions, or else the first supported size. With a 1080×1920 display the limits are
		/// 1404×2496, so 1280×720 is accepted and 1920×1080 is rejected.
		/// </summary>
		Camera.Size GetOptimalSize(Camera.Parameters parameters)
		{
			Camera.Size optimalSize = null;
			foreach (var size in parameters.SupportedPreviewSizes)
			{
				if (size.Width <= Resources.DisplayMetrics.WidthPixels * 1.3f && size.Height <= Resources.DisplayMetrics.HeightPixels * 1.3f)
				{
					if (optimalSize == null)
					{
						optimalSize = size;
					}
					else
					{
						var prevSize = optimalSize.Width * optimalSize.Height;
						if (size.Width * size.Height > prevSize)
							optimalSize = size;
					}
				}
			}
			if (optimalSize == null)
				optimalSize = parameters.SupportedPreviewSizes.First();
			return optimalSize;
		}
	}
}
