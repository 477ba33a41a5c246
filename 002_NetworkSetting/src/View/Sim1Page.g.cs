#pragma warning disable 1591

namespace NetworkSetting {
    public partial class Sim1Page : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock NetworkTitleHeader;
        
        internal System.Windows.Controls.TextBlock SimTitle;
        
        internal System.Windows.Controls.StackPanel SIM1_info;
        
        internal System.Windows.Controls.TextBlock ProfLang;
        
        internal System.Windows.Controls.TextBlock InitLang;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/Sim1Page.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.NetworkTitleHeader = ((System.Windows.Controls.TextBlock)(this.FindName("NetworkTitleHeader")));
            this.SimTitle = ((System.Windows.Controls.TextBlock)(this.FindName("SimTitle")));
            this.SIM1_info = ((System.Windows.Controls.StackPanel)(this.FindName("SIM1_info")));
            this.ProfLang = ((System.Windows.Controls.TextBlock)(this.FindName("ProfLang")));
            this.InitLang = ((System.Windows.Controls.TextBlock)(this.FindName("InitLang")));
        }
    }
}

#pragma warning restore 1591
