// The host: the device that runs the app here. It installs the platform stand-ins, starts the app
// through MauiProgram, shows its window, and carries out typed commands (tap, drag, type, key, ...),
// after each of which it prints the current screen as text.
using System.Globalization;
using System.Reflection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;

namespace Host;

public class Device
{
    public const string Ready = "> ready";
    readonly UiThread ui = new();
    readonly string deviceDir;
    Window window = null!;
    MauiContext context = null!;
    readonly List<(string text, string[] buttons, TaskCompletionSource<object?> answer, Type kind)> alerts = new();
    public Android.Hardware.Usb.SpecialKeyboard Keyboard { get; } = new() { ManufacturerName = "ExampleSoft", ProductName = "Special Keyboard", VendorId = 1240, ProductId = 63, SerialNumber = "0001" };

    public Device(string deviceDir)
    {
        this.deviceDir = Directory.CreateDirectory(deviceDir).FullName;
        Android.Content.Context.DeviceDir = this.deviceDir;
    }

    public void Start()
    {
        PlatformSetup.Install(deviceDir, ui);
        ((Android.Hardware.Usb.UsbManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.UsbService)!).Attach(Keyboard);
        ui.Post(() =>
        {
            var app = MujDruhyHlas.MauiProgram.CreateMauiApp();
            context = new MauiContext(new Services(app.Services, this));
            var application = (IApplication)app.Services.GetRequiredService<IApplication>();
            window = (Window)application.CreateWindow(new ActivationState(context));
            window.Handler = new NoHandler(context);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            Prepare();
        });
        ui.WaitIdle();
    }

    Page CurrentPage
    {
        get
        {
            var shell = (Shell)window.Page!;
            return shell.Navigation.ModalStack.LastOrDefault() ?? shell.CurrentPage ?? shell;
        }
    }

    /// <summary>Gives every page shown what a platform would: a handler, and the page made ready.</summary>
    void Prepare()
    {
        var shell = (Shell)window.Page!;
        if (shell.Handler == null) shell.Handler = new NoHandler(context);
        shell.IsPlatformEnabled = true;
        var content = (IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem;
        content.GetOrCreateContent();
        foreach (var page in shell.Navigation.NavigationStack.Concat(shell.Navigation.ModalStack).Append(shell.CurrentPage).OfType<Page>())
        {
            if (page.Handler == null) page.Handler = new NoHandler(context);
            page.IsPlatformEnabled = true;
        }
    }

    /// <summary>Carries out one command; returns false on quit.</summary>
    public bool Do(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        var cmd = parts[0];
        var arg = parts.Length > 1 ? parts[1] : "";
        switch (cmd)
        {
            case "": case "show": break;
            case "quit": OnUi(() => ((IWindow)window).Destroying()); return false;
            case "wait": Thread.Sleep(int.Parse(arg)); break;
            case "type": AppHook.Type(arg); break;
            case "key": AppHook.Press(Enum.Parse<SharpHook.Native.KeyCode>(arg)); break;
            case "usb": Keyboard.PressKey((byte)Enum.Parse<AppThis.Global.GlobalConsts.EnExtControl>(arg)); break;
            case "answer": OnUi(() => Answer(arg)); break;
            case "swipe":
                {
                    var (target, dir) = SplitLast(arg);
                    OnUi(() =>
                    {
                        var view = (View)Find(target);
                        var swipe = view.GestureRecognizers.OfType<SwipeGestureRecognizer>().First();
                        ((ISwipeGestureController)swipe).SendSwipe(view, dir == "left" ? -200 : 200, 0);
                        ((ISwipeGestureController)swipe).DetectSwipe(view, dir == "left" ? SwipeDirection.Left : SwipeDirection.Right);
                    });
                    break;
                }
            case "back": OnUi(() => { var nav = ((Shell)window.Page!).Navigation; _ = nav.ModalStack.Count > 0 ? nav.PopModalAsync() : nav.PopAsync(); }); break;
            case "hold":
                {
                    var (target, ms) = SplitLast(arg);
                    OnUi(() => Interact(target, "start", null));
                    Thread.Sleep(int.Parse(ms));
                    OnUi(() => Interact(target, "end", null));
                    break;
                }
            case "drag":
                {
                    var words = arg.Split(' ');
                    var points = words.Skip(1).Select(p => { var xy = p.Split(','); return new PointF(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)); }).ToList();
                    OnUi(() =>
                    {
                        Interact(words[0], "start", points[0]);
                        foreach (var p in points.Skip(1)) Interact(words[0], "drag", p);
                        Interact(words[0], "end", points[^1]);
                    });
                    break;
                }
            case "set":
                {
                    var (target, value) = SplitLast(arg);
                    OnUi(() => Set(target, value));
                    break;
                }
            case "tap":
                {
                    Point? at = null;
                    var target = arg;
                    var m = System.Text.RegularExpressions.Regex.Match(arg, @"^(.*) @(-?[\d.]+),(-?[\d.]+)$");
                    if (m.Success) { target = m.Groups[1].Value; at = new Point(double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture)); }
                    OnUi(() => Tap(target, at));
                    break;
                }
            default: Console.WriteLine("UNKNOWN: " + line); break;
        }
        ui.WaitIdle();
        OnUi(Prepare);
        ui.WaitIdle();
        return true;
    }

    static SharpHook.TaskPoolGlobalHook AppHook => AppThis.Global.GlobalStatic.hook;

    static (string, string) SplitLast(string arg)
    {
        int i = arg.LastIndexOf(' ');
        return (arg[..i], arg[(i + 1)..]);
    }

    void OnUi(Action action)
    {
        using var done = new ManualResetEventSlim();
        ui.Post(() => { try { action(); } catch (Exception ex) { Console.WriteLine("ERROR: " + ex.Message); } finally { done.Set(); } });
        done.Wait();
    }

    #region finding elements
    /// <summary>A list's rows are made from its template, as a platform makes them when shown.</summary>
    static IEnumerable<Element> Children(Element e) => e is ListView lv
        ? ((ITemplatedItemsView<Cell>)lv).TemplatedItems.OfType<ViewCell>().Select(cell => cell.View)
        : ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>();

    static bool Visible(Element e) => e is not VisualElement v || v.IsVisible;

    IEnumerable<Element> VisibleTree(Element e)
    {
        if (!Visible(e)) yield break;
        yield return e;
        foreach (var c in Children(e)) foreach (var d in VisibleTree(c)) yield return d;
    }

    static string? TextOf(Element e) => e switch
    {
        Label l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text,
        Button b => b.Text,
        Entry en => en.Text,
        _ => null,
    };

    static string? NameOf(Element e)
    {
        for (Element? p = e; p != null; p = p.Parent)
            if (Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(p) is Microsoft.Maui.Controls.Internals.INameScope scope)
                foreach (var f in p.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    if (f.GetValue(p) == e && scope.FindByName(f.Name) == e) return f.Name;
        return null;
    }

    Element Find(string target)
    {
        var all = VisibleTree(CurrentPage).ToList();
        // Pictures have no text: "image:N" is the N-th picture shown.
        if (target.StartsWith("image:")) return all.OfType<Image>().ElementAt(int.Parse(target[6..]) - 1);
        return all.FirstOrDefault(e => TextOf(e)?.Trim() == target)
            ?? all.FirstOrDefault(e => e.ClassId == target)
            ?? all.FirstOrDefault(e => NameOf(e) == target)
            ?? all.FirstOrDefault(e => TextOf(e)?.Contains(target) == true)
            ?? throw new InvalidOperationException("not found: " + target);
    }
    #endregion

    #region acting
    void Tap(string target, Point? at)
    {
        var element = Find(target);
        for (Element? e = element; e != null; e = e.Parent)
            if (e is VisualElement { IsEnabled: false }) throw new InvalidOperationException("disabled: " + target);
        for (Element? e = element; e != null; e = e.Parent)
        {
            if (e is Button b) { b.SendClicked(); return; }
            if (e is CheckBox cb) { cb.IsChecked = !cb.IsChecked; return; }
            if (e is Switch sw) { sw.IsToggled = !sw.IsToggled; return; }
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                // No renderer lays the view out: a tap at a position gives it a size of 100 x 100,
                // so the position is in percent of the view.
                if (at != null && v.Width <= 0) v.Layout(new Rect(0, 0, 100, 100));
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                    .Invoke(tap, new object?[] { v, (Func<IElement?, Point?>)(_ => at) });
                return;
            }
        }
        throw new InvalidOperationException("nothing to tap: " + target);
    }

    void Interact(string target, string phase, PointF? point)
    {
        var gv = Find(target) as IGraphicsView ?? throw new InvalidOperationException("no GraphicsView: " + target);
        var points = new[] { point ?? new PointF(10, 10) };
        switch (phase)
        {
            case "start": gv.StartInteraction(points); break;
            case "drag": gv.DragInteraction(points); break;
            default: gv.EndInteraction(points, true); break;
        }
    }

    void Set(string target, string value)
    {
        var element = Find(target);
        for (Element? e = element; e != null; e = e.Parent)
        {
            var input = VisibleTree(e).FirstOrDefault(c => c is InputView || c is Switch || c is Stepper || c is CheckBox);
            switch (input)
            {
                case InputView iv: iv.Text = value; return;
                case Switch sw: sw.IsToggled = bool.Parse(value); return;
                case Stepper st: st.Value = double.Parse(value, CultureInfo.InvariantCulture); return;
                case CheckBox cb: cb.IsChecked = bool.Parse(value); return;
            }
        }
        throw new InvalidOperationException("nothing to set: " + target);
    }

    void Answer(string text)
    {
        if (alerts.Count == 0) throw new InvalidOperationException("no alert open");
        // Alerts are answered first opened, first answered, one for each answer command, and never
        // closed by the screen itself, unlike a platform dialog, which the user closes by tapping
        // one of its buttons.
        var alert = alerts[0];
        alerts.RemoveAt(0);
        // A yes/no alert gives true only when the answer is the text of its first button, which is
        // the Accept text when the app gave one; any other text gives false.
        if (alert.kind == typeof(bool)) alert.answer.SetResult(alert.buttons.Length > 0 && alert.buttons[0] == text);
        else alert.answer.SetResult(text == "cancel" ? null : text);
    }

    Task<T> Alert<T>(string text, params string?[] buttons)
    {
        var tcs = new TaskCompletionSource<object?>();
        alerts.Add((text, buttons.Where(b => b != null).ToArray()!, tcs, typeof(T)));
        return tcs.Task.ContinueWith(t => (T)t.Result!, TaskScheduler.FromCurrentSynchronizationContext());
    }
    #endregion

    #region the screen as text
    public string Screen()
    {
        string text = "";
        OnUi(() => text = Render());
        return text;
    }

    string Render()
    {
        var sb = new StringBuilder();
        var page = CurrentPage;
        sb.AppendLine($"== {page.GetType().Name} {page.Title}");
        images = VisibleTree(page).OfType<Image>().Select((image, i) => (image, i + 1)).ToDictionary(a => a.image, a => a.Item2);
        Render(page, sb, 0);
        foreach (var a in alerts) sb.AppendLine($"ALERT: {a.text} [{string.Join("|", a.buttons)}]");
        return sb.ToString();
    }

    Dictionary<Image, int> images = new();

    void Render(Element e, StringBuilder sb, int depth, string inherited = "")
    {
        if (!Visible(e)) return;
        var pad = new string(' ', depth * 2);
        var id = string.IsNullOrEmpty(e.ClassId) ? "" : $"#{e.ClassId} ";
        // "*" marks what the app highlights: a green frame, or the colour of the active mode.
        var mark = e is Border { Stroke: SolidColorBrush { Color: var c } } && c.Equals(Colors.Green)
            || e is VisualElement v && (!Brush.IsNullOrEmpty(v.Background) && v.Background is SolidColorBrush brush ? brush.Color : v.BackgroundColor) is Color bg
               && (bg.Equals(Color.FromRgb(180, 180, 250)) || bg.Equals(Color.FromRgb(180, 250, 180))) ? "* " : inherited;
        switch (e)
        {
            case Label l: sb.AppendLine($"{pad}{mark}{id}{TextOf(l)}" + (l.IsEnabled ? "" : " (disabled)")); return;
            case Button b: sb.AppendLine($"{pad}{mark}{id}[{b.Text}]" + (b.IsEnabled ? "" : " (disabled)")); return;
            case Image:
                sb.AppendLine($"{pad}{mark}{id}[image:{images[(Image)e]}]");
                return;
            case Entry en: sb.AppendLine($"{pad}{id}Entry {NameOf(en)}: {en.Text}"); return;
            case Switch sw: sb.AppendLine($"{pad}Switch: {(sw.IsToggled ? "on" : "off")}"); return;
            case Stepper st: sb.AppendLine($"{pad}Stepper: {st.Value}"); return;
            case GraphicsView gv:
                {
                    sb.AppendLine($"{pad}{id}GraphicsView {NameOf(gv)}");
                    var canvas = new RecordingCanvas();
                    gv.Drawable?.Draw(canvas, new RectF(0, 0, 1000, 400));
                    foreach (var line in canvas.Lines) sb.AppendLine($"{pad}  {line}");
                    return;
                }
        }
        // Children that each show as one line (a row of keys, the mode header) share one line.
        var lines = Children(e).Select(child => { var part = new StringBuilder(); Render(child, part, depth + 1, e is Border ? mark : ""); return part.ToString(); })
            .Where(part => part != "").ToList();
        if (lines.Count > 3 && lines.All(l => l.Count(ch => ch == '\n') == 1))
            sb.AppendLine(pad + "  " + string.Join(" | ", lines.Select(l => l.Trim())));
        else
            foreach (var part in lines) sb.Append(part);
    }
    #endregion

    #region what a platform gives to MAUI
    class ActivationState : IActivationState
    {
        public ActivationState(IMauiContext context) { Context = context; }
        public IMauiContext Context { get; }
        public IPersistedState State { get; } = new PersistedState();
    }

    /// <summary>A handler that does nothing: the element counts as shown on the platform.</summary>
    class NoHandler : IViewHandler
    {
        public NoHandler(IMauiContext context) { MauiContext = context; }
        public bool HasContainer { get; set; }
        public object? ContainerView => null;
        public IView? VirtualView { get; private set; }
        IElement? IElementHandler.VirtualView => VirtualView;
        public object? PlatformView => null;
        public IMauiContext? MauiContext { get; private set; }
        public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
        public void PlatformArrange(Rect frame) { }
        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view as IView;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args = null) { }
        public void DisconnectHandler() { }
    }

    /// <summary>The app's services, and the alert dialogs of this device.</summary>
    class Services : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider inner;
        readonly Device device;
        public Services(IServiceProvider inner, Device device) { this.inner = inner; this.device = device; }
        public object? GetService(Type serviceType) => inner.GetService(serviceType);
        /// <summary>
        /// The three alert keys are answered by the device, which queues the alert until an answer
        /// command comes, in place of a platform dialog; every other key goes to the app's own
        /// provider.
        /// </summary>
        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)((p, a) => device.Alert<bool>($"{a.Title} / {a.Message}", a.Accept, a.Cancel)),
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)((p, a) => device.Alert<string>($"{a.Title}", a.Buttons.Prepend(a.Cancel).Prepend(a.Destruction).ToArray())),
            "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)((p, a) => device.Alert<string>($"{a.Title} / {a.Message}", a.Accept, a.Cancel)),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };
        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) => GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException(serviceKey?.ToString());
    }
    #endregion
}
