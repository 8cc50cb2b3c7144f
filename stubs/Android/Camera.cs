/*
 * Stand-in for the device's camera (Android.Hardware.Camera) and for ApxLabs.FastAndroidCamera.
 * The back camera, mounted at 90 degrees, sees the picture that the console points it at (a
 * portrait scene, so its frames are turned a quarter to the left) and delivers about ten frames a
 * second as NV21 (the grey levels as luminance, then a neutral chroma plane) into the buffers
 * queued with AddCallbackBuffer, on the main thread. No picture gives blank frames. A basic camera
 * has neither flash nor continuous focus, and SetParameters refuses a mode it lacks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.Graphics;
using Android.Host;

namespace Android.Hardware
{
    public enum CameraFacing { Back = 0 }

    public class Camera : Java.Lang.Object
    {
        internal readonly ConcurrentQueue<ApxLabs.FastAndroidCamera.FastJavaByteArray> Buffers = new ConcurrentQueue<ApxLabs.FastAndroidCamera.FastJavaByteArray>();
        internal ApxLabs.FastAndroidCamera.INonMarshalingPreviewCallback Callback;
        static Camera opened;
        readonly Parameters parameters;
        Timer timer;

        Camera()
        {
            var width = Device.CameraPicture == null ? 640 : Device.CameraPictureHeight;
            var height = Device.CameraPicture == null ? 480 : Device.CameraPictureWidth;
            parameters = new Parameters { SupportedPreviewSizes = new List<Size> { new Size(width, height) } };
            parameters.SetPreviewSize(width, height);
        }

        public static int NumberOfCameras => Device.CameraCount;

        internal static bool IsOpen => opened != null;

        public class CameraInfo : Java.Lang.Object
        {
            public CameraFacing Facing { get; set; }
        }

        public class Size : Java.Lang.Object
        {
            public Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class Parameters : Java.Lang.Object
        {
            public string FocusMode { get; set; }
            public string FlashMode { get; set; }
            public int Zoom { get; set; }
            /// <summary>
            /// Always true here; on Android it depends on the device's camera.
            /// </summary>
            public bool IsZoomSupported => true;
            public Size PreferredPreviewSizeForVideo => null;
            public IList<string> SupportedFocusModes => Device.BasicCamera ? new[] { "fixed" } : new[] { "auto", "continuous-video" };
            public IList<string> SupportedFlashModes => Device.BasicCamera ? null : new[] { "off", "torch" };
            public IList<Size> SupportedPreviewSizes { get; internal set; }
            public Size PreviewSize { get; private set; }
            public ImageFormatType PreviewFormat => ImageFormatType.Nv21;

            public void SetPreviewSize(int width, int height) => PreviewSize = new Size(width, height);
        }

        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            if (cameraId >= NumberOfCameras)
                throw new ArgumentException("No camera " + cameraId);
            cameraInfo.Facing = CameraFacing.Back;
        }

        public static Camera Open(int cameraId)
        {
            if (cameraId >= NumberOfCameras || Interlocked.CompareExchange(ref opened, new Camera(), null) != null)
                throw new Exception("Fail to connect to camera service");
            return opened;
        }

        /// <summary>
        /// Returns the same shared object every time, so changes to it take effect even without
        /// SetParameters; Android's getParameters returns a new copy on each call.
        /// </summary>
        public Parameters GetParameters() => parameters;

        public void SetParameters(Parameters parameters)
        {
            if ((parameters.FocusMode != null && !parameters.SupportedFocusModes.Contains(parameters.FocusMode))
                || (parameters.FlashMode != null && parameters.SupportedFlashModes?.Contains(parameters.FlashMode) != true))
                throw new Exception("setParameters failed");
        }

        /// <summary>
        /// Does nothing here; on Android it sets the surface the preview is drawn on.
        /// </summary>
        public void SetPreviewTexture(SurfaceTexture surface) { }

        public void SetPreviewDisplay(Android.Views.ISurfaceHolder holder) { }

        /// <summary>
        /// Ignored here; on Android it rotates the displayed preview, though not the frames given
        /// to the callback.
        /// </summary>
        public void SetDisplayOrientation(int degrees) { }

        public void StartPreview() => timer = new Timer(_ => Deliver(), null, 100, 100);

        public void StopPreview() => timer?.Dispose();

        public void Release()
        {
            StopPreview();
            Callback = null;
            Interlocked.CompareExchange(ref opened, null, this);
        }

        // One frame of the picture, as the sensor sees it, into the next queued buffer.
        void Deliver()
        {
            var callback = Callback;
            if (callback == null || !Buffers.TryDequeue(out var buffer))
                return;
            int width = parameters.PreviewSize.Width, height = parameters.PreviewSize.Height;
            var frame = buffer.Bytes;
            Array.Fill(frame, (byte)128);
            Array.Fill(frame, (byte)255, 0, Math.Min(frame.Length, width * height));
            var picture = Device.CameraPicture;
            if (picture != null && Device.CameraPictureHeight == width && Device.CameraPictureWidth == height)
            {
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                        frame[y * width + x] = picture[x * Device.CameraPictureWidth + (Device.CameraPictureWidth - 1 - y)];
            }
            Device.Post(() =>
            {
                if (Callback != null)
                    callback.OnPreviewFrame(buffer.Handle, this);
            });
        }
    }

    // FastAndroidCamera's extension methods on the camera.
    public static class CameraExtensions
    {
        public static void AddCallbackBuffer(this Camera camera, ApxLabs.FastAndroidCamera.FastJavaByteArray callbackBuffer) =>
            camera.Buffers.Enqueue(callbackBuffer);

        public static void SetNonMarshalingPreviewCallback(this Camera camera, ApxLabs.FastAndroidCamera.INonMarshalingPreviewCallback callback) =>
            camera.Callback = callback;
    }
}

namespace ApxLabs.FastAndroidCamera
{
    public interface INonMarshalingPreviewCallback
    {
        void OnPreviewFrame(IntPtr data, Android.Hardware.Camera camera);
    }

    // A byte buffer the camera fills, found again from the handle that OnPreviewFrame receives.
    public sealed class FastJavaByteArray : IDisposable
    {
        static readonly ConcurrentDictionary<IntPtr, byte[]> buffers = new ConcurrentDictionary<IntPtr, byte[]>();
        static long lastHandle;

        public FastJavaByteArray(int length)
        {
            Handle = (IntPtr)Interlocked.Increment(ref lastHandle);
            buffers[Handle] = new byte[length];
        }

        public FastJavaByteArray(IntPtr handle, bool readOnly = true)
        {
            if (!buffers.ContainsKey(handle))
                throw new ArgumentException("No Java byte array with that handle");
            Handle = handle;
        }

        public IntPtr Handle { get; }

        internal byte[] Bytes => buffers[Handle];

        public int Count => Bytes.Length;

        public void CopyTo(byte[] array, int arrayIndex) => Bytes.CopyTo(array, arrayIndex);

        public void Dispose() { }
    }
}
