/*
 * Stand-in for tess-two's Leptonica binding (Com.Googlecode.Leptonica.Android), doing its work on
 * the pixels in managed code: a Pix holds 8-bit grey levels (a 1-bit picture keeps 0 for black
 * and 255 for white).
 */
using System;
using Android.Graphics;

namespace Com.Googlecode.Leptonica.Android
{
    public class Pix : Java.Lang.Object
    {
        internal Pix(byte[] grey, int width, int height)
        {
            Grey = grey;
            Width = width;
            Height = height;
        }

        internal byte[] Grey { get; private set; }

        public int Width { get; }

        public int Height { get; }

        public void Recycle() => Grey = null;
    }

    public static class ReadFile
    {
        public static Pix ReadBitmap(Bitmap bmp)
        {
            var grey = new byte[bmp.Width * bmp.Height];
            for (var i = 0; i < grey.Length; i++)
            {
                var argb = bmp.Pixels[i];
                grey[i] = (byte)((((argb >> 16) & 0xff) * 299 + ((argb >> 8) & 0xff) * 587 + (argb & 0xff) * 114) / 1000);
            }
            return new Pix(grey, bmp.Width, bmp.Height);
        }
    }

    public static class WriteFile
    {
        public static Bitmap WriteBitmap(Pix pixs)
        {
            var pixels = new int[pixs.Width * pixs.Height];
            for (var i = 0; i < pixels.Length; i++)
                pixels[i] = unchecked((int)0xff000000) | (pixs.Grey[i] << 16) | (pixs.Grey[i] << 8) | pixs.Grey[i];
            return Bitmap.CreateBitmap(pixels, pixs.Width, pixs.Height, Bitmap.Config.Argb8888);
        }
    }

    public static class Rotate
    {
        // Turns the picture clockwise by the given degrees, in quarter turns.
        public static Pix InvokeRotate(Pix pixs, float degrees)
        {
            var turns = ((int)Math.Round(degrees / 90) % 4 + 4) % 4;
            var result = pixs;
            for (var t = 0; t < turns; t++)
            {
                int w = result.Height, h = result.Width;
                var grey = new byte[w * h];
                for (var y = 0; y < h; y++)
                    for (var x = 0; x < w; x++)
                        grey[y * w + x] = result.Grey[(result.Height - 1 - x) * result.Width + y];
                result = new Pix(grey, w, h);
            }
            return result;
        }
    }

    public static class GrayQuant
    {
        // Pixels darker than the threshold turn black, the others white.
        public static Pix PixThresholdToBinary(Pix pixs, int thresh)
        {
            var grey = new byte[pixs.Grey.Length];
            for (var i = 0; i < grey.Length; i++)
                grey[i] = pixs.Grey[i] < thresh ? (byte)0 : (byte)255;
            return new Pix(grey, pixs.Width, pixs.Height);
        }
    }
}
