/*
 * Keeps static buffers for a brush that paints over an image of packed ARGB ints. InitColorEffect
 * stores the caller's pixels, copies them into a result buffer and builds a grayscale temp buffer.
 * setRGB turns a chosen color into a hue, and SetColorFilter can then rebuild the temp buffer so
 * that each pixel takes that hue with its own saturation and value. ColorPixels turns one stroke
 * segment in screen coordinates into circular dabs, copies either temp or source pixels into the
 * result, and returns the result array. InitColorEffect must run before the other calls, and
 * setRGB must run before SetColorFilter.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ColorEffect
{
    public class Effects
    {
        /// <summary>
        /// Last chosen color channels, -1 until setRGB runs; SetColorFilter also reuses them as
        /// per-pixel scratch outputs.
        /// </summary>
        private static float rr = -1;
        private static float gg = -1;
        private static float bb = -1;

        /// <summary>
        /// h keeps the hue from setRGB; s and v are overwritten for every pixel inside
        /// SetColorFilter.
        /// </summary>
        private static float h = -1;
        private static float s = -1;
        private static float v = -1;

        private static int RADIUS_SIZE = 0;
        /// <summary>
        /// Screen offset of the image's top-left corner; InitColorEffect recomputes the left value,
        /// and the top value stays fixed.
        /// </summary>
        private static int leftMargin = 24;
        private static int topMargin = 62;
        public static string MODE = "COLOR";


        private static int imgHeight;
        private static int imgWidth;

        private static int[] _sourcePixels;
        private static int[] _resultPixels;
        private static int[] _tempPixels;

        public Effects() { 
        
        }

        public static void setRGB(int r, int g, int b) {
            rr = r;
            gg = g;
            bb = b;
            RGBtoHSV(rr, gg, bb, out h, out s, out v);
        }

        //this method prepares original pixels and creates b&w pixels.
        //temp pixels are used to select corresponding pixel color from b&w photo.
        public static void InitColorEffect(int[] sourcePixels, int width, int height)
        {
            // Centres the image on a 480-pixel-wide screen, e.g. width 400 gives (480 - 400) / 2 =
            // 40.
            leftMargin = (480 - width ) / 2;

            // Stores a reference to the caller's array, so later reads of source pixels see the
            // caller's data.
            _sourcePixels = sourcePixels;
            imgWidth = width;
            imgHeight = height;

            int length = imgWidth * imgHeight;

            _resultPixels = new int[length];
            _tempPixels = new int[length];

            // The result starts as an exact copy of the source; only brushed pixels change
            // afterwards.
            Array.Copy(_sourcePixels, _resultPixels, length);
            for (int i = 0; i < length; i++)
            {
                int a = (_sourcePixels[i] >> 24) & 0xff;
                int r = (_sourcePixels[i] >> 16) & 0xff;
                int g = (_sourcePixels[i] >> 8) & 0xff;
                int b = (_sourcePixels[i]) & 0xff;

                // Luminance weights sum to 1, so gray stays within 0..255; e.g. (200,100,50) gives
                // 60 + 59 + 5.5 = 124.5, truncated to 124.
                int gray = Clamp((int)(r * 0.3 + g * 0.59 + b * 0.11));

                // Alpha is kept, and the gray value fills all three color channels.
                _tempPixels[i] = (a << 24) | (gray << 16) | (gray << 8) | gray;
            }
        }

        //this method aggregates coloring technique
        public static int[] ColorPixels(int x1, int y1, int x2, int y2)
        {
            // The brush radius is read again on every segment, truncated to an int, so a size
            // change applies to the next segment.
            RADIUS_SIZE = (int)App.ColorBrushSize;
            moveXY(x1, y1, x2, y2);
            return _resultPixels;
        }

        private static int Clamp(int a)
        {
           if (a<0) return 0;
           if (a>255) return 255;
           return a;
        }

        //this method sets color filter on b&w picture
        public static void SetColorFilter()
        {
            // b/w image s & v values are calculated.
            // s & v are from b/w image, h is from chosen color component by user.

            int length = _sourcePixels.Length;

            if (_tempPixels != null)
                _tempPixels = null;


            // Rebuilt at the length of the source buffer, matching the indices used by moveXY.
            _tempPixels = new int[length];

            for (int i = 0; i < length; i++)
            {
                int pixel = _sourcePixels[i];
                int a = ((pixel >> 24) & 0xff);
                int r = ((pixel >> 16) & 0xff);
                int g = ((pixel >> 8) & 0xff);
                int b = (pixel & 0xff);

                // Only s and v come from the pixel; h stays the chosen hue, so the pixel's
                // brightness and vividness are kept under the new hue.
                RGBtoSV(r, g, b, out s, out v);

                HSVtoRGB(h, s, v, out rr, out gg, out bb);

                // Channels stay within 0..255 because v is the largest source channel and every
                // output channel is at most v; e.g. hue 0 with pixel (100,50,50) gives v=100,
                // s=0.5, p=t=50, so (100,50,50).
                _tempPixels[i] = (a << 24) | ((int)rr << 16) | ((int)gg << 8) | (int)bb;

            }
        }

        private static void RGBtoSV(float r, float g, float b, out float s, out float v)
        {
            float min = Math.Min(r, Math.Min(g, b));
            float max = Math.Max(r, Math.Max(g, b));
            //Max = value
            v = max;

            if (max != 0)
            {
                s = (max - min) / max;
            }
            else
            {
                // r = g = b = 0 // s = 0, v is undefined
                s = 0;
                return;
            }
        }

        private static void HSVtoRGB(float h, float s, float v, out float r, out float g, out float b)
        {
            if (s == 0)
            {
                // achromatic (grey)
                r = g = b = v;
                return;
            }

            // Maps degrees to a sector index; e.g. 300 degrees gives i=5, which falls to the
            // default branch.
            h /= 60; // sector 0 to 5
            int i = (int)Math.Floor(h);
            float f = h - i; // fractional part of h
            float p = v * (1 - s);
            float q = v * (1 - s * f);
            float t = v * (1 - s * (1 - f));

            switch (i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;
                default:		// case 5:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }

        }

        /// <summary>
        /// min and max are truncated to ints, but h divides float channel differences by delta, so
        /// it keeps fractions; e.g. (255,128,0) gives 128/255 * 60, about 30.1 degrees.
        /// </summary>
        public static void RGBtoHSV(float r, float g, float b, out float h, out float s, out float v)
        {
            int min = (int)Math.Min(r, Math.Min(g, b));
            int max = (int)Math.Max(r, Math.Max(g, b));

            //Max = value
            v = max;

            int delta = max - min;

            if (max != 0)
            {
                s = delta / max;
            }
            else
            {
                // r = g = b = 0 // s = 0, v is undefined
                s = 0;
                h = -1;
                return;
            }

            if (r == max)
            {
                // between yellow & magenta
                h = (g - b) / delta;
            }
            else if (g == max)
            {
                // between cyan & yellow
                h = 2 + (b - r) / delta;
            }
            else
            {
                // between magenta & cyan
                h = 4 + (r - g) / delta;
            }

            // Convert h to degrees
            h *= 60;

            // Wraps negative hues from the red-max branch, e.g. (255,0,128) gives about -30.1,
            // which becomes 329.9.
            if (h < 0)
            {
                h += 360;
            }

        }

        private static int clamp(int a)
        {
            return a < 0 ? 0 : a > 255 ? 128 : a;
        }

        //Calculate coloring positions on drawing
        private static void moveXY(int x1, int y1, int x2, int y2)
        {

            // Orders the endpoints so x runs left to right, keeping each endpoint's own y with its
            // x.
            int px1 = x1 < x2 ? x1 : x2;
            int px2 = x1 > x2 ? x1 : x2;
            int py1 = x1 < x2 ? y1 : y2;
            int py2 = x1 < x2 ? y2 : y1;

            // one position a pixel along the longer side, so steep and vertical strokes are painted too
            int steps = Math.Max(px2 - px1, Math.Abs(py2 - py1));

            int imageRight = leftMargin + imgWidth;
            int imageBottom = topMargin + imgHeight;

            for (int step = 0; step < steps; step++)
            {
                // Integer interpolation; e.g. (0,0) to (10,4) has 10 steps, and step 5 lands on
                // (5,2); step never reaches steps, so the last endpoint is not painted, and equal
                // endpoints paint nothing.
                int x = px1 + (px2 - px1) * step / steps;
                int y = py1 + (py2 - py1) * step / steps;

                int imageY = y - topMargin;
                int imageX = x - leftMargin;

                // Skips stroke positions that fall outside the image's on-screen rectangle, edges
                // included.
                if (x < leftMargin + 1 || x > imageRight - 1 || y < topMargin + 1 || y > imageBottom - 1)
                    continue;

                // Scans a 2R by 2R square around the point; the distance test below trims it to a
                // circle, and R=0 scans nothing.
                for (int j = imageY - RADIUS_SIZE; j < imageY + RADIUS_SIZE; j++)
                {
                    for (int i = imageX - RADIUS_SIZE; i < imageX + RADIUS_SIZE; i++)
                    {
                        // Row 0 and column 0 are excluded as well as anything outside the image.
                        if (i <= 0 || i > imgWidth - 1 || j <= 0 || j > imgHeight - 1)
                            continue;

                        int length = (int)Math.Sqrt((i - imageX) * (i - imageX) + (j - imageY) * (j - imageY));

                        if (length >= RADIUS_SIZE)
                            continue;

                        int startIndex = j * imgWidth + i;

                        try
                        {
                            // In "COLOR" mode the brush copies temp pixels; any other mode
                            // restores the source pixels.
                            if(MODE.Equals("COLOR"))
                                _resultPixels[startIndex] = _tempPixels[startIndex];
                            else
                                _resultPixels[startIndex] = _sourcePixels[startIndex];

                        }
                        catch (Exception)
                        {
                            //swallow exception. 
                        }

                    }
                }
            }
        }
    }
}
