// Stand-in for Android's bitmaps (Android.Graphics), handing on to the NuGet package SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public enum Format
    {
        Unknown = 0,
    }

    public class Matrix
    {
        internal SKMatrix Value = SKMatrix.Identity;

        public bool PostRotate(float degrees)
        {
            Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>The decoded picture, or null where the bytes are no picture.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // Decodes the whole array and ignores offset and length. Android decodes only the
            // length bytes starting at offset.
            var decoded = SKBitmap.Decode(new SKMemoryStream(data));
            return decoded == null ? null : new Bitmap(decoded);
        }
    }

    public class Bitmap
    {
        public enum CompressFormat
        {
            Jpeg,
        }

        private readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width
        {
            get { return bitmap.Width; }
        }

        public int Height
        {
            get { return bitmap.Height; }
        }

        /// <summary>The part of the source drawn through the matrix, in a bitmap that just holds it.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.Value.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)System.Math.Round(bounds.Width), (int)System.Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(m.Value);
                canvas.DrawBitmap(source.bitmap, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
            }
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // Always samples linearly and ignores filter. Android filters only when filter is
            // true.
            return new Bitmap(src.bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), new SKSamplingOptions(SKFilterMode.Linear)));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, quality).SaveTo(stream);
            return true;
        }

        public void Recycle()
        {
            bitmap.Dispose();
        }
    }
}
