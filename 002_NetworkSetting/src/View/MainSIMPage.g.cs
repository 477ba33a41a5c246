#pragma warning disable 1591

namespace NetworkSetting {
    public partial class MainSIMPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel SIM1Item;
        
        internal System.Windows.Controls.TextBlock Sim1SubtitleText;
        
        internal System.Windows.Controls.TextBlock Sim1Info;
        
        internal System.Windows.Controls.StackPanel SIM2Item;
        
        internal System.Windows.Controls.TextBlock Sim2SubtitleText;
        
        internal System.Windows.Controls.TextBlock Sim2Info;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/MainSIMPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.SIM1Item = ((System.Windows.Controls.StackPanel)(this.FindName("SIM1Item")));
            this.Sim1SubtitleText = ((System.Windows.Controls.TextBlock)(this.FindName("Sim1SubtitleText")));
            this.Sim1Info = ((System.Windows.Controls.TextBlock)(this.FindName("Sim1Info")));
            this.SIM2Item = ((System.Windows.Controls.StackPanel)(this.FindName("SIM2Item")));
            this.Sim2SubtitleText = ((System.Windows.Controls.TextBlock)(this.FindName("Sim2SubtitleText")));
            this.Sim2Info = ((System.Windows.Controls.TextBlock)(this.FindName("Sim2Info")));
        }
    }
}

#pragma warning restore 1591
