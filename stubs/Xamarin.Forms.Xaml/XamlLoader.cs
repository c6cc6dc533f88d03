// Stand-in for Xamarin.Forms.Xaml's runtime XAML loader (Extensions.LoadFromXaml): builds the object graph of an embedded .xaml by reflection
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Builds the object tree of an embedded XAML document onto an existing root object by
    /// reflection. LoadFromXaml reads the resource and hands its root element to XamlLoader. Load
    /// registers names, applies the root's attributes and child elements, and finally replays
    /// references that could not yet be resolved. Build creates each child object from x:Arguments,
    /// text, name-matched constructor parameters or a parameterless constructor, then Fill applies
    /// its attributes, property elements and content recursively. Attribute values pass through
    /// markup-extension parsing and type conversion before SetMember stores them as bindings,
    /// bindable values, CLR properties or attached-property setters. DataTemplate content is built
    /// lazily, in its own name scope.
    /// </summary>
    public static class Extensions
    {
        /// <summary>Reads the embedded "<callingType full name>.xaml" of callingType's assembly and applies it to view.</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            // Only a resource named after the calling type's full name plus ".xaml" is tried.
            // Xamarin.Forms finds the resource through the assembly's XamlResourceId attributes,
            // so a page whose resource ID differs from that name loads there but throws here.
            var name = callingType.FullName + ".xaml";
            using (var stream = callingType.Assembly.GetManifestResourceStream(name))
            {
                if (stream == null) throw new XamlParseException($"{name}: no such embedded resource in {callingType.Assembly.GetName().Name}");
                new XamlLoader(view, callingType, name, XDocument.Load(stream, LoadOptions.SetLineInfo).Root).Load();
            }
            return view;
        }
    }

    sealed class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms", XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly XName XName_ = XName.Get("Name", XNs), XKey = XName.Get("Key", XNs);
        static readonly ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>();
        readonly object root;
        readonly Type callingType;
        readonly string file;
        readonly XElement xroot;
        readonly HashSet<XNamespace> ignorable = new HashSet<XNamespace> { "http://schemas.openxmlformats.org/markup-compatibility/2006" };

        /// <summary>A name scope (the page, or one created template); references not found yet are retried when it is complete.</summary>
        sealed class Scope
        {
            public readonly NameScope Names = new NameScope();
            public readonly List<Action> Pending = new List<Action>();
            public readonly Scope Parent;
            public bool Done;
            public Scope(Scope parent) { Parent = parent; }
        }

        /// <summary>The objects being built, innermost first (for resources and setters' style), with the current name scope.</summary>
        sealed class Ctx
        {
            public readonly object Value; public readonly Ctx Parent; public readonly Scope Scope;
            public Ctx(object value, Ctx parent, Scope scope) { Value = value; Parent = parent; Scope = scope; }
            public Ctx Push(object v) => new Ctx(v, this, Scope);
        }

        sealed class ForwardReference : Exception { }

        sealed class Services : IServiceProvider, IProvideValueTarget, IRootObjectProvider
        {
            public object TargetObject { get; set; }
            public object TargetProperty { get; set; }
            public object RootObject { get; set; }
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        }

        public XamlLoader(object root, Type callingType, string file, XElement xroot)
        {
            this.root = root; this.callingType = callingType; this.file = file; this.xroot = xroot;
            foreach (var p in ((string)xroot.Attribute(XName.Get("Ignorable", "http://schemas.openxmlformats.org/markup-compatibility/2006")) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                ignorable.Add(xroot.GetNamespaceOfPrefix(p));
        }

        public void Load()
        {
            var scope = new Scope(null);
            if (root is BindableObject bo) NameScope.SetNameScope(bo, scope.Names);
            Register(xroot, root, scope);
            Fill(root, xroot, new Ctx(root, null, scope), new HashSet<string>());
            Complete(scope);
        }

        void Complete(Scope scope)
        {
            scope.Done = true;
            foreach (var a in scope.Pending) a();
        }

        Exception Fail(string message, XObject node, Exception inner = null)
        {
            var li = (IXmlLineInfo)node;
            return new XamlParseException($"{file}({li?.LineNumber},{li?.LinePosition}): {message}", inner);
        }

        Exception Wrap(Exception e, XObject node)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            return e is XamlParseException || e is ForwardReference ? e : Fail(e.Message, node, e);
        }

        bool Ignored(XNamespace ns) => ignorable.Contains(ns);

        static string TextOf(XElement e)
        {
            var t = string.Concat(e.Nodes().OfType<XText>().Select(n => n.Value)).Trim();
            return t.Length == 0 ? null : t;
        }

        #region Objects

        object Build(XElement e, Ctx ctx)
        {
            var type = ResolveType(e.Name, e, false);
            var consumed = new HashSet<string>();
            object o;
            try
            {
                var args = e.Element(XName.Get("Arguments", XNs));
                var text = e.Elements().Any() ? null : TextOf(e);
                if (args != null)
                {
                    var values = args.Elements().Select(a => Provide(Build(a, ctx), null, null)).ToArray();
                    var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == values.Length
                        && c.GetParameters().Zip(values, (p, v) => v == null || p.ParameterType.IsInstanceOfType(v)).All(ok => ok))
                        ?? throw Fail($"No constructor of {type.Name} takes the x:Arguments given", e);
                    o = ctor.Invoke(values);
                }
                else if (text != null && ContentPropertyName(type) == null) o = ConvertText(text, type, null, null, e);
                else if (type == typeof(string)) o = "";
                else if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null) o = ConstructFromAttributes(type, e, consumed);
                else o = Activator.CreateInstance(type);
            }
            catch (Exception ex) { throw Wrap(ex, e); }
            Register(e, o, ctx.Scope);
            Fill(o, e, ctx.Push(o), consumed);
            return o;
        }

        /// <summary>Types without a parameterless constructor (Style): a constructor whose parameters are all named by attributes.</summary>
        object ConstructFromAttributes(Type type, XElement e, HashSet<string> consumed)
        {
            foreach (var c in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var attrs = c.GetParameters().Select(p => e.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None
                    && string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                if (attrs.Any(a => a == null)) continue;
                foreach (var a in attrs) consumed.Add(a.Name.LocalName);
                return c.Invoke(c.GetParameters().Select((p, i) => ConvertText(attrs[i].Value, p.ParameterType, null, type, attrs[i])).ToArray());
            }
            throw Fail($"{type.Name} has no parameterless constructor", e);
        }

        void Register(XElement e, object o, Scope scope) => Register((string)e.Attribute(XName_), o, scope, e);

        void Register(string name, object o, Scope scope, XObject node)
        {
            if (name == null) return;
            try { scope.Names.RegisterName(name, o); } catch (ArgumentException ex) { throw Fail(ex.Message, node); }
            if (o is Element element && element.StyleId == null) element.StyleId = name;
            // Outside templates, a named object is also written straight into a same-named
            // instance field of the calling type. In Xamarin.Forms the loader does not set these
            // fields; the generated InitializeComponent fetches them with FindByName after
            // loading.
            var field = scope.Parent == null ? callingType.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
            if (field != null && field.FieldType.IsInstanceOfType(o)) field.SetValue(root, o);
        }

        void Fill(object o, XElement e, Ctx ctx, HashSet<string> consumed)
        {
            // Every attribute in the x: namespace is skipped here; only x:Name and x:Key are read
            // elsewhere. As a result, x:TypeArguments and x:FactoryMethod have no effect in this
            // stub, whereas Xamarin.Forms honours them.
            var attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration && !Ignored(a.Name.Namespace) && a.Name.Namespace != XNs
                && a.Name.Namespace != XNamespace.Xml && !consumed.Contains(a.Name.LocalName));
            foreach (var a in o is Setter ? attrs.OrderBy(a => a.Name.LocalName != "Property") : attrs) ApplyAttribute(o, a, ctx);
            var content = new List<XElement>();
            foreach (var c in e.Elements())
            {
                if (Ignored(c.Name.Namespace) || c.Name == XName.Get("Arguments", XNs)) continue;
                if (c.Name.LocalName.Contains(".")) ApplyPropertyElement(o, c, ctx);
                else if (o is DataTemplate) content.Add(c);
                else AddContent(o, c, ctx);
            }
            if (o is DataTemplate template && content.Count > 0)
            {
                var c = content.Single();
                template.LoadTemplate = () =>
                {
                    var scope = new Scope(ctx.Scope);
                    var v = Build(c, new Ctx(ctx.Value, ctx.Parent, scope));
                    if (v is BindableObject bo) NameScope.SetNameScope(bo, scope.Names);
                    Complete(scope);
                    return v;
                };
            }
            else if (!e.Elements().Any() && TextOf(e) is string text && ContentPropertyName(o.GetType()) is string cp)
                SetMember(o, null, cp, text, e, ctx);
        }

        void AddContent(object o, XElement c, Ctx ctx)
        {
            var cp = ContentPropertyName(o.GetType());
            var v = Provide(Build(c, ctx), o, cp);
            if (cp != null) AssignOrAdd(o, cp, v, c, ctx);
            else if (!TryAdd(o, v, c)) throw Fail($"{o.GetType().Name} has no content property to hold {c.Name.LocalName}", c);
        }

        void ApplyPropertyElement(object o, XElement c, Ctx ctx)
        {
            var ln = c.Name.LocalName;
            var owner = ResolveType(XName.Get(ln.Substring(0, ln.IndexOf('.')), c.Name.NamespaceName), c, false);
            var name = ln.Substring(ln.IndexOf('.') + 1);
            var attached = owner.IsInstanceOfType(o) ? null : owner;
            var kids = c.Elements().Where(k => !Ignored(k.Name.Namespace)).ToList();
            if (kids.Count == 0 && TextOf(c) is string text) SetMember(o, attached, name, text, c, ctx);
            foreach (var k in kids)
            {
                var v = Provide(Build(k, ctx), o, name);
                if (attached != null) SetMember(o, attached, name, v, k, ctx);
                else AssignOrAdd(o, name, v, k, ctx);
            }
            // x:Name on a property element (CustomerSearch.xaml) names the property's value
            if (c.Attribute(XName_) is XAttribute n) Register(n.Value, GetMember(o, name), ctx.Scope, n);
        }

        /// <summary>Sets the property to v, or adds v to the collection the property holds when v is not of the property's type.</summary>
        void AssignOrAdd(object o, string name, object v, XElement node, Ctx ctx)
        {
            var pt = FindProperty(o.GetType(), name)?.PropertyType ?? FindBindable(o.GetType(), name)?.ReturnType;
            if (v != null && pt != null && !pt.IsInstanceOfType(v) && !(v is BindingBase) && GetMember(o, name) is object current && TryAdd(current, v, node)) return;
            SetMember(o, null, name, v, node, ctx);
        }

        bool TryAdd(object collection, object v, XElement node)
        {
            if (collection is ResourceDictionary rd)
            {
                var key = (string)node.Attribute(XKey) ?? (v as Style)?.TargetType.FullName ?? throw Fail("Resources need an x:Key", node);
                rd.Add(key, v);
                return true;
            }
            var add = collection.GetType().GetMethods().Concat(collection.GetType().GetInterfaces().SelectMany(i => i.GetMethods()))
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (v == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(v)));
            if (add == null) return false;
            try { add.Invoke(collection, new[] { v }); } catch (Exception ex) { throw Wrap(ex, node); }
            return true;
        }

        object GetMember(object o, string name)
        {
            var prop = FindProperty(o.GetType(), name);
            if (prop != null) return prop.GetValue(o);
            var bp = FindBindable(o.GetType(), name);
            return bp != null && o is BindableObject bo ? bo.GetValue(bp) : null;
        }

        object Provide(object v, object target, object property) =>
            v is IMarkupExtension me ? me.ProvideValue(new Services { TargetObject = target, TargetProperty = property, RootObject = root }) : v;

        #endregion

        #region Attributes and members

        void ApplyAttribute(object o, XAttribute a, Ctx ctx)
        {
            var name = a.Name.LocalName;
            Type owner = null;
            try
            {
                int dot = name.IndexOf('.');
                if (dot > 0)
                {
                    var ns = a.Name.Namespace == XNamespace.None ? a.Parent.GetDefaultNamespace() : a.Name.Namespace;
                    owner = ResolveType(ns + name.Substring(0, dot), a, false);
                    name = name.Substring(dot + 1);
                }
                if (o is Setter setter && owner == null && (name == "Property" || name == "Value"))
                {
                    var target = Ancestors(ctx).Select(c => c.Value).OfType<Style>().FirstOrDefault()?.TargetType
                        ?? throw Fail("A Setter must be inside a Style with a TargetType", a);
                    if (name == "Property") setter.Property = ResolveBindable(target, a.Value, a);
                    else setter.Value = ConvertValue(Value(a.Value, a, ctx, o, name), setter.Property.ReturnType, FindProperty(target, setter.Property.PropertyName), target, a);
                    return;
                }
                var ev = owner == null ? FindEvent(o.GetType(), name) : null;
                if (ev != null) WireEvent(o, ev, a.Value, a);
                else SetMember(o, owner, name, Value(a.Value, a, ctx, o, name), a, ctx);
            }
            catch (ForwardReference) { ctx.Scope.Pending.Add(() => ApplyAttribute(o, a, ctx)); }
            catch (Exception ex) { throw Wrap(ex, a); }
        }

        static IEnumerable<Ctx> Ancestors(Ctx ctx) { for (var c = ctx; c != null; c = c.Parent) yield return c; }

        object Value(string s, XObject node, Ctx ctx, object target, string property) =>
            s.StartsWith("{}") ? s.Substring(2) : s.StartsWith("{") ? Markup(s, node, ctx, target, property) : s;

        void SetMember(object o, Type attachedOwner, string name, object value, XObject node, Ctx ctx)
        {
            var type = attachedOwner ?? o.GetType();
            var bp = FindBindable(type, name);
            var prop = attachedOwner == null ? FindProperty(type, name) : null;
            var setter = attachedOwner?.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
            if (bp == null && prop == null && setter == null)
                throw Fail($"No property, bindable property, or event found for '{name}' on {type.Name}", node);
            try
            {
                if (value is BindingBase binding && bp != null && !(prop != null && typeof(BindingBase).IsAssignableFrom(prop.PropertyType)))
                {
                    ((BindableObject)o).SetBinding(bp, binding);
                    return;
                }
                var v = ConvertValue(value, prop?.PropertyType ?? setter?.GetParameters()[1].ParameterType ?? bp.ReturnType,
                    (MemberInfo)prop ?? attachedOwner?.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static), type, node);
                if (bp != null && o is BindableObject bo) bo.SetValue(bp, v);
                else if (prop != null) (prop.GetSetMethod(true) ?? throw Fail($"Property {name} of {type.Name} is read-only", node)).Invoke(o, new[] { v });
                else setter.Invoke(null, new[] { o, v });
            }
            catch (Exception ex) { throw Wrap(ex, node); }
        }

        void WireEvent(object o, EventInfo ev, string handler, XObject node)
        {
            var arity = ev.EventHandlerType.GetMethod("Invoke").GetParameters().Length;
            MethodInfo m = null;
            for (var t = root.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Declared | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(x => x.Name == handler && x.GetParameters().Length == arity);
            if (m == null) throw Fail($"No method {handler} on {root.GetType().Name} for event {ev.Name}", node);
            var d = m.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, m) : Delegate.CreateDelegate(ev.EventHandlerType, root, m);
            ev.GetAddMethod(true).Invoke(o, new object[] { d });
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetProperties(Declared | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0 && p.GetMethod?.IsPublic == true) is PropertyInfo p) return p;
            return null;
        }

        static EventInfo FindEvent(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetEvent(name, Declared | BindingFlags.Instance) is EventInfo e) return e;
            return null;
        }

        static BindableProperty FindBindable(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetField(name + "Property", Declared | BindingFlags.Static) is FieldInfo f && f.GetValue(null) is BindableProperty bp) return bp;
            return null;
        }

        BindableProperty ResolveBindable(Type target, string name, XObject node)
        {
            int dot = name.LastIndexOf('.');
            if (dot > 0) { target = ResolveTypeName(name.Substring(0, dot), node); name = name.Substring(dot + 1); }
            return FindBindable(target, name) ?? throw Fail($"No bindable property {name} on {target.Name}", node);
        }

        static string ContentPropertyName(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetCustomAttributes(false).FirstOrDefault(a => a.GetType().Name == "ContentPropertyAttribute") is object attr)
                    return (string)attr.GetType().GetProperty("Name").GetValue(attr);
            return null;
        }

        #endregion

        #region Markup extensions

        object Markup(string s, XObject node, Ctx ctx, object target, string property)
        {
            int i = 1;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}') i++;
            var name = s.Substring(1, i - 1);
            int end = s.LastIndexOf('}');
            if (end < i) throw Fail($"Unterminated markup extension {s}", node);
            string positional = null;
            var named = new List<KeyValuePair<string, string>>();
            foreach (var piece in Split(s.Substring(i, end - i), ','))
            {
                var eq = Split(piece, '=');
                if (eq.Count == 1) positional = piece.Trim();
                else named.Add(new KeyValuePair<string, string>(eq[0].Trim(), piece.Substring(piece.IndexOf('=') + 1).Trim()));
            }
            string Arg(string key) => positional ?? named.FirstOrDefault(kv => kv.Key == key).Value;
            var element = node as XElement ?? node.Parent;
            int colon = name.IndexOf(':');
            var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(name.Substring(0, colon));
            var local = name.Substring(colon + 1);
            if (ns == XNs)
                switch (local)
                {
                    case "Null": return null;
                    case "Type": return ResolveTypeName((string)ArgValue(Arg("TypeName")), node);
                    case "Static": return StaticMember((string)ArgValue(Arg("Member")), node);
                    case "Reference": return FindName((string)ArgValue(Arg("Name")), ctx, node);
                }
            // DynamicResource is resolved once, like StaticResource, and its value is assigned
            // directly. In Xamarin.Forms it links the property to the key, so the property follows
            // later changes to that resource.
            if (ns == FormsNs && (local == "StaticResource" || local == "DynamicResource")) return Resource((string)ArgValue(Arg("Key")), ctx, node);
            object ArgValue(string v)
            {
                if (v == null) return null;
                if (v.StartsWith("{")) return Markup(v, node, ctx, target, property);
                if (v.Length > 1 && (v[0] == '\'' || v[0] == '"') && v[v.Length - 1] == v[0]) v = v.Substring(1, v.Length - 2);
                return System.Text.RegularExpressions.Regex.Replace(v, @"\\(.)", "$1");
            }
            var type = ResolveType(ns + local, node, true);
            var ext = Activator.CreateInstance(type);
            if (ext is Binding b) b.Path = ".";
            if (positional != null)
                SetMember(ext, null, ContentPropertyName(type) ?? (ext is BindingBase ? "Path" : throw Fail($"{local} takes no positional value", node)), ArgValue(positional), node, ctx);
            foreach (var kv in named) SetMember(ext, null, kv.Key, ArgValue(kv.Value), node, ctx);
            return Provide(ext, target, property);
        }

        /// <summary>Splits at separators outside braces and quotes.</summary>
        static List<string> Split(string s, char sep)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\') i++;
                else if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (c == sep && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(s.Substring(start));
            return parts.Where(p => p.Trim().Length > 0 || sep == '=').ToList();
        }

        object Resource(string key, Ctx ctx, XObject node)
        {
            for (var c = ctx; c != null; c = c.Parent)
                if ((c.Value as ResourceDictionary ?? c.Value?.GetType().GetProperty("Resources")?.GetValue(c.Value) as ResourceDictionary) is ResourceDictionary rd
                    && rd.TryGetValue(key, out var v)) return v;
            if (Application.Current?.Resources is ResourceDictionary app && app.TryGetValue(key, out var av)) return av;
            throw Fail($"StaticResource not found for key {key}", node);
        }

        object FindName(string name, Ctx ctx, XObject node)
        {
            for (var s = ctx.Scope; s != null; s = s.Parent)
                if (s.Names.FindByName(name) is object v) return v;
            if (!ctx.Scope.Done) throw new ForwardReference();
            throw Fail($"Can not find the object referenced by `{name}`", node);
        }

        object StaticMember(string member, XObject node)
        {
            int dot = member.LastIndexOf('.');
            var type = ResolveTypeName(member.Substring(0, dot), node);
            var name = member.Substring(dot + 1);
            var f = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (f != null) return f.GetValue(null);
            return (type.GetProperty(name, BindingFlags.Public | BindingFlags.Static) ?? throw Fail($"No static member {member}", node)).GetValue(null);
        }

        #endregion

        #region Types and values

        Type ResolveTypeName(string qualified, XObject node)
        {
            var element = node as XElement ?? node.Parent;
            int colon = qualified.IndexOf(':');
            var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            return ResolveType(ns + qualified.Substring(colon + 1), node, false);
        }

        /// <summary>Default xmlns: Xamarin.Forms(.Xaml); x: System; clr-namespace:NS in any loaded assembly (the assembly name is not used).</summary>
        Type ResolveType(XName name, XObject node, bool markup)
        {
            var ns = name.NamespaceName;
            string[] prefixes = ns == FormsNs ? new[] { "Xamarin.Forms.", "Xamarin.Forms.Xaml." }
                : ns == XNs ? new[] { "System." }
                : ns.StartsWith("clr-namespace:") || ns.StartsWith("using:") ? new[] { ns.Substring(ns.IndexOf(':') + 1).Split(';')[0] + "." }
                : throw Fail($"Unknown xmlns {ns}", node);
            var names = markup ? new[] { name.LocalName + "Extension", name.LocalName } : new[] { name.LocalName, name.LocalName + "Extension" };
            foreach (var n in names)
                foreach (var p in prefixes)
                    if (FindType(p + n) is Type t) return t;
            throw Fail($"Type {name.LocalName} not found in xmlns {ns}", node);
        }

        Type FindType(string fullName) => typeCache.GetOrAdd(fullName, n =>
        {
            Type Search() => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(t => t != null);
            var found = Search();
            if (found != null) return found;
            foreach (var r in callingType.Assembly.GetReferencedAssemblies())
                try { Assembly.Load(r); } catch (Exception) { }
            return Search();
        });

        object ConvertValue(object value, Type t, MemberInfo member, Type owner, XObject node)
        {
            if (value == null || t.IsInstanceOfType(value)) return value;
            if (value is string s) return ConvertText(s, t, member, owner, node);
            var op = t.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null) return op.Invoke(null, new[] { value });
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(t) ?? t))
                return Convert.ChangeType(value, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
            throw Fail($"Cannot assign a {value.GetType().Name} to a {t.Name}", node);
        }

        object ConvertText(string s, Type t, MemberInfo member, Type owner, XObject node)
        {
            var inv = CultureInfo.InvariantCulture;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(double) && !double.TryParse(s, NumberStyles.Float, inv, out _) && Enum.TryParse<NamedSize>(s, true, out var named))
                return Device.GetNamedSize(named, owner);
            if (t == typeof(ImageSource))
                return s.StartsWith("resource://") ? ImageSource.FromResource(s.Substring("resource://".Length), callingType.Assembly)
                    : Uri.TryCreate(s, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? ImageSource.FromUri(uri) : ImageSource.FromFile(s);
            if (t == typeof(Type)) return ResolveTypeName(s, node);
            // Color, Thickness, LayoutOptions, GridLength, Rectangle, Point, Font, Keyboard...: the [TypeConverter] of the member or type
            var converter = (member?.GetCustomAttributes(true) ?? new object[0]).Concat(t.GetCustomAttributes(true)).FirstOrDefault(a => a.GetType().Name == "TypeConverterAttribute");
            if (converter != null)
            {
                var ct = Type.GetType((string)converter.GetType().GetProperty("ConverterTypeName").GetValue(converter), true);
                return ct.GetMethod("ConvertFromInvariantString", new[] { typeof(string) }).Invoke(Activator.CreateInstance(ct), new object[] { s });
            }
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(s, t, inv);
            if (StaticValue(t, s) is object sv) return sv;
            var parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null)
                ?? t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType == typeof(string));
            if (parse != null) return parse.Invoke(null, new object[] { s });
            throw Fail($"Cannot convert \"{s}\" into {t.Name}", node);
        }

        /// <summary>A public static field or property of t, of type t, named s (Color.Red, LayoutOptions.Center, Keyboard.Numeric).</summary>
        static object StaticValue(Type t, string s)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy;
            if (t.GetField(s, flags) is FieldInfo f && t.IsAssignableFrom(f.FieldType)) return f.GetValue(null);
            if (t.GetProperty(s, flags) is PropertyInfo p && t.IsAssignableFrom(p.PropertyType)) return p.GetValue(null);
            return null;
        }

        #endregion
    }
}
