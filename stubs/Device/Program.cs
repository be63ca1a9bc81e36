// The host's part (not an Android API): a console program that starts the stand-in booking
// service in-process, starts the app's launcher activity on the stand-in device and reads
// commands, one a line, from standard input, printing the screen after each.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using BelnoVel.Server;

namespace BelnoVel.DeviceHost
{
    /// <summary>Runs the app on the stand-in device and drives it from standard input.</summary>
    public static class Program
    {
        private const string Help =
            "Commands (ID: a view's name as printed; N: a number):\n" +
            "  type ID TEXT            type TEXT into an edit text (the rest of the line; empty clears)\n" +
            "  click ID                tap a view\n" +
            "  row LISTID N [VIEWID]   tap row N of a list, or the view VIEWID inside it\n" +
            "  pick ID N               pick spinner position N, or number picker value N\n" +
            "  alert positive|negative press a button of the open alert\n" +
            "  back                    press back\n" +
            "  offline | online        take the device's network away or give it back\n" +
            "  facebook ID EMAIL FIRST LAST | facebook none\n" +
            "                          set (or clear) the device's Facebook account\n" +
            "  push KEY=VALUE ...      deliver a push message (quote values with spaces: KEY=\"a b\")\n" +
            "  tap N                   tap notification N\n" +
            "  start ACTIVITY [KEY=VALUE ...]\n" +
            "                          start an activity with string extras\n" +
            "  screen                  print the screen again\n" +
            "  help                    this text\n" +
            "  quit                    stop (so does the end of input)";

        private static int toastsSeen, notificationsSeen, exceptionsSeen;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            BookingServer.Start();
            Console.WriteLine("Stand-in booking service listening on " + ZalraNor.AppSettings.ServiceAppURL);
            try
            {
                Phone.AppAssembly = typeof(BelnoVel.Droid.MainActivity).Assembly;
                Perform(() => Phone.Launch());
                string line;
                while ((line = Console.ReadLine()?.Trim()) != null)
                {
                    if (line.Length == 0 || line.StartsWith('#'))
                    {
                        continue;
                    }
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    if (line == "quit" || line == "exit")
                    {
                        break;
                    }
                    if (line == "help")
                    {
                        Console.WriteLine(Help);
                        continue;
                    }
                    Perform(() => Execute(line));
                }
            }
            finally
            {
                BookingServer.Stop();
            }
            return 0;
        }

        /// <summary>Runs a command, printing a refused one's reason, then prints the screen.</summary>
        private static void Perform(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (e is ArgumentException or InvalidOperationException or TimeoutException or FormatException)
            {
                Console.WriteLine("! " + e.Message);
            }
            PrintScreen();
        }

        private static void Execute(string line)
        {
            var verb = line.Split(' ')[0];
            var rest = line.Substring(verb.Length).Trim();
            var words = Regex.Matches(rest, "(?:\"[^\"]*\"|[^ \"])+").Select(m => m.Value.Replace("\"", "")).ToList();
            string Word(int index, string usage) => index < words.Count ? words[index] : throw new ArgumentException("Usage: " + usage);
            int Number(int index, string usage) => int.TryParse(Word(index, usage), out var n) ? n : throw new ArgumentException(words[index] + " is not a number.");
            Dictionary<string, string> Pairs(int from) => words.Skip(from).Select(w => w.Split('=', 2)).ToDictionary(p => p.Length == 2 && p[0].Length > 0 ? p[0] : throw new ArgumentException("Expected KEY=VALUE, got " + p[0] + "."), p => p[1]);
            switch (verb)
            {
                case "type":
                    Phone.EnterText(Word(0, "type ID TEXT"), rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1) : "");
                    break;
                case "click":
                    Phone.Click(Word(0, "click ID"));
                    break;
                case "row":
                    Phone.ClickRow(Word(0, "row LISTID N [VIEWID]"), Number(1, "row LISTID N [VIEWID]"), words.ElementAtOrDefault(2));
                    break;
                case "pick":
                    Phone.Pick(Word(0, "pick ID N"), Number(1, "pick ID N"));
                    break;
                case "alert":
                    Phone.PressAlertButton(Word(0, "alert positive|negative") switch
                    {
                        "positive" => DialogButtonType.Positive,
                        "negative" => DialogButtonType.Negative,
                        _ => throw new ArgumentException("Usage: alert positive|negative")
                    });
                    break;
                case "back":
                    Phone.Back();
                    break;
                case "offline" or "online":
                    Phone.Online = verb == "online";
                    break;
                case "facebook":
                    const string usage = "facebook ID EMAIL FIRST LAST | facebook none";
                    Phone.FacebookAccount = Word(0, usage) == "none" ? null : new FacebookAccount(words[0], Word(1, usage), Word(2, usage), Word(3, usage));
                    break;
                case "push":
                    Phone.DeliverPush(Pairs(0));
                    break;
                case "tap":
                    Phone.TapNotification(Number(0, "tap N"));
                    break;
                case "start":
                    Phone.Start(Word(0, "start ACTIVITY [KEY=VALUE ...]"), Pairs(1));
                    break;
                case "screen":
                    break;
                default:
                    throw new ArgumentException("Unknown command " + verb + " (help lists them).");
            }
        }

        /// <summary>The activity, its shown views, the open dialog, and the toasts, notifications and
        /// exceptions since the last command.</summary>
        private static void PrintScreen()
        {
            Console.WriteLine("== " + (Phone.CurrentActivity?.GetType().Name ?? "(no activity: the app is closed)") + " ==");
            foreach (var shown in Phone.VisibleViews())
            {
                Console.WriteLine(new string(' ', 2 + 2 * shown.Depth) + shown.Name + "  " + shown.View.GetType().Name + Describe(shown.View) + (shown.View.Enabled ? "" : " (disabled)"));
            }
            if (Phone.OpenProgressDialog is DialogRecord progress)
            {
                Console.WriteLine("[progress] " + Quote(progress.Message));
            }
            if (Phone.OpenAlert is DialogRecord alert)
            {
                Console.WriteLine("[alert] " + Quote(alert.Title) + ": " + Quote(alert.Message) + (alert.PositiveButton != null ? " [positive: " + alert.PositiveButton + "]" : "") + (alert.NegativeButton != null ? " [negative: " + alert.NegativeButton + "]" : ""));
            }
            Phone.Toasts.Skip(toastsSeen).ToList().ForEach(toast => Console.WriteLine("[toast] " + Quote(toast.Text)));
            toastsSeen = Phone.Toasts.Count;
            var notifications = Phone.Notifications;
            for (; notificationsSeen < notifications.Count; notificationsSeen++)
            {
                Console.WriteLine("[notification " + notificationsSeen + "] " + Quote(notifications[notificationsSeen].Title) + ": " + Quote(notifications[notificationsSeen].Text));
            }
            foreach (var e in Phone.Exceptions.Skip(exceptionsSeen))
            {
                Console.WriteLine("[exception] " + e.GetType().FullName + ": " + e.Message);
                (e.StackTrace ?? "").Split('\n').Select(f => f.Trim()).Where(f => f.Length > 0).Take(4).ToList().ForEach(f => Console.WriteLine("    " + f));
            }
            exceptionsSeen = Phone.Exceptions.Count;
        }

        private static string Describe(View view)
        {
            switch (view)
            {
                case EditText edit:
                    return " " + Quote(edit.Text) + (edit.Hint != null ? " hint " + Quote(edit.Hint) : "");
                case TextView text:
                    return " " + Quote(text.Text);
                case ImageView image:
                    var id = Phone.ImageResourceOf(image);
                    return id == 0 ? "" : " @drawable/" + (typeof(BelnoVel.Droid.Resource.Drawable).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name ?? "0x" + id.ToString("x"));
                case Spinner spinner:
                    return " position " + spinner.SelectedItemPosition + " of " + spinner.Count;
                case NumberPicker picker:
                    var shown = picker.GetDisplayedValues()?.ElementAtOrDefault(picker.Value - picker.MinValue) ?? picker.Value.ToString();
                    return " value " + picker.Value + " " + Quote(shown) + " (" + picker.MinValue + ".." + picker.MaxValue + ")";
                case ListView list:
                    return " (" + list.ChildCount + " rows)";
                default:
                    return "";
            }
        }

        private static string Quote(string text) => text == null ? "-" : "\"" + text.Replace("\n", "\\n") + "\"";
    }
}
