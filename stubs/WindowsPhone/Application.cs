// Stand-in for Silverlight's application object (System.Windows): the current app, its
// resources and root visual, its lifetime objects, and the loading of its embedded XAML.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        static Deployment current;

        public static Deployment Current { get { return current; } }
        public Dispatcher Dispatcher { get; private set; }

        /// <summary>Makes the calling thread the UI thread.</summary>
        internal static void Start()
        {
            current = new Deployment { Dispatcher = new Dispatcher(System.Threading.Thread.CurrentThread) };
            System.Threading.SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(current.Dispatcher));
        }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; }
        public UIElement RootVisual { get; set; }
        public List<object> ApplicationLifetimeObjects { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Ends the app at once; the phone raises no Closing.</summary>
        public void Terminate() { Microsoft.Phone.PhoneHost.Terminate(); }

        /// <summary>Asks the app whether it handles an exception that reached the UI thread's loop.</summary>
        internal bool HandleException(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, e);
            return e.Handled;
        }

        /// <summary>Fills the component from the XAML embedded at "/Assembly;component/path".</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.LoadComponent(component, ReadResource(resourceLocator));
        }

        /// <summary>The resource that a component URI (or a path in the app) names, or null when there is none.</summary>
        internal static Stream OpenResource(Uri uri)
        {
            string path = uri.OriginalString.TrimStart('/');
            int split = path.IndexOf(";component/", StringComparison.Ordinal);
            Assembly assembly = split < 0 ? Current.GetType().Assembly : Assembly.Load(path.Substring(0, split));
            return assembly.GetManifestResourceStream(split < 0 ? path : path.Substring(split + ";component/".Length));
        }

        /// <summary>The text of the resource that a component URI names.</summary>
        internal static string ReadResource(Uri uri)
        {
            Stream stream = OpenResource(uri);
            if (stream == null) throw new IOException("No resource " + uri.OriginalString);
            using (StreamReader reader = new StreamReader(stream)) return reader.ReadToEnd();
        }
    }
}
