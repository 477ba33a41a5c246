/*
 * Asks the user to accept or decline a reboot in a modal popup over a phone page, and reports the
 * answer through RebootAccepted or RebootDeclined. Show stores the page, title and notes, then
 * ShowPrompt hooks the page's back key, fills the texts and opens the popup with the page dimmed
 * and locked. Each answer path closes the popup first, then raises its event and writes an
 * analytics entry. The back key counts as a decline.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using NetworkSetting.Resources;
using System.ComponentModel;

namespace NetworkSetting
{
    public partial class RebootPrompt : UserControl
    {
        public event EventHandler RebootAccepted;
        public event EventHandler RebootDeclined;

        #region Variables

        private Popup _popup;

        public bool IsPopup
        {
            get;
            set;
        }


        private string title;
        private string content;
        /// <summary>
        /// Set only by Show, and the popup helpers and the back-key hookup use it, so Show must
        /// come first.
        /// </summary>
        private PhoneApplicationPage parentPage;



        #endregion

        public RebootPrompt()
        {
            InitializeComponent();
            LayoutRoot.FlowDirection = App.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            _popup = new Popup { Child = this };
        }

        public void Show(PhoneApplicationPage page, string title, string notes)
        {
            this.title = title;
            parentPage = page;
            content = notes;
            ShowPrompt();
        }

        private void ShowPrompt()
        {
            parentPage.BackKeyPress += new EventHandler<CancelEventArgs>(RootPageBackKeyPress);
            TextBlockTitle.Text = title;
            TextBlockNotes.Text = content;
            LayoutRoot.Background = (SolidColorBrush)Resources["PhoneChromeBrush"];
            Foreground = (SolidColorBrush)Resources["PhoneForegroundBrush"];
            ButtonAccept.Visibility = Visibility.Visible;
            ButtonDecline.Visibility = Visibility.Visible;
            ShowPopup();
        }

        private void ButtonDeclineTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HidePopup();
            emit(RebootDeclined);
            App.AnalyticsUserLog("Service update Reboot popup canceled");
        }

        private void ButtonAcceptTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Hiding first restores the page and unhooks the back key before the accept listeners
            // run.
            HidePopup();
            if (RebootAccepted != null)
            {
                RebootAccepted(this, new EventArgs());

            }
            App.AnalyticsUserLog("Service update Reboot popup accepted");
        }

        /// <summary>
        /// While the popup is open, the back key closes it, cancels the page's own back navigation
        /// and is reported as a decline, the same as the decline button.
        /// </summary>
        private void RootPageBackKeyPress(object sender, CancelEventArgs e)
        {
            if (_popup != null && _popup.IsOpen)
            {
                HidePopup();
                e.Cancel = true;
                emit(RebootDeclined);
                App.AnalyticsUserLog("Service update Reboot popup canceled");

            }
        }



        private void ShowPopup()
        {
            if (_popup != null)
            {
                // The page stays at 30% opacity and ignores taps, with its application bar hidden,
                // until HidePopup reverses each step.
                parentPage.IsHitTestVisible = false;
                parentPage.Opacity = 0.3;
                _popup.IsOpen = true;
                if (parentPage.ApplicationBar != null)
                    parentPage.ApplicationBar.IsVisible = false;
                IsPopup = true;
            }
        }

        private void HidePopup()
        {
            if (_popup != null)
            {
                parentPage.IsHitTestVisible = true;
                parentPage.Opacity = 1;
                // A new delegate for the same target and method equals the one added in
                // ShowPrompt, so this detaches it and repeated Show calls don't stack handlers.
                parentPage.BackKeyPress -= new EventHandler<CancelEventArgs>(RootPageBackKeyPress);
                _popup.IsOpen = false;
                if (parentPage.ApplicationBar != null)
                    parentPage.ApplicationBar.IsVisible = true;
                IsPopup = false;
            }
        }


        #region Event


        /// <summary>
        /// Raises the given event with this control as sender and empty arguments, and does nothing
        /// when no handler is attached.
        /// </summary>
        private void emit(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
