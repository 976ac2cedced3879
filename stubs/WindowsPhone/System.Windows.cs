// Stand-in for Silverlight for Windows Phone's System.Windows, with its Interop and Threading parts:
// the application, the element base classes, the message box (asked on the console) and the dispatcher,
// which has no UI thread to go to and runs what it is given at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new ArrayList();
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; private set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public UIElement RootVisual { get; set; }
        /// <summary>
        /// Never raised by this stub, so an exception from a handler reaches whoever raised the
        /// event instead of reaching this event as on the phone.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        // "/Assembly;component/Path.xaml": the view embedded in the component's assembly under Path.xaml.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            XamlLoader.Load(component, XamlLoader.Read(component.GetType().Assembly, path.Substring(path.IndexOf("component/") + 10)));
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class Deployment : DependencyObject
    {
        private static readonly Deployment current = new Deployment();

        public static Deployment Current
        {
            get { return current; }
        }
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            // A new Dispatcher on each call, whereas in Silverlight an object keeps the dispatcher
            // of the UI thread it belongs to.
            get { return new Dispatcher(); }
        }
    }

    public class UIElement : DependencyObject
    {
        internal double CanvasLeft;
        internal double CanvasTop;

        public UIElement()
        {
            Opacity = 1;
        }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }
        public event MouseEventHandler MouseMove;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        // A finger put down at the first point, moved through the others and lifted at the last.
        internal void Drag(Point[] points)
        {
            if (MouseLeftButtonDown != null)
                MouseLeftButtonDown(this, new MouseButtonEventArgs(points[0]));
            for (int i = 1; i < points.Length; i++)
            {
                if (MouseMove != null)
                    MouseMove(this, new MouseEventArgs(points[i]));
            }
            if (MouseLeftButtonUp != null)
                MouseLeftButtonUp(this, new MouseButtonEventArgs(points[points.Length - 1]));
        }

        internal void CompleteManipulation()
        {
            if (ManipulationCompleted != null)
                ManipulationCompleted(this, new ManipulationCompletedEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        // The view's namescope (x:Name) and every element its view made, kept on the view's root.
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        internal readonly List<object> Elements = new List<object>();

        public FrameworkElement()
        {
            Width = Height = double.NaN;
            Resources = new ResourceDictionary();
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public ResourceDictionary Resources { get; private set; }
        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            object element;
            Names.TryGetValue(name, out element);
            return element;
        }

        internal void OnLoaded()
        {
            if (Loaded != null)
                Loaded(this, new RoutedEventArgs());
        }
    }

    // Keys not set here are the phone theme's; PhoneAccentColor is the phone's blue accent.
    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                if (!TryGetValue(key, out value) && "PhoneAccentColor".Equals(key))
                    value = Color.FromArgb(255, 27, 161, 226);
                return value;
            }
            set { base[key] = value; }
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[message] " + caption + ": " + messageBoxText);
            // With OK no line is read and OK comes back; with OKCancel only the typed line ok
            // gives OK, and any other line or the end of input gives Cancel.
            if (button == MessageBoxButton.OK || Console.ReadLine() == "ok")
                return MessageBoxResult.OK;
            return MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public void BeginInvoke(Action a)
        {
            // The action runs on the caller's thread, so one begun from a Storyboard's Completed
            // handler runs on a thread-pool thread.
            a();
        }
    }
}
