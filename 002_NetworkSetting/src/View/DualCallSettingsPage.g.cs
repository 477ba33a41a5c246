#pragma warning disable 1591

namespace NetworkSetting {
    public partial class DualCallSettingsPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.DataTemplate PickerItemTemplate;
        
        internal Microsoft.Phone.Shell.ProgressIndicator SystemTrayProgressBar;
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Shapes.Rectangle SystemTrayPlaceholder;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock PageHeader;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.ScrollViewer SV;
        
        internal System.Windows.Controls.Grid ContentPanel;
        
        internal Microsoft.Phone.Controls.ListPicker SDListPicker;
        
        internal System.Windows.Controls.Button ButtonRetry;
        
        internal System.Windows.Controls.Image Sim1ArrowDown;
        
        internal System.Windows.Controls.Image Sim1ArrowUp;
        
        internal System.Windows.Controls.StackPanel SIM1Items;
        
        internal System.Windows.Controls.TextBox PhoneNumber1;
        
        internal Microsoft.Phone.Controls.ListPicker PhoneNumber1Selection;
        
        internal System.Windows.Controls.StackPanel CallWaitingPanelSIM1;
        
        internal NetworkSetting.DualCallWaitingControl CallWaitingCtrlSIM1;
        
        internal System.Windows.Controls.StackPanel CallForwardingPanelSIM1;
        
        internal System.Windows.Controls.TextBlock CallForwardingHeaderSIM1;
        
        internal NetworkSetting.DualCallForwardingControl ForwardAllCallsCtrlSIM1;
        
        internal NetworkSetting.DualCallForwardingControl ForwardWhenNoAnswerCtrlSIM1;
        
        internal NetworkSetting.DualCallForwardingControl ForwardWhenBusyCtrlSIM1;
        
        internal NetworkSetting.DualCallForwardingControl ForwardWhenUnreachableCtrlSIM1;
        
        internal System.Windows.Controls.Image Sim2ArrowDown;
        
        internal System.Windows.Controls.Image Sim2ArrowUp;
        
        internal System.Windows.Controls.StackPanel SIM2Items;
        
        internal System.Windows.Controls.TextBox PhoneNumber2;
        
        internal Microsoft.Phone.Controls.ListPicker PhoneNumber2Selection;
        
        internal System.Windows.Controls.StackPanel CallWaitingPanelSIM2;
        
        internal NetworkSetting.DualCallWaitingControl CallWaitingCtrlSIM2;
        
        internal System.Windows.Controls.StackPanel CallForwardingPanelSIM2;
        
        internal System.Windows.Controls.TextBlock CallForwardingHeaderSIM2;
        
        internal NetworkSetting.DualCallForwardingControl ForwardAllCallsCtrlSIM2;
        
        internal NetworkSetting.DualCallForwardingControl ForwardWhenNoAnswerCtrlSIM2;
        
        internal NetworkSetting.DualCallForwardingControl ForwardWhenBusyCtrlSIM2;
        
        internal NetworkSetting.DualCallForwardingControl ForwardWhenUnreachableCtrlSIM2;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/DualCallSettingsPage.xaml", System.UriKind.Relative));
            this.PickerItemTemplate = ((System.Windows.DataTemplate)(this.FindName("PickerItemTemplate")));
            this.SystemTrayProgressBar = ((Microsoft.Phone.Shell.ProgressIndicator)(this.FindName("SystemTrayProgressBar")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.SystemTrayPlaceholder = ((System.Windows.Shapes.Rectangle)(this.FindName("SystemTrayPlaceholder")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.PageHeader = ((System.Windows.Controls.TextBlock)(this.FindName("PageHeader")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.SV = ((System.Windows.Controls.ScrollViewer)(this.FindName("SV")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.SDListPicker = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("SDListPicker")));
            this.ButtonRetry = ((System.Windows.Controls.Button)(this.FindName("ButtonRetry")));
            this.Sim1ArrowDown = ((System.Windows.Controls.Image)(this.FindName("Sim1ArrowDown")));
            this.Sim1ArrowUp = ((System.Windows.Controls.Image)(this.FindName("Sim1ArrowUp")));
            this.SIM1Items = ((System.Windows.Controls.StackPanel)(this.FindName("SIM1Items")));
            this.PhoneNumber1 = ((System.Windows.Controls.TextBox)(this.FindName("PhoneNumber1")));
            this.PhoneNumber1Selection = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("PhoneNumber1Selection")));
            this.CallWaitingPanelSIM1 = ((System.Windows.Controls.StackPanel)(this.FindName("CallWaitingPanelSIM1")));
            this.CallWaitingCtrlSIM1 = ((NetworkSetting.DualCallWaitingControl)(this.FindName("CallWaitingCtrlSIM1")));
            this.CallForwardingPanelSIM1 = ((System.Windows.Controls.StackPanel)(this.FindName("CallForwardingPanelSIM1")));
            this.CallForwardingHeaderSIM1 = ((System.Windows.Controls.TextBlock)(this.FindName("CallForwardingHeaderSIM1")));
            this.ForwardAllCallsCtrlSIM1 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardAllCallsCtrlSIM1")));
            this.ForwardWhenNoAnswerCtrlSIM1 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardWhenNoAnswerCtrlSIM1")));
            this.ForwardWhenBusyCtrlSIM1 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardWhenBusyCtrlSIM1")));
            this.ForwardWhenUnreachableCtrlSIM1 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardWhenUnreachableCtrlSIM1")));
            this.Sim2ArrowDown = ((System.Windows.Controls.Image)(this.FindName("Sim2ArrowDown")));
            this.Sim2ArrowUp = ((System.Windows.Controls.Image)(this.FindName("Sim2ArrowUp")));
            this.SIM2Items = ((System.Windows.Controls.StackPanel)(this.FindName("SIM2Items")));
            this.PhoneNumber2 = ((System.Windows.Controls.TextBox)(this.FindName("PhoneNumber2")));
            this.PhoneNumber2Selection = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("PhoneNumber2Selection")));
            this.CallWaitingPanelSIM2 = ((System.Windows.Controls.StackPanel)(this.FindName("CallWaitingPanelSIM2")));
            this.CallWaitingCtrlSIM2 = ((NetworkSetting.DualCallWaitingControl)(this.FindName("CallWaitingCtrlSIM2")));
            this.CallForwardingPanelSIM2 = ((System.Windows.Controls.StackPanel)(this.FindName("CallForwardingPanelSIM2")));
            this.CallForwardingHeaderSIM2 = ((System.Windows.Controls.TextBlock)(this.FindName("CallForwardingHeaderSIM2")));
            this.ForwardAllCallsCtrlSIM2 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardAllCallsCtrlSIM2")));
            this.ForwardWhenNoAnswerCtrlSIM2 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardWhenNoAnswerCtrlSIM2")));
            this.ForwardWhenBusyCtrlSIM2 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardWhenBusyCtrlSIM2")));
            this.ForwardWhenUnreachableCtrlSIM2 = ((NetworkSetting.DualCallForwardingControl)(this.FindName("ForwardWhenUnreachableCtrlSIM2")));
        }
    }
}

#pragma warning restore 1591
