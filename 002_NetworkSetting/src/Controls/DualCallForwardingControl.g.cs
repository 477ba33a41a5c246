#pragma warning disable 1591

namespace NetworkSetting {
    public partial class DualCallForwardingControl : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.CheckBox EnableForwarding;
        
        internal System.Windows.Controls.TextBlock StatusInfoText;
        
        internal Microsoft.Phone.Controls.ListPicker ForwardingChoice;
        
        internal System.Windows.Controls.TextBox PhoneNumber;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/Controls/DualCallForwardingControl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.EnableForwarding = ((System.Windows.Controls.CheckBox)(this.FindName("EnableForwarding")));
            this.StatusInfoText = ((System.Windows.Controls.TextBlock)(this.FindName("StatusInfoText")));
            this.ForwardingChoice = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("ForwardingChoice")));
            this.PhoneNumber = ((System.Windows.Controls.TextBox)(this.FindName("PhoneNumber")));
        }
    }
}

#pragma warning restore 1591
