// Stand-in for the Android platform's PopupManager: the alerts, action sheets and prompts a page
// shows. Each prints one line; the user's answers are taken in order from Answers (for an alert:
// true/false or a button's text; for an action sheet: a button's text; for a prompt: the text or
// null). With no answer queued the dialog is dismissed, as with the back button: an alert answers
// false, an action sheet its cancel button, a prompt null.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class PopupManager
    {
        /// <summary>The answers the user will give to the next dialogs, in order.</summary>
        public static ConcurrentQueue<object> Answers { get; } = new ConcurrentQueue<object>();

        /// <summary>Raised on the main thread with the line of each dialog shown.</summary>
        public static event Action<string> Shown;

        internal static void Subscribe(object activity)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, (page, args) => OnMain(() => ShowAlert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, (page, args) => OnMain(() => ShowActionSheet(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(activity, Page.PromptSignalName, (page, args) => OnMain(() => ShowPrompt(args)));
        }

        internal static void Unsubscribe(object activity)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(activity, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(activity, Page.PromptSignalName);
        }

        static void OnMain(Action action) => new Handler(Looper.MainLooper).Post(action);

        static void ShowAlert(AlertArguments args)
        {
            Show($"[alert] {args.Title}: {args.Message}");
            var answer = Answers.TryDequeue(out var queued) ? queued : false;
            args.SetResult(answer is bool accepted ? accepted : args.Accept != null && Equals(answer, args.Accept));
        }

        static void ShowActionSheet(ActionSheetArguments args)
        {
            var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null);
            Show($"[action sheet] {args.Title}: {string.Join(" | ", buttons)}");
            args.SetResult(Answers.TryDequeue(out var answer) ? answer as string : args.Cancel);
        }

        static void ShowPrompt(PromptArguments args)
        {
            Show($"[prompt] {args.Title}: {args.Message}");
            args.SetResult(Answers.TryDequeue(out var answer) ? answer as string : null);
        }

        static void Show(string line)
        {
            Console.WriteLine(line);
            Shown?.Invoke(line);
        }
    }
}
