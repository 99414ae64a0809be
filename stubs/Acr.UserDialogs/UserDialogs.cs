// Stand-in for Acr.UserDialogs (not served by any registry here): the dialog types and members the
// app calls, written from its callers. Nothing is drawn: every dialog is kept in PhoneHooks, where the
// phone (stubs/Device) shows it and answers the ones that wait for the user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient }

    public enum InputType { Name, Number }

    public enum ToastPosition { Top, Bottom }

    public class ToastConfig
    {
        public static ToastPosition DefaultPosition { get; set; } = ToastPosition.Bottom;
    }

    public class AlertConfig
    {
        public string Message { get; set; }
        public string OkText { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    /// <summary>A menu of options; each Add/SetTitle/SetCancel returns the config for chaining.</summary>
    public class ActionSheetConfig
    {
        internal string Title;
        internal readonly List<(string Text, Action Action)> Options = new List<(string, Action)>();
        internal string CancelText;
        internal Action CancelAction;

        public ActionSheetConfig SetTitle(string title) { Title = title; return this; }

        /// <summary>
        /// The icon is ignored in this stub; the library shows it beside the option.
        /// </summary>
        public ActionSheetConfig Add(string text, Action action = null, string icon = null)
        {
            Options.Add((text, action));
            return this;
        }

        public ActionSheetConfig SetCancel(string text = null, Action action = null, string icon = null)
        {
            CancelText = text;
            CancelAction = action;
            return this;
        }
    }

    /// <summary>A loading or progress overlay: shown until disposed.</summary>
    public interface IProgressDialog : IDisposable
    {
        int PercentComplete { get; set; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        IDisposable Toast(string message);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config);
        IDisposable ActionSheet(ActionSheetConfig config);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        /// <summary>The dialogs in use; by default the phone's screen (see PhoneHooks).</summary>
        public static IUserDialogs Instance { get; set; } = new PhoneUserDialogs();
    }

    /// <summary>Closes its dialog when disposed; for loading/progress it also carries the percentage.</summary>
    internal sealed class DialogHandle : IProgressDialog
    {
        private readonly PhoneHooks.Dialog _dialog;
        public DialogHandle(PhoneHooks.Dialog dialog) { _dialog = dialog; }

        public int PercentComplete
        {
            get => _dialog.PercentComplete;
            set { _dialog.PercentComplete = value; PhoneHooks.RaiseChanged(); }
        }

        public void Dispose() => PhoneHooks.Close(_dialog);
    }

    /// <summary>The default IUserDialogs: puts each dialog on the phone's screen (PhoneHooks).</summary>
    internal sealed class PhoneUserDialogs : IUserDialogs
    {
        private PhoneHooks.Dialog _sharedLoading;

        /// <summary>
        /// With show false this stub never puts the dialog on the screen, because the returned
        /// handle has no Show method; the library's IProgressDialog can be shown later.
        /// </summary>
        private static IProgressDialog Show(PhoneHooks.Dialog dialog, bool show = true)
        {
            if (show) PhoneHooks.Show(dialog);
            return new DialogHandle(dialog);
        }

        private static PhoneHooks.Dialog Message(PhoneHooks.DialogKind kind, string message, string title = null, string okText = null) =>
            new PhoneHooks.Dialog(kind, title, message, okText: okText ?? "OK");

        public IDisposable Alert(string message, string title = null, string okText = null) =>
            Show(Message(PhoneHooks.DialogKind.Alert, message, title, okText));

        public IDisposable Alert(AlertConfig config) => Alert(config.Message, null, config.OkText);

        /// <summary>
        /// The returned task completes at once, before anyone dismisses the alert, and the token is
        /// ignored; in the library the task completes when the user taps OK.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) => AlertAsync(config.Message, null, config.OkText);

        /// <summary>
        /// A toast stays open in this stub until it is disposed or cleared by
        /// PhoneHooks.ClearMessages, unlike the library's toast, which hides by itself after a
        /// short time.
        /// </summary>
        public IDisposable Toast(string message) => Show(Message(PhoneHooks.DialogKind.Toast, message, okText: ""));

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>();
            var ok = config.OkText ?? "OK";
            var cancel = config.CancelText ?? "Cancel";
            var dialog = new PhoneHooks.Dialog(PhoneHooks.DialogKind.Confirm, config.Title, config.Message, new[] { ok, cancel }, ok, cancel);
            dialog.Choose = line =>
            {
                var i = dialog.IndexOf(line);
                return i < 0 ? null : () => done.TrySetResult(i == 0);
            };
            dialog.Cancel = () => done.TrySetResult(false);
            Ask(dialog, done, cancelToken);
            return done.Task;
        }

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            var done = new TaskCompletionSource<PromptResult>();
            var dialog = new PhoneHooks.Dialog(PhoneHooks.DialogKind.Prompt, config.Title, null, null,
                config.OkText ?? "OK", config.CancelText ?? "Cancel", config.InputType.ToString());
            dialog.Choose = line => () => done.TrySetResult(new PromptResult(true, line));
            dialog.Cancel = () => done.TrySetResult(new PromptResult(false, ""));
            PhoneHooks.Show(dialog);
            return done.Task;
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var choices = config.Options.Select(o => o.Text).ToList();
            if (!string.IsNullOrEmpty(config.CancelText)) choices.Add(config.CancelText);
            var dialog = new PhoneHooks.Dialog(PhoneHooks.DialogKind.ActionSheet, config.Title, null, choices, null, config.CancelText);
            dialog.Choose = line =>
            {
                var i = dialog.IndexOf(line);
                if (i < 0) return null;
                return (i < config.Options.Count ? config.Options[i].Action : config.CancelAction) ?? (() => { });
            };
            dialog.Cancel = config.CancelAction;
            return Show(dialog);
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var done = new TaskCompletionSource<string>();
            var choices = (buttons ?? new string[0]).Concat(new[] { destructive, cancel }.Where(t => !string.IsNullOrEmpty(t))).ToList();
            var dialog = new PhoneHooks.Dialog(PhoneHooks.DialogKind.ActionSheet, title, null, choices, null, cancel);
            dialog.Choose = line =>
            {
                var i = dialog.IndexOf(line);
                return i < 0 ? null : () => done.TrySetResult(choices[i]);
            };
            dialog.Cancel = () => done.TrySetResult(cancel);
            Ask(dialog, done, cancelToken);
            return done.Task;
        }

        private static void Ask<T>(PhoneHooks.Dialog dialog, TaskCompletionSource<T> done, CancellationToken? cancelToken)
        {
            PhoneHooks.Show(dialog);
            cancelToken?.Register(() => { if (PhoneHooks.Close(dialog)) done.TrySetCanceled(); });
        }

        /// <summary>
        /// maskType is ignored here because nothing is drawn; the library uses it to shade the
        /// screen behind the overlay.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Show(new PhoneHooks.Dialog(PhoneHooks.DialogKind.Loading, title, null, null, null, onCancel == null ? null : cancelText ?? "Cancel") { Cancel = onCancel }, show);

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true) =>
            Show(new PhoneHooks.Dialog(PhoneHooks.DialogKind.Progress, title, null, null, null, onCancel == null ? null : cancelText ?? "Cancel") { Cancel = onCancel }, show);

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            HideLoading();
            _sharedLoading = new PhoneHooks.Dialog(PhoneHooks.DialogKind.Loading, title, null);
            PhoneHooks.Show(_sharedLoading);
        }

        public void HideLoading()
        {
            var loading = Interlocked.Exchange(ref _sharedLoading, null);
            if (loading != null) PhoneHooks.Close(loading);
        }
    }
}
