// Stand-in for the phone's application model (Microsoft.Phone): the frame and its pages, the
// application service with its lifetime events, the system tray and the device's properties.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public class PhoneApplicationFrame : Frame
    {
        /// <summary>The frame that the phone navigates to the start page: the last one created.</summary>
        internal static PhoneApplicationFrame Last;

        public PhoneApplicationFrame() { Last = this; }
    }

    public class PhoneApplicationPage : Page
    {
        public PhoneApplicationPage()
        {
            Orientation = PageOrientation.Portrait;
        }

        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        public IApplicationBar ApplicationBar { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void RaiseNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void RaiseNavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void RaiseNavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
        /// <summary>The Back key: the event's handlers, then the page's own override.</summary>
        internal void RaiseBackKeyPress(CancelEventArgs e)
        {
            if (BackKeyPress != null) BackKeyPress(this, e);
            OnBackKeyPress(e);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public sealed class LaunchingEventArgs : EventArgs { }
    public sealed class ClosingEventArgs : EventArgs { }
    public sealed class DeactivatedEventArgs : EventArgs { }

    /// <summary>The phone stand-in keeps the app's process while it is in the background, so its instance is always preserved.</summary>
    public sealed class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get { return true; } }
    }

    /// <summary>The app's lifetime object; the phone raises its events.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs()); }
        internal void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public static partial class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));

        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>The device's own properties; the stand-in phone reports none.</summary>
    public static class DeviceExtendedProperties
    {
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = null;
            return false;
        }
    }
}
