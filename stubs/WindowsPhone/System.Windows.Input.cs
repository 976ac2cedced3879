// Stand-in for Silverlight's System.Windows.Input and System.Windows.Navigation: touch events, whose
// positions are relative to the element touched, and the page navigation of the phone's frame.
using System;
using Microsoft.Phone.Controls;

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        internal MouseEventArgs(Point position)
        {
            this.position = position;
        }

        /// <summary>
        /// relativeTo is ignored and the touch's own point comes back, whereas Silverlight gives it
        /// in that element's coordinates.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return position;
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position) : base(position)
        {
        }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}
