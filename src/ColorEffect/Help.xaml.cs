/*
 * A help page whose button opens the marketplace details page through MarketplaceDetailTask, and
 * whose navigated-from handler calls the base handler and then goes back whenever the journal
 * allows it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;

namespace ColorEffect
{
    public partial class Help : PhoneApplicationPage
    {
        public Help()
        {
            InitializeComponent();
        }

        protected void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void btnReview_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceDetailTask.Show();
        }
    }
}
