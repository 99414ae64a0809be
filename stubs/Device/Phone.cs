// The phone program (stubs/Device), not a stand-in: plays Android's part for the app. It launches an
// activity on the phone's main thread, waits until the app settles after each step, prints the
// current page as numbered text lines (Screen.cs) with any open dialog, what the app opened, the pushes
// it posted and the app's errors, and carries out one command a line (see Help). Tests drive the same class in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using MvvmCross.Forms.Presenters;
using Xamarin.Forms;
using Dialogs = Acr.UserDialogs.PhoneHooks;
using Essentials = Xamarin.Essentials.PhoneHooks;
using Push = Com.OneSignal.PhoneHooks;

namespace CalreRel.Device
{
    public sealed partial class Phone : IAsyncDisposable
    {
        public const string Help =
            "commands: tap N | type N text | pick N choice | back | menu | show | offline | online | " +
            "push [open] {\"title\":..,\"body\":..,\"data\":{..}} | launch | quit   " +
            "(N: a line number, or \"text\" of a line; a waiting question, file picker or sign-in takes the next line as its answer)";

        static Phone s_current;

        readonly List<string> _errors = new List<string>();
        readonly Func<Task<Activity>> _launch;
        Action<Exception> _onError;
        int _openedMark, _urisMark, _pushMark, _errorMark;
        (string Title, TaskCompletionSource<string> Answer, bool IsFile)? _pick;

        Phone(Func<Task<Activity>> launch) { _launch = launch; }

        /// <summary>The running activity (null once the app has closed).</summary>
        public Activity Activity { get; private set; }

        /// <summary>The last screen printed (what Do returned for the last step, or the first screen).</summary>
        public string Screen { get; private set; } = "";

        /// <summary>The numbered lines of the last screen (Items[i].Number == i + 1).</summary>
        public IReadOnlyList<ScreenItem> Items { get; private set; } = new ScreenItem[0];

        /// <summary>The page the user sees now (the presenter's current page).</summary>
        public Page CurrentPage => MvxFormsPagePresenter.CurrentPage;

        /// <summary>Every error the app raised on the main thread so far (type: message).</summary>
        public IReadOnlyList<string> Errors { get { lock (_errors) return _errors.ToArray(); } }

        /// <summary>How long one step may take to settle (default 20 s, or CALREREL_PHONE_TIMEOUT seconds).</summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(
            double.TryParse(Environment.GetEnvironmentVariable("CALREREL_PHONE_TIMEOUT"), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 20);

        /// <summary>
        /// Starts the app on a fresh phone: tr-TR culture, the given data folder, <paramref name="configure"/>
        /// (run before the launch), then TActivity launched as Android would, and waits for the first screen.
        /// A phone still running in this process is shut down first.
        /// </summary>
        public static async Task<Phone> Start<TActivity>(string dataDir, Action configure = null) where TActivity : Activity, new()
        {
            if (s_current != null) await s_current.DisposeAsync().ConfigureAwait(false);
            var culture = CultureInfo.GetCultureInfo("tr-TR");
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            dataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "calrerel-phone"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("CALREREL_PHONE_DIR", dataDir);
            Essentials.DataDirectory = dataDir;
            Essentials.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            Dialogs.Reset();
            Push.Reset();
            // A new app process: no MessagingCenter subscriber of an earlier app (its page models) is left.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
            configure?.Invoke();

            var phone = new Phone(async () => await Android.App.Activity.Launch<TActivity>().ConfigureAwait(false));
            s_current = phone;
            phone._onError = e => phone.Record(e);
            Forms.MainThread.UnhandledException += phone._onError;
            Forms.MainThread.NetworkDown = () => Essentials.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;
            Essentials.PickFile = phone.AskFile;
            Plugin.GoogleClient.PhoneHooks.Ask = Plugin.FacebookClient.PhoneHooks.Ask = SignInWithApple.PhoneHooks.Ask = phone.AskLine;
            await Forms.MainThread.InvokeAsync(() => { CultureInfo.CurrentCulture = culture; CultureInfo.CurrentUICulture = culture; }).ConfigureAwait(false);
            phone.Mark();
            await phone.LaunchActivity().ConfigureAwait(false);
            return phone;
        }

        async Task LaunchActivity()
        {
            try { Activity = await _launch().ConfigureAwait(false); }
            catch (Exception e) { Record(e); }
            await Step().ConfigureAwait(false);
        }

        /// <summary>Prints the screen again (messages and opened items of the last step included).</summary>
        public Task<string> Show() => Step();

        /// <summary>Carries out one command line and returns the screen after it (or a short message when the line does nothing).</summary>
        public async Task<string> Do(string command)
        {
            var line = (command ?? "").Trim();
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                if (_pick is { } pick)
                {
                    if (pick.IsFile && line.Length > 0 && !File.Exists(line)) return $"no such file: {line} (type a file path, or an empty line to cancel)";
                    Mark();
                    _pick = null;
                    pick.Answer.TrySetResult(line.Length == 0 ? null : pick.IsFile ? Path.GetFullPath(line) : line);
                    return await Step().ConfigureAwait(false);
                }
                if (Dialogs.Question != null && verb != "show" && verb != "quit" && verb != "back" && verb != "help")
                {
                    Mark();
                    bool answered = await OnMain(() => Dialogs.Answer(line)).ConfigureAwait(false);
                    return answered ? await Step().ConfigureAwait(false) : $"no such choice: {line}";
                }
                switch (verb)
                {
                    case "": case "show": return await Show().ConfigureAwait(false);
                    case "help": return Help;
                    case "quit": await DisposeAsync().ConfigureAwait(false); return "bye";
                    case "tap": return await Act(verb, rest, i => i.Tap, i => i.Tap()).ConfigureAwait(false);
                    case "type":
                    {
                        var (target, text) = SplitRef(rest);
                        return await Act(verb, target, i => i.Type, i => i.Type(text)).ConfigureAwait(false);
                    }
                    case "pick":
                    {
                        var (target, choice) = SplitRef(rest);
                        if (choice.Length == 0)
                        {
                            var item = Find(target, i => i.Pick);
                            return item?.Choices == null ? "usage: pick N choice"
                                : "choices: " + string.Join("  ", item.Choices.Select((c, n) => $"{n + 1}) {c}"));
                        }
                        return await Act(verb, target, i => i.Pick, i => i.Pick(choice)).ConfigureAwait(false);
                    }
                    case "back":
                        Mark();
                        if (Dialogs.Question != null) await OnMain(() => Dialogs.Cancel()).ConfigureAwait(false);
                        else if (_pick == null && Activity != null) await OnMain(Back).ConfigureAwait(false);
                        return await Step().ConfigureAwait(false);
                    case "menu":
                    {
                        var menu = await OnMain(() => Chain().OfType<MasterDetailPage>().LastOrDefault()).ConfigureAwait(false);
                        if (menu == null) return "this page has no menu";
                        Mark();
                        await OnMain(() => menu.IsPresented = !menu.IsPresented).ConfigureAwait(false);
                        return await Step().ConfigureAwait(false);
                    }
                    case "offline": case "online":
                        Mark();
                        await OnMain(() => Essentials.NetworkAccess = verb == "online" ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None).ConfigureAwait(false);
                        return await Step().ConfigureAwait(false);
                    case "push": return await Notify(rest).ConfigureAwait(false);
                    case "launch":
                        if (Activity != null && !Activity.IsFinishing) return "the app is running";
                        Mark();
                        await LaunchActivity().ConfigureAwait(false);
                        return Screen;
                    default: return $"unknown command: {verb}\n{Help}";
                }
            }
            catch (BadInputException e) { return e.Message; }
        }

        /// <summary>Runs work on the phone's main thread (for tests that look at the app's state).</summary>
        public Task<T> OnMain<T>(Func<T> work) => Forms.MainThread.InvokeAsync(work);

        public Task OnMain(Action work) => Forms.MainThread.InvokeAsync(work);

        async Task<string> Act(string verb, string target, Func<ScreenItem, Delegate> has, Action<ScreenItem> act)
        {
            var item = Find(target, has);
            if (item == null) return $"no line {target} to {verb}";
            if (!item.Enabled) return $"{item.Number}. {item.Kind} is disabled";
            Mark();
            try { await OnMain(() => act(item)).ConfigureAwait(false); }
            catch (BadInputException e) { return e.Message; }
            catch (Exception e) { Record(e); }
            return await Step().ConfigureAwait(false);
        }

        /// <summary>A line by number, or by its text / hint (exact first, then a part of it; quotes optional).</summary>
        ScreenItem Find(string target, Func<ScreenItem, Delegate> has)
        {
            target = target.Trim().Trim('"');
            if (target.Length == 0) return null;
            var items = Items;
            if (int.TryParse(target, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
                return n >= 1 && n <= items.Count && has(items[n - 1]) != null ? items[n - 1] : null;
            var able = items.Where(i => has(i) != null).ToList();
            var cmp = StringComparison.CurrentCultureIgnoreCase;
            return able.FirstOrDefault(i => string.Equals(i.Text, target, cmp)) ?? able.FirstOrDefault(i => string.Equals(i.Hint, target, cmp))
                ?? able.FirstOrDefault(i => i.Text.Contains(target, cmp)) ?? able.FirstOrDefault(i => i.Hint?.Contains(target, cmp) == true);
        }

        /// <summary>"N rest" or "\"some text\" rest".</summary>
        static (string Target, string Tail) SplitRef(string args)
        {
            if (args.StartsWith("\""))
            {
                int end = args.IndexOf('"', 1);
                if (end > 0) return (args.Substring(1, end - 1), args.Substring(end + 1).Trim());
            }
            int space = args.IndexOf(' ');
            return space < 0 ? (args, "") : (args.Substring(0, space), args.Substring(space + 1));
        }

        async Task<string> Notify(string args)
        {
            bool open = args.StartsWith("open", StringComparison.OrdinalIgnoreCase);
            if (open) args = args.Substring(4).Trim();
            JsonElement json;
            try { json = JsonDocument.Parse(args.Length == 0 ? "{}" : args).RootElement; }
            catch (JsonException e) { return "push needs a JSON object: " + e.Message; }
            string Str(string name) => json.ValueKind == JsonValueKind.Object && json.TryGetProperty(name, out var v) ? v.ToString() : null;
            Dictionary<string, object> data = null;
            if (json.ValueKind == JsonValueKind.Object && (json.TryGetProperty("data", out var d) || json.TryGetProperty("additionalData", out d)) && d.ValueKind == JsonValueKind.Object)
                data = d.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
            Mark();
            bool handled = await OnMain(() => open ? Push.Open(Str("title"), Str("body"), data) : Push.Receive(Str("title"), Str("body"), data)).ConfigureAwait(false);
            if (!handled) return "the app has no notification handler (notifications are off in its settings)";
            return await Step().ConfigureAwait(false);
        }

        static object Plain(JsonElement v) => v.ValueKind switch
        {
            JsonValueKind.String => v.GetString(),
            JsonValueKind.Number => v.TryGetInt64(out var l) ? l : v.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Null => null,
            _ => v.GetRawText(),
        };

        /// <summary>A push the app posted: to which players (this phone's id marked), when, and its title and text.</summary>
        static string Posted(Dictionary<string, object> push)
        {
            string Text(string key) => push.TryGetValue(key, out var v) && v is IDictionary<string, string> t
                ? (t.TryGetValue("tr", out var tr) ? tr : t.Values.FirstOrDefault()) : null;
            var to = push.TryGetValue("include_player_ids", out var ids) && ids is IEnumerable<string> list
                ? string.Join(", ", list.Select(id => id == Push.PlayerId ? id + " (this phone)" : id)) : "everyone";
            var when = push.TryGetValue("send_after", out var after) ? "after " + after : "now";
            return string.Join(" | ", new[] { "to " + to, when, Text("headings"), Text("contents") }.Where(x => !string.IsNullOrEmpty(x)));
        }

        Task<string> AskFile(string title) => Ask(title, true);

        /// <summary>A sign-in service's question (Google, Facebook, Apple): the next line is the answer.</summary>
        Task<string> AskLine(string title) => Ask(title, false);

        Task<string> Ask(string title, bool isFile)
        {
            var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pick = (title, answer, isFile);
            return answer.Task;
        }

        /// <summary>A new step: shown messages go, and only what happens from now on is reported.</summary>
        void Mark()
        {
            Dialogs.ClearMessages();
            _openedMark = Essentials.OpenedItems.Count;
            _urisMark = Forms.OpenedUris.Count;
            _pushMark = Push.Posted.Count;
            lock (_errors) _errorMark = _errors.Count;
        }

        void Record(Exception e)
        {
            while (e is AggregateException a && a.InnerExceptions.Count == 1) e = a.InnerException;
            if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            lock (_errors) _errors.Add($"{e.GetType().Name}: {e.Message}");
        }

        bool Waiting => _pick != null || Dialogs.Question != null;

        /// <summary>
        /// Waits until the main thread is idle (nothing queued or running, no HTTP request in flight, for
        /// 300 ms), the presenter is done and no loading dialog is shown; or until a question or the file
        /// picker waits for the user.
        /// </summary>
        bool Settle()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                var left = SettleTimeout - clock.Elapsed;
                if (left <= TimeSpan.Zero || !Forms.WaitIdle(left)) return false;
                if (Waiting) return true;
                if (!MvxFormsPagePresenter.IsBusy && !Dialogs.Open.Any(d => d.Kind == Dialogs.DialogKind.Loading || d.Kind == Dialogs.DialogKind.Progress))
                    return true;
                Thread.Sleep(20);
            }
        }

        async Task<string> Step()
        {
            bool settled = await Task.Run(Settle).ConfigureAwait(false);
            var (text, items) = await OnMain(Render).ConfigureAwait(false);
            if (!settled) text += $"\nbusy: the app has not settled after {SettleTimeout.TotalSeconds:0} s";
            Items = items;
            Screen = text;
            return text;
        }

        /// <summary>Android's back key: an open drawer (master/detail menu) closes, as its layout does; else the activity gets it.</summary>
        void Back()
        {
            var menu = Chain().OfType<MasterDetailPage>().LastOrDefault();
            if (menu != null && menu.IsPresented) menu.IsPresented = false;
            else Activity.OnBackPressed();
        }

        /// <summary>The pages from the top modal (or main page) down to the one shown.</summary>
        static List<Page> Chain()
        {
            var list = new List<Page>();
            var root = Application.Current?.MainPage;
            if (root == null) return list;
            var modals = root.Navigation.ModalStack;
            for (var page = modals.Count > 0 ? modals[modals.Count - 1] : root; page != null;)
            {
                list.Add(page);
                page = page switch
                {
                    NavigationPage n => n.CurrentPage,
                    MasterDetailPage m => m.IsPresented ? m.Master : m.Detail,
                    TabbedPage t => t.CurrentPage,
                    _ => null,
                };
            }
            return list;
        }

        (string, IReadOnlyList<ScreenItem>) Render()
        {
            var b = new ScreenBuilder();
            var sb = new StringBuilder();
            var chain = Chain();
            if (Activity == null || Activity.IsFinishing) sb.Append("== (the app is closed: launch starts it again) ==");
            else if (chain.Count == 0) sb.Append("== (no page yet) ==");
            else
            {
                var page = chain[chain.Count - 1];
                var menu = chain.OfType<MasterDetailPage>().LastOrDefault();
                // The action bar shows the title of a tabbed page, not of its current tab.
                var titled = chain.Count > 1 && chain[chain.Count - 2] is TabbedPage tabbed && !string.IsNullOrEmpty(tabbed.Title) ? tabbed : page;
                sb.Append($"== {ScreenBuilder.Title(titled)} ==");
                if (menu != null) sb.Append(menu.IsPresented ? " [menu open]" : " [menu]");
                if (Essentials.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet) sb.Append(" [offline]");
                if (NavigationPage.GetTitleView(page) is View titleView) b.Walk(titleView);
                foreach (var tool in Enumerable.Reverse(chain).SelectMany(p => p.ToolbarItems).Distinct()) b.AddToolbar(tool);
                foreach (var tabs in chain.OfType<TabbedPage>())
                    foreach (var child in tabs.Children) b.AddTab(tabs, child);
                try
                {
                    if (page is ContentPage content) b.Walk(content.Content);
                    else if (!(page is NavigationPage || page is TabbedPage || page is MasterDetailPage))
                        foreach (var child in ScreenBuilder.Children(page)) b.Walk(child);
                }
                catch (Exception e) { Record(e); }   // a template that fails: the lines so far are shown, and the error
            }
            foreach (var item in b.Items) sb.Append('\n').Append(item);
            foreach (var dialog in Dialogs.Open) sb.Append("\ndialog: ").Append(dialog);
            if (_pick is { } pick) sb.Append(pick.IsFile ? $"\ndialog: [file] {pick.Title}  (type a file path; an empty line cancels)"
                : $"\ndialog: [sign-in] {pick.Title}  (type the answer; an empty line cancels)");
            foreach (var opened in Essentials.OpenedItems.Skip(_openedMark)) sb.Append("\nopened: ").Append(opened);
            foreach (var uri in Forms.OpenedUris.Skip(_urisMark)) sb.Append("\nopened: uri: ").Append(uri);
            foreach (var push in Push.Posted.Skip(_pushMark)) sb.Append("\npush posted: ").Append(Posted(push));
            lock (_errors) foreach (var error in _errors.Skip(_errorMark)) sb.Append("\nerror: ").Append(error);
            return (sb.ToString(), b.Items);
        }

        /// <summary>Closes the app (the activity finishes) and lets go of the phone's hooks.</summary>
        public async ValueTask DisposeAsync()
        {
            if (s_current != this) return;
            s_current = null;
            try
            {
                if (Activity != null && !Activity.IsFinishing) await OnMain(() => Activity.Finish()).ConfigureAwait(false);
                await Task.Run(() => Forms.WaitIdle(TimeSpan.FromSeconds(5))).ConfigureAwait(false);
            }
            catch (Exception e) { Record(e); }
            Forms.MainThread.UnhandledException -= _onError;
            if (Essentials.PickFile == (Func<string, Task<string>>)AskFile) Essentials.PickFile = null;
            if (Plugin.GoogleClient.PhoneHooks.Ask == (Func<string, Task<string>>)AskLine)
                Plugin.GoogleClient.PhoneHooks.Ask = Plugin.FacebookClient.PhoneHooks.Ask = SignInWithApple.PhoneHooks.Ask = null;
            _pick?.Answer.TrySetResult(null);
            Dialogs.Reset();
            Activity = null;
        }
    }
}
