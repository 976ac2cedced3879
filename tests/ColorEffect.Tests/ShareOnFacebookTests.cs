using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Facebook;
using Microsoft.AspNetCore.Builder;
using Microsoft.Phone;
using Xunit;

namespace ColorEffect.Tests
{
    // Facebook is its stand-in (stubs/Facebook), started here on loopback; FACEBOOK_URL routes the app there.
    public class ShareOnFacebookTests : PhoneTest
    {
        /// <summary>
        /// Started once for the class on a free loopback port.
        /// </summary>
        private static readonly WebApplication Facebook = Server.Start("http://127.0.0.1:0");

        static ShareOnFacebookTests()
        {
            // This static constructor runs before any test's base constructor calls
            // PhoneHost.Program.Start. Start routes Facebook addresses only if FACEBOOK_URL is set
            // by then.
            Environment.SetEnvironmentVariable("FACEBOOK_URL", Facebook.Urls.First() + "/");
        }

        // Paints a 200 x 150 photo of (40, 120, 200) and opens the share page, which signs in.
        private void SignIn()
        {
            Phone("bar Gallery", Jpeg(200, 150, 0x2878C8), "drag ImageBoard 160,100 300,100", "bar Share");
        }

        // The upload answers on another thread.
        private string WaitFor(string text)
        {
            // Polls for up to 100 × 100 ms = 10 s. It returns the output either way, so the
            // caller's assert fails while showing what was printed.
            for (int i = 0; i < 100 && !Output.ToString().Contains(text); i++)
                Thread.Sleep(100);
            return Output.ToString();
        }

        [Fact]
        public void SharePostsThePaintingWithItsCaptionThenGoesBack()
        {
            SignIn();
            Assert.Equal(Visibility.Visible, Element<StackPanel>("SharePhotoPanel").Visibility);
            Assert.Same(App.ResultImage, Element<Image>("image1").Source);
            Phone("type textPhotoName My painted photo", "bar Upload");
            string shown = WaitFor("[toast]  Photo has been uploaded successfully.\n[page] /MainPage.xaml");
            Assert.Contains("[toast]  Photo has been uploaded successfully.\n[page] /MainPage.xaml", shown);
            Assert.Matches("\\[facebook\\] photo \\d+ \"My painted photo\" \\d+ bytes", shown);
            // Photos accumulates across tests, so the latest upload is the last entry.
            KeyValuePair<string, byte[]> photo = Server.Photos.Last();
            Assert.Equal("My painted photo", photo.Key);
            int[] pixels = PictureDecoder.DecodeJpeg(new MemoryStream(photo.Value)).Pixels;
            Assert.Equal(200 * 150, pixels.Length);
            AssertColor(0x686868, pixels[38 * 200 + 100]);
            AssertColor(0x2878C8, pixels[58 * 200 + 100]);
        }

        [Fact]
        public void UploadWantsACaptionOf256CharactersAtMost()
        {
            SignIn();
            // An empty caption and a 257-character caption both fail the check, so the count must
            // stay the same.
            int count = Server.Photos.Count;
            string shown = Phone("bar Upload", "type textPhotoName " + new string('a', 257), "bar Upload");
            Assert.Contains("[toast]  Please enter caption name for image.\n[toast]  Sorry, caption name is too large.", shown);
            Assert.Equal(count, Server.Photos.Count);
        }

        [Fact]
        public void UploadThatFacebookRefusesShowsTheErrorAndCanBeTriedAgain()
        {
            SignIn();
            Server.Tokens.Clear();
            Phone("type textPhotoName Refused", "bar Upload");
            Assert.Contains("[toast]  The remote server returned an error: (400) Bad Request.", WaitFor("(400)"));
            // After the failure the progress panel is hidden, the panel is back at full opacity
            // and Upload is offered again.
            Assert.Equal(Visibility.Collapsed, Element<StackPanel>("ProgressBarPanel").Visibility);
            Assert.Equal(1, Element<StackPanel>("SharePhotoPanel").Opacity);
            Assert.Contains("buttons: Upload;", Phone("bar"));
        }
    }
}
