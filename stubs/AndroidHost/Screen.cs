// Stands in for the phone / Android, the host that runs the app: its screen. The native side of the
// window and its pages (a handler per page, so pages are "on the platform" and navigation
// completes), the dialogs (alerts, action sheets and prompts the user answers), and the screen
// written as text: the shown page's visible elements, one line each.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace AndroidHost;

/// <summary>The native view of the window or of a page: it has no pixels; it completes navigation requests.</summary>
sealed class NativeView(IMauiContext context, UiThread ui) : IViewHandler
{
    IElement? element;

    public IMauiContext? MauiContext { get; private set; } = context;
    /// <summary>
    /// A real handler holds an Android view here. This one holds none, so any code that reaches for
    /// PlatformView or ContainerView gets null.
    /// </summary>
    public object? PlatformView => null;
    public object? ContainerView => null;
    public bool HasContainer { get => false; set { } }
    public IElement? VirtualView => element;
    IView? IViewHandler.VirtualView => element as IView;
    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => element = view;
    /// <summary>
    /// Property changes reach no control, unlike a real handler, which maps each changed property
    /// onto its Android view.
    /// </summary>
    public void UpdateValue(string property) { }
    public void DisconnectHandler() { }
    /// <summary>
    /// Every measure returns a zero size, unlike a real handler, which measures its Android view.
    /// </summary>
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }

    public void Invoke(string command, object? args)
    {
        // A NavigationPage asks its native view to show a new stack; the native side tells it when done.
        if (command == nameof(IStackNavigation.RequestNavigation) && element is IStackNavigation stack && args is NavigationRequest request)
            ui.Dispatch(() =>
            {
                foreach (var page in request.NavigationStack.OfType<Page>())
                    Attach(page, MauiContext!, ui);
                stack.NavigationFinished(request.NavigationStack);
            });
    }

    /// <summary>Gives the page and the pages it shows a native view, as Android does when it shows them.</summary>
    public static void Attach(Page? page, IMauiContext context, UiThread ui)
    {
        if (page == null)
            return;
        if (page.Handler == null)
            page.Handler = new NativeView(context, ui);
        var inner = page switch
        {
            FlyoutPage f => [f.Flyout, f.Detail],
            NavigationPage n => n.Navigation.NavigationStack,
            IPageContainer<Page> c => [c.CurrentPage],
            _ => Array.Empty<Page>(),
        };
        foreach (var p in inner)
            Attach(p, context, ui);
    }
}

/// <summary>The app's services as the window sees them, plus the host's dialogs (MAUI looks them up by these keys).</summary>
sealed class WindowServices(IServiceProvider app, Dialogs dialogs) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => app.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => dialogs.Alert,
        "Microsoft.Maui.Controls.DisplayActionSheet" => dialogs.ActionSheet,
        "Microsoft.Maui.Controls.DisplayPrompt" => dialogs.Prompt,
        _ => (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for key {serviceKey}.");
}

/// <summary>The dialogs on the screen, newest last; each waits until the user answers with one of its buttons.</summary>
sealed class Dialogs
{
    public sealed record Dialog(string Kind, string? Title, string? Message, string?[] Buttons, Action<string> Answer, PromptArguments? Prompt = null);

    public readonly List<Dialog> Open = new();
    public string? PromptText;

    public Func<Page, AlertArguments, Task<bool>> Alert => (_, a) =>
    {
        var answer = new TaskCompletionSource<bool>();
        Open.Add(new("alert", a.Title, a.Message, [a.Accept, a.Cancel], b => answer.SetResult(b == a.Accept && a.Accept != null)));
        return answer.Task;
    };

    public Func<Page, ActionSheetArguments, Task<string>> ActionSheet => (_, a) =>
    {
        var answer = new TaskCompletionSource<string>();
        Open.Add(new("action sheet", a.Title, null, [a.Destruction, .. a.Buttons, a.Cancel], b => answer.SetResult(b)));
        return answer.Task;
    };

    public Func<Page, PromptArguments, Task<string>> Prompt => (_, a) =>
    {
        var answer = new TaskCompletionSource<string>();
        PromptText = a.InitialValue;
        Open.Add(new("prompt", a.Title, a.Message, [a.Accept, a.Cancel], b => answer.SetResult(b == a.Cancel ? null! : PromptText ?? ""), a));
        return answer.Task;
    };

    /// <summary>The back key closes the newest dialog as its cancel button (the last) does.</summary>
    public void Dismiss()
    {
        var top = Open[^1];
        Open.RemoveAt(Open.Count - 1);
        top.Answer(top.Buttons[^1]!);
    }

    public bool Answer(string button)
    {
        var top = Open[^1];
        var match = top.Buttons.FirstOrDefault(b => b != null && b.Equals(button, StringComparison.OrdinalIgnoreCase))
            ?? top.Buttons.FirstOrDefault(b => b != null && b.Contains(button, StringComparison.OrdinalIgnoreCase));
        if (match == null)
            return false;
        Open.RemoveAt(Open.Count - 1);
        top.Answer(match);
        return true;
    }
}

/// <summary>One thing on the screen a finger can reach.</summary>
sealed record Item(string Kind, string Text, Element Element, string? Name, object? Row = null, Element? Owner = null, int Group = -1, int Index = -1);

/// <summary>Writes the screen as text and keeps what is on it for the next command.</summary>
sealed class Screen
{
    public readonly List<Item> Items = new();
    readonly List<string> lines = new();
    readonly Dictionary<Element, string> names = new(ReferenceEqualityComparer.Instance);
    readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> rowViews = new();
    int quiet; // > 0 while inside a row or a tappable: its parts are indexed, not printed

    public static Page? Shown(Window window, out FlyoutPage? flyout)
    {
        flyout = null;
        Page? page = window.Navigation.ModalStack.LastOrDefault() ?? window.Page;
        while (true)
        {
            switch (page)
            {
                case FlyoutPage f: flyout ??= f; page = f.Detail; continue;
                case NavigationPage n: page = n.CurrentPage; continue;
                case IPageContainer<Page> c when c.CurrentPage != null: page = c.CurrentPage; continue;
            }
            return page;
        }
    }

    /// <summary>
    /// Every visible element and every row is written, however long the page. A device shows only
    /// what fits on the screen and needs a scroll for the rest.
    /// </summary>
    public string Render(Window window, Dialogs dialogs)
    {
        Items.Clear();
        lines.Clear();
        names.Clear();
        var page = Shown(window, out var flyout);
        if (flyout is { IsPresented: true })
        {
            lines.Add($"--- menu {flyout.Flyout.Title} ---");
            Page(flyout.Flyout);
            lines.Add("--- under the menu ---");
        }
        if (page != null)
        {
            var nav = page.Parent as NavigationPage;
            string back = nav?.Navigation.NavigationStack.Count > 1 || window.Navigation.ModalStack.Count > 0 ? "< " : "";
            lines.Add($"=== {back}{(string.IsNullOrWhiteSpace(page.Title) ? page.GetType().Name : page.Title.Trim())} ===");
            Page(page);
        }
        foreach (var d in dialogs.Open.TakeLast(1))
        {
            lines.Add($"*** {d.Kind}: {string.Join(" - ", new[] { d.Title, d.Message }.Where(t => !string.IsNullOrEmpty(t)))}");
            if (d.Prompt != null)
                lines.Add($"[entry prompt] {(string.IsNullOrEmpty(dialogs.PromptText) ? $"<{d.Prompt.Placeholder}>" : dialogs.PromptText)}");
            lines.AddRange(d.Buttons.Where(b => b != null).Select(b => $"[answer] {b}"));
        }
        return string.Join(Environment.NewLine, lines);
    }

    void Page(Page page)
    {
        CollectNames(page);
        if (page.IsBusy)
            lines.Add("[busy]");
        foreach (var t in page.ToolbarItems)
            Add("toolbar", t.Text, t, t.IsEnabled);
        Walk(page);
    }

    void Walk(Element e)
    {
        if (e is VisualElement { IsVisible: false })
            return;
        if (e.GetType().Assembly != typeof(Element).Assembly)
            CollectNames(e);
        if (e is View v && e is not Button && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
        {
            Add("tap", Texts(v), v, true);
            quiet++;
            Children(e);
            quiet--;
            return;
        }
        switch (e)
        {
            case Label l: Add("label", l.FormattedText?.ToString() ?? l.Text, l); return;
            case Button b: Add("button", b.Text, b, b.IsEnabled); return;
            case ImageButton ib: Add("imagebutton", ib.AutomationId ?? NameOf(ib), ib, ib.IsEnabled); return;
            case InputView i: Add(i is Editor ? "editor" : i is SearchBar ? "search" : "entry", Shows(i), i, i.IsEnabled); return;
            case Switch s: Add("switch", s.IsToggled ? "on" : "off", s, s.IsEnabled); return;
            case CheckBox c: Add("checkbox", c.IsChecked ? "on" : "off", c, c.IsEnabled); return;
            case Picker p: Add("picker", p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : $"<{p.Title}>", p, p.IsEnabled); return;
            case DatePicker d: Add("date", $"{d.Date:d}", d, d.IsEnabled); return;
            case TimePicker t: Add("time", $"{t.Time}", t, t.IsEnabled); return;
            case ActivityIndicator a: if (a.IsRunning) Add("busy", "", a); return;
            case ProgressBar p: Add("progress", $"{p.Progress:P0}", p); return;
            case WebView w: Add("web", (w.Source as UrlWebViewSource)?.Url ?? "", w); return;
            case Image: return;
            case ListView lv: ListRows(lv); return;
            case ItemsView iv: ItemRows(iv); return;
        }
        Children(e);
    }

    void Children(Element e)
    {
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().ToList())
            Walk(child);
    }

    void ListRows(ListView lv)
    {
        var templated = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
        if (lv.IsGroupingEnabled)
            for (int g = 0; g < templated.Count; g++)
            {
                var group = templated.GetGroup(g);
                Add("group", CellText(templated[g]), lv);
                for (int i = 0; i < group.Count; i++)
                    Row(lv, group[i], g, i);
            }
        else
            for (int i = 0; i < templated.Count; i++)
                Row(lv, templated[i], -1, i);
    }

    void Row(ListView lv, Cell cell, int group, int index)
    {
        Items.Add(new("row", CellText(cell), cell, null, cell.BindingContext, lv, group, index));
        Print("row", CellText(cell) + (lv.SelectedItem != null && lv.SelectedItem == cell.BindingContext ? " *" : ""), null, cell.IsEnabled);
        if (cell is ViewCell { View: { } view })
        {
            quiet++;
            Walk(view);
            quiet--;
        }
    }

    string CellText(Cell cell) => cell switch
    {
        TextCell t => string.Join(" | ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s))),
        ViewCell { View: { } v } => Texts(v),
        _ => cell.BindingContext?.ToString() ?? "",
    };

    void ItemRows(ItemsView iv)
    {
        var items = (iv.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new();
        if (iv is GroupableItemsView { IsGrouped: true })
            items = items.SelectMany(g => (g as IEnumerable)?.Cast<object>() ?? [g]).ToList();
        if (items.Count == 0)
        {
            if (iv.EmptyView is string s) Add("label", s, iv);
            else if (iv.EmptyView is View ev) Walk(ev);
            return;
        }
        var views = rowViews.GetOrCreateValue(iv);
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (!views.TryGetValue(item, out var view) && iv.ItemTemplate != null)
            {
                var template = iv.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, iv) : iv.ItemTemplate;
                // A view is built once for each item and kept for that item for as long as the
                // ItemsView lives. Android's CollectionView instead recycles a few views for the
                // rows that are on screen.
                view = (View)template.CreateContent();
                view.BindingContext = item;
                view.Parent = iv;
                views[item] = view;
            }
            string text = view != null ? Texts(view) : item.ToString() ?? "";
            bool selected = iv is SelectableItemsView sv && (sv.SelectedItem == item || sv.SelectedItems?.Contains(item) == true);
            Items.Add(new("row", text, (Element?)view ?? iv, null, item, iv, -1, i));
            Print("row", text + (selected ? " *" : "") + Swipes(view), null, true);
            if (view != null)
            {
                quiet++;
                Children(view);
                quiet--;
            }
        }
    }

    static string Swipes(View? row)
    {
        if (row == null || Descendants(row).OfType<SwipeView>().FirstOrDefault() is not { } sv)
            return "";
        static string Names(SwipeItems? items) => string.Join(",", items?.OfType<MenuItem>().Select(m => m.Text) ?? []);
        var parts = new[] { ("swipe right", Names(sv.LeftItems)), ("swipe left", Names(sv.RightItems)) }.Where(p => p.Item2 != "");
        return "  {" + string.Join("; ", parts.Select(p => $"{p.Item1}: {p.Item2}")) + "}";
    }

    public static IEnumerable<Element> Descendants(Element e)
    {
        yield return e;
        foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            foreach (var d in Descendants(c))
                yield return d;
    }

    /// <summary>The texts a row or a tappable area shows, visible ones only.</summary>
    static string Texts(View view)
    {
        var texts = new List<string>();
        void Collect(Element e)
        {
            if (e is VisualElement { IsVisible: false })
                return;
            string? t = e switch
            {
                Label l => l.FormattedText?.ToString() ?? l.Text,
                Button b => $"[{b.Text}]",
                InputView i => Shows(i),
                Switch s => s.IsToggled ? "(on)" : "(off)",
                CheckBox c => c.IsChecked ? "(x)" : "( )",
                Picker p => p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : null,
                _ => null,
            };
            if (!string.IsNullOrWhiteSpace(t))
                texts.Add(t.Trim());
            if (e is not (Label or Button or InputView))
                foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
                    Collect(c);
        }
        Collect(view);
        return string.Join(" | ", texts);
    }

    static string Shows(InputView i) => string.IsNullOrEmpty(i.Text) ? $"<{i.Placeholder}>" : i is Entry { IsPassword: true } ? new string('*', i.Text.Length) : i.Text;

    void Add(string kind, string? text, Element e, bool enabled = true)
    {
        var name = NameOf(e);
        Items.Add(new(kind, text ?? "", e, name));
        Print(kind, text, name, enabled);
    }

    void Print(string kind, string? text, string? name, bool enabled)
    {
        if (quiet == 0)
            lines.Add($"[{kind}{(name != null ? " " + name : "")}] {text}{(enabled ? "" : " (disabled)")}".TrimEnd());
    }

    public string? NameOf(Element e) => names.TryGetValue(e, out var n) ? n : !string.IsNullOrEmpty(e.StyleId) ? e.StyleId : e.AutomationId;

    /// <summary>x:Name: XAML (and code-built pages) keep named elements in fields of the page or view.</summary>
    void CollectNames(object owner)
    {
        for (var t = owner.GetType(); t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                if (f.GetValue(owner) is Element el && !names.ContainsKey(el))
                    names[el] = f.Name.StartsWith('<') ? f.Name[1..f.Name.IndexOf('>')] : f.Name.TrimStart('_');
    }
}
