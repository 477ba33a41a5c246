using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace MarketplaceUpdateExample
{
    public partial class RebootPage : PhoneApplicationPage
    {
        public RebootPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Back is blocked for good, so the page can only be left by the device restarting.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            //Do not allow backFunction from RebootPage, Until the device is rebooted
            e.Cancel = true;
        }
    }
}
