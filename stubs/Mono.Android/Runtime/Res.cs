// Stands in for Android's resource system: the app's Resource ids, values, layouts and menus read from
// <appdir>/Resources (found case-insensitively).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.Runtime
{
    /// <summary>
    /// Resolves resource references for the stub. Init clears the caches and reads every int
    /// constant of the framework Resource class and the app's designer class into per-kind name
    /// maps and a reverse id-to-name map, and the later lookups rely on that. Attribute strings
    /// become ints, texts, colors and pixel sizes. The values folder's XML is loaded once on first
    /// use, other resource files are cached by folder and name, and view classes are found by
    /// scanning loaded assemblies.
    /// </summary>
    internal static class AppRes
    {
        static readonly Dictionary<string, Dictionary<string, int>> values = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<(string, int), string> names = new Dictionary<(string, int), string>();
        static readonly Dictionary<string, XElement> xml = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, XElement> vals;
        static Dictionary<string, Type> types;
        static string dir;
        static int synthetic = 0x7e000000;
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
        {
            ["id"] = "Id", ["layout"] = "Layout", ["string"] = "String", ["array"] = "Array", ["menu"] = "Menu", ["drawable"] = "Drawable",
            ["mipmap"] = "Mipmap", ["color"] = "Color", ["anim"] = "Animation", ["style"] = "Style", ["dimen"] = "Dimension",
        };

        internal static void Init(Assembly app)
        {
            lock (values)
            {
                values.Clear(); names.Clear(); xml.Clear(); vals = null;
                dir = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
                var designer = app.GetCustomAttribute<ResourceDesignerAttribute>();
                Add(typeof(Android.Resource), true);
                var t = designer == null ? null : app.GetType(designer.FullName);
                if (t != null) Add(t, false);
            }
        }

        static void Add(Type t, bool framework)
        {
            foreach (var n in t.GetNestedTypes())
            {
                var kind = (framework ? "android:" : "") + n.Name;
                if (!values.TryGetValue(kind, out var d)) values[kind] = d = new Dictionary<string, int>();
                foreach (var f in n.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int v = (int)f.GetValue(null);
                    d[f.Name] = v;
                    names.TryAdd((n.Name, v), f.Name);
                }
            }
        }

        internal static string Name(string kind, int v) { lock (values) return names.TryGetValue((kind, v), out var n) ? n : null; }
        internal static string IdName(int id) => id == 0 || id == -1 ? null : Name("Id", id);

        static int Value(string kind, string name)
        {
            if (!values.TryGetValue(kind, out var d)) return 0;
            if (d.TryGetValue(name, out var v)) return v;
            // Unlike Android, a name with no exact match is matched ignoring case and underscores,
            // so "MainText" finds a field named main_text.
            var k = d.Keys.FirstOrDefault(x => string.Equals(x.Replace("_", ""), name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
            return k == null ? 0 : d[k];
        }

        // "@+id/x", "@id/x", "@android:id/x", "@string/x" ... -> the resource's int (new ids are made up for names the Resource class lacks).
        internal static int Ref(string s)
        {
            var m = Regex.Match(s ?? "", @"^@\+?(android:)?(\w+)/(\w+)$");
            if (!m.Success || !kinds.TryGetValue(m.Groups[2].Value, out var kind)) return 0;
            lock (values)
            {
                int v = Value(m.Groups[1].Success ? "android:" + kind : kind, m.Groups[3].Value);
                if (v == 0 && kind == "Id")
                {
                    if (!values.TryGetValue("Id", out var d)) values["Id"] = d = new Dictionary<string, int>();
                    // Unknown id names, with or without the plus, get ids made at runtime counting
                    // up from 0x7e000001, whereas Android assigns every id at build time.
                    d[m.Groups[3].Value] = v = ++synthetic;
                    names[("Id", v)] = m.Groups[3].Value;
                }
                return v;
            }
        }

        // A text attribute: "@string/x" gives that string, anything else itself.
        internal static string Text(string s) => s != null && s.StartsWith("@string/") ? Value(Vals("string", s.Substring(8))) : s;

        internal static string GetString(int id) => Value(Vals("string", Name("String", id)));
        internal static string[] GetArray(int id) => Vals(null, Name("Array", id))?.Elements("item").Select(e => Value(e)).ToArray() ?? new string[0];
        internal static int Color(string s)
        {
            s = s?.StartsWith("@color/") == true ? Value(Vals("color", s.Substring(7))) : s;
            return s != null && s.StartsWith("#") ? (int)Android.Graphics.Color.ParseColor(s) : int.TryParse(s, out var n) ? n : 0;
        }

        internal static int Dimen(string s)
        {
            if (s == null) return -2;
            if (s == "match_parent" || s == "fill_parent") return -1;
            if (s == "wrap_content") return -2;
            if (s.StartsWith("@dimen/")) s = Value(Vals("dimen", s.Substring(7)));
            var m = Regex.Match(s ?? "", @"^(-?[\d.]+)(\w*)$");
            if (!m.Success) return -2;
            float f = float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // Unlike Android, every unit other than px is scaled by density as dp is, so sp
            // ignores the font scale and pt, in and mm are not converted by their own sizes.
            return (int)(m.Groups[2].Value == "px" || m.Groups[2].Value == "" ? f : f * Device.Density + 0.5f);
        }

        static string Value(XElement e)
        {
            if (e == null) return null;
            var s = e.Value;
            if (Regex.IsMatch(s, @"^@\w+/")) return Text(s);
            s = Regex.Replace(s.Trim(), @"\s+", " ");
            if (s.Length > 1 && s[0] == '"' && s[^1] == '"') s = s[1..^1];
            return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }

        static XElement Vals(string tag, string name)
        {
            if (name == null) return null;
            lock (xml)
            {
                if (vals == null)
                {
                    vals = new Dictionary<string, XElement>();
                    var d = Sub("values");
                    if (d != null)
                        foreach (var f in Directory.GetFiles(d, "*.xml"))
                            foreach (var e in XDocument.Load(f).Root.Elements())
                                vals[(e.Name.LocalName.EndsWith("array") ? "array" : e.Name.LocalName) + "/" + (string)e.Attribute("name")] = e;
                }
                return vals.TryGetValue((tag ?? "array") + "/" + name, out var x) ? x : null;
            }
        }

        static string Sub(string folder) => Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => Path.GetFileName(d).Equals(folder, StringComparison.OrdinalIgnoreCase)) : null;

        // The root element of Resources/<folder>/<name of the id>.xml.
        internal static XElement Xml(string folder, string kind, int id)
        {
            var name = Name(kind, id) ?? throw new ArgumentException("no " + kind + " resource " + id);
            lock (xml)
            {
                if (xml.TryGetValue(folder + "/" + name, out var e)) return e;
                var d = Sub(folder);
                var f = d == null ? null : Directory.GetFiles(d).FirstOrDefault(x => Path.GetFileNameWithoutExtension(x).Equals(name, StringComparison.OrdinalIgnoreCase))
                    ?? throw new FileNotFoundException("no " + folder + "/" + name + ".xml under " + dir);
                return xml[folder + "/" + name] = XDocument.Load(f).Root;
            }
        }

        // A view class by layout tag: Android widget names, or full class names of any loaded assembly (case-insensitive).
        internal static Type FindType(string tag)
        {
            lock (xml)
            {
                if (!tag.Contains('.')) tag = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(p => p + tag).FirstOrDefault(n => typeof(AppRes).Assembly.GetType(n) != null) ?? tag;
                for (int pass = 0; pass < 2; pass++)
                {
                    if (types == null || pass == 1)
                    {
                        types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                        foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            try { foreach (var t in a.GetTypes()) if (typeof(Android.Views.View).IsAssignableFrom(t)) types.TryAdd(t.FullName.Replace('+', '.'), t); }
                            catch (ReflectionTypeLoadException) { }
                        }
                    }
                    if (types.TryGetValue(tag, out var r)) return r;
                }
                return null;
            }
        }
    }
}
