// Stand-in for Microsoft's mobile ad control: it shows no ad.
using System.Windows.Controls;

namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : Control
    {
    }
}
