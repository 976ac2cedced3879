// Stand-in for the phone's shell. It does what the phone does to start ColorEffect (creates App, raises
// Launching, navigates the root frame to /MainPage.xaml), then takes the user's touches as commands typed
// on standard input, one a line, on the page on screen (README.md lists them), until the input ends or
// Back leaves the first page. When FACEBOOK_URL is set, Facebook's addresses are routed there.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Program : IWebRequestCreate
    {
        public static void Main()
        {
            PhoneApplicationFrame frame = Start();
            string command;
            while ((command = Console.ReadLine()) != null && Run(frame, command))
            {
            }
            PhoneApplicationService.Current.Close();
        }

        public static PhoneApplicationFrame Start()
        {
            if (Environment.GetEnvironmentVariable("FACEBOOK_URL") != null)
            {
                WebRequest.RegisterPrefix("https://graph.facebook.com/", new Program());
                WebRequest.RegisterPrefix("https://www.facebook.com/", new Program());
            }
            ColorEffect.App app = new ColorEffect.App();
            PhoneApplicationService.Current.Launch();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            return app.RootFrame;
        }

        // Runs one typed command; false when the app has ended.
        public static bool Run(PhoneApplicationFrame frame, string command)
        {
            PhoneApplicationPage page = (PhoneApplicationPage)frame.Content;
            string[] words = command.Split(new char[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] arguments = rest.Split(new char[] { ' ' }, 2);
            switch (words[0])
            {
                case "tap":
                    ((ButtonBase)Find(page, rest)).Tap();
                    break;
                case "bar":
                    ApplicationBar bar = page.ApplicationBar;
                    if (rest == "")
                        Console.WriteLine("[bar] " + (bar.IsVisible ? "visible" : "hidden") + "; buttons: " + List(bar.Buttons) + "; menu: " + List(bar.MenuItems));
                    foreach (ApplicationBarMenuItem item in bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).ToList())
                    {
                        if (item.Text == rest && item.IsEnabled)
                            item.Tap();
                    }
                    break;
                case "drag":
                    ((UIElement)Find(page, arguments[0])).Drag(arguments[1].Split(' ').Select(delegate(string point)
                    {
                        string[] xy = point.Split(',');
                        return new Point(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
                    }).ToArray());
                    break;
                case "slide":
                    object slider = Find(page, arguments[0]);
                    if (slider is ColorSlider)
                    {
                        int rgb = int.Parse(arguments[1].TrimStart('#'), NumberStyles.HexNumber);
                        ((ColorSlider)slider).Color = Color.FromArgb(255, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
                    }
                    else
                        ((Slider)slider).Value = double.Parse(arguments[1], CultureInfo.InvariantCulture);
                    ((UIElement)slider).CompleteManipulation();
                    break;
                case "type":
                    ((TextBox)Find(page, arguments[0])).Text = arguments.Length > 1 ? arguments[1] : "";
                    break;
                case "back":
                    if (!frame.CanGoBack)
                        return false;
                    frame.GoBack();
                    break;
                case "look":
                    Look(rest, Find(page, rest));
                    break;
                case "wait":
                    Thread.Sleep(int.Parse(rest));
                    break;
                default:
                    Console.WriteLine("[host] commands: tap, bar, drag, slide, type, back, look, wait");
                    break;
            }
            return true;
        }

        // The element with that x:Name, else the button showing that text.
        private static object Find(PhoneApplicationPage page, string name)
        {
            return page.FindName(name) ?? page.Elements.OfType<ContentControl>().First(delegate(ContentControl control) { return name.Equals(control.Content); });
        }

        private static string List(IList items)
        {
            return string.Join(", ", items.Cast<ApplicationBarMenuItem>().Select(delegate(ApplicationBarMenuItem item) { return item.Text + (item.IsEnabled ? "" : " (disabled)"); }));
        }

        private static void Look(string name, object element)
        {
            string shown = "[look] " + name + ": " + element.GetType().Name;
            foreach (string property in new string[] { "Visibility", "Text", "Content", "Value", "IsEnabled", "IsChecked" })
            {
                PropertyInfo info = element.GetType().GetProperty(property);
                if (info != null)
                    shown += " " + property + "=" + info.GetValue(element);
            }
            FrameworkElement framed = (FrameworkElement)element;
            shown += " size=" + framed.Width + "x" + framed.Height;
            if (element is Image && ((Image)element).Source is BitmapSource)
                shown += " picture=" + ((BitmapSource)((Image)element).Source).PixelWidth + "x" + ((BitmapSource)((Image)element).Source).PixelHeight;
            Console.WriteLine(shown);
        }

        // Routes Facebook's addresses to FACEBOOK_URL, path and query kept.
        public WebRequest Create(Uri uri)
        {
            return WebRequest.CreateHttp(new Uri(new Uri(Environment.GetEnvironmentVariable("FACEBOOK_URL")), uri.PathAndQuery));
        }
    }
}
