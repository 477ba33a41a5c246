// Stand-in for the phone itself: starts an app from its App class, navigates its frame to the
// manifest's start page, runs the UI thread between typed commands and prints the screen after
// each.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;

namespace Microsoft.Phone
{
    public static class PhoneHost
    {
        static TextWriter output;
        static bool closed;
        static readonly List<string> reports = new List<string>();
        static string chooser;
        static Action<string, string> chooserAnswer;

        /// <summary>Notes what the app asked of the phone (a launch, a tile, a toast); the next screen shows it.</summary>
        public static void Report(string request)
        {
            lock (reports) reports.Add(request);
        }

        /// <summary>A chooser takes the app's place until "choose NAME" answers it.</summary>
        internal static void OpenChooser(string kind, Action<string, string> answer)
        {
            chooser = kind;
            chooserAnswer = answer;
            LeaveApp();
        }

        /// <summary>The app goes to the background: its page is navigated from, then Deactivated, unless the page ended the app.</summary>
        internal static void LeaveApp()
        {
            PhoneApplicationFrame.Last.LeaveApp(System.Windows.Navigation.NavigationMode.New);
            if (!closed) Service(s => s.RaiseDeactivated());
        }

        internal static void Terminate()
        {
            closed = true;
        }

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
                Console.Error.WriteLine(crash.InnerException);
                output.Flush();
                return 1;
            }
        }

        static void Service(Action<PhoneApplicationService> raise)
        {
            foreach (PhoneApplicationService service in Application.Current.ApplicationLifetimeObjects.OfType<PhoneApplicationService>())
                raise(service);
        }

        /// <summary>
        /// The manifest's start page. A protocol launch goes through /Protocol as on the phone; a
        /// relative URI is navigated to as it is, and an app:// one (a toast's) names the start task.
        /// </summary>
        static Uri StartUri(Assembly assembly, string launch)
        {
            if (launch != null && launch.StartsWith("/")) return new Uri(launch, UriKind.Relative);
            if (launch != null && !launch.StartsWith("app://"))
                return new Uri("/Protocol?encodedLaunchUri=" + Uri.EscapeDataString(launch), UriKind.Relative);
            string page;
            using (Stream stream = assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"))
                page = (string)XDocument.Load(stream).Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage");
            int query = launch == null ? -1 : launch.IndexOf('?');
            return new Uri("/" + page + (query < 0 ? "" : launch.Substring(query)), UriKind.Relative);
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

        /// <summary>A command that names nothing the screen shows, or something that can't take it.</summary>
        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        static void Execute(string line)
        {
            try
            {
                Command(line);
            }
            catch (CommandException e)
            {
                output.WriteLine("error: " + e.Message);
            }
        }

        static void Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait": Deployment.Current.Dispatcher.Pump(int.Parse(argument)); break;
                case "back": Back(); break;
                case "quit": Close(); break;
                case "tap": Tap(argument); break;
                case "toggle": Toggle(argument); break;
                case "select": Select(argument); break;
                case "type": Type(argument); break;
                case "choose": Choose(argument); break;
                case "deactivate": LeaveApp(); break;
                case "activate":
                    Service(s => s.RaiseActivated());
                    PhoneApplicationFrame.Last.ReturnToApp();
                    break;
                default: throw new CommandException("unknown command " + words[0]);
            }
        }

        /// <summary>The hardware Back key: the page may cancel it; with no page behind, the app ends.</summary>
        static void Back()
        {
            PhoneApplicationFrame frame = PhoneApplicationFrame.Last;
            if (chooser != null)
            {
                Choose(null);
                return;
            }
            PhoneApplicationPage page = frame.Content as PhoneApplicationPage;
            CancelEventArgs e = new CancelEventArgs();
            if (page != null) page.RaiseBackKeyPress(e);
            if (e.Cancel) return;
            if (frame.CanGoBack) frame.GoBack();
            else
            {
                frame.LeaveApp(System.Windows.Navigation.NavigationMode.Back);
                Close();
            }
        }

        /// <summary>Closing, which the phone doesn't raise after the app called Terminate.</summary>
        static void Close()
        {
            if (!closed) Service(s => s.RaiseClosing());
            closed = true;
        }

        static void Tap(string target)
        {
            object found = Find(target);
            if (found is ApplicationBarMenuItem)
            {
                ApplicationBarMenuItem item = (ApplicationBarMenuItem)found;
                if (!item.IsEnabled) throw new CommandException(target + " is disabled");
                item.RaiseClick();
                return;
            }
            if (found is Hyperlink)
            {
                ((Hyperlink)found).RaiseClick();
                return;
            }
            UIElement element = (UIElement)found;
            if (element is Control && !((Control)element).IsEnabled) throw new CommandException(target + " is disabled");
            if (TextBox.Focused != null && TextBox.Focused != element) TextBox.Focused.Blur();
            element.RaiseTap();
            if (element is ToggleSwitch) ((ToggleSwitch)element).Toggle();
            else if (element is ButtonBase) ((ButtonBase)element).OnClick();
            else if (element is TextBox) ((TextBox)element).Focus();
        }

        static void Toggle(string target)
        {
            object found = Find(target);
            if (found is ToggleSwitch || found is ToggleButton) Tap(target);
            else throw new CommandException(target + " is no switch");
        }

        static void Select(string argument)
        {
            int split = argument.LastIndexOf(' ');
            ListPicker picker = Find(argument.Substring(0, split)) as ListPicker;
            if (picker == null) throw new CommandException(argument.Substring(0, split) + " is no picker");
            if (!picker.IsEnabled) throw new CommandException(argument.Substring(0, split) + " is disabled");
            picker.SelectedIndex = int.Parse(argument.Substring(split + 1));
        }

        static void Type(string argument)
        {
            int split = argument.IndexOf(' ');
            string target = split < 0 ? argument : argument.Substring(0, split);
            TextBox box = Find(target) as TextBox;
            if (box == null) throw new CommandException(target + " is no text box");
            box.Focus();
            box.Text = split < 0 ? "" : argument.Substring(split + 1);
            box.SelectionStart = box.Text.Length;
        }

        /// <summary>Answers the open chooser with a contact's number; no name (Back) cancels it.</summary>
        static void Choose(string name)
        {
            if (chooser == null) throw new CommandException("No chooser is open");
            Contact contact = name == null ? null : Contacts.All().FirstOrDefault(c => c.DisplayName == name);
            if (name != null && contact == null) throw new CommandException("No contact " + name);
            Action<string, string> answer = chooserAnswer;
            chooser = null;
            chooserAnswer = null;
            Service(s => s.RaiseActivated());
            // A contact with more than one number is answered with the first one listed, where the
            // phone's chooser lets the user pick among them.
            answer(name, contact == null ? null : contact.PhoneNumbers.First().PhoneNumber);
            PhoneApplicationFrame.Last.ReturnToApp();
        }

        /// <summary>An element by its name path, else by its shown text; open popups come first, then the app bar, then the page.</summary>
        static object Find(string target)
        {
            List<object> candidates = new List<object>();
            foreach (Popup popup in Screens().OfType<Popup>()) Collect(popup, candidates);
            IApplicationBar bar = CurrentPage == null || chooser != null ? null : CurrentPage.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                candidates.AddRange(bar.Buttons.Cast<object>());
                if (bar.IsMenuEnabled) candidates.AddRange(bar.MenuItems.Cast<object>());
            }
            foreach (PhoneApplicationPage page in Screens().OfType<PhoneApplicationPage>()) Collect(page, candidates);
            object found = candidates.FirstOrDefault(c => c is FrameworkElement && NamePath((FrameworkElement)c) == target)
                ?? candidates.FirstOrDefault(c => Shown(c) == target);
            if (found == null) throw new CommandException("Nothing on the screen is " + target);
            return found;
        }

        static void Collect(UIElement element, List<object> found)
        {
            if (element.Visibility != Visibility.Visible || !element.IsHitTestVisible) return;
            found.Add(element);
            if (element is RichTextBox)
                foreach (Paragraph p in ((RichTextBox)element).Blocks.OfType<Paragraph>()) found.AddRange(p.Inlines.OfType<Hyperlink>());
            foreach (UIElement child in element.VisualChildren) Collect(child, found);
        }

        /// <summary>The text an element shows, by which a command may name it.</summary>
        static string Shown(object o)
        {
            if (o is ApplicationBarMenuItem) return ((ApplicationBarMenuItem)o).Text;
            if (o is Hyperlink) return ((Hyperlink)o).TextShown.Trim('[', ']');
            if (o is TextBlock) return ((TextBlock)o).Text;
            if (o is ContentControl && !(o is ToggleSwitch)) return Convert.ToString(((ContentControl)o).Content);
            if (o is ToggleSwitch) return Convert.ToString(((ToggleSwitch)o).Header);
            if (o is ListPicker) return Convert.ToString(((ListPicker)o).Header);
            return null;
        }

        static PhoneApplicationPage CurrentPage { get { return PhoneApplicationFrame.Last.Content as PhoneApplicationPage; } }

        /// <summary>What is shown: the open popups over the page, then the page.</summary>
        static IEnumerable<UIElement> Screens()
        {
            if (chooser != null) yield break;
            foreach (Popup popup in Popup.Open.ToList()) yield return popup;
            if (CurrentPage != null) yield return CurrentPage;
        }

        static void PrintScreen()
        {
            if (closed)
            {
                lock (reports) foreach (string request in reports) output.WriteLine("phone: " + request);
                output.WriteLine("== app closed");
                output.Flush();
                return;
            }
            PhoneApplicationFrame frame = PhoneApplicationFrame.Last;
            output.WriteLine("== page " + (frame.ShownSource == null ? "(none)" : frame.ShownSource.OriginalString));
            if (chooser != null) output.WriteLine("chooser " + chooser + " open");
            foreach (Popup popup in Screens().OfType<Popup>())
            {
                output.WriteLine("popup:");
                Print(popup, "  ");
                output.WriteLine("end popup");
            }
            PhoneApplicationPage page = chooser == null ? CurrentPage : null;
            if (page != null)
            {
                Print(page, "");
                ProgressIndicator progress = SystemTray.GetProgressIndicator(page);
                if (progress != null && progress.IsVisible) output.WriteLine("tray progress \"" + progress.Text + "\"");
                IApplicationBar bar = page.ApplicationBar;
                if (bar != null && bar.IsVisible)
                {
                    foreach (ApplicationBarMenuItem b in bar.Buttons) output.WriteLine("appbar button \"" + b.Text + "\"" + (b.IsEnabled ? "" : " (disabled)"));
                    foreach (ApplicationBarMenuItem m in bar.MenuItems)
                        output.WriteLine("appbar menu \"" + m.Text + "\"" + (m.IsEnabled && bar.IsMenuEnabled ? "" : " (disabled)"));
                }
            }
            lock (reports)
            {
                foreach (string request in reports) output.WriteLine("phone: " + request);
                reports.Clear();
            }
            output.WriteLine("==");
            output.Flush();
        }

        static void Print(UIElement element, string indent)
        {
            if (element.Visibility != Visibility.Visible) return;
            string line = Describe(element);
            if (line != null) output.WriteLine(indent + line);
            if (element is ButtonBase && !(((ButtonBase)element).Content is UIElement)) return;
            foreach (UIElement child in element.VisualChildren) Print(child, indent);
        }

        /// <summary>One screen line for an element that shows something, else null.</summary>
        static string Describe(UIElement element)
        {
            string name = NamePath(element as FrameworkElement);
            name = name == null ? "" : "[" + name + "]";
            string disabled = element is Control && !((Control)element).IsEnabled ? " (disabled)" : "";
            if (element is TextBlock) return "text" + name + " \"" + ((TextBlock)element).Text + "\"";
            if (element is Image)
            {
                BitmapImage source = ((Image)element).Source as BitmapImage;
                if (source == null || source.UriSource == null) return "image" + name + " (none)";
                using (Stream image = Application.OpenResource(source.UriSource))
                    return "image" + name + " " + source.UriSource.OriginalString + (image == null ? " (missing)" : "");
            }
            if (element is ToggleSwitch)
            {
                ToggleSwitch toggle = (ToggleSwitch)element;
                return "switch" + name + " \"" + toggle.Header + "\" " + (toggle.IsChecked == true ? "on" : "off") + " \"" + toggle.Content + "\"" + disabled;
            }
            if (element is CheckBox)
                return "check" + name + " [" + (((CheckBox)element).IsChecked == true ? "x" : " ") + "] \"" + ((CheckBox)element).Content + "\"" + disabled;
            if (element is ButtonBase && !(((ButtonBase)element).Content is UIElement))
                return "button" + name + " \"" + ((ButtonBase)element).Content + "\"" + disabled;
            if (element is ListPicker)
            {
                ListPicker picker = (ListPicker)element;
                IEnumerable<string> items = picker.Items.Select((item, i) => i == picker.SelectedIndex ? "*" + picker.ItemText(item) + "*" : picker.ItemText(item));
                return "picker" + name + " \"" + picker.Header + "\" " + string.Join(" | ", items) + disabled;
            }
            if (element is TextBox) return "textbox" + name + " \"" + ((TextBox)element).Text + "\"" + (TextBox.Focused == element ? " (typing)" : "") + disabled;
            if (element is RichTextBox) return "text" + name + " \"" + ((RichTextBox)element).Text + "\"";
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
