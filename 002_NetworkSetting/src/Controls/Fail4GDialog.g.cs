#pragma warning disable 1591

namespace NetworkSetting {
    public partial class Fail4GDialog : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.StackPanel LayoutRoot;
        
        internal System.Windows.Controls.TextBlock TextBlockTitle;
        
        internal System.Windows.Controls.RichTextBox RTBox;
        
        internal System.Windows.Documents.Paragraph Prg;
        
        internal System.Windows.Documents.Run PreLinkText;
        
        internal System.Windows.Documents.Hyperlink Link;
        
        internal System.Windows.Documents.Run PostLinkText;
        
        internal System.Windows.Controls.Grid grdButtons;
        
        internal System.Windows.Controls.Button ButtonOk;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/Controls/Fail4GDialog.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.StackPanel)(this.FindName("LayoutRoot")));
            this.TextBlockTitle = ((System.Windows.Controls.TextBlock)(this.FindName("TextBlockTitle")));
            this.RTBox = ((System.Windows.Controls.RichTextBox)(this.FindName("RTBox")));
            this.Prg = ((System.Windows.Documents.Paragraph)(this.FindName("Prg")));
            this.PreLinkText = ((System.Windows.Documents.Run)(this.FindName("PreLinkText")));
            this.Link = ((System.Windows.Documents.Hyperlink)(this.FindName("Link")));
            this.PostLinkText = ((System.Windows.Documents.Run)(this.FindName("PostLinkText")));
            this.grdButtons = ((System.Windows.Controls.Grid)(this.FindName("grdButtons")));
            this.ButtonOk = ((System.Windows.Controls.Button)(this.FindName("ButtonOk")));
        }
    }
}

#pragma warning restore 1591
