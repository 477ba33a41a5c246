/*
 * Shows a modal popup over a phone page with a title, an OK button and an info text split around a
 * link to the cellular settings. Show stores the page and labels, then ShowPrompt hooks the page's
 * back key, fills the texts and opens the popup with the page dimmed and locked. The OK button,
 * the back key and the link all close it through HidePopup, which restores the page, unhooks the
 * back key and clears IsPopup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using NetworkSetting.Resources;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Windows.System;


namespace NetworkSetting
{
    public partial class Fail4GDialog : UserControl
    {

        #region Variables

        private Popup _popup;
        private string title;
        private string content;
        private string buttonLabel;
        /// <summary>
        /// Set only by Show, and ShowPopup and HidePopup both use it, so Show must run first.
        /// </summary>
        private PhoneApplicationPage parentPage;

        public bool IsPopup
        {
            get;
            set;
        }


        #endregion

        public Fail4GDialog()
        {
            InitializeComponent();
            LayoutRoot.FlowDirection = App.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            _popup = new Popup { Child = this };
            InitializeLocalizedStrings();
        }

        public void Show(PhoneApplicationPage page, string title , string button)
        {
            this.title = title;
            parentPage = page;
            buttonLabel =button;
            ShowPrompt();
        }

        private void ShowPrompt()
        {
            parentPage.BackKeyPress += new EventHandler<CancelEventArgs>(RootPageBackKeyPress);
            TextBlockTitle.Text = title;
            ButtonOk.Content = buttonLabel;
            LayoutRoot.Background = (SolidColorBrush)Resources["PhoneChromeBrush"];
            Foreground = (SolidColorBrush)Resources["PhoneForegroundBrush"];
            ButtonOk.Visibility = Visibility.Visible;
            ShowPopup();
        }

        private void InitializeLocalizedStrings()
        {
            // The pattern escapes the opening brace, so it splits on the literal marker {0}; a
            // text "A {0} B" gives "A " and " B". The resource text must contain the marker,
            // because the second piece is read.
            String[] strlist = Regex.Split(AppResources.NwwpNetworkUseOnly3GDialogInfoText, @"\{0}");
       
                 
            this.PreLinkText.Text = strlist[0];
            this.PostLinkText.Text = strlist[1];
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            LaunchCellularSettings();
        }

        private async System.Threading.Tasks.Task LaunchCellularSettings()
        {
            // The popup closes before the launch, so the page is already restored when the
            // settings app opens.
            HidePopup();
            Uri uri = new Uri("ms-settings-cellular:");
            await Windows.System.Launcher.LaunchUriAsync(uri);  
        }

        private void ButtonOkTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HidePopup();
        }

        private void RootPageBackKeyPress(object sender, CancelEventArgs e)
        {
            // Only an open popup takes the back key and cancels it; otherwise the page's back
            // navigation goes ahead.
            if (_popup != null && _popup.IsOpen)
            {
                HidePopup();
                e.Cancel = true;

            }
        }



        private void ShowPopup()
        {
            if (_popup != null)
            {
                // The page stays visible at 30% opacity but ignores taps, and its application bar
                // is hidden, until HidePopup undoes each of these steps.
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


    }
}
