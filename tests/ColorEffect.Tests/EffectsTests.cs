/*
 * Checks Effects' colour filter and brush on one 10 x 10 picture. The constructor sets the static
 * brush size and mode, then loads the picture with InitColorEffect. Each test then reads the
 * pixels that ColorPixels returns for a stroke between two touch points.
 */
using System.Linq;
using Xunit;

namespace ColorEffect.Tests
{
    // A 10 x 10 picture of (100, 200, 50), centred: its pixel (x, y) is touched at (x + 235, y + 62).
    public class EffectsTests
    {
        private readonly int[] source = Enumerable.Repeat(unchecked((int)0xFF64C832), 100).ToArray();

        public EffectsTests()
        {
            App.ColorBrushSize = 2;
            Effects.MODE = "COLOR";
            Effects.InitColorEffect(source, 10, 10);
        }

        [Fact]
        public void FiltersAreGreyByItsWeightsThenThePickedHueWithTheSourcesSaturationAndValue()
        {
            // 0x99 is 153, which the weights 0.299, 0.587 and 0.114 give for (100, 200, 50); index
            // 55 is pixel (5, 5).
            Assert.Equal(unchecked((int)0xFF999999), Effects.ColorPixels(241, 67, 240, 67)[55]);
            Effects.setRGB(0, 0, 255);
            Effects.SetColorFilter();
            // (100, 200, 50) has value 200 and saturation 150 / 200 = 0.75, which in pure blue's
            // hue is (50, 50, 200).
            Assert.Equal(unchecked((int)0xFF3232C8), Effects.ColorPixels(241, 67, 240, 67)[55]);
        }

        [Fact]
        public void BrushPaintsWithinItsRadiusAndInsideThePicture()
        {
            // Each index is y * 10 + x, so this is the 3 x 3 block at columns and rows 4 to 6.
            Assert.Equal(new int[] { 44, 45, 46, 54, 55, 56, 64, 65, 66 }, Painted(Effects.ColorPixels(241, 67, 240, 67)));
            Effects.InitColorEffect(source, 10, 10);
            // The reload clears the last stroke; touches from x = 245 on fall outside the picture,
            // so only columns 8 and 9 change.
            Assert.Equal(new int[] { 48, 49, 58, 59, 68, 69 }, Painted(Effects.ColorPixels(250, 67, 244, 67)));
            Effects.InitColorEffect(source, 10, 10);
            Assert.Equal(new int[] { 34, 35, 36, 44, 45, 46, 54, 55, 56, 64, 65, 66, 74, 75, 76, 84, 85, 86 }, Painted(Effects.ColorPixels(240, 70, 240, 66)));
        }

        private int[] Painted(int[] result)
        {
            return Enumerable.Range(0, 100).Where(i => result[i] != source[i]).ToArray();
        }
    }
}
