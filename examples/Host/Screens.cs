// Part of the example host (plays the Android host's part for the app): what the user sees and touches. Headless
// pages have no handlers and CollectionViews make no item views, so the screen is read from the logical tree, and
// list items are made from the ItemTemplate with the item as BindingContext, as the platform would when it shows them.
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.Internals;

namespace OblaDor.Maui.Host;

internal static class Screens
{
    /// <summary>The page on top: the Shell's presented page (pushed or modal pages included), else the window's.</summary>
    public static Page CurrentPage()
    {
        var window = MauiPlatform.MauiPlatformHost.Window ?? throw new InvalidOperationException("no window");
        Page? page = window.Page is Shell shell ? shell.CurrentPage : window.Page;
        if (window.Page is { } root && root is not Shell && root.Navigation.ModalStack.LastOrDefault() is { } modal) page = modal;
        while (true)
        {
            switch (page)
            {
                case NavigationPage n: page = n.CurrentPage; continue;
                case TabbedPage t: page = t.CurrentPage; continue;
                case FlyoutPage f: page = f.Detail; continue;
            }
            return page ?? throw new InvalidOperationException("no page is shown (its creation failed? see the log)");
        }
    }

    /// <summary>"page: Type (route)", then the visible texts: labels plain, buttons [text], entries &lt;text&gt;.</summary>
    public static string Dump()
    {
        var page = CurrentPage();
        var route = (page.Parent is not null ? Shell.Current?.CurrentState?.Location?.OriginalString : null) ?? "";
        var text = new StringBuilder($"page: {page.GetType().FullName}  {route}".TrimEnd()).AppendLine();
        Walk(page, 1, (depth, e) =>
        {
            if (TextOf(e) is { } t) text.Append(' ', depth * 2).AppendLine(t);
        }, (depth, i) => text.Append(' ', depth * 2).AppendLine($"- item {i}"));
        return text.ToString().TrimEnd();
    }

    public static T? Find<T>(Element root) where T : Element
    {
        T? found = null;
        Walk(root, 0, (_, e) => found ??= e as T, null);
        return found;
    }

    private static string? TextOf(Element e)
    {
        string? t = e switch
        {
            Label l => l.FormattedText is { } f ? string.Concat(f.Spans.Select(s => s.Text)) : l.Text,
            Button b => string.IsNullOrWhiteSpace(b.Text) ? null : $"[{b.Text}]",
            WebView w => w.Source is UrlWebViewSource u ? $"(web page {u.Url})" : null,
            InputView i => !string.IsNullOrEmpty(i.Text) ? $"<{i.Text}>" : i.Placeholder is { Length: > 0 } p ? $"<({p})>" : "<>",
            _ => null,
        };
        return string.IsNullOrWhiteSpace(t) ? null : t.ReplaceLineEndings(" ");
    }

    /// <summary>
    /// Walks the visible tree in screen order: visual and logical children, Content properties (ContentView, Border,
    /// ScrollView, RefreshView, ContentPresenter of a ControlTemplate ...). Views with an ItemsSource and an
    /// ItemTemplate get one view per item (header, items or empty view).
    /// </summary>
    private static void Walk(Element root, int depth, Action<int, Element> visit, Action<int, int>? item)
    {
        var seen = new HashSet<Element>(ReferenceEqualityComparer.Instance);
        void Go(Element e, int d)
        {
            if (!seen.Add(e) || e is VisualElement { IsVisible: false } or VisualElement { Opacity: <= 0 }) return;
            visit(d, e);
            if (e is ItemsView items && items.ItemsSource is not null)
            {
                if (items is StructuredItemsView s) Extra(s.Header, s.HeaderTemplate, s, d);
                var list = Shown(items);
                if (list.Count == 0) Extra(items.EmptyView, items.EmptyViewTemplate, items, d);
                for (var i = 0; i < list.Count; i++)
                {
                    item?.Invoke(d, i);
                    Element? view;
                    try { view = Make(items.ItemTemplate, list[i], items); }
                    catch (Exception ex) { visit(d + 1, new Label { Text = $"(the item's view failed: {Program.Short(ex)})" }); continue; }
                    if (view is not null) Go(view, d + 1);
                    else if (items.ItemTemplate is null) visit(d + 1, new Label { Text = list[i]?.ToString() });
                }
                if (items is StructuredItemsView f) Extra(f.Footer, f.FooterTemplate, f, d);
                return;
            }
            foreach (var child in Children(e)) Go(child, d);
        }
        void Extra(object? content, DataTemplate? template, Element owner, int d)
        {
            if (content is Element el)
            {
                el.Parent ??= owner;   // as the platform shows it: inside the list, with the list's binding context
                BindableObject.SetInheritedBindingContext(el, owner.BindingContext);
                Go(el, d);
            }
            else if (Make(template, content ?? owner.BindingContext, owner) is { } view) Go(view, d);
            else if (content is string s) visit(d, new Label { Text = s });
        }
        Go(root, depth);
    }

    /// <summary>The items a list shows: those of each group, one after the other, when it is grouped.</summary>
    private static List<object> Shown(ItemsView view) =>
        view.ItemsSource.Cast<object>()
            .SelectMany(i => view is GroupableItemsView { IsGrouped: true } && i is IEnumerable group ? group.Cast<object>() : [i]).ToList();

    /// <summary>Item views stay realized, per list and item, as on a phone: a view that loads its data when bound keeps it.</summary>
    private static readonly ConditionalWeakTable<object, Realized> RealizedViews = new();

    private sealed record Realized(Element Owner, DataTemplate Template, Element View);

    /// <summary>What the platform does for a shown item: the template's content (a selector picks the template) bound to the item.</summary>
    private static Element? Make(DataTemplate? template, object? item, Element owner)
    {
        while (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, owner);
        var keep = item is not null && !item.GetType().IsValueType && item is not string;
        if (keep && RealizedViews.TryGetValue(item!, out var realized) && realized.Owner == owner && realized.Template == template) return realized.View;
        if (template?.CreateContent() is not { } content) return null;
#pragma warning disable CS0618 // ViewCell: ListView's item templates still make one
        var view = content is ViewCell cell ? cell.View : content as Element;
#pragma warning restore CS0618
        if (view is null) return null;
        view.BindingContext = item;    // first: the parent's binding context must not reach the item's bindings
        view.Parent = owner;           // for RelativeSource/ancestor bindings and resources
        if (keep) RealizedViews.AddOrUpdate(item!, new Realized(owner, template, view));
        return view;
    }

    private static IEnumerable<Element> Children(Element e)
    {
        var list = new List<Element>();
        if (e is IVisualTreeElement v) list.AddRange(v.GetVisualChildren().OfType<Element>());
        list.AddRange(((IElementController)e).LogicalChildren);
        foreach (var name in new[] { "Content", "PullableContent" })
            if (e.GetType().GetProperty(name)?.GetValue(e) is Element c) list.Add(c);
        return list;
    }

    /// <summary>
    /// The page's main list: the items of the first view (in screen order) with an ItemsSource, or, for a parameter
    /// of another type, of the first such view whose items (or the items of its groups) are of that type (a list
    /// shown inside a list item, a grouped list).
    /// </summary>
    private static IList? MainList(Page page, Type? itemType = null)
    {
        IEnumerable? first = null, source = null;
        Walk(page, 0, (_, e) =>
        {
            if ((e is ItemsView { ItemsSource: not null } i ? Shown(i) : BindableLayout.GetItemsSource(e)) is not { } items) return;
            first ??= items;
            if (itemType is null || source is not null) return;
            var list = items.Cast<object>().ToList();
            if (list.FirstOrDefault() is IEnumerable group and not string && !itemType.IsInstanceOfType(group))
                list = list.Cast<IEnumerable>().SelectMany(g => g.Cast<object>()).ToList();   // a grouped list: its groups' items
            if (list.FirstOrDefault() is { } item && itemType.IsInstanceOfType(item)) source = list;
        }, null);
        return (source ?? first)?.Cast<object>().ToList();
    }

    /// <summary>
    /// "tap Command [arg]": runs the command of the page's binding context (else of the page, else of another binding
    /// context on screen). The argument becomes the command's parameter: a string or number or enum when the command
    /// takes one, otherwise an index into the page's main list. Async commands are awaited (at most 30 s).
    /// </summary>
    public static async Task<string?> TapAsync(string args)
    {
        var parts = args.Split(' ', 2, StringSplitOptions.TrimEntries);
        var name = parts[0].Length > 0 ? parts[0] : throw new ArgumentException("usage: tap <Command> [arg]");
        var arg = parts.Length > 1 ? parts[1] : null;
        Task? running = null;
        await MauiPlatform.MauiPlatformHost.Invoke(() =>
        {
            var page = CurrentPage();
            var owners = new List<object> { };
            if (page.BindingContext is { } bc) owners.Add(bc);
            owners.Add(page);
            Walk(page, 0, (_, e) => { if (e.BindingContext is { } b && !owners.Contains(b)) owners.Add(b); }, null);
            var command = owners.Select(o => Command(o, name)).FirstOrDefault(c => c is not null)
                ?? throw new InvalidOperationException($"no command '{name}' on {page.GetType().Name} or its binding context");
            var parameter = Parameter(command, arg, page);
            if (!command.CanExecute(parameter)) throw new InvalidOperationException($"{name} cannot run now (CanExecute is false)");
            // The command of a pull-to-refresh view runs as a pull: the view turns refreshing, which runs it.
            if (Find<RefreshView>(page) is { } pull && pull.Command == command)
            {
                pull.IsRefreshing = true;
                running = (command as IAsyncRelayCommand)?.ExecutionTask;
                return;
            }
            if (command is IAsyncRelayCommand async) running = async.ExecuteAsync(parameter);
            // A touch runs as its own event on the UI loop: what its command throws is unhandled there (a crash).
            else MauiPlatform.MauiPlatformHost.Loop.Dispatch(() => command.Execute(parameter));
        });
        if (running is null) return null;
        if (await Task.WhenAny(running, Task.Delay(30_000)) != running) return "still running after 30 s";
        await running;
        return null;
    }

    /// <summary>"type text": the keyboard types into the page's first entry, search bar or editor (empty text clears it).</summary>
    public static void Type(string text)
    {
        var input = Find<InputView>(CurrentPage()) ?? throw new InvalidOperationException("no entry, search bar or editor on the current page");
        input.Text = text;
    }

    private static ICommand? Command(object owner, string name) =>
        (owner.GetType().GetProperty(name) ?? owner.GetType().GetProperty(name + "Command"))?.GetValue(owner) as ICommand;

    private static object? Parameter(ICommand command, string? arg, Page page)
    {
        if (arg is null) return null;
        var type = command.GetType().GetInterfaces().Concat([command.GetType()])
            .FirstOrDefault(t => t.IsGenericType && t.Name is "IRelayCommand`1" or "Command`1")?.GetGenericArguments()[0];
        if (type is null || type == typeof(object) || type == typeof(string)) return arg;
        var converter = TypeDescriptor.GetConverter(type);
        if (converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(arg);
        if (arg.Contains('=') && Activator.CreateInstance(type) is { } args)
        {
            // Event arguments a control hands its command (a map's placemark tap): Name=value;Name=value.
            foreach (var pair in arg.Split(';').Select(p => p.Split('=', 2)))
                type.GetProperty(pair[0])!.SetValue(args, pair[1]);
            return args;
        }
        var list = MainList(page, type) ?? throw new InvalidOperationException($"the parameter is a {type.Name}: give an index, but the page has no list");
        if (!int.TryParse(arg, out var index) || index < 0 || index >= list.Count)
            throw new ArgumentException($"the parameter is a {type.Name}: give an index into the page's list (0..{list.Count - 1})");
        // an item of another type hands on its property of the command's type (a content block's link)
        return type.IsInstanceOfType(list[index]) ? list[index]
            : list[index].GetType().GetProperties().FirstOrDefault(p => type.IsAssignableFrom(p.PropertyType))?.GetValue(list[index]) ?? list[index];
    }

    /// <summary>"check value": a touch on the radio button whose value (or text) that is.</summary>
    public static void Check(string value)
    {
        RadioButton? radio = null;
        Walk(CurrentPage(), 0, (_, e) => radio ??= e is RadioButton r && (r.Value?.ToString() == value || r.Content as string == value) ? r : null, null);
        (radio ?? throw new InvalidOperationException($"no radio button '{value}' on the current page")).IsChecked = true;
    }
}
