/*
 * Stand-in for tess-two's TessBaseAPI (Com.Googlecode.Tesseract.Android), handed on to Debian's
 * libtesseract5 through its C API. Debian's eng.traineddata holds only the LSTM model, so the
 * engine mode that Init asks for is mapped to the default engine.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Android.Graphics;

namespace Com.Googlecode.Tesseract.Android
{
    // One call at a time: End waits for a recognition under way, and calls after it do nothing.
    public class TessBaseAPI : Java.Lang.Object
    {
        const string Library = "libtesseract.so.5";
        const int DefaultEngine = 3;
        readonly object locker = new object();
        IntPtr handle = TessBaseAPICreate();
        byte[] image;
        int width;

        public bool Init(string datapath, string language, int ocrEngineMode) =>
            TessBaseAPIInit2(handle, Path.Combine(datapath, "tessdata"), language, DefaultEngine) == 0;

        public bool SetVariable(string var, string value) => TessBaseAPISetVariable(handle, var, value) != 0;

        public void SetImage(Bitmap bmp)
        {
            image = new byte[bmp.Width * bmp.Height];
            for (var i = 0; i < image.Length; i++)
                image[i] = (byte)(bmp.Pixels[i] & 0xff);
            width = bmp.Width;
            SetRectangle(0, 0, bmp.Width, bmp.Height);
        }

        // Tesseract is handed the rectangle's own pixels: given a band as wide as the picture
        // through TessBaseAPISetRectangle, libtesseract 5.0 reads nothing.
        public void SetRectangle(int left, int top, int width, int height)
        {
            var band = new byte[width * height];
            for (var y = 0; y < height; y++)
                Array.Copy(image, (top + y) * this.width + left, band, y * width, width);
            lock (locker)
            {
                if (handle != IntPtr.Zero)
                    TessBaseAPISetImage(handle, band, width, height, 1, width);
            }
        }

        public string UTF8Text
        {
            get
            {
                lock (locker)
                {
                    var text = handle == IntPtr.Zero ? IntPtr.Zero : TessBaseAPIGetUTF8Text(handle);
                    if (text == IntPtr.Zero)
                        return string.Empty;
                    var result = Marshal.PtrToStringUTF8(text);
                    TessDeleteText(text);
                    return result;
                }
            }
        }

        public void End()
        {
            lock (locker)
            {
                if (handle == IntPtr.Zero)
                    return;
                TessBaseAPIEnd(handle);
                TessBaseAPIDelete(handle);
                handle = IntPtr.Zero;
            }
        }

        [DllImport(Library)] static extern IntPtr TessBaseAPICreate();
        [DllImport(Library)] static extern int TessBaseAPIInit2(IntPtr handle, string datapath, string language, int oem);
        [DllImport(Library)] static extern int TessBaseAPISetVariable(IntPtr handle, string name, string value);
        [DllImport(Library)] static extern void TessBaseAPISetImage(IntPtr handle, byte[] imagedata, int width, int height, int bytesPerPixel, int bytesPerLine);
        [DllImport(Library)] static extern IntPtr TessBaseAPIGetUTF8Text(IntPtr handle);
        [DllImport(Library)] static extern void TessDeleteText(IntPtr text);
        [DllImport(Library)] static extern void TessBaseAPIEnd(IntPtr handle);
        [DllImport(Library)] static extern void TessBaseAPIDelete(IntPtr handle);
    }
}
