// The phone's stand-in (a console platform for Xamarin.Forms, not a real device):
// draws the visible page as text. Everything that can be tapped or typed into gets a number [n]
// for this render; Phone.Tap / Phone.Type act on those numbers the way a touch on a phone would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>The user's input does not fit what is on screen (not an app error).</summary>
    public sealed class InputException : ArgumentException
    {
        public InputException(string message) : base(message) { }
    }

    internal sealed class Target
    {
        public int Number;
        public string Text;
        public Element Element;
        public Action Tap;
        public Action<string> Type;
    }

    internal sealed class ScreenLine
    {
        public int Indent;
        public string Text;
        public Target Target;
    }

    internal sealed class RenderResult
    {
        public readonly List<ScreenLine> Lines = new List<ScreenLine>();
        public readonly List<Target> Targets = new List<Target>();
        /// <summary>Events the platform raises because something was shown (ItemAppearing, ...), run after the render.</summary>
        public readonly List<Action> After = new List<Action>();
        /// <summary>Pull-to-refresh actions of the lists on screen, in screen order.</summary>
        public readonly List<Action> Refreshers = new List<Action>();
        public string Text;
    }

    internal sealed class ScreenRenderer
    {
        const int IndentStep = 4;
        const string Empty = "_____";

        readonly Phone _phone;
        readonly ConditionalWeakTable<ListView, ListCache> _lists = new ConditionalWeakTable<ListView, ListCache>();
        readonly ConditionalWeakTable<ItemsView, ItemsCache> _itemsViews = new ConditionalWeakTable<ItemsView, ItemsCache>();
        readonly ConditionalWeakTable<WebView, StrongBox<string>> _webUrls = new ConditionalWeakTable<WebView, StrongBox<string>>();
        RenderResult _r;

        public ScreenRenderer(Phone phone) => _phone = phone;

        sealed class Ctx
        {
            public readonly int Indent;
            /// <summary>Non-null inside a numbered row / tappable container: its plain texts go into its line.</summary>
            public readonly List<string> Summary;

            public Ctx(int indent, List<string> summary = null)
            {
                Indent = indent;
                Summary = summary;
            }
        }

        sealed class ItemKeyComparer : IEqualityComparer<(object Item, int Occurrence)>
        {
            public static readonly ItemKeyComparer Instance = new ItemKeyComparer();

            public bool Equals((object Item, int Occurrence) x, (object Item, int Occurrence) y) =>
                x.Occurrence == y.Occurrence && (x.Item is ValueType ? object.Equals(x.Item, y.Item) : ReferenceEquals(x.Item, y.Item));

            public int GetHashCode((object Item, int Occurrence) key) =>
                HashCode.Combine(key.Item is ValueType ? key.Item.GetHashCode() : RuntimeHelpers.GetHashCode(key.Item), key.Occurrence);
        }

        sealed class ListCache
        {
            public object Source;
            public readonly Dictionary<(object, int), Cell> Cells = new Dictionary<(object, int), Cell>(ItemKeyComparer.Instance);
            public readonly HashSet<(object, int)> Appeared = new HashSet<(object, int)>(ItemKeyComparer.Instance);
        }

        sealed class ItemsCache
        {
            public object Source;
            public readonly Dictionary<(object, int), View> Views = new Dictionary<(object, int), View>(ItemKeyComparer.Instance);
        }

        /// <summary>Counts how often each item was met in one list during this render (so equal items get their own rows).</summary>
        sealed class Occurrences
        {
            readonly Dictionary<(object, int), int> _counts = new Dictionary<(object, int), int>(ItemKeyComparer.Instance);

            public readonly HashSet<(object, int)> Seen = new HashSet<(object, int)>(ItemKeyComparer.Instance);

            public (object, int) Next(object item)
            {
                var key = (item, 0);
                _counts.TryGetValue(key, out int n);
                _counts[key] = n + 1;
                Seen.Add((item, n));
                return (item, n);
            }
        }

        // ------------------------------------------------------------------ page

        public RenderResult Render(Application app, IReadOnlyList<Page> chain, Alert alert)
        {
            _r = new RenderResult();
            var root = new Ctx(0);
            if (chain.Count == 0)
            {
                Plain(root, "(no page)");
            }
            else
            {
                var leaf = chain[chain.Count - 1];
                RenderHeader(app, chain, leaf, root);
                RenderChildren(leaf, root);
            }

            var sb = new StringBuilder();
            foreach (var line in _r.Lines)
                sb.Append(' ', line.Indent).AppendLine(line.Text);
            if (alert != null)
                sb.AppendLine(alert.ToString());
            _r.Text = sb.ToString().TrimEnd('\n', '\r');
            var result = _r;
            _r = null;
            return result;
        }

        void RenderHeader(Application app, IReadOnlyList<Page> chain, Page leaf, Ctx ctx)
        {
            var title = leaf.Title;
            if (string.IsNullOrEmpty(title))
                title = "[" + leaf.GetType().Name + "]";

            var nav = chain.OfType<NavigationPage>().LastOrDefault();
            bool back = nav != null && nav.CurrentPage != null && nav.Navigation.NavigationStack.Count > 1
                && NavigationPage.GetHasBackButton(nav.CurrentPage);
            bool modal = (app?.NavigationProxy?.ModalStack?.Count ?? 0) > 0;
            Plain(ctx, $"=== {(back ? "< " : "")}{OneLine(title)} ==={(modal ? " (modal)" : "")}");

            var tabs = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabs != null)
            {
                var children = tabs.Children;
                var parts = new List<string>();
                for (int i = 0; i < children.Count; i++)
                    parts.Add($"tab {i + 1}: {TabTitle(children[i])}{(children[i] == tabs.CurrentPage ? "*" : "")}");
                Plain(ctx, string.Join(" | ", parts));
            }
        }

        static string TabTitle(Page page)
        {
            if (!string.IsNullOrEmpty(page.Title))
                return OneLine(page.Title);
            return "[" + page.GetType().Name + "]";
        }

        // ------------------------------------------------------------------ output helpers

        void Plain(Ctx ctx, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            if (ctx.Summary != null)
                ctx.Summary.Add(text);
            else
                _r.Lines.Add(new ScreenLine { Indent = ctx.Indent, Text = text });
        }

        Target NewTarget(Element element, Action tap, Action<string> type)
        {
            var target = new Target { Number = _r.Targets.Count + 1, Element = element, Tap = tap, Type = type };
            _r.Targets.Add(target);
            return target;
        }

        Target Numbered(Ctx ctx, Element element, string text, Action tap, Action<string> type)
        {
            var target = NewTarget(element, tap, type);
            target.Text = text;
            _r.Lines.Add(new ScreenLine { Indent = ctx.Indent, Text = $"[{target.Number}] {text}", Target = target });
            return target;
        }

        /// <summary>A numbered line whose text is the plain texts of what the body renders; numbered things inside follow, indented.</summary>
        Target Container(Ctx ctx, Element element, Action tap, Action<Ctx> body)
        {
            var target = NewTarget(element, tap, null);
            var line = new ScreenLine { Indent = ctx.Indent, Target = target };
            _r.Lines.Add(line);
            var inner = new Ctx(ctx.Indent + IndentStep, new List<string>());
            body(inner);
            var text = inner.Summary.Count > 0 ? string.Join(" | ", inner.Summary) : "(tap)";
            target.Text = text;
            line.Text = $"[{target.Number}] {text}";
            return target;
        }

        /// <summary>An unnumbered line made of the plain texts of the body (a group header).</summary>
        void Heading(Ctx ctx, string prefix, Action<Ctx> body)
        {
            if (ctx.Summary != null)
            {
                body(ctx);
                return;
            }
            var line = new ScreenLine { Indent = ctx.Indent };
            _r.Lines.Add(line);
            var inner = new Ctx(ctx.Indent + IndentStep, new List<string>());
            body(inner);
            line.Text = prefix + string.Join(" | ", inner.Summary);
        }

        void Leaf(Ctx ctx, Element element, string text, Action tap, Action<string> type = null)
        {
            if (tap != null || type != null)
                Numbered(ctx, element, string.IsNullOrEmpty(text) ? "(tap)" : text, tap, type);
            else
                Plain(ctx, text);
        }

        /// <summary>Text as one line; icon-font glyphs (Unicode private use area) are dropped, since a console cannot draw them.</summary>
        static string OneLine(string text)
        {
            if (text == null)
                return null;
            if (text.Any(c => c >= '\uE000' && c <= '\uF8FF'))
                text = new string(text.Where(c => c < '\uE000' || c > '\uF8FF').ToArray());
            if (text.IndexOf('\n') < 0 && text.IndexOf('\r') < 0)
                return text.Trim();
            var parts = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').Select(p => p.Trim()).Where(p => p.Length > 0);
            return string.Join(" / ", parts);
        }

        // ------------------------------------------------------------------ elements

        void RenderChildren(Element element, Ctx ctx)
        {
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is Grid grid)
                children = grid.Children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
            foreach (var child in children.ToList())
                RenderElement(child, ctx);
        }

        void RenderElement(Element element, Ctx ctx)
        {
            if (element == null)
                return;
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Page)
            {
                RenderChildren(element, ctx);
                return;
            }

            var view = element as View;
            // InputTransparent is never checked, so a view whose tap recognizers a device would
            // pass touches through can still be tapped here.
            Action gestures = view != null && HasTap(view) ? () => SendTaps(view, view.GestureRecognizers) : (Action)null;

            if (view != null && IsOfType(view, "Xamarin.Forms.GoogleMaps.Map"))
            {
                RenderMap(view, ctx, gestures);
                return;
            }
            if (view != null && IsOfType(view, "Lottie.Forms.AnimationView"))
            {
                var animation = view.GetType().GetProperty("Animation")?.GetValue(view);
                Leaf(ctx, view, $"<animation: {animation}>", gestures);
                return;
            }

            switch (element)
            {
                case Label label:
                    RenderLabel(label, ctx, gestures);
                    return;
                case Button button:
                    RenderButton(button, ctx);
                    return;
                case Entry entry:
                    RenderInput(entry, ctx, "entry", entry.IsPassword, () => entry.SendCompleted());
                    return;
                case Editor editor:
                    RenderInput(editor, ctx, "editor", false, () => editor.SendCompleted());
                    return;
                case Switch toggle:
                    RenderToggle(toggle, ctx, toggle.IsToggled ? "[x]" : "[ ]", Switch.IsToggledProperty, !toggle.IsToggled);
                    return;
                case Picker picker:
                    RenderPicker(picker, ctx);
                    return;
                case TimePicker timePicker:
                    RenderTimePicker(timePicker, ctx);
                    return;
                case Image image:
                    Leaf(ctx, image, ImageText(image.Source), gestures);
                    return;
                case WebView web:
                    RenderWebView(web, ctx, gestures);
                    return;
                case ActivityIndicator indicator:
                    Leaf(ctx, indicator, indicator.IsRunning ? "(cargando...)" : null, gestures);
                    return;
                case ListView list:
                    RenderListView(list, ctx);
                    return;
                case ItemsView items:
                    RenderItemsView(items, ctx);
                    return;
                case BoxView _:
                    Leaf(ctx, view, null, gestures);
                    return;
            }

            if (gestures != null)
                Container(ctx, element, gestures, inner => RenderChildren(element, inner));
            else
                RenderChildren(element, ctx);
        }

        // ------------------------------------------------------------------ taps

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static void SendTaps(View sender, IEnumerable<IGestureRecognizer> recognizers)
        {
            // Every tap recognizer fires on a single tap here, whatever its NumberOfTapsRequired;
            // on a device, one that needs two taps fires only on a double tap.
            foreach (var tap in recognizers.OfType<TapGestureRecognizer>().ToList())
                SendTapped(tap, sender);
        }

        static MethodInfo s_sendTapped;

        /// <summary>TapGestureRecognizer.SendTapped is for platforms only; reached by reflection so any XF 5 build works.</summary>
        static void SendTapped(TapGestureRecognizer tap, View sender)
        {
            if (s_sendTapped == null)
                s_sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(View) }, null);
            try
            {
                s_sendTapped.Invoke(tap, new object[] { sender });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        // ------------------------------------------------------------------ simple views

        static string LabelText(Label label)
        {
            return OneLine(label.Text);
        }

        void RenderLabel(Label label, Ctx ctx, Action gestures)
        {
            var text = LabelText(label);
            if (gestures != null)
                Numbered(ctx, label, string.IsNullOrWhiteSpace(text) ? IsIconOnly(label) ? "(icon)" : "(tap)" : text, gestures, null);
            else
                Plain(ctx, text);
        }

        static bool IsIconOnly(Label label)
        {
            var raw = label.Text;
            return !string.IsNullOrWhiteSpace(raw) && raw.Trim().All(c => c >= '\uE000' && c <= '\uF8FF' || char.IsWhiteSpace(c));
        }

        void RenderButton(Button button, Ctx ctx)
        {
            var text = OneLine(button.Text);
            if (string.IsNullOrWhiteSpace(text))
                text = string.IsNullOrWhiteSpace(button.Text) ? "button" : "icon";
            var line = $"({text}){(button.IsEnabled ? "" : " (disabled)")}";
            Numbered(ctx, button, line, () =>
            {
                if (!button.IsEnabled)
                {
                    _phone.Note($"({text}) is disabled; nothing happens");
                    return;
                }
                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
            }, null);
        }

        void RenderInput(InputView input, Ctx ctx, string kind, bool password, Action complete)
        {
            var label = !string.IsNullOrEmpty(input.Placeholder) ? OneLine(input.Placeholder) : kind;
            var text = input.Text;
            string shown = string.IsNullOrEmpty(text) ? Empty : password ? "****" : OneLine(text);
            var line = $"{label}: {shown}{(input.IsEnabled ? "" : " (disabled)")}";
            Numbered(ctx, input, line,
                () =>
                {
                    if (input.IsEnabled)
                        _phone.FocusElement(input);
                },
                value =>
                {
                    if (!input.IsEnabled)
                        throw new InputException($"\"{label}\" is disabled; nothing can be typed into it");
                    value = value ?? string.Empty;
                    _phone.FocusElement(input);
                    // The typed value replaces the text in one step, and Completed is always
                    // raised right after; on a device, TextChanged comes with each keystroke and
                    // Completed only when the user submits. Neither IsReadOnly nor MaxLength is
                    // applied here, unlike a device's input field.
                    input.SetValueFromRenderer(InputView.TextProperty, value);
                    complete();
                    _phone.UnfocusElement(input);
                });
        }

        void RenderToggle(View view, Ctx ctx, string text, BindableProperty property, bool tapValue)
        {
            var line = text + (view.IsEnabled ? "" : " (disabled)");
            Numbered(ctx, view, line,
                () =>
                {
                    if (view.IsEnabled)
                        view.SetValueFromRenderer(property, tapValue);
                    else
                        _phone.Note($"{text} is disabled; nothing happens");
                },
                value =>
                {
                    if (!view.IsEnabled)
                        throw new InputException($"{text} is disabled");
                    view.SetValueFromRenderer(property, ParseBool(value));
                });
        }

        static bool ParseBool(string value)
        {
            switch ((value ?? "").Trim().ToLowerInvariant())
            {
                case "1": case "true": case "on": case "yes": case "si": case "sí": case "x": return true;
                case "0": case "false": case "off": case "no": case "": return false;
                default: throw new InputException($"\"{value}\" is not on/off");
            }
        }

        void RenderPicker(Picker picker, Ctx ctx)
        {
            var items = picker.Items;
            var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? OneLine(items[picker.SelectedIndex]) : Empty;
            var title = !string.IsNullOrEmpty(picker.Title) ? OneLine(picker.Title) : "picker";
            var line = $"{title}: {selected}{(picker.IsEnabled ? "" : " (disabled)")}";
            Numbered(ctx, picker, line,
                () =>
                {
                    if (!picker.IsEnabled)
                    {
                        _phone.Note($"\"{title}\" is disabled; nothing happens");
                        return;
                    }
                    _phone.FocusElement(picker);
                    var options = picker.Items.ToList();
                    const string cancel = "Cancel";
                    _phone.ShowDialog(new Alert(AlertKind.Picker, title, null, options.Concat(new[] { cancel }), answer =>
                    {
                        if (answer == null)
                        {
                            _phone.UnfocusElement(picker);
                            return true;
                        }
                        var trimmed = answer.Trim();
                        int index = options.IndexOf(trimmed);
                        if (index < 0)
                            index = options.FindIndex(o => string.Equals(o?.Trim(), trimmed, StringComparison.OrdinalIgnoreCase));
                        if (index < 0 && int.TryParse(trimmed, out int number) && number >= 1 && number <= options.Count + 1)
                            index = number - 1;
                        if (index == options.Count || (index < 0 && string.Equals(trimmed, cancel, StringComparison.OrdinalIgnoreCase)))
                        {
                            _phone.UnfocusElement(picker);
                            return true;
                        }
                        if (index < 0)
                            return false;
                        picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                        _phone.UnfocusElement(picker);
                        return true;
                    }, cancel: cancel));
                },
                value =>
                {
                    if (!picker.IsEnabled)
                        throw new InputException($"\"{title}\" is disabled");
                    var options = picker.Items.ToList();
                    var trimmed = (value ?? "").Trim();
                    int index = options.IndexOf(trimmed);
                    if (index < 0)
                        index = options.FindIndex(o => string.Equals(o?.Trim(), trimmed, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 && int.TryParse(trimmed, out int number) && number >= 1 && number <= options.Count)
                        index = number - 1;
                    if (index < 0)
                        throw new InputException($"\"{value}\" is not one of the options of \"{title}\": {string.Join(", ", options)}");
                    _phone.FocusElement(picker);
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    _phone.UnfocusElement(picker);
                });
            if (ctx.Summary == null && items.Count > 0)
            {
                const int max = 25;
                var options = string.Join(" | ", items.Take(max).Select((s, i) => $"{i + 1} {OneLine(s)}"));
                _r.Lines.Add(new ScreenLine { Indent = ctx.Indent + IndentStep, Text = "options: " + options + (items.Count > max ? " | ..." : "") });
            }
        }

        void RenderTimePicker(TimePicker picker, Ctx ctx)
        {
            var text = picker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
            var line = $"time: {text}{(picker.IsEnabled ? "" : " (disabled)")}";
            Action<string> set = value =>
            {
                if (!picker.IsEnabled)
                    throw new InputException("the time picker is disabled");
                var time = ParseTime(value);
                _phone.FocusElement(picker);
                picker.SetValueFromRenderer(TimePicker.TimeProperty, time);
                _phone.UnfocusElement(picker);
            };
            // A tap opens a text prompt that takes HH:mm here, where a device shows its clock
            // dialog.
            Numbered(ctx, picker, line, () => OpenPrompt(picker, "Time (HH:mm)", text, set), set);
        }

        void OpenPrompt(VisualElement element, string title, string current, Action<string> set)
        {
            if (!element.IsEnabled)
            {
                _phone.Note($"{title} is disabled; nothing happens");
                return;
            }
            _phone.FocusElement(element);
            const string cancel = "Cancel";
            _phone.ShowDialog(new Alert(AlertKind.Prompt, title, null, new[] { "OK", cancel }, answer =>
            {
                if (answer == null || string.Equals(answer.Trim(), cancel, StringComparison.OrdinalIgnoreCase))
                {
                    _phone.UnfocusElement(element);
                    return true;
                }
                try
                {
                    set(answer);
                }
                catch (InputException)
                {
                    return false;
                }
                return true;
            }, cancel: cancel, placeholder: title, initialValue: current));
        }

        static double ParseNumber(string value)
        {
            if (double.TryParse((value ?? "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                return number;
            throw new InputException($"\"{value}\" is not a number");
        }

        internal static TimeSpan ParseTime(string value)
        {
            var text = (value ?? "").Trim();
            if (TimeSpan.TryParseExact(text, new[] { @"h\:mm", @"hh\:mm", @"h\:mm\:ss", @"hh\:mm\:ss" }, CultureInfo.InvariantCulture, out var time))
                return time;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
                return dateTime.TimeOfDay;
            throw new InputException($"\"{value}\" is not a time (use HH:mm)");
        }

        internal static string ImageText(ImageSource source)
        {
            string text;
            switch (source)
            {
                case null: return null;
                case FileImageSource file: text = file.File; break;
                case UriImageSource uri: text = uri.Uri?.ToString(); break;
                case StreamImageSource _: text = "stream"; break;
                default: text = source.GetType().Name; break;
            }
            return string.IsNullOrEmpty(text) ? null : $"<image: {text}>";
        }

        void RenderWebView(WebView web, Ctx ctx, Action gestures)
        {
            string url;
            switch (web.Source)
            {
                case UrlWebViewSource u: url = u.Url; break;
                case null: url = "blank"; break;
                default: url = web.Source.GetType().Name; break;
            }
            Leaf(ctx, web, $"<web: {url}>", gestures);

            // Nothing is loaded, but the page "loads" as far as the app can tell: Navigating, then Navigated.
            if (web.Source is UrlWebViewSource source && !string.IsNullOrEmpty(source.Url))
            {
                var box = _webUrls.GetValue(web, _ => new StrongBox<string>());
                if (box.Value != source.Url)
                {
                    box.Value = source.Url;
                    _r.After.Add(() =>
                    {
                        var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
                        web.SendNavigating(navigating);
                        if (!navigating.Cancel)
                            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, WebNavigationResult.Success));
                    });
                }
            }
        }

        // ------------------------------------------------------------------ map (stand-in assembly, by reflection)

        static bool IsOfType(object value, string fullName)
        {
            for (var type = value.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == fullName)
                    return true;
            }
            return false;
        }

        static object Get(object target, string property) => target?.GetType().GetProperty(property)?.GetValue(target);

        static string PositionText(object position)
        {
            if (position == null)
                return "(?)";
            var lat = Convert.ToDouble(Get(position, "Latitude"), CultureInfo.InvariantCulture);
            var lon = Convert.ToDouble(Get(position, "Longitude"), CultureInfo.InvariantCulture);
            return string.Format(CultureInfo.InvariantCulture, "({0:0.#####},{1:0.#####})", lat, lon);
        }

        void RenderMap(View map, Ctx ctx, Action gestures)
        {
            var pins = (Get(map, "Pins") as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            var center = Get(Get(map, "VisibleRegion"), "Center");
            var parts = pins.Select(p => $"{Get(p, "Label")} {PositionText(Get(p, "Position"))}").ToList();
            var text = "<map: " + (parts.Count > 0 ? string.Join("; ", parts) : "no pins")
                + (center != null ? "; center " + PositionText(center) : "") + ">";

            var send = map.GetType().GetMethod("SendMapClicked", BindingFlags.Instance | BindingFlags.Public);
            var positionType = send?.GetParameters().FirstOrDefault()?.ParameterType;
            // A tap clicks the map at the visible center, or at the first pin when no center is
            // known, rather than at a touched point; typing lat,lon clicks a chosen point instead.
            var tapAt = center ?? (pins.Count > 0 ? Get(pins[0], "Position") : null);
            Action<object> click = position =>
            {
                try
                {
                    send.Invoke(map, new[] { position });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            };
            Action tap = send != null && tapAt != null ? () => { gestures?.Invoke(); click(tapAt); } : gestures;
            Action<string> type = send == null ? (Action<string>)null : value =>
            {
                var numbers = (value ?? "").Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (numbers.Length != 2)
                    throw new InputException("type the map point as lat,lon");
                var position = Activator.CreateInstance(positionType, ParseNumber(numbers[0]), ParseNumber(numbers[1]));
                click(position);
            };
            Leaf(ctx, map, text, tap, type);
        }

        // ------------------------------------------------------------------ ListView

        ListCache ListCacheOf(ListView list)
        {
            var cache = _lists.GetValue(list, _ => new ListCache { Source = list.ItemsSource });
            if (!ReferenceEquals(cache.Source, list.ItemsSource))
            {
                // A new ItemsSource: the platform builds its rows anew and shows them again.
                cache.Source = list.ItemsSource;
                if (list.CachingStrategy != ListViewCachingStrategy.RetainElement)
                {
                    foreach (var cell in cache.Cells.Values)
                        ((IItemsView<Cell>)list).UnhookContent(cell);
                }
                cache.Cells.Clear();
                cache.Appeared.Clear();
            }
            return cache;
        }

        void RenderListView(ListView list, Ctx ctx)
        {
            var cache = ListCacheOf(list);
            if (list.HeaderElement != null)
                RenderElement(list.HeaderElement, ctx);

            if (list.IsRefreshing)
                Plain(ctx, "(cargando...)");
            else if (list.IsPullToRefreshEnabled && list.RefreshAllowed && list.IsEnabled)
                _r.Refreshers.Add(() => list.BeginRefresh());

            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var occurrences = new Occurrences();
            int rows = 0;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var header = group.HeaderContent;
                    if (header != null)
                        Heading(ctx, "# ", inner => RenderCellContent(header, inner));
                    else
                        Plain(ctx, "# " + OneLine(group.Name ?? group.BindingContext?.ToString()));
                    for (int i = 0; i < group.Count; i++, rows++)
                        RenderListRow(list, cache, occurrences, group, g, i, ctx);
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++, rows++)
                    RenderListRow(list, cache, occurrences, templated, 0, i, ctx);
            }
            if (rows == 0 && (!list.IsGroupingEnabled || templated.Count == 0))
                Plain(ctx, "(empty list)");

            // Rows whose items left the list are dropped (a recycled row is handed back to the list).
            foreach (var gone in cache.Cells.Keys.Where(k => !occurrences.Seen.Contains(k)).ToList())
            {
                if (list.CachingStrategy != ListViewCachingStrategy.RetainElement)
                    ((IItemsView<Cell>)list).UnhookContent(cache.Cells[gone]);
                cache.Cells.Remove(gone);
            }
            cache.Appeared.RemoveWhere(k => !occurrences.Seen.Contains(k));

            if (list.FooterElement != null)
                RenderElement(list.FooterElement, ctx);
        }

        void RenderListRow(ListView list, ListCache cache, Occurrences occurrences, ITemplatedItemsList<Cell> group, int groupIndex, int index, Ctx ctx)
        {
            var item = group.ListProxy[index];
            var key = occurrences.Next(item);
            if (!cache.Cells.TryGetValue(key, out var cell) || cell.Parent == null)
            {
                cell = list.CachingStrategy == ListViewCachingStrategy.RetainElement
                    ? group[index]
                    : group.ActivateContent(index, item);
                cache.Cells[key] = cell;
            }
            if (cell is ViewCell viewCell && (viewCell.View == null || !viewCell.View.IsVisible))
                return;
            // Every row is drawn without scrolling, so ItemAppearing comes once per row while its
            // item stays in the list, and ItemDisappearing is never raised. On a device, both
            // follow rows as they scroll into and out of view.
            if (cache.Appeared.Add(key))
            {
                var shown = cell;
                _r.After.Add(() => list.SendCellAppearing(shown));
            }
            var tappedCell = cell;
            RenderCell(cell, ctx, () => list.NotifyRowTapped(groupIndex, index, tappedCell));
        }

        /// <summary>A row: numbered (when the cell is enabled), its texts on its line, its own controls and menu items below.</summary>
        void RenderCell(Cell cell, Ctx ctx, Action rowTap)
        {
            Action tap = cell.IsEnabled ? rowTap : null;
            if (tap != null)
                Container(ctx, cell, tap, inner => RenderCellContent(cell, inner));
            else
                Heading(ctx, "", inner => RenderCellContent(cell, inner));

            // Context actions are always listed under their row here; on a device they show only
            // after a long press or a swipe.
            if (cell.HasContextActions)
            {
                var menuCtx = new Ctx(ctx.Indent + IndentStep);
                foreach (var menu in cell.ContextActions.ToList())
                {
                    var item = menu;
                    Numbered(menuCtx, item, $"{{menu: {OneLine(item.Text)}}}{(item.IsEnabled ? "" : " (disabled)")}",
                        () => ((IMenuItemController)item).Activate(), null);
                }
            }
        }

        void RenderCellContent(Cell cell, Ctx ctx)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    RenderElement(viewCell.View, ctx);
                    break;
                default:
                    // Cells other than ViewCell appear only as their type name and take no input
                    // here, whereas a device draws a TextCell's or SwitchCell's text and controls.
                    Plain(ctx, cell?.GetType().Name);
                    break;
            }
        }

        // ------------------------------------------------------------------ CarouselView

        ItemsCache ItemsCacheOf(ItemsView items)
        {
            var cache = _itemsViews.GetValue(items, _ => new ItemsCache { Source = items.ItemsSource });
            if (!ReferenceEquals(cache.Source, items.ItemsSource))
            {
                cache.Source = items.ItemsSource;
                foreach (var view in cache.Views.Values)
                    items.RemoveLogicalChild(view);
                cache.Views.Clear();
            }
            return cache;
        }

        View CreateItemView(ItemsView owner, DataTemplate template, object item)
        {
            View view;
            if (template == null)
            {
                view = new Label { Text = item?.ToString() };
            }
            else
            {
                var content = template.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                    view = new Label { Text = item?.ToString() };
            }
            view.BindingContext = item;
            owner.AddLogicalChild(view);
            return view;
        }

        void RenderItemsView(ItemsView items, Ctx ctx)
        {
            var cache = ItemsCacheOf(items);

            var all = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var occurrences = new Occurrences();

            void RenderItem(object item, Ctx itemCtx)
            {
                var key = occurrences.Next(item);
                if (!cache.Views.TryGetValue(key, out var view))
                {
                    view = CreateItemView(items, items.ItemTemplate, item);
                    cache.Views[key] = view;
                }
                if (!view.IsVisible)
                    return;
                RenderElement(view, itemCtx);
            }

            // Every item is drawn at once. A CarouselView is not limited to its current item and
            // cannot be swiped here, and tapping an item selects nothing unless its own view has
            // tap recognizers. EmptyView, Header and Footer are not drawn.
            foreach (var item in all)
                RenderItem(item, ctx);

            foreach (var gone in cache.Views.Keys.Where(k => !occurrences.Seen.Contains(k)).ToList())
            {
                items.RemoveLogicalChild(cache.Views[gone]);
                cache.Views.Remove(gone);
            }
        }
    }
}
