// Stand-in for the platform's renderers: instead of drawing, it lists what the shown page holds
// (title, labels, entries, buttons, toolbar items, switches, pickers, list rows, the file a video
// view plays), in order, as lines of text, and keeps for each line the element that a touch on it
// reaches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Capture.Host
{
    /// <summary>One thing on the screen: its kind, the text a command matches, the element.</summary>
    public sealed class Item
    {
        public string Kind { get; set; }
        public string Text { get; set; }
        public string Line { get; set; }
        public object Target { get; set; }
        public int Row { get; set; }

        internal ItemsView Owner;
        internal object Value;
    }

    static class TextRenderer
    {
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly ConditionalWeakTable<Picker, object> Opens = new ConditionalWeakTable<Picker, object>();

        /// <summary>The items of the shown pages: containers first, the page in front last.</summary>
        public static List<Item> Render(IReadOnlyList<Page> shown)
        {
            var items = new List<Item>();
            var front = shown.Last();
            items.Add(new Item { Kind = "title", Text = front.Title, Line = "== " + front.Title + " ==", Target = front });
            foreach (var page in shown)
            {
                if (page is FlyoutPage flyout && !flyout.IsPresented && shown.Contains(flyout.Detail))
                {
                    items.Add(new Item { Kind = "menu", Text = "menu", Line = "(menu)", Target = flyout });
                }
                foreach (var tool in page.ToolbarItems)
                {
                    var toolName = string.IsNullOrEmpty(tool.Text) ? (tool.IconImageSource as FileImageSource)?.File : tool.Text;
                    items.Add(new Item { Kind = "toolbar", Text = toolName, Line = "toolbar [" + toolName + "]", Target = tool });
                }
            }
            var titleView = NavigationPage.GetTitleView(front);
            if (titleView != null)
            {
                Walk(titleView, items, 0);
            }
            if (front.IsBusy)
            {
                items.Add(new Item { Kind = "busy", Text = "busy", Line = "(busy)", Target = front });
            }
            if (front is ContentPage content && content.Content != null)
            {
                Walk(content.Content, items, 0);
            }
            return items;
        }

        static void Walk(Element element, List<Item> items, int row)
        {
            if (element is Picker opened && Opens.TryAdd(opened, null))
            {
                // The app opens a picker by focusing it (the phone shows its choices, even for a
                // hidden picker) until one is picked.
                ((IVisualElementController)opened).FocusChangeRequested += (s, e) => opened.SetValue(VisualElement.IsFocusedPropertyKey, e.Result = e.Focus);
            }
            if (element is VisualElement visual && !visual.IsVisible && !(element is Picker { IsFocused: true }))
            {
                return;
            }
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    Add(items, row, "label", text, text, label);
                    return;
                case Button button:
                    var caption = button.Text ?? button.AutomationId ?? button.StyleId ?? (button.ImageSource as FileImageSource)?.File ?? "button";
                    Add(items, row, "button", caption, "[" + caption + "]" + (button.IsEnabled ? "" : " (disabled)"), button);
                    return;
                case Entry entry:
                    AddField(items, row, entry.Placeholder, entry.Text, entry.IsPassword, entry);
                    return;
                case Editor editor:
                    AddField(items, row, editor.Placeholder, editor.Text, false, editor);
                    return;
                case SearchBar search:
                    AddField(items, row, search.Placeholder, search.Text, false, search);
                    return;
                case Switch toggle:
                    Add(items, row, "switch", NameOf(toggle), (toggle.IsToggled ? "(on) " : "(off) ") + NameOf(toggle), toggle);
                    return;
                case CheckBox check:
                    Add(items, row, "switch", NameOf(check), (check.IsChecked ? "(x) " : "( ) ") + NameOf(check), check);
                    return;
                case AsNum.XFControls.CheckBox box:
                    var boxName = box.Text ?? NameOf(box);
                    Add(items, row, "switch", boxName, (box.Checked ? "(x) " : "( ) ") + boxName, box);
                    return;
                case Picker picker:
                    var name = picker.Title ?? NameOf(picker);
                    // All choices are listed beside the chosen one at all times, while a platform
                    // picker shows them only once it is opened.
                    Add(items, row, "picker", name, name + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")
                        + " (" + string.Join(" | ", picker.Items) + ")", picker);
                    return;
                case DatePicker date:
                    Add(items, row, "date", NameOf(date), "date " + date.Date.ToString(date.Format ?? "d"), date);
                    return;
                case TimePicker time:
                    Add(items, row, "time", NameOf(time), "time " + time.Time, time);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        Add(items, row, "busy", "busy", "(busy)", busy);
                    }
                    return;
                case WebView web:
                    // Nothing is loaded or drawn here: a URL source is listed by its address, and
                    // any other source as "page".
                    var address = (web.Source as UrlWebViewSource)?.Url ?? "page";
                    Add(items, row, "web", address, "(web " + address + ")", web);
                    return;
                case Capture.Common.Controls.VideoView video:
                    Add(items, row, "video", video.FileSource, "(video " + video.FileSource + ")", video);
                    return;
                case ListView list:
                    WalkList(list, items);
                    return;
                case ItemsView itemsView:
                    WalkItems(itemsView, items);
                    return;
            }
            var before = items.Count;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, items, row);
            }
            if (items.Skip(before).All(i => string.IsNullOrEmpty(i.Text)) && element is View view && IsTappable(view))
            {
                // A tappable image or shape with no text: named by its id, else by its image file, else by its colour.
                items.RemoveRange(before, items.Count - before);
                var image = view as Image ?? view.Descendants().OfType<Image>().FirstOrDefault();
                var name = view.AutomationId ?? view.StyleId ?? (image?.Source as FileImageSource)?.File
                    ?? new[] { view }.Concat(view.Descendants().OfType<VisualElement>()).Select(v => v.BackgroundColor).Where(c => c.A > 0).Select(c => c.ToHex()).FirstOrDefault() ?? "image";
                Add(items, row, "image", name, "[" + name + "]", view);
            }
        }

        static void WalkList(ListView list, List<Item> items)
        {
            if (list.Header is View header)
            {
                Walk(header, items, 0);
            }
            // Every cell of every group is listed and can be touched here, not only the cells that
            // a platform's list would have on screen at the current scroll position.
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var groups = list.IsGroupingEnabled ? Enumerable.Range(0, templated.Count).Select(templated.GetGroup) : new[] { templated };
            foreach (var group in groups)
            {
                if (list.IsGroupingEnabled)
                {
                    var title = group.HeaderContent is TextCell headerCell ? headerCell.Text : group.Name;
                    Add(items, 0, "group", title, "-- " + title + " --", group.HeaderContent);
                }
                foreach (var cell in group.ToList())
                {
                    AddRow(items, cell, null, null, number => WalkCell(cell, items, number));
                }
            }
            if (list.Footer is View footer)
            {
                Walk(footer, items, 0);
            }
        }

        static void WalkCell(Cell cell, List<Item> items, int row)
        {
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    Walk(viewCell.View, items, row);
                    break;
                case TextCell text:
                    Add(items, row, "label", text.Text, text.Text, cell);
                    if (!string.IsNullOrEmpty(text.Detail))
                    {
                        Add(items, row, "label", text.Detail, text.Detail, cell);
                    }
                    break;
                case SwitchCell toggle:
                    Add(items, row, "switch", toggle.Text, (toggle.On ? "(on) " : "(off) ") + toggle.Text, cell);
                    break;
                case EntryCell entry:
                    AddField(items, row, entry.Placeholder ?? entry.Label, entry.Text, false, cell);
                    break;
            }
        }

        // CollectionView and CarouselView: each item gets a view from the template, kept while the
        // item stays in the list, as a platform keeps the view of a visible item.
        static void WalkItems(ItemsView view, List<Item> items)
        {
            var source = view.ItemsSource?.Cast<object>().Where(i => i != null).ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                if (view.EmptyView is View empty)
                {
                    Walk(empty, items, 0);
                }
                else if (view.EmptyView != null)
                {
                    Add(items, 0, "label", view.EmptyView.ToString(), view.EmptyView.ToString(), view);
                }
            }
            var old = ItemViews.GetOrCreateValue(view);
            var current = new Dictionary<object, View>();
            // Every item of the source gets a view and a row here, while a platform's
            // CollectionView or CarouselView makes views only for the items on screen, so any item
            // can be reached without scrolling.
            foreach (var item in source)
            {
                if (!current.ContainsKey(item))
                {
                    current[item] = old.TryGetValue(item, out var kept) ? kept : Create(view, item);
                }
                var itemView = current[item];
                AddRow(items, itemView, view, item, number =>
                {
                    if (itemView != null)
                    {
                        Walk(itemView, items, number);
                    }
                    else
                    {
                        Add(items, number, "label", item.ToString(), item.ToString(), view);
                    }
                });
            }
            foreach (var gone in old.Where(o => !current.ContainsKey(o.Key) && o.Value != null))
            {
                view.RemoveLogicalChild(gone.Value);
            }
            old.Clear();
            foreach (var pair in current)
            {
                old[pair.Key] = pair.Value;
            }
        }

        static View Create(ItemsView view, object item)
        {
            var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
            if (!(template?.CreateContent() is View content))
            {
                return null;
            }
            content.BindingContext = item;
            view.AddLogicalChild(content);
            return content;
        }

        // A row: one line that joins what the row holds; the row's own items stay for matching.
        static void AddRow(List<Item> items, object target, ItemsView owner, object value, Action<int> walk)
        {
            var number = RowCount(items) + 1;
            var row = new Item { Kind = "row", Row = number, Target = target, Owner = owner, Value = value };
            items.Add(row);
            var start = items.Count;
            walk(number);
            var parts = items.Skip(start).Select(i => i.Line).Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            foreach (var part in items.Skip(start))
            {
                part.Line = null;
            }
            row.Text = string.Join(" | ", parts);
            row.Line = number + ". " + row.Text;
        }

        static int RowCount(List<Item> items) => items.Count(i => i.Kind == "row");

        static void AddField(List<Item> items, int row, string placeholder, string text, bool password, object target)
        {
            var name = placeholder ?? NameOf(target as Element);
            // A password is shown as one '*' per character, while Android masks each character
            // with a dot.
            var shown = string.IsNullOrEmpty(text) ? "" : " " + (password ? new string('*', text.Length) : text);
            Add(items, row, "entry", name, "{" + name + "}" + shown, target);
        }

        static void Add(List<Item> items, int row, string kind, string text, string line, object target)
        {
            items.Add(new Item { Kind = kind, Text = text?.Trim(), Line = line?.Replace("\r", "").Replace("\n", " / "), Target = target, Row = row });
        }

        // A control without text of its own is named by its id, else by the label just before it.
        static string NameOf(Element element)
        {
            if (element == null)
            {
                return "";
            }
            var id = element.AutomationId ?? element.StyleId;
            if (id != null)
            {
                return id;
            }
            var siblings = (element.Parent as IElementController)?.LogicalChildren;
            var before = siblings?.TakeWhile(s => s != element).OfType<Label>().LastOrDefault();
            var after = siblings?.SkipWhile(s => s != element).OfType<Label>().FirstOrDefault();
            return (before ?? after)?.Text ?? element.GetType().Name;
        }

        public static bool IsTappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
    }
}
