#pragma warning disable 1591

namespace NetworkSetting {
    public partial class DualCallWaitingControl : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock CallWaitingHeader;
        
        internal Microsoft.Phone.Controls.ToggleSwitch CallWaitingSwitch;
        
        internal System.Windows.Controls.TextBlock CallWaitingStatus;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/Controls/DualCallWaitingControl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.CallWaitingHeader = ((System.Windows.Controls.TextBlock)(this.FindName("CallWaitingHeader")));
            this.CallWaitingSwitch = ((Microsoft.Phone.Controls.ToggleSwitch)(this.FindName("CallWaitingSwitch")));
            this.CallWaitingStatus = ((System.Windows.Controls.TextBlock)(this.FindName("CallWaitingStatus")));
        }
    }
}

#pragma warning restore 1591
