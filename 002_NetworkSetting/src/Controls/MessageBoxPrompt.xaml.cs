using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Windows.Media;

namespace NetworkSetting
{
    public partial class MessageBoxPrompt 
    {
        /// <summary>
        /// True from the moment the popup opens until it is hidden again, whether it closed by a
        /// tap or by the back key.
        /// </summary>
        public bool IsPopup { get; set; }
        
        /// <summary>
        /// Fires after the popup has closed, both on an OK tap and on a back-key dismissal, so the
        /// caller treats the two the same way.
        /// </summary>
        public event EventHandler MessageBoxPromptOk;
        /// <summary>
        /// The Popup in which the control resides
        /// </summary>
        private Popup _popup;

        /// <summary>
        /// The title of the message
        /// </summary>
        private string title;

        /// <summary>
        /// The body of the message
        /// </summary>
        private string content;

        /// <summary>
        /// The label on the button used to dismiss the message
        /// </summary>
        private string buttonLabel;

        /// <summary>
        /// The page that owns the prompt
        /// </summary>
        private PhoneApplicationPage parentPage;

        /// <summary>
        /// Creates an instance of MessageBoxPrompt
        /// </summary>
        public MessageBoxPrompt()
        {
            InitializeComponent();
            // Right-to-left layout is applied only to LayoutRoot, which holds the title, notes and
            // buttons.
            LayoutRoot.FlowDirection = App.IsRightToLeft() ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            // Create a new popup and set the child to this
            this._popup = new Popup { Child = this };
        }

        /// <summary>
        /// Shows the prompt on the provided page
        /// </summary>
        /// <param name="page">The parent page</param>
        /// <param name="title">The title of the message</param>
        /// <param name="notes">The body of the message</param>
        /// <param name="button">A label for the button used to dismiss the message</param>
        public void Show(PhoneApplicationPage page, string title, string notes, string button)
        {
            this.title = title;
            this.parentPage = page;
            this.content = notes;
            this.buttonLabel = button;
            // Display the prompt
            this.ShowPrompt();
        }

        /// <summary>
        /// Shows the prompt
        /// </summary>
        private void ShowPrompt()
        {
            // Add an event handler for when the user clicks the back button
            this.parentPage.BackKeyPress += this.RootPageBackKeyPress;
            // Set the dependencyproperty values to the new content
            this.TextBlockTitle.Text = this.title;
            this.TextBlockNotes.Text = this.content;
            this.ButtonOk.Content = this.buttonLabel;

            // Theme brushes are read from Resources each time the prompt is shown, so the prompt
            // matches the phone's theme at that time.
            this.LayoutRoot.Background = (SolidColorBrush)this.Resources["PhoneChromeBrush"];
            Foreground = (SolidColorBrush)this.Resources["PhoneForegroundBrush"];
            this.ButtonOk.Visibility = System.Windows.Visibility.Visible;
            // Show the message
            this.ShowPopup();
        }
        
        /// <summary>
        /// Handles the tap event on the OK button
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event data</param>
        private void ButtonOkTap(object sender, GestureEventArgs e)
        {
            // Close the prompt
            this.HidePopup();
            // The handler runs after HidePopup, so the page has already been re-enabled when
            // subscribers react.
            if (this.MessageBoxPromptOk != null)
                this.MessageBoxPromptOk(this, new EventArgs());

        }

        /// <summary>
        /// An event handler to prevent the page from navigating back (its default behaviour) if the prompt is showing
        /// </summary>
        private void RootPageBackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Back key presses are ignored unless the popup is open; otherwise the page navigates
            // back as normal.
            if (this._popup != null && this._popup.IsOpen == true)
            {
                // Dismiss the message by hiding the popup
                this.HidePopup();
                // Cancelling keeps the page from navigating back. It is set after hiding, which is
                // fine because the flag is read only after this handler returns.
                e.Cancel = true;
                if (this.MessageBoxPromptOk != null)
                    this.MessageBoxPromptOk(this, new EventArgs());
            }
        }

        /// <summary>
        /// Shows the popup
        /// </summary>
        private void ShowPopup()
        {
            if (this._popup != null)
            {
                // Disable interaction with the current page while the prompt is showing
                this.parentPage.IsHitTestVisible = false;
                // Dims the page to 30% opacity so the prompt stands out; HidePopup puts it back to
                // 1.0.
                this.parentPage.Opacity = 0.3;

                // Open the popup to show the message
                this._popup.IsOpen = true;

                // Pages without an application bar are allowed; only an existing bar is hidden, so
                // it cannot take taps while the page is blocked.
                if (this.parentPage.ApplicationBar != null)
                {
                    this.parentPage.ApplicationBar.IsVisible = false;
                }

                this.IsPopup = true;

            }
        }

        /// <summary>
        /// Hides the popup
        /// </summary>
        private void HidePopup()
        {
            // Every page change made in ShowPopup is undone here. Calling Show again without
            // hiding first would subscribe the back-key handler twice, and one hide removes only
            // one of them.
            if (this._popup != null)
            {
                // Enable interaction with the current page while the prompt is hidden
                this.parentPage.IsHitTestVisible = true;
                this.parentPage.Opacity = 1.0;

                // Remove event handlers so they are not called on further navigations
                this.parentPage.BackKeyPress -= this.RootPageBackKeyPress;

                // Hide the popup
                this._popup.IsOpen = false;

                if (this.parentPage.ApplicationBar != null)
                {
                    this.parentPage.ApplicationBar.IsVisible = true;
                }

                this.IsPopup = false;
            }
        }


    }
}
