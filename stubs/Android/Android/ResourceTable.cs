// Stand-in for the Android host API: the app's compiled resources at run time. The Android parts' build
// (DorvaLin.Android.Core/AndroidResources.targets) gives each part's assembly its generated resource ids
// (_Microsoft.Android.Resource.Designer.ResourceConstant) and its Resources/ files as embedded resources
// named "res/<folder>/<file>"; this table joins the two, so an id finds its layout file or its value.
// Values are read from the default "values" folder only (the host is a phone with the baseline configuration).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    internal static class ResourceTable
    {
        const string DesignerType = "_Microsoft.Android.Resource.Designer.ResourceConstant";

        // The generated classes' names and the resource types (folders, value kinds) they hold.
        static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["Layout"] = "layout", ["Id"] = "id", ["String"] = "string", ["Dimension"] = "dimen", ["Color"] = "color",
            ["Boolean"] = "bool", ["Integer"] = "integer", ["Drawable"] = "drawable", ["Xml"] = "xml", ["Style"] = "style",
            ["Attribute"] = "attr", ["Animation"] = "anim", ["Animator"] = "animator", ["Menu"] = "menu", ["Raw"] = "raw",
        };

        static readonly object _lock = new object();
        static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();
        static readonly Dictionary<int, (string Kind, string Name)> _names = new Dictionary<int, (string, string)>();
        static readonly Dictionary<(string Kind, string Name), int> _ids = new Dictionary<(string, string), int>();
        static readonly Dictionary<(string Kind, string Name), string> _values = new Dictionary<(string, string), string>();
        static readonly Dictionary<(string Kind, string Name), (Assembly Assembly, string Resource)> _files = new Dictionary<(string, string), (Assembly, string)>();

        static void Scan()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !_scanned.Add(assembly))
                {
                    continue;
                }
                var designer = assembly.GetType(DesignerType, false);
                if (designer == null)
                {
                    continue;
                }
                foreach (var nested in designer.GetNestedTypes())
                {
                    if (!Kinds.TryGetValue(nested.Name, out var kind))
                    {
                        continue;
                    }
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int id = (int)field.GetValue(null);
                        _names[id] = (kind, field.Name);
                        _ids[(kind, field.Name)] = id;
                    }
                }
                foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.StartsWith("res/", StringComparison.Ordinal)))
                {
                    var parts = resource.Split('/');
                    if (parts.Length != 3)
                    {
                        continue;
                    }
                    if (parts[1] == "values")
                    {
                        ReadValues(assembly, resource);
                    }
                    else if (!parts[1].Contains('-'))
                    {
                        // Folders with a qualifier, such as layout-land, are never used here,
                        // whereas Android chooses among them by the device configuration. Of two
                        // assemblies that hold the same file, the one scanned first keeps it.
                        var key = (parts[1], Path.GetFileNameWithoutExtension(parts[2]));
                        if (!_files.ContainsKey(key))
                        {
                            _files[key] = (assembly, resource);
                        }
                    }
                }
            }
        }

        static void ReadValues(Assembly assembly, string resource)
        {
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                foreach (var element in XDocument.Load(stream).Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    var kind = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                    if (name != null && kind != null && !_values.ContainsKey((kind, name)))
                    {
                        _values[(kind, name)] = element.Value;
                    }
                }
            }
        }

        static T Find<T>(Func<T> lookup)
            where T : class
        {
            lock (_lock)
            {
                var found = lookup();
                if (found == null)
                {
                    Scan();
                    found = lookup();
                }
                return found;
            }
        }

        public static (string Kind, string Name)? NameOf(int id)
        {
            return Find(() => _names.TryGetValue(id, out var name) ? new Tuple<string, string>(name.Kind, name.Name) : null) is Tuple<string, string> t ? (t.Item1, t.Item2) : null;
        }

        public static int IdOf(string kind, string name)
        {
            return Find(() => _ids.TryGetValue((kind, name), out var id) ? (object)id : null) is int found ? found : 0;
        }

        // The value text of a resource id (a string, dimension, colour, boolean), following @kind/name references.
        public static string ValueOf(int id)
        {
            var name = NameOf(id);
            return name == null ? null : ValueOf(name.Value.Kind, name.Value.Name);
        }

        public static string ValueOf(string kind, string name)
        {
            for (int depth = 0; depth < 10; depth++)
            {
                var value = Find(() => _values.TryGetValue((kind, name), out var text) ? text : null);
                // A theme reference such as ?attr/name comes back as its own text, whereas Android
                // resolves it through the theme.
                if (value == null || !value.StartsWith("@", StringComparison.Ordinal) || !value.Contains('/'))
                {
                    return value;
                }
                // A reference that names a package, such as @android:color/name, keeps the package
                // inside its kind and so finds no value here, whereas Android looks it up in that
                // package.
                var reference = value.TrimStart('@', '+').Split('/');
                kind = reference[0];
                name = reference[1];
            }
            return null;
        }

        // The bytes of a file resource by its id, or null.
        public static System.IO.Stream StreamOf(int id)
        {
            var name = NameOf(id);
            if (name == null)
            {
                return null;
            }
            var file = Find(() => _files.TryGetValue((name.Value.Kind, name.Value.Name), out var f) ? new Tuple<Assembly, string>(f.Assembly, f.Resource) : null);
            return file?.Item1.GetManifestResourceStream(file.Item2);
        }

        // The XML of a file resource (a layout, an xml file) by its id.
        public static XDocument FileOf(int id)
        {
            var name = NameOf(id);
            if (name == null)
            {
                return null;
            }
            var file = Find(() => _files.TryGetValue((name.Value.Kind, name.Value.Name), out var f) ? new Tuple<Assembly, string>(f.Assembly, f.Resource) : null);
            if (file == null)
            {
                return null;
            }
            using (var stream = file.Item1.GetManifestResourceStream(file.Item2))
            {
                return XDocument.Load(stream);
            }
        }
    }
}
