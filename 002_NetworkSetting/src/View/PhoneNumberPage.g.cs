#pragma warning disable 1591

namespace NetworkSetting {
    public partial class PhoneNumberPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.DataTemplate PickerItemTemplate;
        
        internal Microsoft.Phone.Shell.ProgressIndicator SystemTrayProgressBar;
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Shapes.Rectangle SystemTrayPlaceholder;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.Grid ContentPanel;
        
        internal System.Windows.Controls.TextBox PhoneNumber1;
        
        internal Microsoft.Phone.Controls.ListPicker PhoneNumber1Selection;
        
        internal System.Windows.Controls.TextBox PhoneNumber2;
        
        internal Microsoft.Phone.Controls.ListPicker PhoneNumber2Selection;
        
        internal System.Windows.Controls.Button PNSubmit;
        
        internal System.Windows.Controls.Button PNCancel;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/View/PhoneNumberPage.xaml", System.UriKind.Relative));
            this.PickerItemTemplate = ((System.Windows.DataTemplate)(this.FindName("PickerItemTemplate")));
            this.SystemTrayProgressBar = ((Microsoft.Phone.Shell.ProgressIndicator)(this.FindName("SystemTrayProgressBar")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.SystemTrayPlaceholder = ((System.Windows.Shapes.Rectangle)(this.FindName("SystemTrayPlaceholder")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.PhoneNumber1 = ((System.Windows.Controls.TextBox)(this.FindName("PhoneNumber1")));
            this.PhoneNumber1Selection = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("PhoneNumber1Selection")));
            this.PhoneNumber2 = ((System.Windows.Controls.TextBox)(this.FindName("PhoneNumber2")));
            this.PhoneNumber2Selection = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("PhoneNumber2Selection")));
            this.PNSubmit = ((System.Windows.Controls.Button)(this.FindName("PNSubmit")));
            this.PNCancel = ((System.Windows.Controls.Button)(this.FindName("PNCancel")));
        }
    }
}

#pragma warning restore 1591
