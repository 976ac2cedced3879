// Stand-in for Silverlight's System.Windows.Media with its Animation, Imaging and Shapes parts.
// Pictures are real: a WriteableBitmap holds its ARGB pixels, and JPEGs are encoded and scaled with
// SkiaSharp. A storyboard animates nothing; it completes a tenth of a second after it begins.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Controls;
using SkiaSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color color = new Color();
            color.A = a;
            color.R = r;
            color.G = g;
            color.B = b;
            return color;
        }
    }

    public static class Colors
    {
        public static Color Black
        {
            get { return Color.FromArgb(255, 0, 0, 0); }
        }
    }

    public class Brush : DependencyObject
    {
    }

    // Nothing is painted with it.
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
        }
    }

    public class ImageSource : DependencyObject
    {
    }

    public class Transform : DependencyObject
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard : DependencyObject
    {
        public event EventHandler Completed;

        public void Begin()
        {
            // Completed comes on a thread-pool thread, not on the UI thread as in Silverlight.
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(100);
                if (Completed != null)
                    Completed(this, EventArgs.Empty);
            });
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    public enum BitmapCreateOptions
    {
        None
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapCreateOptions CreateOptions { get; set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        // Renders the element, an Image, at its Width x Height.
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)((Image)element).Width, (int)((Image)element).Height)
        {
            // The transform is ignored and only an Image whose Source is a WriteableBitmap can be
            // rendered, whereas Silverlight renders any element through the transform.
            using (SKBitmap source = ToSkia((WriteableBitmap)((Image)element).Source))
            using (SKBitmap scaled = source.Resize(source.Info.WithSize(PixelWidth, PixelHeight), new SKSamplingOptions(SKFilterMode.Linear)))
            {
                Marshal.Copy(scaled.GetPixels(), Pixels, 0, Pixels.Length);
            }
        }

        public int[] Pixels { get; private set; }

        // The int ARGB pixels are SkiaSharp's Bgra8888 in memory.
        internal static SKBitmap ToSkia(WriteableBitmap bitmap)
        {
            SKBitmap skia = new SKBitmap(new SKImageInfo(bitmap.PixelWidth, bitmap.PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul));
            Marshal.Copy(bitmap.Pixels, 0, skia.GetPixels(), bitmap.Pixels.Length);
            return skia;
        }

        internal static WriteableBitmap FromSkia(SKBitmap skia)
        {
            WriteableBitmap bitmap = new WriteableBitmap(skia.Width, skia.Height);
            Marshal.Copy(skia.GetPixels(), bitmap.Pixels, 0, bitmap.Pixels.Length);
            return bitmap;
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (SKBitmap source = WriteableBitmap.ToSkia(bitmap))
            using (SKBitmap sized = source.Resize(source.Info.WithSize(targetWidth, targetHeight), new SKSamplingOptions(SKFilterMode.Linear)))
            {
                sized.Encode(targetStream, SKEncodedImageFormat.Jpeg, quality);
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Ellipse : FrameworkElement
    {
    }
}
