// Stand-in for Coding4Fun's phone controls: the toast and about prompts print what they would show
// (the toast then completes), and the colour slider holds the colour the user slides to.
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Coding4Fun.Phone.Controls
{
    public enum PopUpResult
    {
        Ok
    }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
    }

    public class ToastPrompt
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public double FontSize { get; set; }
        public event EventHandler<PopUpEventArgs<string, PopUpResult>> Completed;

        public void Show()
        {
            Console.WriteLine("[toast] " + Title + " " + Message.Replace("\n", ""));
            // Completed is raised at once, before Show returns, whereas Coding4Fun's toast raises
            // it only after the toast has been shown and hides.
            if (Completed != null)
                Completed(this, new PopUpEventArgs<string, PopUpResult>());
        }
    }

    public class AboutPrompt
    {
        public void Show(string authorName, string twitterName, string emailAddress, string websiteUrl)
        {
            Console.WriteLine("[about] " + authorName + "; twitter=" + twitterName + "; email=" + emailAddress + "; web=" + websiteUrl);
        }
    }

    public delegate void ColorChangedHandler(object sender, Color color);

    public class ColorSlider : Control
    {
        private Color color;

        public event ColorChangedHandler ColorChanged;

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                if (ColorChanged != null)
                    ColorChanged(this, value);
            }
        }
    }
}
