// Stand-in for Acr.UserDialogs (not served by any registry here): the phone's side of the dialogs.
// The phone (stubs/Device) and tests read the open dialogs here, print them, clear shown messages and
// answer the questions (confirm, prompt, action sheet) with one text line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public static class PhoneHooks
    {
        public enum DialogKind { Alert, Toast, Loading, Progress, Confirm, Prompt, ActionSheet }

        /// <summary>One dialog on the screen. Questions (Confirm, Prompt, ActionSheet) wait for an answer.</summary>
        public sealed class Dialog
        {
            internal Dialog(DialogKind kind, string title, string message, IReadOnlyList<string> choices = null,
                string okText = null, string cancelText = null, string inputType = null)
            {
                Kind = kind; Title = title; Message = message; Choices = choices ?? new string[0];
                OkText = okText; CancelText = cancelText; InputType = inputType;
            }

            public DialogKind Kind { get; }
            public string Title { get; }
            public string Message { get; }
            /// <summary>Choices of a confirm or action sheet, answered by number (from 1) or by text.</summary>
            public IReadOnlyList<string> Choices { get; }
            public string OkText { get; }
            /// <summary>Text of the cancel choice, if any (answered by PhoneHooks.Cancel or by choosing it).</summary>
            public string CancelText { get; }
            /// <summary>For a prompt: Name or Number.</summary>
            public string InputType { get; }
            public int PercentComplete { get; internal set; }
            public bool IsQuestion => Kind >= DialogKind.Confirm;

            /// <summary>Maps an answer line to what it does, or null when the line fits no choice.</summary>
            internal Func<string, Action> Choose;
            internal Action Cancel;

            internal int IndexOf(string line)
            {
                if (int.TryParse(line, out var n) && n >= 1 && n <= Choices.Count) return n - 1;
                for (var i = 0; i < Choices.Count; i++)
                    if (string.Equals(Choices[i], line, StringComparison.OrdinalIgnoreCase)) return i;
                return -1;
            }

            public override string ToString()
            {
                var text = $"[{Kind.ToString().ToLowerInvariant()}]";
                if (!string.IsNullOrEmpty(Title)) text += " " + Title;
                if (!string.IsNullOrEmpty(Message)) text += (string.IsNullOrEmpty(Title) ? " " : ": ") + Message;
                if (Kind == DialogKind.Progress) text += $" {PercentComplete}%";
                for (var i = 0; i < Choices.Count; i++) text += $"  {i + 1}) {Choices[i]}";
                if (Kind == DialogKind.Prompt) text += $"  (type the {InputType?.ToLowerInvariant()}: {OkText} / {CancelText})";
                return text;
            }
        }

        private static readonly object Gate = new object();
        private static readonly List<Dialog> OpenDialogs = new List<Dialog>();

        /// <summary>Raised after any dialog is shown, closed or changes its percentage.</summary>
        public static event Action Changed;

        /// <summary>The dialogs now on the screen, oldest first.</summary>
        public static IReadOnlyList<Dialog> Open { get { lock (Gate) return OpenDialogs.ToArray(); } }

        /// <summary>The oldest question waiting for the user's answer, or null.</summary>
        public static Dialog Question { get { lock (Gate) return OpenDialogs.FirstOrDefault(d => d.IsQuestion); } }

        /// <summary>
        /// Answers the waiting question with one line: a choice number or text (confirm, action sheet),
        /// or the typed text (prompt, answered as OK). False when no question waits or the line fits no choice.
        /// </summary>
        public static bool Answer(string line)
        {
            var question = Question;
            var action = question?.Choose?.Invoke((line ?? "").Trim());
            if (action == null || !Close(question)) return false;
            action();
            return true;
        }

        /// <summary>Cancels the waiting question, or else the newest cancellable loading/progress.</summary>
        public static bool Cancel()
        {
            Dialog target;
            lock (Gate)
                target = OpenDialogs.FirstOrDefault(d => d.IsQuestion) ?? OpenDialogs.LastOrDefault(d => d.Cancel != null);
            if (target == null || !Close(target)) return false;
            target.Cancel?.Invoke();
            return true;
        }

        /// <summary>Removes the alerts and toasts already shown (the phone calls this on its next command).</summary>
        public static void ClearMessages() => RemoveWhere(d => d.Kind == DialogKind.Alert || d.Kind == DialogKind.Toast);

        /// <summary>Removes every dialog without answering it (for a fresh start of the app).</summary>
        public static void Reset() => RemoveWhere(d => true);

        private static void RemoveWhere(Predicate<Dialog> match)
        {
            int removed;
            lock (Gate) removed = OpenDialogs.RemoveAll(match);
            if (removed > 0) RaiseChanged();
        }

        internal static void Show(Dialog dialog)
        {
            lock (Gate) OpenDialogs.Add(dialog);
            RaiseChanged();
        }

        internal static bool Close(Dialog dialog)
        {
            bool removed;
            lock (Gate) removed = OpenDialogs.Remove(dialog);
            if (removed) RaiseChanged();
            return removed;
        }

        internal static void RaiseChanged() => Changed?.Invoke();
    }
}
