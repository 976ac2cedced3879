// Stand-in for the Silverlight runtime's XAML parser: what Application.LoadComponent does with a view
// embedded in the assembly. It builds the view's elements onto the code-behind object: attributes as
// properties, attached properties (Canvas.Left), events wired to the code-behind's handlers, property
// elements (Resources, ApplicationLifetimeObjects), content (Children, Content, Child) and x:Name.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The namespaces the default XAML namespace stands for.
        private static readonly string[] Presentation = { "System.Windows", "System.Windows.Controls",
            "System.Windows.Controls.Primitives", "System.Windows.Media.Animation", "System.Windows.Shapes" };

        internal static XElement Read(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path.TrimStart('/')))
            {
                return XElement.Load(stream);
            }
        }

        internal static void Load(object component, XElement view)
        {
            Fill(component, view, component, component as FrameworkElement);
        }

        private static void Fill(object target, XElement element, object root, FrameworkElement scope)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name" && scope != null)
                    scope.Names[attribute.Value] = target;
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X)
                    continue;
                EventInfo handled = type.GetEvent(name);
                if (name.Contains("."))
                {
                    // The owner of an attached property is looked up only among the default
                    // namespaces, whatever prefix the attribute carries, unlike the Silverlight
                    // parser, which resolves the owner by the attribute's XML namespace.
                    MethodInfo set = Resolve("", name.Split('.')[0]).GetMethod("Set" + name.Split('.')[1]);
                    set.Invoke(null, new object[] { target, Convert(attribute.Value, set.GetParameters()[1].ParameterType) });
                }
                else if (handled != null)
                {
                    MethodInfo handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, root, handler));
                }
                else
                {
                    PropertyInfo property = type.GetProperty(name);
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    object collection = type.GetProperty(parts[1]).GetValue(target);
                    foreach (XElement item in child.Elements())
                    {
                        object created = Create(item, root, scope);
                        if (collection is IDictionary)
                            ((IDictionary)collection).Add((string)item.Attribute(X + "Key") ?? (string)item.Attribute(X + "Name"), created);
                        else
                            ((IList)collection).Add(created);
                    }
                }
                else
                {
                    object created = Create(child, root, scope);
                    PropertyInfo children = type.GetProperty("Children");
                    if (children != null)
                        ((IList)children.GetValue(target)).Add(created);
                    else
                        (type.GetProperty("Content") ?? type.GetProperty("Child")).SetValue(target, created);
                }
            }
        }

        private static object Create(XElement element, object root, FrameworkElement scope)
        {
            object created = Activator.CreateInstance(Resolve(element.Name.NamespaceName, element.Name.LocalName));
            if (scope != null)
                scope.Elements.Add(created);
            Fill(created, element, root, scope);
            return created;
        }

        // clr-namespace:Name;assembly=... names a namespace of this stand-in, whichever assembly it gives.
        private static Type Resolve(string xmlns, string name)
        {
            Assembly platform = typeof(XamlLoader).Assembly;
            if (xmlns.StartsWith("clr-namespace:"))
                return platform.GetType(xmlns.Substring(14).Split(';')[0] + "." + name, true);
            foreach (string space in Presentation)
            {
                Type type = platform.GetType(space + "." + name);
                if (type != null)
                    return type;
            }
            throw new InvalidOperationException("No element " + name);
        }

        /// <summary>
        /// Text becomes a value only by enum parsing or Convert.ChangeType, so values that
        /// Silverlight builds with type converters, such as a Thickness from "1,2,3,4" or a brush
        /// from a color name, fail here instead of converting.
        /// </summary>
        private static object Convert(string text, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(object))
                return text;
            return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
