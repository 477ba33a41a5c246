#pragma warning disable 1591

namespace NetworkSetting {
    public partial class MessageBoxQuery : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.StackPanel LayoutRoot;
        
        internal System.Windows.Controls.TextBlock TextBlockTitle;
        
        internal System.Windows.Controls.TextBlock TextBlockNotes;
        
        internal System.Windows.Controls.Grid grdButtons;
        
        internal System.Windows.Controls.Button ButtonRetry;
        
        internal System.Windows.Controls.Button ButtonCancle;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/Controls/MessageBoxQuery.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.StackPanel)(this.FindName("LayoutRoot")));
            this.TextBlockTitle = ((System.Windows.Controls.TextBlock)(this.FindName("TextBlockTitle")));
            this.TextBlockNotes = ((System.Windows.Controls.TextBlock)(this.FindName("TextBlockNotes")));
            this.grdButtons = ((System.Windows.Controls.Grid)(this.FindName("grdButtons")));
            this.ButtonRetry = ((System.Windows.Controls.Button)(this.FindName("ButtonRetry")));
            this.ButtonCancle = ((System.Windows.Controls.Button)(this.FindName("ButtonCancle")));
        }
    }
}

#pragma warning restore 1591
