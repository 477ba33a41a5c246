using Microsoft.Phone.Shell;
using System;

namespace NetworkSetting.Utils
{
    /// <summary>
    /// Sets the visibility of progress bar in the system tray.
    /// </summary>
    public static class ProgressBarManager
    {
        /// <summary>
        /// Returns true only when an indicator exists and its visibility was set. False means
        /// nothing changed, including when no indicator is present.
        /// </summary>
        public static bool SetProgressBarVisibility(bool isVisible)
        {
            // This stays false if the set throws, so the caller can tell the indicator was not
            // updated.
            bool success = false;
            try
            {
                if (SystemTray.ProgressIndicator != null)
                {
                    SystemTray.ProgressIndicator.IsVisible = isVisible;
                    success = true;
                }
            }
            catch (InvalidOperationException)
            {
                // Operation can occur when user has removed the progress indicator from
                // system tray in the settings (enforced by an application)
            }
            return success;
        }

        /// <summary>
        /// This uses the same guard and exception handling as the visibility setter, but reports no
        /// result, so a missing indicator goes unnoticed.
        /// </summary>
        public static void SetProgressBarText(string ProgressBarText)
        {
            try
            {
                if (SystemTray.ProgressIndicator != null)
                {
                    SystemTray.ProgressIndicator.Text = ProgressBarText;
                }
            }
            catch (InvalidOperationException)
            {
                // Operation can occur when user has removed the progress indicator from
                // system tray in the settings (enforced by an application)
            }
        }
    }
}
