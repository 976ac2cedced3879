// Stand-in for Silverlight's System.Windows.Controls and Controls.Primitives: the controls the views
// hold, with the state and events that the pages use. Nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        /// <summary>
        /// The frame here never calls it, whereas the phone calls it on the page being left.
        /// </summary>
        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new List<UIElement>();
        }

        public List<UIElement> Children { get; private set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
        public static double GetLeft(UIElement element)
        {
            return element.CanvasLeft;
        }

        public static void SetLeft(UIElement element, double length)
        {
            element.CanvasLeft = length;
        }

        public static double GetTop(UIElement element)
        {
            return element.CanvasTop;
        }

        public static void SetTop(UIElement element, double length)
        {
            element.CanvasTop = length;
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            Text = "";
        }

        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public TextBox()
        {
            Text = "";
        }

        public string Text { get; set; }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class Button : System.Windows.Controls.Primitives.ButtonBase
    {
    }

    public class Slider : Control
    {
        private double value;

        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Value
        {
            get { return value; }
            // Not kept within Minimum and Maximum, unlike Silverlight's slider, which coerces
            // Value into that range.
            set
            {
                double old = this.value;
                this.value = value;
                if (old != value && ValueChanged != null)
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(old, value));
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void Tap()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                // Raised on every set, even with no change, and null raises Unchecked; Silverlight
                // raises these only on change, and Indeterminate for null.
                isChecked = value;
                RoutedEventHandler changed = value == true ? Checked : Unchecked;
                if (changed != null)
                    changed(this, new RoutedEventArgs());
            }
        }

        internal override void Tap()
        {
            IsChecked = IsChecked != true;
            base.Tap();
        }
    }

    public class Popup : FrameworkElement
    {
        public bool IsOpen { get; set; }
        public UIElement Child { get; set; }
    }
}
