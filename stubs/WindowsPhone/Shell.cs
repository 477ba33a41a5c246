// Stand-in for the phone's shell services (Microsoft.Phone.Shell, .Tasks, .UserData and the few
// Windows.* calls): the app bar, the system tray's progress indicator, tiles, the browser and
// launcher, the phone number chooser and the contacts, which come from the device file's
// "contact=Name;number" lines. Tiles, launches and choosers are shown on the shell's screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            Buttons = new List<object>();
            MenuItems = new List<object>();
            IsVisible = true;
            IsMenuEnabled = true;
        }

        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public double Opacity { get; set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { IsEnabled = true; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }
        public Uri IconUri { get; set; }
    }

    public class ProgressIndicator : DependencyObject
    {
        /// <summary>
        /// These are plain properties in this stub; the phone's ProgressIndicator backs them with
        /// dependency properties and also has a Value.
        /// </summary>
        public bool IsIndeterminate { get; set; }
        public bool IsVisible { get; set; }
        public string Text { get; set; }
    }

    public static partial class SystemTray
    {
        public static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);

        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty); }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator) { element.SetValue(ProgressIndicatorProperty, progressIndicator); }

        /// <summary>The current page's progress indicator.</summary>
        public static ProgressIndicator ProgressIndicator
        {
            get { DependencyObject page = PhoneApplicationFrame.Last.Content as DependencyObject; return page == null ? null : GetProgressIndicator(page); }
            set { DependencyObject page = PhoneApplicationFrame.Last.Content as DependencyObject; if (page != null) SetProgressIndicator(page, value); }
        }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
        internal virtual string Describe() { return "\"" + Title + "\""; }
    }

    public class FlipTileData : ShellTileData
    {
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackgroundImage { get; set; }
        public Uri SmallBackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
        internal override string Describe() { return base.Describe() + " back \"" + BackTitle + "\" \"" + BackContent + "\""; }
    }

    public class IconicTileData : ShellTileData
    {
        public Uri IconImage { get; set; }
        public Uri SmallIconImage { get; set; }
        public Color BackgroundColor { get; set; }
    }

    /// <summary>The app's tiles: its primary tile first, then those it pinned in this run.</summary>
    public class ShellTile
    {
        static readonly List<ShellTile> tiles = new List<ShellTile> { new ShellTile { NavigationUri = new Uri("/", UriKind.Relative) } };

        public Uri NavigationUri { get; private set; }
        internal ShellTileData Data { get; private set; }

        public static IEnumerable<ShellTile> ActiveTiles { get { return tiles.ToList(); } }

        public static void Create(Uri navigationUri, ShellTileData initialData) { Create(navigationUri, initialData, false); }

        /// <summary>
        /// supportsWideTile is ignored in this stub; on the phone it decides whether the tile may
        /// be shown wide.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData, bool supportsWideTile)
        {
            if (tiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString)) throw new InvalidOperationException("Tiles can only be created once");
            tiles.Add(new ShellTile { NavigationUri = navigationUri, Data = initialData });
            PhoneHost.Report("pinned tile " + navigationUri.OriginalString + " " + initialData.Describe());
            // The phone shows the new tile on Start: the app goes to the background.
            Deployment.Current.Dispatcher.BeginInvoke(PhoneHost.LeaveApp);
        }

        public void Update(ShellTileData data)
        {
            Data = data;
            PhoneHost.Report("tile " + NavigationUri.OriginalString + " updated " + data.Describe());
        }

        public void Delete()
        {
            tiles.Remove(this);
            PhoneHost.Report("tile " + NavigationUri.OriginalString + " deleted");
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
        public Exception Error { get; internal set; }
    }

    public class PhoneNumberResult : TaskEventArgs
    {
        public string PhoneNumber { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    /// <summary>Opens the phone's contact list; the shell's "choose NAME" answers it.</summary>
    public class PhoneNumberChooserTask
    {
        public event EventHandler<PhoneNumberResult> Completed;

        public void Show()
        {
            PhoneHost.OpenChooser("phone number", (name, number) =>
            {
                PhoneNumberResult result = new PhoneNumberResult { TaskResult = number == null ? TaskResult.Cancel : TaskResult.OK, PhoneNumber = number, DisplayName = name };
                if (Completed != null) Completed(this, result);
            });
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        /// <summary>
        /// The browser is not opened in this stub; the request only appears as a "phone:" line on
        /// the next screen.
        /// </summary>
        public void Show() { PhoneHost.Report("browser " + Uri); }
    }
}

namespace Microsoft.Phone.UserData
{
    public enum FilterKind { None, PinnedToStart, EmailAddress, PhoneNumber, DisplayName, Identifier }
    public enum PhoneNumberKind { Mobile, Home, Work, Company, Pager, HomeFax, WorkFax }

    public class ContactPhoneNumber
    {
        public string PhoneNumber { get; internal set; }
        public PhoneNumberKind Kind { get; internal set; }
    }

    public class Contact
    {
        public string DisplayName { get; internal set; }
        public IEnumerable<ContactPhoneNumber> PhoneNumbers { get; internal set; }
    }

    public class ContactsSearchEventArgs : EventArgs
    {
        public IEnumerable<Contact> Results { get; internal set; }
        public string Filter { get; internal set; }
        public FilterKind FilterKind { get; internal set; }
        public object State { get; internal set; }
    }

    public class Contacts
    {
        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        /// <summary>The phone's contacts from the device file: "contact=Name;number[;kind]".</summary>
        internal static List<Contact> All()
        {
            string path = Environment.GetEnvironmentVariable("PHONE_DEVICE_FILE");
            List<Contact> contacts = new List<Contact>();
            if (path == null || !File.Exists(path)) return contacts;
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.StartsWith("contact=")))
            {
                string[] fields = line.Substring("contact=".Length).Split(';');
                PhoneNumberKind kind = fields.Length > 2 ? (PhoneNumberKind)Enum.Parse(typeof(PhoneNumberKind), fields[2], true) : PhoneNumberKind.Mobile;
                contacts.Add(new Contact { DisplayName = fields[0], PhoneNumbers = new[] { new ContactPhoneNumber { PhoneNumber = fields[1], Kind = kind } } });
            }
            return contacts;
        }

        /// <summary>Finds contacts by name, or by number: the same digits, or the last seven alike.</summary>
        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            Func<string, string> digits = s => new string((s ?? "").Where(char.IsDigit).ToArray());
            string wanted = digits(filter);
            Func<string, bool> sameNumber = n =>
            {
                string d = digits(n);
                int tail = Math.Min(7, Math.Min(d.Length, wanted.Length));
                return d.Length > 0 && wanted.Length > 0 && d.Substring(d.Length - tail) == wanted.Substring(wanted.Length - tail);
            };
            // Only None, DisplayName and PhoneNumber filters match here; PinnedToStart,
            // EmailAddress and Identifier match no contact, unlike on the phone.
            IEnumerable<Contact> results = All().Where(c =>
                filterKind == FilterKind.None ||
                (filterKind == FilterKind.DisplayName && c.DisplayName.IndexOf(filter ?? "", StringComparison.OrdinalIgnoreCase) >= 0) ||
                (filterKind == FilterKind.PhoneNumber && c.PhoneNumbers.Any(p => sameNumber(p.PhoneNumber)))).ToList();
            ContactsSearchEventArgs e = new ContactsSearchEventArgs { Results = results, Filter = filter, FilterKind = filterKind, State = state };
            Deployment.Current.Dispatcher.BeginInvoke(() => { if (SearchCompleted != null) SearchCompleted(this, e); });
        }
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            // Nothing is launched in this stub, and the task always reports success, where the
            // phone returns whether a handler for the URI was started.
            Microsoft.Phone.PhoneHost.Report("launched " + uri);
            return Task.FromResult(true);
        }
    }
}

namespace Windows.System.Threading
{
    public delegate void TimerElapsedHandler(ThreadPoolTimer timer);

    /// <summary>A one-shot timer on a thread-pool thread.</summary>
    public sealed class ThreadPoolTimer
    {
        global::System.Threading.Timer timer;

        public static ThreadPoolTimer CreateTimer(TimerElapsedHandler handler, TimeSpan delay)
        {
            ThreadPoolTimer created = new ThreadPoolTimer();
            created.timer = new global::System.Threading.Timer(_ => handler(created), null, delay, global::System.Threading.Timeout.InfiniteTimeSpan);
            return created;
        }

        public void Cancel() { timer.Dispose(); }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings, kept for the run.</summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        static readonly IsolatedStorageSettings settings = new IsolatedStorageSettings();

        public static IsolatedStorageSettings ApplicationSettings { get { return settings; } }

        public bool Contains(string key) { return ContainsKey(key); }
        /// <summary>
        /// Save does nothing in this stub, so settings last only for the process; on the phone it
        /// writes them to isolated storage for later runs.
        /// </summary>
        public void Save() { }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
    }
}
