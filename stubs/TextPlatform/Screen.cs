// Stands in for the phone's screen and the Xamarin.Forms platform renderer.
// Here: "draws" the shown page as text. It walks the page's visual tree in tree order, skips
// invisible subtrees, writes labels as plain lines and numbers everything that takes input
// ([n] buttons, image buttons, tappable views, toolbar items, list rows, checkboxes, entries,
// pickers; a running ActivityIndicator is "(busy)"), so the terminal's commands can address them by number.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TextPlatform
{
    internal enum InputKind { Button, ImageButton, Tap, Toolbar, Row, Check, Text, Picker }

    /// <summary>One numbered input of a drawn screen.</summary>
    internal sealed class InputItem
    {
        public InputKind Kind;
        public object Target;      // the view, the toolbar item, or the ListView of a row
        public int Row;            // list row index
        public Cell Cell;          // list row cell
        public bool Enabled;
    }

    /// <summary>A drawn screen: its text and its numbered inputs.</summary>
    internal sealed class ScreenShot
    {
        public Page Page;
        public string Text;
        public List<InputItem> Inputs;
    }

    internal sealed class ScreenWriter
    {
        static readonly FieldInfo NamesField = typeof(NameScope).GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic);
        readonly StringBuilder _text = new StringBuilder();
        readonly List<InputItem> _inputs = new List<InputItem>();

        /// <summary>Draws the leaf page of the chain (root page first, shown page last).</summary>
        public static ScreenShot Take(IReadOnlyList<Page> chain, IEnumerable<string> trailer)
        {
            var w = new ScreenWriter();
            var page = chain.Count > 0 ? chain[chain.Count - 1] : null;
            if (page == null)
                w.Line("== (no page) ==");
            else
            {
                w.Line(string.IsNullOrEmpty(page.Title) ? $"== {page.GetType().Name} ==" : $"== {page.GetType().Name}: {page.Title} ==");
                foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                    w.Input(new InputItem { Kind = InputKind.Toolbar, Target = item, Enabled = item.IsEnabled },
                            "toolbar: " + First(item.Text, SourceName(item.IconImageSource), "(item)"));
                w.Walk(page, true);
            }
            foreach (var line in trailer) w.Line(line);
            return new ScreenShot { Page = page, Text = w._text.ToString(), Inputs = w._inputs };
        }

        void Line(string text) => _text.Append(text.Replace("\r\n", "\n").Replace("\n", "\n    ")).Append('\n');

        void Input(InputItem item, string text)
        {
            _inputs.Add(item);
            Line($"[{_inputs.Count}] {text}{(item.Enabled ? "" : " (disabled)")}");
        }

        void Walk(Element e, bool enabled)
        {
            if (e is VisualElement ve)
            {
                if (!ve.IsVisible) return;
                enabled &= ve.IsEnabled;
            }
            switch (e)
            {
                case Button b:
                    Input(new InputItem { Kind = InputKind.Button, Target = b, Enabled = enabled }, First(b.Text, NameOf(b), SourceName(b.ImageSource), "(button)"));
                    return;
                case ImageButton ib:
                    Input(new InputItem { Kind = InputKind.ImageButton, Target = ib, Enabled = enabled }, Join(": ", NameOf(ib), SourceName(ib.Source)) ?? "(image button)");
                    return;
                case InputView iv:
                    var name = First(NameOf(iv), iv.Placeholder, iv.GetType().Name);
                    var text = iv is Entry en && en.IsPassword ? new string('*', (iv.Text ?? "").Length) : iv.Text;
                    var hint = string.IsNullOrEmpty(iv.Placeholder) || iv.Placeholder == name ? "" : $" ({iv.Placeholder})";
                    Input(new InputItem { Kind = InputKind.Text, Target = iv, Enabled = enabled }, $"{name}: {text}{hint}");
                    return;
                case Picker p:
                    var choice = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "";
                    Input(new InputItem { Kind = InputKind.Picker, Target = p, Enabled = enabled },
                          $"{First(p.Title, NameOf(p), "picker")}: {(string.IsNullOrEmpty(choice) ? "" : choice + " ")}{{{string.Join(" / ", p.Items)}}}");
                    return;
                case ListView lv:
                    WalkList(lv, enabled);
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning) Line("(busy)");
                    return;
                case WebView wv:
                    Line("web: " + (wv.Source is UrlWebViewSource u ? u.Url : wv.Source is HtmlWebViewSource h ? $"(html, {h.Html?.Length ?? 0} chars)" : "(none)"));
                    return;
            }
            if (e is View v)
            {
                var isChecked = CheckedOf(v);
                if (isChecked != null)
                {
                    Input(new InputItem { Kind = InputKind.Check, Target = v, Enabled = enabled }, (isChecked.Value ? "(x)" : "( )") + Prefix(" ", NameOf(v)));
                    return;
                }
                if (Taps(v).Any())
                {
                    var label = v is Label l ? LabelText(l)
                        : Join(": ", NameOf(v), First(string.Join(" | ", Texts(v)), string.Join(" ", Images(v))));
                    Input(new InputItem { Kind = InputKind.Tap, Target = v, Enabled = enabled }, First(label, "(tap)"));
                    if (!HasInputs(v, true)) return;
                }
            }
            if (e is Label lab)
            {
                var t = LabelText(lab);
                if (!string.IsNullOrEmpty(t) && !Taps(lab).Any()) Line(t);
                return;
            }
            foreach (var child in e.LogicalChildren.ToList())
                Walk(child, enabled);
        }

        void WalkList(ListView lv, bool enabled)
        {
            if (lv.HeaderElement is VisualElement header) Walk(header, enabled);
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.IsGroupingEnabled)
                Line("(grouped list: not shown)");
            else
                for (int i = 0; i < items.Count; i++)
                {
                    var cell = items[i];
                    Input(new InputItem { Kind = InputKind.Row, Target = lv, Row = i, Cell = cell, Enabled = enabled && cell.IsEnabled }, First(CellText(cell), "(row)"));
                }
            if (lv.FooterElement is VisualElement footer) Walk(footer, enabled);
        }

        static string CellText(Cell cell) => cell switch
        {
            ViewCell vc => vc.View == null ? null : string.Join(" | ", Texts(vc.View)),
            TextCell tc => Join(" | ", tc.Text, tc.Detail),
            EntryCell ec => Join(": ", ec.Label, ec.Text),
            SwitchCell sc => Join(": ", sc.Text, sc.On ? "on" : "off"),
            _ => null,
        };

        /// <summary>The texts of the visible labels and buttons under a view, in tree order.</summary>
        static List<string> Texts(Element e)
        {
            var list = new List<string>();
            foreach (var d in Visible(e))
            {
                var t = d is Label l ? LabelText(l) : d is Button b ? b.Text : null;
                if (!string.IsNullOrEmpty(t)) list.Add(t);
            }
            return list;
        }

        static IEnumerable<string> Images(Element e) =>
            Visible(e).OfType<Image>().Select(i => SourceName(i.Source)).Where(s => !string.IsNullOrEmpty(s));

        static bool HasInputs(Element e, bool skipSelf) =>
            Visible(e).Skip(skipSelf ? 1 : 0).Any(d => d is Button || d is ImageButton || d is InputView || d is Picker || d is ListView
                                                     || (d is View v && (Taps(v).Any() || CheckedOf(v) != null)));

        /// <summary>The element and its visible descendants, in tree order.</summary>
        static IEnumerable<Element> Visible(Element e)
        {
            if (e is VisualElement ve && !ve.IsVisible) yield break;
            yield return e;
            foreach (var child in e.LogicalChildren.ToList())
                foreach (var d in Visible(child))
                    yield return d;
        }

        internal static IEnumerable<TapGestureRecognizer> Taps(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>();

        /// <summary>A checkbox is any view with a bool IsChecked property (the app's checkbox comes from another assembly).</summary>
        internal static bool? CheckedOf(View v) =>
            v.GetType().GetProperty("IsChecked", typeof(bool)) is PropertyInfo p && p.CanRead ? (bool?)(bool)p.GetValue(v) : null;

        internal static string LabelText(Label l) =>
            l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        static string SourceName(ImageSource source) => source switch
        {
            null => null,
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource g => g.Glyph,
            _ => source.GetType().Name,
        };

        /// <summary>
        /// The element's name: a StyleId set on purpose, else its x:Name. XamlC registers names in the
        /// XAML root's NameScope (and copies the first one into StyleId); the nearest enclosing scope
        /// names it as its page uses it, and a control's own name for itself (x:Name="This") is not used.
        /// </summary>
        internal static string NameOf(Element e)
        {
            string outer = null;
            for (var a = e.Parent; a != null && outer == null; a = a.Parent)
                outer = NameIn(NameScope.GetNameScope(a), e);
            var own = NameIn(NameScope.GetNameScope(e), e);
            var style = string.IsNullOrEmpty(e.StyleId) || e.StyleId == own ? null : e.StyleId;
            return style != null && style != outer ? style : outer ?? style;
        }

        static string NameIn(INameScope scope, object o) =>
            scope is NameScope ns && NamesField?.GetValue(ns) is Dictionary<string, object> names
                ? names.FirstOrDefault(kv => ReferenceEquals(kv.Value, o)).Key : null;

        static string First(params string[] values) => values.FirstOrDefault(s => !string.IsNullOrEmpty(s));
        static string Prefix(string prefix, string s) => string.IsNullOrEmpty(s) ? "" : prefix + s;

        static string Join(string separator, params string[] parts)
        {
            var present = parts.Where(s => !string.IsNullOrEmpty(s)).ToList();
            return present.Count == 0 ? null : string.Join(separator, present);
        }
    }
}
