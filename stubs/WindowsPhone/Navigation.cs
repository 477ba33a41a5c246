// Stand-in for Silverlight's page navigation (System.Windows.Navigation, the Frame): pages are
// built from their XAML's x:Class, kept on a back stack, and told of each navigation in the
// phone's order (Navigating, NavigatedFrom, Navigated, NavigatedTo, then Loaded).
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public abstract class UriMapperBase
    {
        public abstract Uri MapUri(Uri uri);
    }

    public sealed class JournalEntry
    {
        internal JournalEntry(Uri source, PhoneApplicationPage page) { Source = source; Page = page; }
        public Uri Source { get; private set; }
        internal PhoneApplicationPage Page { get; private set; }
        internal Uri ShownSource { get; set; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        readonly System.Windows.Controls.Frame frame;
        internal NavigationService(System.Windows.Controls.Frame frame) { this.frame = frame; }

        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }
        public JournalEntry RemoveBackEntry() { return frame.RemoveBackEntry(); }
    }
}

namespace System.Windows.Controls
{
    public class Frame : ContentControl
    {
        readonly List<JournalEntry> backStack = new List<JournalEntry>();
        readonly NavigationService service;

        public Frame() { service = new NavigationService(this); }

        public UriMapperBase UriMapper { get; set; }
        public Uri CurrentSource { get; private set; }
        /// <summary>The page's own URI, after the URI mapper: what the shell names the page by.</summary>
        internal Uri ShownSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack { get { return backStack.AsEnumerable().Reverse().ToList(); } }

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>Starts a navigation; like the phone's, it happens after the caller returns.</summary>
        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Go(source, NavigationMode.New, null));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No entry in the back stack");
            Dispatcher.BeginInvoke(() => { if (CanGoBack) Go(backStack[backStack.Count - 1].Source, NavigationMode.Back, backStack[backStack.Count - 1]); });
        }

        public JournalEntry RemoveBackEntry()
        {
            if (!CanGoBack) return null;
            JournalEntry entry = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return entry;
        }

        void Go(Uri uri, NavigationMode mode, JournalEntry entry)
        {
            PhoneApplicationPage from = Content as PhoneApplicationPage;
            NavigatingCancelEventArgs navigating = new NavigatingCancelEventArgs(uri, mode);
            if (Navigating != null) Navigating(this, navigating);
            if (from != null) from.RaiseNavigatingFrom(navigating);
            if (navigating.Cancel) return;

            Uri mapped = UriMapper != null && mode == NavigationMode.New ? UriMapper.MapUri(uri) : uri;
            PhoneApplicationPage to;
            try
            {
                to = entry != null ? entry.Page : CreatePage(mapped);
            }
            catch (Exception ex)
            {
                NavigationFailedEventArgs failed = new NavigationFailedEventArgs(uri, ex);
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (failed.Handled) return;
                throw;
            }
            if (entry != null) backStack.Remove(entry);

            NavigationEventArgs args = new NavigationEventArgs(to, mapped) { NavigationMode = mode };
            if (from != null)
            {
                from.RaiseNavigatedFrom(args);
                if (mode == NavigationMode.New) backStack.Add(new JournalEntry(CurrentSource, from) { ShownSource = ShownSource });
            }
            CurrentSource = uri;
            if (mode == NavigationMode.New) ShownSource = mapped;
            else if (entry != null) ShownSource = entry.ShownSource;
            to.NavigationService = service;
            if (mode == NavigationMode.New) to.NavigationContext = new NavigationContext(ParseQuery(mapped));
            Content = to;
            if (Navigated != null) Navigated(this, args);
            to.RaiseNavigatedTo(args);
        }

        /// <summary>The page whose XAML the URI names: its x:Class, built by its constructor.</summary>
        static PhoneApplicationPage CreatePage(Uri uri)
        {
            string path = uri.OriginalString.Split('?')[0];
            XElement root = XDocument.Parse(Application.ReadResource(new Uri(path, UriKind.Relative))).Root;
            string className = (string)root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            Type type = Application.Current.GetType().Assembly.GetType(className, true);
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        internal static IDictionary<string, string> ParseQuery(Uri uri)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            int start = uri.OriginalString.IndexOf('?');
            if (start < 0) return query;
            foreach (string pair in uri.OriginalString.Substring(start + 1).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) query[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return query;
        }

        /// <summary>
        /// The page is left for outside the app: New for Start, a chooser or a pinned tile (the page
        /// is returned to after), Back for the Back key where no page is behind (the app ends).
        /// </summary>
        internal void LeaveApp(NavigationMode mode)
        {
            PhoneApplicationPage from = Content as PhoneApplicationPage;
            if (from == null) return;
            Uri external = new Uri("app://external/");
            from.RaiseNavigatingFrom(new NavigatingCancelEventArgs(external, mode));
            from.RaiseNavigatedFrom(new NavigationEventArgs(null, external) { NavigationMode = mode });
        }

        /// <summary>The app comes back from outside to the page it left.</summary>
        internal void ReturnToApp()
        {
            PhoneApplicationPage to = Content as PhoneApplicationPage;
            if (to != null) to.RaiseNavigatedTo(new NavigationEventArgs(to, CurrentSource) { NavigationMode = NavigationMode.Back });
        }
    }
}
