// Stand-in for the phone itself: starts an app from its App class, navigates its frame to the
// manifest's start page, runs the UI thread between typed commands and prints the screen after
// each.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    public static class PhoneHost
    {
        static TextWriter output;
        static bool closed;

        /// <summary>
        /// Runs the app that args[0] names (its assembly), with an optional launch URI in args[1],
        /// reading commands from input until the app ends. Returns the process's exit code.
        /// </summary>
        public static int Run(string[] args, TextReader input, TextWriter writer)
        {
            output = writer;
            if (args.Length == 0)
            {
                output.WriteLine("usage: PhoneShell <AppAssemblyName> [launch URI]");
                return 2;
            }
            Deployment.Start();
            try
            {
                Assembly assembly = Assembly.Load(args[0]);
                Type appType = assembly.GetTypes().First(t => typeof(Application).IsAssignableFrom(t));
                Dispatcher.Run(() => Activator.CreateInstance(appType));
                Dispatcher.Run(() => Service(s => s.RaiseLaunching()));
                Uri start = StartUri(assembly, args.Length > 1 ? args[1] : null);
                PhoneApplicationFrame.Last.Navigate(start);
                Settle();
                PrintScreen();
                string line;
                while (!closed && (line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "") continue;
                    output.WriteLine("> " + line);
                    Dispatcher.Run(() => Execute(line));
                    Settle();
                    PrintScreen();
                }
                if (!closed) Close();
                return 0;
            }
            catch (AppCrashException crash)
            {
                output.WriteLine("app crashed: " + crash.Message);
                return 1;
            }
        }

        static void Service(Action<PhoneApplicationService> raise)
        {
            foreach (PhoneApplicationService service in Application.Current.ApplicationLifetimeObjects.OfType<PhoneApplicationService>())
                raise(service);
        }

        /// <summary>The manifest's start page; a protocol launch goes through /Protocol as on the phone.</summary>
        static Uri StartUri(Assembly assembly, string launch)
        {
            if (launch != null && !launch.StartsWith("/"))
                return new Uri("/Protocol?encodedLaunchUri=" + Uri.EscapeDataString(launch), UriKind.Relative);
            if (launch != null) return new Uri(launch, UriKind.Relative);
            using (Stream stream = assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"))
            {
                XElement task = XDocument.Load(stream).Descendants().First(e => e.Name.LocalName == "DefaultTask");
                return new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative);
            }
        }

        /// <summary>Runs what the UI thread has queued, and raises Loaded once the root visual is shown.</summary>
        static void Settle()
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            dispatcher.RunPending();
            FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
            if (root != null && !root.IsLoaded)
            {
                Dispatcher.Run(root.RaiseLoaded);
                dispatcher.RunPending();
            }
        }

        static void Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait":
                    Deployment.Current.Dispatcher.Pump(int.Parse(argument));
                    break;
                case "back":
                    Back();
                    break;
                case "quit":
                    Close();
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }

        /// <summary>The hardware Back key: the page may cancel it; with no page behind, the app ends.</summary>
        static void Back()
        {
            PhoneApplicationFrame frame = PhoneApplicationFrame.Last;
            PhoneApplicationPage page = frame.Content as PhoneApplicationPage;
            CancelEventArgs e = new CancelEventArgs();
            if (page != null) page.RaiseBackKeyPress(e);
            if (e.Cancel) return;
            if (frame.CanGoBack) frame.GoBack();
            else
            {
                frame.LeaveApp();
                Close();
            }
        }

        static void Close()
        {
            Service(s => s.RaiseClosing());
            closed = true;
        }

        static void PrintScreen()
        {
            if (closed)
            {
                output.WriteLine("== app closed");
                output.Flush();
                return;
            }
            PhoneApplicationFrame frame = PhoneApplicationFrame.Last;
            output.WriteLine("== page " + (frame.CurrentSource == null ? "(none)" : frame.CurrentSource.OriginalString));
            if (frame.Content is UIElement) Print((UIElement)frame.Content);
            output.WriteLine("==");
            output.Flush();
        }

        static void Print(UIElement element)
        {
            if (element.Visibility != Visibility.Visible) return;
            string line = Describe(element);
            if (line != null) output.WriteLine(line);
            foreach (UIElement child in element.VisualChildren) Print(child);
        }

        /// <summary>One screen line for an element that shows something, else null.</summary>
        static string Describe(UIElement element)
        {
            string name = NamePath(element as FrameworkElement);
            name = name == null ? "" : "[" + name + "]";
            if (element is TextBlock) return "text" + name + " \"" + ((TextBlock)element).Text + "\"";
            if (element is Image)
            {
                BitmapImage source = ((Image)element).Source as BitmapImage;
                return "image" + name + " " + (source == null || source.UriSource == null ? "(none)" : source.UriSource.OriginalString);
            }
            return null;
        }

        /// <summary>The names that lead to an element: the user controls' names, then its own.</summary>
        static string NamePath(FrameworkElement element)
        {
            if (element == null || string.IsNullOrEmpty(element.Name)) return null;
            FrameworkElement owner = element.ScopeOwner;
            string outer = owner == null || owner is PhoneApplicationPage ? null : NamePath(owner);
            return outer == null ? element.Name : outer + "/" + element.Name;
        }
    }
}
