#pragma warning disable 1591

namespace NetworkSetting {
    public partial class CallLookUpRegistrationDialog : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.StackPanel LayoutRoot;
        
        internal System.Windows.Controls.TextBlock TextBlockTitle;
        
        internal System.Windows.Controls.TextBlock TextBlockNotes;
        
        internal System.Windows.Controls.Grid grdButtons;
        
        internal System.Windows.Controls.Button ButtonAccept;
        
        internal System.Windows.Controls.Button ButtonDecline;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/Controls/CallLookUpRegistrationDialog.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.StackPanel)(this.FindName("LayoutRoot")));
            this.TextBlockTitle = ((System.Windows.Controls.TextBlock)(this.FindName("TextBlockTitle")));
            this.TextBlockNotes = ((System.Windows.Controls.TextBlock)(this.FindName("TextBlockNotes")));
            this.grdButtons = ((System.Windows.Controls.Grid)(this.FindName("grdButtons")));
            this.ButtonAccept = ((System.Windows.Controls.Button)(this.FindName("ButtonAccept")));
            this.ButtonDecline = ((System.Windows.Controls.Button)(this.FindName("ButtonDecline")));
        }
    }
}

#pragma warning restore 1591
