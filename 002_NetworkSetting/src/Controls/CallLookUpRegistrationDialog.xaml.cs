/*
 * Shows a modal accept/decline prompt over a Windows Phone page. Show stores the title, text and
 * page, then ShowPrompt hooks the page's back key, fills the text blocks and opens the popup that
 * wraps this control. While the prompt is open, the page is dimmed, cannot be tapped and hides its
 * application bar. HidePopup undoes each of these and unhooks the back key. A button tap hides the
 * prompt first, then raises the matching event and writes an analytics entry. The back key only
 * hides the prompt and raises neither event.
 */
namespace NetworkSetting
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Microsoft.Phone.Controls;
    using System.ComponentModel;

    public partial class CallLookUpRegistrationDialog : UserControl
    {
        //The external interface`s members
        public event EventHandler RegistrationDialogAccepted;
        public event EventHandler RegistrationDialogDeclined;
        /// <summary>
        /// Created once in the constructor with this control as its child, so the same instance can
        /// be shown again after hiding.
        /// </summary>
        private Popup _popup;
        private string title;
        private string content;
        private PhoneApplicationPage parentPage;

        /// <summary>
        /// Set true by ShowPopup and false by HidePopup.
        /// </summary>
        public bool IsPopup { get; set; }

        public CallLookUpRegistrationDialog()
        {
            this.InitializeComponent();

            // Layout direction is chosen once, at construction, from the app's right-to-left
            // setting.
            LayoutRoot.FlowDirection = App.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            this._popup = new Popup()
            {
                Child = this
            };
        }

        /// <summary>
        /// Must run before any tap or back-key handling, because parentPage is only assigned here
        /// and those paths use it.
        /// </summary>
        public void Show(PhoneApplicationPage page, string title, string notes)
        {
            this.title = title;
            this.parentPage = page;
            this.content = notes;
            ShowPrompt();
        }

        private void ShowPrompt()
        {
            // Register for the parent's back key since we want to close the dialog instead of the parent when it is shown.
            this.parentPage.BackKeyPress += new EventHandler<CancelEventArgs>(RootPageBackKeyPress);

            this.TextBlockTitle.Text = this.title;
            this.TextBlockNotes.Text = this.content;

            // Brushes are read from this control's resources each time the prompt is shown.
            this.LayoutRoot.Background = (SolidColorBrush)this.Resources["PhoneChromeBrush"];
            this.Foreground = (SolidColorBrush)this.Resources["PhoneForegroundBrush"];

            this.ButtonAccept.Visibility = Visibility.Visible;
            this.ButtonDecline.Visibility = Visibility.Visible;



            this.ShowPopup();
        }

        #region Dialog buttons

        private void ButtonDeclineTap(object sender, GestureEventArgs e)
        {
            this.HidePopup();

            emit(this.RegistrationDialogDeclined);
            App.AnalyticsUserLog("VALDARIX-Search-Retry popup canceled");
        }

        private void ButtonAcceptTap(object sender, GestureEventArgs e)
        {
            // Hiding before raising the event lets a handler find the page already restored.
            this.HidePopup();
            if (RegistrationDialogAccepted != null)
            {
                RegistrationDialogAccepted(this, new EventArgs());
            }

        
            App.AnalyticsUserLog("VALDARIX-Search-Retry popup accepted");
         
         
        }




        #endregion
        private void RootPageBackKeyPress(object sender, CancelEventArgs e)
        {
            if (this._popup != null && this._popup.IsOpen)
            {
                this.HidePopup();
                // Cancelling stops the page's own back navigation, so the key only closes the
                // dialog.
                e.Cancel = true;
            }
        }

        private void ShowPopup()
        {
            if (this._popup != null)
            {
                this.parentPage.IsHitTestVisible = false;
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
                this.parentPage.Opacity = 1f;
                // A new delegate still unhooks the one added in ShowPrompt, because delegate
                // equality compares target and method.
                this.parentPage.BackKeyPress -= new EventHandler<CancelEventArgs>(RootPageBackKeyPress);
                this._popup.IsOpen = false;
                if (this.parentPage.ApplicationBar != null)
                {
                    this.parentPage.ApplicationBar.IsVisible = true;
                }
                this.IsPopup = false;
            }
        }

        /// <summary>
        /// An event with no subscribers is null, hence the check before invoking.
        /// </summary>
        private void emit(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
