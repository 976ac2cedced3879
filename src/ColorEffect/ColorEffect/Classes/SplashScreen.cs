/*
 * WPF user control that swaps its logo image for a splash image when displaySplash is called.
 */
using System.Windows;
using System.Windows.Controls;

namespace ColorEffect
{
    public partial class SplashScreen : UserControl
    {
        public SplashScreen()
        {
            InitializeComponent();
        }

        public void displaySplash()
        {
            // Collapsed, unlike Hidden, also frees the logo's layout space.
            logoImage.Visibility = Visibility.Collapsed;
            splashImage.Visibility = Visibility.Visible;
        }
    }
}
