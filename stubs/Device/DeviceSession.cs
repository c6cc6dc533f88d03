// Stand-in for the Android device: starts the MainLauncher activity, then plays the screen and the finger.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FieldServiceApp.Device
{
    /// <summary>
    /// One run of the app on the stand-in device: <see cref="Start"/> creates the activity and calls OnCreate,
    /// <see cref="Execute"/> runs one command and returns the screen as text.
    /// </summary>
    public class DeviceSession
    {
        object _activity;
        int _opened;

        #region Start
        public string Start()
        {
            var assembly = typeof(FieldServiceApp.Droid.MainActivity).Assembly;
            var launcher = assembly.GetTypes().First(t => t.GetCustomAttributes().Any(a => a.GetType().Name == "ActivityAttribute"
                                                                                       && Equals(a.GetType().GetProperty("MainLauncher")?.GetValue(a), true)));
            DeviceHost.RunOnUi(() =>
            {
                _activity = Activator.CreateInstance(launcher);
                ((Android.App.Activity)_activity).PerformCreate(null);
            });
            return Screen();
        }
        #endregion

        #region Commands
        public string Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return Screen();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string Arg(out string tail)
            {
                var s = rest.IndexOf(' ');
                tail = s < 0 ? string.Empty : rest.Substring(s + 1);
                return s < 0 ? rest : rest.Substring(0, s);
            }
            string error = null;
            DeviceHost.RunOnUi(() =>
            {
                try
                {
                    switch (verb)
                    {
                        case "show": break;
                        case "tap": Tap(Find(rest)); break;
                        // The whole text is set in one assignment, so the app sees one change.
                        // Typing on a phone would give one change per key.
                        case "type": { var name = Arg(out var text); Find<InputView>(name).GetType().GetProperty("Text")!.SetValue(Find<InputView>(name), text); break; }
                        case "pick": { var name = Arg(out var text); Pick(Find<Picker>(name), text); break; }
                        case "select": { var name = Arg(out var text); Select(Find<ListView>(name), text); break; }
                        case "toggle": Toggle(Find(rest)); break;
                        // The date is set directly from a yyyy-MM-dd string. No date dialog opens
                        // as it would on a phone.
                        case "date": { var name = Arg(out var text); Find<DatePicker>(name).Date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture); break; }
                        case "swipe": { var name = Arg(out var dir); Swipe(Find(name), dir); break; }
                        case "answer":
                            var dialog = DeviceHost.Dialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog is open");
                            if (!dialog.Answer(rest)) throw new InvalidOperationException("no such answer: " + rest);
                            break;
                        case "back": ((Android.App.Activity)_activity).OnBackPressed(); break;
                        default: DeviceHooks.Run(verb, rest); break;
                    }
                }
                catch (Exception e)
                {
                    while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    error = e.Message;
                }
            });
            return (error == null ? string.Empty : "! " + error + Environment.NewLine) + Screen();
        }

        void Tap(Element element)
        {
            switch (element)
            {
                // Only the Clicked event fires here. A finger on a real screen also raises Pressed
                // and Released first.
                case Button button: button.SendClicked(); return;
                case ImageButton imageButton: imageButton.SendClicked(); return;
            }
            // The element itself or what it holds, then what holds it
            var tap = Descendants(element).Select(e => (e, t: Taps(e).FirstOrDefault())).FirstOrDefault(x => x.t != null);
            if (tap.t == null)
                foreach (var parent in Ancestors(element))
                    if ((tap = (parent, Taps(parent).FirstOrDefault())).t != null) break;
            if (tap.t == null) throw new InvalidOperationException("nothing to tap on " + Describe(element));
            tap.t.SendTapped((View)tap.e);
        }

        static IEnumerable<TapGestureRecognizer> Taps(Element e) =>
            e is View v ? v.GestureRecognizers.OfType<TapGestureRecognizer>() : Enumerable.Empty<TapGestureRecognizer>();

        static void Pick(Picker picker, string text)
        {
            var items = picker.Items.ToList();
            var index = items.FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
            if (index < 0) throw new InvalidOperationException("no item " + text + " in " + string.Join(", ", items));
            // The choice is set at once. No picker dialog opens as it would on a phone.
            picker.SelectedIndex = index;
        }

        static void Select(ListView list, string text)
        {
            var rows = Rows(list).ToList();
            var row = int.TryParse(text, out var i) && i >= 0 && i < rows.Count ? rows[i]
                : rows.FirstOrDefault(r => Texts(r.cell).Any(t => t.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
            if (row.cell == null) throw new InvalidOperationException("no row " + text);
            list.NotifyRowTapped((Cell)row.cell);
        }

        static void Toggle(Element element)
        {
            // a label names the box beside it
            static bool Toggles(Element e) => e is Switch || e.GetType().GetProperty("IsChecked")?.PropertyType == typeof(bool);
            if (!Toggles(element))
                element = Ancestors(element).Select(a => Descendants(a).FirstOrDefault(Toggles)).FirstOrDefault(e => e != null) ?? element;
            switch (element)
            {
                case Switch s: s.IsToggled = !s.IsToggled; return;
                case Xamarin.Forms.CheckBox c: c.IsChecked = !c.IsChecked; return;
            }
            var property = element.GetType().GetProperty("IsChecked") ?? throw new InvalidOperationException("cannot toggle " + Describe(element));
            property.SetValue(element, !(bool)property.GetValue(element)!);
        }

        static void Swipe(Element element, string direction)
        {
            var dir = direction.Equals("left", StringComparison.OrdinalIgnoreCase) ? SwipeDirection.Left : SwipeDirection.Right;
            foreach (var e in Descendants(element).Concat(Ancestors(element)))
                if (e is View v)
                    foreach (var swipe in v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => (g.Direction & dir) != 0))
                    {
                        swipe.SendSwiped(v, dir);
                        return;
                    }
            throw new InvalidOperationException("nothing to swipe on " + Describe(element));
        }
        #endregion

        #region Finding
        /// <summary>The element of this kind that is named, or that the named control holds.</summary>
        T Find<T>(string nameOrText) where T : Element
        {
            var found = Find(nameOrText);
            return found as T ?? Descendants(found).OfType<T>().FirstOrDefault() ?? throw new InvalidOperationException(Describe(found) + " is no " + typeof(T).Name);
        }

        /// <summary>The visible element with this x:Name, else the first whose text is this.</summary>
        Element Find(string nameOrText)
        {
            var visible = Roots().SelectMany(Descendants).ToList();
            // an entry is known by its placeholder, also once it is filled in
            IEnumerable<string> Own(Element e) => e is InputView input && input.GetType().GetProperty("Placeholder")?.GetValue(input) is string p
                ? DeviceSession.Own(e).Append("(" + p + ")") : DeviceSession.Own(e);
            return visible.FirstOrDefault(e => e.StyleId == nameOrText)
                   ?? visible.FirstOrDefault(e => Own(e).Any(t => t == nameOrText))
                   ?? visible.FirstOrDefault(e => Own(e).Any(t => string.Equals(t, nameOrText, StringComparison.OrdinalIgnoreCase)))
                   ?? visible.FirstOrDefault(e => e is not Layout && Own(e).Any(t => t != null && t.IndexOf(nameOrText, StringComparison.OrdinalIgnoreCase) >= 0))
                   ?? visible.FirstOrDefault(e => e.GetType().Name == nameOrText)
                   ?? throw new InvalidOperationException("not on screen: " + nameOrText);
        }

        /// <summary>What is shown: popups over the page, the side menu when open, else the page.</summary>
        static IEnumerable<Element> Roots()
        {
            var popups = DeviceHooks.Popups().ToList();
            if (popups.Count > 0) return new[] { popups.Last() };
            var page = Application.Current?.MainPage;
            return page == null ? Enumerable.Empty<Element>() : new Element[] { page };
        }

        static IEnumerable<Element> Descendants(Element root)
        {
            if (root is VisualElement ve && !ve.IsVisible) yield break;
            yield return root;
            foreach (var child in Children(root))
                foreach (var d in Descendants(child))
                    yield return d;
        }

        /// <summary>What holds the element on screen, nearest first.</summary>
        static IEnumerable<Element> Ancestors(Element e)
        {
            List<Element> Path(Element from)
            {
                if (from == e) return new List<Element>();
                foreach (var child in Children(from))
                    if (Path(child) is { } path)
                    {
                        path.Add(from);
                        return path;
                    }
                return null;
            }
            return Roots().Select(Path).FirstOrDefault(p => p != null) ?? new List<Element>();
        }

        static IEnumerable<Element> Children(Element e)
        {
            switch (e)
            {
                case MasterDetailPage md:
                    return md.IsPresented ? new Element[] { md.Master } : new Element[] { md.Detail };
                case NavigationPage nav:
                    return nav.CurrentPage == null ? Enumerable.Empty<Element>() : new Element[] { nav.CurrentPage };
                case ListView list:
                    // the header (e.g. sort columns) above the rows
                    return (list.Header is Element header ? new[] { header } : Enumerable.Empty<Element>()).Concat(Rows(list).Select(r => (Element)r.cell));
            }
            return VisualTree.GetChildren(e);
        }

        static IEnumerable<(object item, Element cell)> Rows(ListView list) =>
            VisualTree.GetChildren(list).OfType<Cell>().Select(c => (c.BindingContext, (Element)c));
        #endregion

        #region Screen
        /// <summary>Lets the app settle, then prints the page, popups and open dialogs.</summary>
        public string Screen()
        {
            DeviceHost.WaitIdle(500, 180000);
            var sb = new StringBuilder();
            DeviceHost.RunOnUi(() =>
            {
                foreach (var root in Roots())
                    Print(root, 0, sb);
                foreach (var d in DeviceHost.Dialogs)
                    sb.AppendLine($"[{d.Kind}] {d.Title}: {d.Message} ({string.Join(" | ", d.Buttons)})");
                // what the app handed to other apps (mail, dialler, map, browser) since the last screen
                lock (Xamarin.Essentials.Launcher.OpenedUris)
                    for (; _opened < Xamarin.Essentials.Launcher.OpenedUris.Count; _opened++)
                        sb.AppendLine("[opened] " + Uri.UnescapeDataString(Xamarin.Essentials.Launcher.OpenedUris[_opened]).Replace("\n", "\\n"));
            });
            return sb.ToString();
        }

        static void Print(Element e, int depth, StringBuilder sb)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            var texts = Own(e).Where(t => !string.IsNullOrEmpty(t)).ToList();
            var named = !string.IsNullOrEmpty(e.StyleId);
            var show = named || texts.Count > 0 || e is Page || e is ListView || e is Cell;
            if (show)
            {
                sb.Append(new string(' ', depth * 2)).Append(e.GetType().Name);
                if (named) sb.Append(" #").Append(e.StyleId);
                if (texts.Count > 0) sb.Append(" \"").Append(string.Join("\" \"", texts)).Append('"');
                sb.AppendLine();
            }
            foreach (var child in Children(e))
                Print(child, show ? depth + 1 : depth, sb);
        }

        static IEnumerable<string> Texts(Element e) => Descendants(e).SelectMany(Own).Where(t => !string.IsNullOrEmpty(t));

        /// <summary>The text, value or state that a person sees on the element itself.</summary>
        static IEnumerable<string> Own(Element e)
        {
            switch (e)
            {
                case Page p: yield return p.Title; yield break;
                case Entry entry:
                    yield return string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text;
                    yield break;
                case Editor editor: yield return string.IsNullOrEmpty(editor.Text) ? "(" + editor.Placeholder + ")" : editor.Text; yield break;
                case Picker picker: yield return (picker.Title ?? "") + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-"); yield break;
                case DatePicker date: yield return date.Date.ToString("yyyy-MM-dd"); yield break;
                case Switch s: yield return s.IsToggled ? "[on]" : "[off]"; yield break;
                case Xamarin.Forms.CheckBox c: yield return c.IsChecked ? "[x]" : "[ ]"; yield break;
                case Button b: yield return b.Text; yield break;
                case Label { Text: null, FormattedText: { } formatted }: yield return formatted.ToString(); yield break;
            }
            var type = e.GetType();
            foreach (var name in new[] { "Text", "Title" })
                if (type.GetProperty(name)?.GetValue(e) is string s && !(e is Layout))
                {
                    yield return s;
                    yield break;
                }
            if (type.GetProperty("IsChecked")?.GetValue(e) is bool check) yield return check ? "[x]" : "[ ]";
            // a picture is known by its source
            if (type.GetProperty("Source")?.GetValue(e) is ImageSource source)
                yield return "img:" + source.ToString().Substring(source.ToString().IndexOf(':') + 1).Replace("FieldServiceApp.Resources.Images.", "");
        }

        static string Describe(Element e) => e.GetType().Name + (string.IsNullOrEmpty(e.StyleId) ? "" : " #" + e.StyleId);
        #endregion
    }
}
