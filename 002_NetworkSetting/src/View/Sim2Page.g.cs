#pragma warning disable 1591

namespace NetworkSetting {
    public partial class Sim2Page : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock NetworkTitleHeader;
        
        internal System.Windows.Controls.TextBlock SimTitle;
        
        internal System.Windows.Controls.StackPanel SIM2_info;
        
        internal System.Windows.Controls.TextBlock ProfLang;
        
        internal System.Windows.Controls.TextBlock InitLang;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/Sim2Page.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.NetworkTitleHeader = ((System.Windows.Controls.TextBlock)(this.FindName("NetworkTitleHeader")));
            this.SimTitle = ((System.Windows.Controls.TextBlock)(this.FindName("SimTitle")));
            this.SIM2_info = ((System.Windows.Controls.StackPanel)(this.FindName("SIM2_info")));
            this.ProfLang = ((System.Windows.Controls.TextBlock)(this.FindName("ProfLang")));
            this.InitLang = ((System.Windows.Controls.TextBlock)(this.FindName("InitLang")));
        }
    }
}

#pragma warning restore 1591
