// Stand-in for Silverlight's XAML reader (System.Windows.Markup): builds objects from XAML by their
// XML namespaces, converts attribute text to property types, resolves {StaticResource} and
// {Binding}, registers x:Name for FindName and wires event attributes to the root's methods.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    /// <summary>
    /// Builds object trees from XAML text, creating each element by reflection from its XML
    /// namespace. Attributes become properties, attached properties, event handlers on the root's
    /// methods, or markup-extension results; child elements become property elements or content.
    /// Each load gets its own Context, which carries the root and the x:Name table that
    /// LoadComponent hands to the root for FindName. It also carries the stack of objects under
    /// construction, which StaticResource lookups search innermost first.
    /// </summary>
    public static class XamlReader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces =
        {
            "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Documents", "System.Windows.Media",
            "System.Windows.Media.Imaging", "System.Windows.Input", "System.Windows"
        };

        /// <summary>What one XAML file's loading keeps: its root, its names, the objects being built.</summary>
        class Context
        {
            public object Root;
            public Dictionary<string, object> Names = new Dictionary<string, object>();
            public List<object> Building = new List<object>();
        }

        public static object Load(string xaml) { return Load(XDocument.Parse(xaml).Root); }

        internal static object Load(XElement element)
        {
            Context context = new Context();
            context.Root = Activator.CreateInstance(ResolveType(element.Name));
            Fill(context.Root, element, context);
            return context.Root;
        }

        internal static void LoadComponent(object component, string xaml)
        {
            Context context = new Context { Root = component };
            if (component is FrameworkElement) ((FrameworkElement)component).NameScope = context.Names;
            Fill(component, XDocument.Parse(xaml).Root, context);
        }

        static void Fill(object target, XElement element, Context context)
        {
            context.Building.Add(target);
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration) continue;
                XName name = attribute.Name;
                if (name.NamespaceName == XamlNs)
                {
                    if (name.LocalName == "Name") SetName(target, attribute.Value, context);
                }
                else if (name.LocalName.Contains("."))
                {
                    string[] parts = name.LocalName.Split('.');
                    Type owner = ResolveType(XName.Get(parts[0], name.NamespaceName == "" ? element.GetDefaultNamespace().NamespaceName : name.NamespaceName));
                    SetAttached(target, owner, parts[1], Value(attribute.Value, AttachedType(owner, parts[1]), context));
                }
                else if (name.NamespaceName == "")
                {
                    SetMember(target, name.LocalName, attribute.Value, context);
                }
            }
            foreach (XNode node in element.Nodes())
            {
                XElement child = node as XElement;
                if (child != null && child.Name.LocalName.Contains("."))
                {
                    SetPropertyElement(target, child, context);
                }
                else if (child != null)
                {
                    object item = Create(child, context);
                    XAttribute key = child.Attribute(XName.Get("Key", XamlNs)) ?? child.Attribute(XName.Get("Name", XamlNs));
                    AddContent(target, item, key == null ? null : key.Value);
                }
                else if (node is XText && ((XText)node).Value.Trim() != "")
                {
                    AddContent(target, ((XText)node).Value.Trim(), null);
                }
            }
            context.Building.RemoveAt(context.Building.Count - 1);
        }

        static object Create(XElement element, Context context)
        {
            Type type = ResolveType(element.Name);
            if (type == typeof(DataTemplate))
            {
                DataTemplate template = new DataTemplate(element.Elements().First());
                XAttribute name = element.Attribute(XName.Get("Name", XamlNs));
                if (name != null) context.Names[name.Value] = template;
                return template;
            }
            object created = Activator.CreateInstance(type);
            Fill(created, element, context);
            return created;
        }

        static void SetName(object target, string name, Context context)
        {
            context.Names[name] = target;
            FrameworkElement element = target as FrameworkElement;
            if (element == null) return;
            element.Name = name;
            if (target != context.Root) element.ScopeOwner = context.Root as FrameworkElement;
        }

        static void SetPropertyElement(object target, XElement element, Context context)
        {
            string[] parts = element.Name.LocalName.Split('.');
            Type owner = ResolveType(element.Name.Namespace + parts[0]);
            PropertyInfo property = owner.IsInstanceOfType(target) ? target.GetType().GetProperty(parts[1]) : null;
            object current = property != null ? property.GetValue(target, null) : null;
            foreach (XElement child in element.Elements())
            {
                object item = Create(child, context);
                XAttribute key = child.Attribute(XName.Get("Key", XamlNs)) ?? child.Attribute(XName.Get("Name", XamlNs));
                if (current is ResourceDictionary) ((ResourceDictionary)current)[key.Value] = item;
                else if (current is IList && !(item is IList)) ((IList)current).Add(item);
                else if (property != null) property.SetValue(target, item, null);
                else SetAttached(target, owner, parts[1], item);
            }
        }

        static void AddContent(object target, object item, string key)
        {
            if (target is ResourceDictionary) { ((ResourceDictionary)target)[key] = item; return; }
            if (target is IList) { ((IList)target).Add(item); return; }
            ContentPropertyAttribute content = (ContentPropertyAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(ContentPropertyAttribute), true);
            if (content == null) throw new XamlParseException(target.GetType().Name + " takes no content");
            PropertyInfo property = target.GetType().GetProperty(content.Name);
            object current = property.GetValue(target, null);
            if (current is IList && !(item is IList)) ((IList)current).Add(item);
            else property.SetValue(target, ConvertValue(item, property.PropertyType), null);
        }

        static void SetMember(object target, string name, string text, Context context)
        {
            Type type = target.GetType();
            EventInfo ev = type.GetEvent(name);
            if (ev != null)
            {
                MethodInfo handler = context.Root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (handler == null) throw new XamlParseException("No handler " + text + " on " + context.Root.GetType().Name);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, context.Root, handler));
                return;
            }
            PropertyInfo property = type.GetProperty(name);
            // Silverlight's reader throws a XamlParseException for an attribute the type doesn't
            // have; this one skips it without error.
            if (property == null) return; // presentation only: nothing here draws it
            object value = Value(text, property.PropertyType, context);
            if (value is Binding)
            {
                DependencyProperty dp = DependencyProperty.Find(type, name);
                if (dp == null) throw new XamlParseException(name + " on " + type.Name + " can't be bound");
                ((DependencyObject)target).SetValue(dp, value);
            }
            else property.SetValue(target, value, null);
        }

        static Type AttachedType(Type owner, string name)
        {
            MethodInfo setter = owner.GetMethod("Set" + name, BindingFlags.Static | BindingFlags.Public);
            return setter != null ? setter.GetParameters()[1].ParameterType : typeof(object);
        }

        static void SetAttached(object target, Type owner, string name, object value)
        {
            MethodInfo setter = owner.GetMethod("Set" + name, BindingFlags.Static | BindingFlags.Public);
            if (setter != null) setter.Invoke(null, new[] { target, value });
        }

        /// <summary>An attribute's value: a markup extension's result, or the text converted.</summary>
        static object Value(string text, Type type, Context context)
        {
            if (!text.StartsWith("{") || text.StartsWith("{}")) return ConvertValue(text.StartsWith("{}") ? text.Substring(2) : text, type);
            string body = text.Substring(1, text.Length - 2).Trim();
            int space = body.IndexOf(' ');
            string kind = space < 0 ? body : body.Substring(0, space);
            string args = space < 0 ? "" : body.Substring(space + 1).Trim();
            switch (kind)
            {
                case "StaticResource":
                    return ConvertValue(FindResource(args, context), type);
                case "x:Null":
                    return null;
                case "Binding":
                    Binding binding = new Binding();
                    foreach (string arg in SplitArguments(args))
                    {
                        int eq = arg.IndexOf('=');
                        string key = eq < 0 ? "Path" : arg.Substring(0, eq).Trim();
                        string value = eq < 0 ? arg : arg.Substring(eq + 1).Trim();
                        switch (key)
                        {
                            case "Path": binding.Path = new PropertyPath(value); break;
                            case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value); break;
                            case "Source": binding.Source = Value(value, typeof(object), context); break;
                            case "Converter": binding.Converter = (IValueConverter)Value(value, typeof(IValueConverter), context); break;
                            case "ConverterParameter": binding.ConverterParameter = value; break;
                            // Only these five keys are read. Silverlight's Binding extension also
                            // takes keys such as ElementName and RelativeSource, which throw here.
                            default: throw new XamlParseException("Binding takes no " + key);
                        }
                    }
                    return binding;
                // Only StaticResource, x:Null and Binding are known. Other extensions Silverlight
                // accepts, such as TemplateBinding, throw here.
                default:
                    throw new XamlParseException("Unknown markup extension " + kind);
            }
        }

        static IEnumerable<string> SplitArguments(string args)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= args.Length; i++)
            {
                if (i == args.Length || (args[i] == ',' && depth == 0))
                {
                    string arg = args.Substring(start, i - start).Trim();
                    if (arg != "") yield return arg;
                    start = i + 1;
                }
                else if (args[i] == '{') depth++;
                else if (args[i] == '}') depth--;
            }
        }

        /// <summary>A resource by key: the objects being built, innermost first, then the app's, then the theme's.</summary>
        static object FindResource(string key, Context context)
        {
            for (int i = context.Building.Count - 1; i >= 0; i--)
            {
                object o = context.Building[i];
                ResourceDictionary resources = o is FrameworkElement ? ((FrameworkElement)o).Resources : o as ResourceDictionary;
                if (resources != null && resources.Contains(key)) return resources[key];
            }
            if (Application.Current != null && Application.Current.Resources.Contains(key)) return Application.Current.Resources[key];
            object theme = PhoneTheme.Find(key);
            if (theme == null) throw new XamlParseException("No resource " + key);
            return theme;
        }

        static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        static Type ResolveType(XName name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            string ns = name.NamespaceName;
            IEnumerable<string> candidates = ns == Presentation ? PresentationNamespaces
                : new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] };
            foreach (string clr in candidates)
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(clr + "." + name.LocalName);
                    if (found != null) return types[name] = found;
                }
            throw new XamlParseException("Unknown element " + name);
        }

        /// <summary>Converts a XAML text or a bound value to a property's type.</summary>
        public static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) type = underlying;
            string text = value as string;
            if (text == null)
            {
                if (type == typeof(string)) return value.ToString();
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(double) && text == "Auto") return double.NaN;
            if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(Brush)) return new SolidColorBrush(Colors.Parse(text));
            if (type == typeof(FontFamily)) return new FontFamily(text);
            if (type == typeof(Color)) return Colors.Parse(text);
            if (type == typeof(Input.InputScope))
            {
                Input.InputScope scope = new Input.InputScope();
                scope.Names.Add(new Input.InputScopeName { NameValue = (Input.InputScopeNameValue)Enum.Parse(typeof(Input.InputScopeNameValue), text) });
                return scope;
            }
            if (type == typeof(Thickness))
            {
                // Only commas separate values here. Silverlight's Thickness text also accepts
                // spaces, as in "10 5", which makes double.Parse throw in this stub.
                double[] n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto") return GridLength.Auto;
                if (text.EndsWith("*")) return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture), GridUnitType.Pixel);
            }
            throw new XamlParseException("Can't convert \"" + text + "\" to " + type.Name);
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }
}

namespace System.Windows
{
    /// <summary>The XAML of a template, built anew for each item.</summary>
    public class DataTemplate
    {
        readonly XElement content;

        internal DataTemplate(XElement content) { this.content = content; }

        /// <summary>
        /// Loading uses a fresh context, so StaticResource keys inside the template find only app
        /// and theme resources. Silverlight would also find those of the page that declared the
        /// template.
        /// </summary>
        public DependencyObject LoadContent() { return (DependencyObject)Markup.XamlReader.Load(content); }
    }
}
