#pragma warning disable 1591

namespace NetworkSetting {
    public partial class SmartDualDialog : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.StackPanel LayoutRoot;
        
        internal System.Windows.Controls.TextBlock FinalSDVerdict;
        
        internal System.Windows.Controls.TextBlock tryagain;
        
        internal System.Windows.Controls.Grid DialogContent;
        
        internal System.Windows.Controls.RichTextBox RTBox;
        
        internal System.Windows.Documents.Paragraph Prg;
        
        internal System.Windows.Documents.Run PreLinkText;
        
        internal System.Windows.Documents.Hyperlink Link;
        
        internal System.Windows.Documents.Run PostLinkText;
        
        internal System.Windows.Controls.TextBlock CWSIM1Status;
        
        internal System.Windows.Controls.TextBlock CFUnreachableSIM1Status;
        
        internal System.Windows.Controls.TextBlock CFUNnum1;
        
        internal System.Windows.Controls.TextBlock CWSIM2Status;
        
        internal System.Windows.Controls.TextBlock CFUnreachableSIM2Status;
        
        internal System.Windows.Controls.TextBlock CFUNnum2;
        
        internal System.Windows.Controls.Grid grdButtons;
        
        internal System.Windows.Controls.Button ButtonOk;
        
        internal System.Windows.Controls.Button ButtonRetry;
        
        internal System.Windows.Controls.Button ButtonOkSingle;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/Controls/SmartDualDialog.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.StackPanel)(this.FindName("LayoutRoot")));
            this.FinalSDVerdict = ((System.Windows.Controls.TextBlock)(this.FindName("FinalSDVerdict")));
            this.tryagain = ((System.Windows.Controls.TextBlock)(this.FindName("tryagain")));
            this.DialogContent = ((System.Windows.Controls.Grid)(this.FindName("DialogContent")));
            this.RTBox = ((System.Windows.Controls.RichTextBox)(this.FindName("RTBox")));
            this.Prg = ((System.Windows.Documents.Paragraph)(this.FindName("Prg")));
            this.PreLinkText = ((System.Windows.Documents.Run)(this.FindName("PreLinkText")));
            this.Link = ((System.Windows.Documents.Hyperlink)(this.FindName("Link")));
            this.PostLinkText = ((System.Windows.Documents.Run)(this.FindName("PostLinkText")));
            this.CWSIM1Status = ((System.Windows.Controls.TextBlock)(this.FindName("CWSIM1Status")));
            this.CFUnreachableSIM1Status = ((System.Windows.Controls.TextBlock)(this.FindName("CFUnreachableSIM1Status")));
            this.CFUNnum1 = ((System.Windows.Controls.TextBlock)(this.FindName("CFUNnum1")));
            this.CWSIM2Status = ((System.Windows.Controls.TextBlock)(this.FindName("CWSIM2Status")));
            this.CFUnreachableSIM2Status = ((System.Windows.Controls.TextBlock)(this.FindName("CFUnreachableSIM2Status")));
            this.CFUNnum2 = ((System.Windows.Controls.TextBlock)(this.FindName("CFUNnum2")));
            this.grdButtons = ((System.Windows.Controls.Grid)(this.FindName("grdButtons")));
            this.ButtonOk = ((System.Windows.Controls.Button)(this.FindName("ButtonOk")));
            this.ButtonRetry = ((System.Windows.Controls.Button)(this.FindName("ButtonRetry")));
            this.ButtonOkSingle = ((System.Windows.Controls.Button)(this.FindName("ButtonOkSingle")));
        }
    }
}

#pragma warning restore 1591
