#pragma warning disable 1591

namespace CareBattery {
    public partial class CareBatteryMainPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.Grid ContentPanel;
        
        internal System.Windows.Controls.TextBlock textBlock1;
        
        internal System.Windows.Controls.TextBlock CurrentVoltage;
        
        internal System.Windows.Controls.TextBlock textBlock2;
        
        internal System.Windows.Controls.TextBlock CurrentCurrent;
        
        internal System.Windows.Controls.TextBlock ChargeStaus;
        
        internal System.Windows.Controls.TextBlock ChargePercentage;
        
        internal System.Windows.Controls.Image ChargeImg;
        
        internal System.Windows.Controls.Image image1;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/CareBattery;component/CareBatteryMainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.textBlock1 = ((System.Windows.Controls.TextBlock)(this.FindName("textBlock1")));
            this.CurrentVoltage = ((System.Windows.Controls.TextBlock)(this.FindName("CurrentVoltage")));
            this.textBlock2 = ((System.Windows.Controls.TextBlock)(this.FindName("textBlock2")));
            this.CurrentCurrent = ((System.Windows.Controls.TextBlock)(this.FindName("CurrentCurrent")));
            this.ChargeStaus = ((System.Windows.Controls.TextBlock)(this.FindName("ChargeStaus")));
            this.ChargePercentage = ((System.Windows.Controls.TextBlock)(this.FindName("ChargePercentage")));
            this.ChargeImg = ((System.Windows.Controls.Image)(this.FindName("ChargeImg")));
            this.image1 = ((System.Windows.Controls.Image)(this.FindName("image1")));
        }
    }
}

#pragma warning restore 1591
