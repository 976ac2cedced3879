// Stand-in for the Windows Phone SDK (Microsoft.Phone and its Controls, Shell and Tasks namespaces).
// What the phone would show prints one tagged line on the console; what the user answers (a photo's
// path) is the next line read. The frame shows one page at a time and keeps the back stack.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using SkiaSharp;

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            using (SKCodec codec = SKCodec.Create(source))
            using (SKBitmap bitmap = SKBitmap.Decode(codec, codec.Info.WithColorType(SKColorType.Bgra8888).WithAlphaType(SKAlphaType.Premul)))
            {
                return WriteableBitmap.FromSkia(bitmap);
            }
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        internal Uri Source;

        public ApplicationBar ApplicationBar { get; set; }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        /// <summary>
        /// Never raised by this frame, unlike the phone's, which raises it when a navigation fails.
        /// </summary>
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        // Creates the page whose view is the given file (its x:Class) and shows it.
        public bool Navigate(Uri source)
        {
            Assembly assembly = Application.Current.GetType().Assembly;
            string name = (string)XamlLoader.Read(assembly, source.OriginalString).Attribute(XamlLoader.X + "Class");
            PhoneApplicationPage page = (PhoneApplicationPage)assembly.CreateInstance(name);
            page.Source = source;
            if (Content != null)
                backStack.Push((PhoneApplicationPage)Content);
            // The phone navigates asynchronously; here the page is shown, Navigated raised and
            // Loaded run before Navigate returns, and it returns true every time.
            Show(page);
            return true;
        }

        public void GoBack()
        {
            Show(backStack.Pop());
        }

        private void Show(PhoneApplicationPage page)
        {
            Content = page;
            page.NavigationService = new NavigationService(this);
            Console.WriteLine("[page] " + page.Source.OriginalString);
            if (Navigated != null)
                Navigated(this, new NavigationEventArgs(page.Source));
            page.OnLoaded();
        }
    }

    // Loads pages through WebRequest and follows redirects itself, so that it lands on the address
    // the last one gives, its fragment (#access_token=...) included.
    public class WebBrowser : Control
    {
        public event LoadCompletedEventHandler LoadCompleted;

        public void Navigate(Uri uri)
        {
            // The phone's browser loads asynchronously and renders the page; this one fetches each
            // address synchronously, ignores the bodies, raises LoadCompleted before returning,
            // and on a WebException only prints a line, raising no failure event.
            try
            {
                string location = uri.OriginalString;
                while (location != null)
                {
                    uri = new Uri(location);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.AllowAutoRedirect = false;
                    using (WebResponse response = request.GetResponse())
                    {
                        location = response.Headers["Location"];
                    }
                }
                if (LoadCompleted != null)
                    LoadCompleted(this, new NavigationEventArgs(uri));
            }
            catch (WebException e)
            {
                Console.WriteLine("[browser] " + uri + " " + e.Message);
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        /// <summary>
        /// IsVisible and IsMenuEnabled start false here, while the phone's application bar starts
        /// with both true.
        /// </summary>
        public ApplicationBar()
        {
            Buttons = new ArrayList();
            MenuItems = new ArrayList();
        }

        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }

        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        internal void Tap()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    // Its icon is not drawn.
    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton(Uri iconUri)
        {
        }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void Launch()
        {
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public class PhotoResult : EventArgs
    {
        public TaskResult TaskResult { get; private set; }
        public Stream ChosenPhoto { get; private set; }

        // The user takes or picks the JPEG at the path typed; an empty line backs out.
        internal static PhotoResult Ask(string source)
        {
            Console.WriteLine("[photo] " + source);
            string path = Console.ReadLine();
            PhotoResult result = new PhotoResult();
            result.TaskResult = string.IsNullOrEmpty(path) ? TaskResult.Cancel : TaskResult.OK;
            if (result.TaskResult == TaskResult.OK)
                result.ChosenPhoto = File.OpenRead(path);
            return result;
        }
    }

    public class CameraCaptureTask
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            // On the phone the app is left while the camera shows and Completed comes later; here
            // Show waits for a console line and raises Completed before it returns.
            PhotoResult result = PhotoResult.Ask("camera");
            if (Completed != null)
                Completed(this, result);
        }
    }

    public class PhotoChooserTask
    {
        public bool ShowCamera { get; set; }
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            PhotoResult result = PhotoResult.Ask("gallery");
            if (Completed != null)
                Completed(this, result);
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("[email] to=" + To + "; subject=" + Subject + "; body=" + Body);
        }
    }

    public class MarketplaceDetailTask
    {
        public void Show()
        {
            Console.WriteLine("[marketplace] details of this app");
        }
    }
}
