#pragma warning disable 1591

namespace NetworkSetting {
    public partial class CallSettingsPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal Microsoft.Phone.Shell.ProgressIndicator SystemTrayProgressBar;
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Shapes.Rectangle SystemTrayPlaceholder;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock PageHeader;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.ScrollViewer SV;
        
        internal System.Windows.Controls.Grid ContentPanel;
        
        internal System.Windows.Controls.StackPanel CallWaitingPanel;
        
        internal NetworkSetting.CallWaitingControl CallWaitingCtrl;
        
        internal System.Windows.Controls.StackPanel CallForwardingPanel;
        
        internal System.Windows.Controls.TextBlock CallForwardingHeader;
        
        internal NetworkSetting.CallForwardingControl ForwardAllCallsCtrl;
        
        internal NetworkSetting.CallForwardingControl ForwardWhenNoAnswerCtrl;
        
        internal NetworkSetting.CallForwardingControl ForwardWhenBusyCtrl;
        
        internal NetworkSetting.CallForwardingControl ForwardWhenUnreachableCtrl;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/CallSettingsPage.xaml", System.UriKind.Relative));
            this.SystemTrayProgressBar = ((Microsoft.Phone.Shell.ProgressIndicator)(this.FindName("SystemTrayProgressBar")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.SystemTrayPlaceholder = ((System.Windows.Shapes.Rectangle)(this.FindName("SystemTrayPlaceholder")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.PageHeader = ((System.Windows.Controls.TextBlock)(this.FindName("PageHeader")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.SV = ((System.Windows.Controls.ScrollViewer)(this.FindName("SV")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.CallWaitingPanel = ((System.Windows.Controls.StackPanel)(this.FindName("CallWaitingPanel")));
            this.CallWaitingCtrl = ((NetworkSetting.CallWaitingControl)(this.FindName("CallWaitingCtrl")));
            this.CallForwardingPanel = ((System.Windows.Controls.StackPanel)(this.FindName("CallForwardingPanel")));
            this.CallForwardingHeader = ((System.Windows.Controls.TextBlock)(this.FindName("CallForwardingHeader")));
            this.ForwardAllCallsCtrl = ((NetworkSetting.CallForwardingControl)(this.FindName("ForwardAllCallsCtrl")));
            this.ForwardWhenNoAnswerCtrl = ((NetworkSetting.CallForwardingControl)(this.FindName("ForwardWhenNoAnswerCtrl")));
            this.ForwardWhenBusyCtrl = ((NetworkSetting.CallForwardingControl)(this.FindName("ForwardWhenBusyCtrl")));
            this.ForwardWhenUnreachableCtrl = ((NetworkSetting.CallForwardingControl)(this.FindName("ForwardWhenUnreachableCtrl")));
        }
    }
}

#pragma warning restore 1591
