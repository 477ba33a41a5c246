using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Windows.Media;


namespace NetworkSetting
{
    public partial class MessageBoxQuery
    {
        /// <summary>
        /// Raised after the popup has closed, and only from the Cancel button. Dismissing with the
        /// back key raises neither event.
        /// </summary>
        public event EventHandler MessageBoxQueryCancled;
        public event EventHandler MessageBoxQueryRetry;

        /// <summary>
        /// True while the query is showing; hiding it by any route, including the back key, sets it
        /// back to false.
        /// </summary>
        public bool IsPopup { get; set; }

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
        /// The page that owns the prompt
        /// </summary>
        private PhoneApplicationPage parentPage;

        /// <summary>
        /// Creates an instance of MessageBoxQuery
        /// </summary>
        public MessageBoxQuery()
        {
            InitializeComponent();
            // Flow direction is set once, when the control is built, and is not checked again on
            // later shows.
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
        public void Show(PhoneApplicationPage page, string title, string notes)
        {
            this.title = title;
            this.parentPage = page;
            this.content = notes;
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

            this.LayoutRoot.Background = (SolidColorBrush)this.Resources["PhoneChromeBrush"];
            Foreground = (SolidColorBrush)this.Resources["PhoneForegroundBrush"];
            this.ButtonRetry.Visibility = System.Windows.Visibility.Visible;
            this.ButtonCancle.Visibility = System.Windows.Visibility.Visible;
            // Show the message
            this.ShowPopup();
        }

        
        
        /// <summary>
        /// Handles the tap event on the Cancel button
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event data</param>
        private void ButtonCancleTap(object sender, GestureEventArgs e)
        {
            // Close the prompt
            this.HidePopup();
            // Subscribers run before the analytics entry is logged, so an exception in a handler
            // skips the log.
            emit(MessageBoxQueryCancled);
            App.AnalyticsUserLog("Telco-Search-Retry popup canceled");
        }

        /// <summary>
        /// Handles the tap event on the Retry button
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event data</param>
        private void ButtonRetryTap(object sender, GestureEventArgs e)
        {
            // Close the prompt
            this.HidePopup();
            // Retry checks for null here instead of using emit, but the outcome is the same; the
            // handler receives new EventArgs rather than EventArgs.Empty.
            if (MessageBoxQueryRetry != null)
            {
                MessageBoxQueryRetry(this, new EventArgs());
            }
            // The analytics text must match the cancel text's pattern exactly for the two outcomes
            // to group together in reports.
            App.AnalyticsUserLog("Telco-Search-Retry popup accepted");
        }
        
        /// <summary>
        /// An event handler to prevent the page from navigating back (its default behaviour) if the prompt is showing
        /// </summary>
        private void RootPageBackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Back while the query is open closes it without raising Retry or Cancel and without
            // logging to analytics.
            if (this._popup != null && this._popup.IsOpen == true)
            {
                // Dismiss the message by hiding the popup
                this.HidePopup();
                e.Cancel = true;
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
                // Dims the page to 30% opacity and blocks hit testing until HidePopup restores
                // both.
                this.parentPage.Opacity = 0.3;

                // Open the popup to show the message
                this._popup.IsOpen = true;

                // Only an application bar that exists is hidden; a null bar is skipped.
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
            // This reverses everything ShowPopup did, including removing the back-key handler, so
            // later back presses navigate normally.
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


        #region Event

        /// <summary>
        /// Raises a parameterless event only when it has subscribers; an event with no subscribers
        /// is null, and invoking it would throw.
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
