/*
 * Drives MainPage through the shell's typed commands (PhoneTest.Phone), then checks the lines
 * printed to the console, such as [bar], [photo], [message] and [toast], and the state left in
 * page elements and App's statics. The line after a chooser or message box is its answer: a file
 * path from Jpeg picks that photo, an empty line backs out, and ok or cancel answers the message.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Microsoft.Phone;
using Xunit;

namespace ColorEffect.Tests
{
    public class MainPageTests : PhoneTest
    {
        // A 200 x 150 photo of (40, 120, 200): centred, its pixel (x, y) is touched at (x + 140, y + 62).
        private const int Blue = 0x2878C8;
        /// <summary>
        /// What the default effect makes of Blue, within AssertColor's 3 per channel.
        /// </summary>
        private const int Grey = 0x686868;
        /// <summary>
        /// In photo pixels this runs along row 38 from x = 20 to x = 160.
        /// </summary>
        private const string Stroke = "drag ImageBoard 160,100 300,100";

        /// <summary>
        /// Pixels are stored row by row, 200 to a row.
        /// </summary>
        private int Pixel(int x, int y)
        {
            return App.ResultImage.Pixels[y * 200 + x];
        }

        [Fact]
        public void StartClosesTheSplashAndShowsTheBar()
        {
            // The bar stays hidden behind the splash at first; the 2 s wait lets the splash close.
            string shown = Phone("bar", "wait 2000", "bar");
            Assert.Contains("[page] /MainPage.xaml\n[bar] hidden", shown.Replace("\r", ""));
            Assert.Contains("[bar] visible; buttons: Camera, Gallery; menu: Email (disabled), Share (disabled), Reset (disabled), Help, About", shown);
            // The splash popup is private, so it is read by reflection from the page on screen.
            Popup splash = (Popup)typeof(MainPage).GetField("splashPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Frame.Content);
            Assert.False(splash.IsOpen);
        }

        [Fact]
        public void CameraShowsTheScaledPhotoAndTheHint()
        {
            // 600 x 400 is scaled by 432 / 600 = 0.72, giving 432 x 288.
            string shown = Phone("bar Camera", Jpeg(600, 400, Blue), "bar");
            Assert.Contains("[photo] camera", shown);
            Assert.Contains("buttons: Camera, Gallery, Brush, Save; menu: Email, Share, Reset, Help, About", shown);
            BitmapSource photo = (BitmapSource)Element<Image>("image1").Source;
            Assert.Equal(432, photo.PixelWidth);
            Assert.Equal(288, photo.PixelHeight);
            Assert.Equal(Visibility.Visible, Element<TextBlock>("textBlockEffectHint").Visibility);
        }

        [Fact]
        public void GalleryBackingOutKeepsThePhotoAndTheHintShowsOnTheFirstOnly()
        {
            // Pick a photo, then open the gallery again and back out with an empty line.
            Phone("bar Gallery", Jpeg(200, 150, Blue), "bar Gallery", "");
            object first = Element<Image>("image1").Source;
            Phone("bar Gallery", Jpeg(200, 150, Blue));
            Assert.NotSame(first, Element<Image>("image1").Source);
            // The hint stays collapsed for photos after the first.
            Phone("bar Gallery", "");
            Assert.Equal(Visibility.Collapsed, Element<TextBlock>("textBlockEffectHint").Visibility);
        }

        [Fact]
        public void PhotosFromTheThresholdOnAreScaledTo432Wide()
        {
            // 431 x 579 is below both limits and is kept. 300 x 580 reaches height 580, so it is
            // scaled by 432 / 300 to 432 x 835. 432 x 100 is already 432 wide.
            string shown = Phone("bar Gallery", Jpeg(431, 579, Blue), "look image1", "bar Gallery", Jpeg(300, 580, Blue), "look image1",
                "bar Gallery", Jpeg(432, 100, Blue), "look image1");
            Assert.Contains("picture=431x579", shown);
            Assert.Contains("picture=432x835", shown);
            Assert.Contains("picture=432x100", shown);
        }

        [Fact]
        public void ReplacingAnUnsavedPaintingAsksFirst()
        {
            // Cancel leaves the painting in place, as the grey pixel below shows.
            string shown = Phone("bar Gallery", Jpeg(200, 150, Blue), Stroke, "bar Camera", "cancel");
            Assert.EndsWith("[message] Alert: Please save your photo before you take another one.", shown.Trim());
            AssertColor(Grey, Pixel(100, 38));
            // Answering ok goes on to the gallery; the substring checks that the photo was picked
            // after the last message.
            shown = Phone("bar Gallery", "ok", Jpeg(100, 100, Blue));
            Assert.Contains("[photo] gallery", shown.Substring(shown.LastIndexOf("[message]")));
            Assert.Equal(100, ((BitmapSource)Element<Image>("image1").Source).PixelWidth);
        }

        [Fact]
        public void BrushShowsThePanelAndHideHidesItWhenTheStoryboardCompletes()
        {
            string shown = Phone("bar Gallery", Jpeg(200, 150, Blue), "bar Brush", "bar");
            Assert.Contains("buttons: Camera, Gallery, Hide, Save", shown);
            Assert.Equal(Visibility.Visible, Element<StackPanel>("ColorEffectPanel").Visibility);
            Assert.Equal(Visibility.Collapsed, Element<UIElement>("adControl").Visibility);
            // The panel collapses only when the hide storyboard completes, hence the 500 ms wait.
            shown = Phone("bar Hide", "wait 500", "bar");
            Assert.Contains("buttons: Camera, Gallery, Brush, Save", shown);
            Assert.Equal(Visibility.Collapsed, Element<StackPanel>("ColorEffectPanel").Visibility);
            Assert.Equal(Visibility.Visible, Element<UIElement>("adControl").Visibility);
        }

        [Fact]
        public void BrushSizeResizesThePreviewAroundItsCentre()
        {
            FrameworkElement preview = Element<FrameworkElement>("ellipseColorBrush");
            // A slider value of 50 gives a brush size of 25, half the value. Left 25 = (100 − 50)
            // / 2, so the preview stays centred in 100 units.
            Phone("slide BrushSizeSlider 50");
            Assert.Equal(50, preview.Width);
            Assert.Equal(25, Canvas.GetLeft(preview));
            Assert.Equal(25, App.ColorBrushSize);
            Phone("slide BrushSizeSlider 20");
            Assert.Equal(20, preview.Height);
            Assert.Equal(40, Canvas.GetTop(preview));
            Assert.Equal(10, App.ColorBrushSize);
        }

        [Fact]
        public void PaintingGreysThePixelsWithinTheBrushAlongTheStroke()
        {
            // (100, 52) lies 14 below the stroke and is grey, while (100, 58) lies 20 below and
            // stays blue. (190, 38) lies 30 past the stroke's end and stays blue.
            Phone("bar Gallery", Jpeg(200, 150, Blue), Stroke);
            AssertColor(Grey, Pixel(100, 38));
            AssertColor(Grey, Pixel(100, 52));
            AssertColor(Blue, Pixel(100, 58));
            AssertColor(Blue, Pixel(190, 38));
            Assert.Same(App.ResultImage, Element<Image>("image1").Source);
            Assert.True(App.IsEffectApplied);
        }

        [Fact]
        public void PickedColourPaintsItsHueWithThePhotosSaturationAndValue()
        {
            // Blue (40, 120, 200) has value 200 and saturation 0.8; in red's hue that is (200, 40,
            // 40).
            Phone("bar Gallery", Jpeg(200, 150, Blue), "slide BrushColorSlider #FF0000", Stroke);
            AssertColor(0xC82828, Pixel(100, 38));
        }

        [Fact]
        public void DefaultPaintsThePhotoBackAndCustomPaintsAgain()
        {
            // This stroke covers x = 60 to 120 in Default mode, so (90, 38) returns to the photo
            // while (40, 38) keeps the first stroke's grey.
            Phone("bar Gallery", Jpeg(200, 150, Blue), Stroke, "tap ToggleColorEffect", "drag ImageBoard 200,100 260,100");
            Assert.Equal("Default", Element<ToggleButton>("ToggleColorEffect").Content);
            Assert.False(Element<Control>("BrushColorSlider").IsEnabled);
            AssertColor(Blue, Pixel(90, 38));
            AssertColor(Grey, Pixel(40, 38));
            // The toggle now shows "Default", so it is found by its text.
            Phone("tap Default", "drag ImageBoard 200,100 260,100");
            Assert.True(Element<Control>("BrushColorSlider").IsEnabled);
            AssertColor(Grey, Pixel(90, 38));
        }

        [Fact]
        public void ResetBringsBackThePhotoAsPicked()
        {
            Phone("bar Gallery", Jpeg(200, 150, Blue), Stroke, "bar Reset");
            Assert.Equal(App.DefaultImage.Pixels, App.ResultImage.Pixels);
            AssertColor(Blue, Pixel(100, 38));
            Assert.False(App.IsEffectApplied);
        }

        [Fact]
        public void SaveWritesThePaintingToTheAlbum()
        {
            // A fresh temporary album, named through PHONE_SAVED_PICTURES, so that Single finds
            // only this save.
            string album = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("PHONE_SAVED_PICTURES", album);
            string shown = Phone("bar Gallery", Jpeg(200, 150, Blue), Stroke, "bar Save");
            Assert.Contains("[toast]  Image has been saved to \"saved pictures\" album.", shown);
            string saved = Directory.GetFiles(album).Single();
            Assert.Matches(@"ColorEffect_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d-\w+\.jpg$", saved);
            Assert.Contains("[saved] " + saved, shown);
            using (FileStream file = File.OpenRead(saved))
            {
                // The file is decoded back to check that the painting itself was saved, not the
                // photo.
                WriteableBitmap picture = PictureDecoder.DecodeJpeg(file);
                Assert.Equal(150, picture.PixelHeight);
                AssertColor(Grey, picture.Pixels[38 * 200 + 100]);
                AssertColor(Blue, picture.Pixels[58 * 200 + 100]);
            }
        }

        [Fact]
        public void SaveEmailAndShareDoNothingBeforePainting()
        {
            // With nothing painted, no save, toast or composer output appears, and Share stays on
            // MainPage.
            string shown = Phone("bar Gallery", Jpeg(200, 150, Blue), "bar Save", "bar Email", "bar Share");
            Assert.DoesNotContain("[saved]", shown);
            Assert.DoesNotContain("[toast]", shown);
            Assert.DoesNotContain("[email]", shown);
            Assert.IsType<MainPage>(Frame.Content);
        }

        [Fact]
        public void EmailSavesThenOpensTheComposer()
        {
            // A fresh album, because Email saves first.
            Environment.SetEnvironmentVariable("PHONE_SAVED_PICTURES", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            string shown = Phone("bar Gallery", Jpeg(200, 150, Blue), Stroke, "bar Email");
            Assert.Matches("\\[saved\\] .*\n\\[toast\\]  Image has been saved to \"saved pictures\" album. Now you can attach it in email and send it to your friends.\n"
                + "\\[email\\] to=; subject=My latest picture.; body=Hey there, check out my latest picture.", shown.Replace("\r", ""));
        }

        [Fact]
        public void HelpOpensItsPageWhoseReviewButtonOpensTheMarketplace()
        {
            // Back returns from Help to MainPage.
            string shown = Phone("bar Help", "tap btnReview", "back");
            Assert.Contains("[page] /Help.xaml\n[marketplace] details of this app\n[page] /MainPage.xaml", shown.Replace("\r", ""));
            Assert.IsType<MainPage>(Frame.Content);
        }

        [Fact]
        public void AboutShowsTheMaker()
        {
            Assert.Contains("[about] Sample Studio Ltd.; twitter=; email=info@samplestudio.example; web=http://www.samplestudio.example/", Phone("bar About"));
        }

        [Fact]
        public void BuyNowOpensTheMarketplace()
        {
            // There is no element named "Buy now", so the tap finds the button by its text.
            Assert.Contains("[marketplace] details of this app", Phone("tap Buy now"));
        }
    }
}
