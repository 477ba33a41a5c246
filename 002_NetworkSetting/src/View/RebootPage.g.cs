#pragma warning disable 1591

namespace MarketplaceUpdateExample {
    public partial class RebootPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/RebootPage.xaml", System.UriKind.Relative));
        }
    }
}

#pragma warning restore 1591
