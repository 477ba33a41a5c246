/*
 * Shows a modal dual-SIM prompt in a Popup over a given phone page. It lists two unreachable
 * call-forwarding numbers from the app view model and offers OK, Retry and a link to the cellular
 * settings screen. Show must be called first, because it stores the parent page that ShowPopup and
 * HidePopup dim, lock and restore. While the dialog is open, the page's back key closes it. Every
 * exit path goes through HidePopup, which restores the page and unhooks that handler before any
 * event is raised.
 */
namespace NetworkSetting
{
    using Microsoft.Phone.Controls;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public partial class SmartDualDialog : UserControl
    {
        private string title;
        /// <summary>
        /// Popup that hosts this control as its child; it is created once in the constructor and
        /// reopened on each Show.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _popup;
        private PhoneApplicationPage parentPage;

        public SmartDualDialog()
        {
            this.InitializeComponent();
            base.DataContext = App.gViewModel;
            // Mirrors the layout for right-to-left languages; the phone numbers get their own
            // direction mark in Show.
            this.LayoutRoot.FlowDirection = App.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            this._popup = new System.Windows.Controls.Primitives.Popup();
            this._popup.Child = this;
            this.InitializeLocalizedStrings();
        }

        private void InitializeLocalizedStrings()
        {
            //let's split string here:
            string UILinkFriendlyText = NetworkSetting.Resources.AppResources.NwwpNetworkUseOnly3GDialogInfoText;
            // The resource text must contain one literal {0} marker where the link sits; for
            // example, "Use only 3G {0} then retry" splits into "Use only 3G " and " then retry".
            // Without the marker only one part exists, and reading index 1 throws.
            string[] FriendlyTextSplitted = System.Text.RegularExpressions.Regex.Split(UILinkFriendlyText, @"\{0}");

            //do the assignment here:
            this.PreLinkText.Text = FriendlyTextSplitted[0];
            this.PostLinkText.Text = FriendlyTextSplitted[1];
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            LaunchCellularSettings();           
        }

        private async System.Threading.Tasks.Task LaunchCellularSettings()
        {
            // Closes the dialog and restores the page before handing over to the system cellular
            // settings screen.
            HidePopup();
            Uri uri = new Uri("ms-settings-cellular:");
            await Windows.System.Launcher.LaunchUriAsync(uri);
        }

        public void Show(PhoneApplicationPage page, string title)
        {
            this.title = title;
            this.parentPage = page;

            this.CFUNnum1.Text = App.gViewModel.CallSettingsPageData.CFUnreachableNumber1;
            this.CFUNnum2.Text = App.gViewModel.CallSettingsPageData.CFUnreachableNumber2;

            if (App.IsRightToLeft())
            {
                // U+200E is the left-to-right mark; putting it in front keeps a number such as
                // +123 reading left to right inside a right-to-left layout.
                string unicodeLTR = '\u200E'.ToString();
                CFUNnum1.Text = unicodeLTR + App.gViewModel.CallSettingsPageData.CFUnreachableNumber1;

                CFUNnum2.Text = unicodeLTR + App.gViewModel.CallSettingsPageData.CFUnreachableNumber2;
            }

            this.ShowPrompt();
        }

        public event EventHandler SmartDualDialogRetry;
        public event EventHandler SmartDualDialogOk;

        private void ShowPrompt()
        {
            // Subscribed here and removed in HidePopup, so the handler is attached only while the
            // dialog is shown.
            this.parentPage.BackKeyPress += new EventHandler<CancelEventArgs>(this.RootPageBackKeyPress);
            this.LayoutRoot.Background = (SolidColorBrush)base.Resources["PhoneChromeBrush"];
            base.Foreground = (SolidColorBrush)base.Resources["PhoneForegroundBrush"];
            this.ShowPopup();
        }

        private void ButtonOkTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Hides the dialog before raising the event, so subscribers find the page already
            // restored and interactive.
            this.HidePopup();
            if (this.SmartDualDialogOk != null)
            {
                this.SmartDualDialogOk(this, new EventArgs());
            }
        }

        private void ButtonRetryTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.HidePopup();
            if (this.SmartDualDialogRetry != null)
            {
                this.SmartDualDialogRetry(this, new EventArgs());
            }
        }

        private void RootPageBackKeyPress(object sender, CancelEventArgs e)
        {
            if ((this._popup != null) && this._popup.IsOpen)
            {
                this.HidePopup();
                // Cancelling stops the back key from leaving the page, so the press only closes
                // the dialog.
                e.Cancel = true;
            }
        }

        private void ShowPopup()
        {
            if (this._popup != null)
            {
                this.parentPage.IsHitTestVisible = false;
                // Dims and disables the page underneath so only the popup takes input; HidePopup
                // sets these back to true and 1.0.
                this.parentPage.Opacity = 0.3;
                this._popup.IsOpen = true;

                if (this.parentPage.ApplicationBar != null)
                {
                    this.parentPage.ApplicationBar.IsVisible = false;
                }

                this.IsPopup = true;                
            }
        }

        private void HidePopup()
        {
            if (this._popup != null)
            {
                this.parentPage.IsHitTestVisible = true;
                this.parentPage.Opacity = 1.0;
                // Removal works with a new delegate because delegates for the same method on the
                // same instance compare equal.
                this.parentPage.BackKeyPress -= new EventHandler<CancelEventArgs>(this.RootPageBackKeyPress);
                this._popup.IsOpen = false;

                if (this.parentPage.ApplicationBar != null)
                {
                    this.parentPage.ApplicationBar.IsVisible = true;
                }

                this.IsPopup = false;
            }
        }

        public bool IsPopup
        {
            get;
            set;
        }

        private void emit(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
