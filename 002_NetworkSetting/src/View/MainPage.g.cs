#pragma warning disable 1591

namespace NetworkSetting {
    public partial class MainPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Shapes.Rectangle SystemTrayPlaceholder;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock PageHeader;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.StackPanel ContentPanel;
        
        internal Microsoft.Phone.Controls.ToggleSwitch Force3GSwitch;
        
        internal System.Windows.Controls.TextBlock CallSettingsHeader;
        
        internal System.Windows.Controls.Button CallSettingsButton;
        
        internal System.Windows.Controls.Button FemtoCellSearchButton;
        
        internal System.Windows.Controls.StackPanel SmsSettingPanel;
        
        internal System.Windows.Controls.TextBlock SmsEncodingHeader;
        
        internal Microsoft.Phone.Controls.ListPicker SMSEncodingListPicker;
        
        internal System.Windows.Controls.TextBlock SmsEncodingInfoText;
        
        internal System.Windows.Controls.StackPanel VoiceCallCounterPanel;
        
        internal System.Windows.Controls.TextBlock VoiceCallCounterHeader;
        
        internal System.Windows.Controls.TextBlock VoiceCallCounterInfoText;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.SystemTrayPlaceholder = ((System.Windows.Shapes.Rectangle)(this.FindName("SystemTrayPlaceholder")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.PageHeader = ((System.Windows.Controls.TextBlock)(this.FindName("PageHeader")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((System.Windows.Controls.StackPanel)(this.FindName("ContentPanel")));
            this.Force3GSwitch = ((Microsoft.Phone.Controls.ToggleSwitch)(this.FindName("Force3GSwitch")));
            this.CallSettingsHeader = ((System.Windows.Controls.TextBlock)(this.FindName("CallSettingsHeader")));
            this.CallSettingsButton = ((System.Windows.Controls.Button)(this.FindName("CallSettingsButton")));
            this.FemtoCellSearchButton = ((System.Windows.Controls.Button)(this.FindName("FemtoCellSearchButton")));
            this.SmsSettingPanel = ((System.Windows.Controls.StackPanel)(this.FindName("SmsSettingPanel")));
            this.SmsEncodingHeader = ((System.Windows.Controls.TextBlock)(this.FindName("SmsEncodingHeader")));
            this.SMSEncodingListPicker = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("SMSEncodingListPicker")));
            this.SmsEncodingInfoText = ((System.Windows.Controls.TextBlock)(this.FindName("SmsEncodingInfoText")));
            this.VoiceCallCounterPanel = ((System.Windows.Controls.StackPanel)(this.FindName("VoiceCallCounterPanel")));
            this.VoiceCallCounterHeader = ((System.Windows.Controls.TextBlock)(this.FindName("VoiceCallCounterHeader")));
            this.VoiceCallCounterInfoText = ((System.Windows.Controls.TextBlock)(this.FindName("VoiceCallCounterInfoText")));
        }
    }
}

#pragma warning restore 1591
