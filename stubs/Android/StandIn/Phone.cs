// The host's part of the stand-in (not an Android API): the device the app runs on, as the host
// program (stubs/Device) and the tests drive and read it. It holds the device's state and its
// records (dialogs, toasts, notifications, UI-thread exceptions), and performs a user's actions.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Gcm.Client;
using Xamarin.Facebook;

namespace Android.StandIn
{
    /// <summary>The stand-in device. Actions run on the UI thread and return once the app is idle
    /// again (see Run).</summary>
    public static class Phone
    {
        internal const string SerialNumber = "STANDIN0A1B2C3D4";
        internal const string InstallationId = "5b1f7c2e-3d4a-4e8b-9f60-1a2b3c4d5e6f";
        internal const string PushRegistrationId = "APA91bStandInGcmRegistrationId0A1B2C3D4";
        private static readonly TimeSpan QuietPeriod = TimeSpan.FromMilliseconds(150), IdleTimeout = TimeSpan.FromSeconds(60);
        private static readonly Dictionary<string, Dictionary<string, object>> Prefs = new Dictionary<string, Dictionary<string, object>>();
        internal static readonly List<Dialog> DialogList = new List<Dialog>();
        internal static readonly List<ToastRecord> ToastList = new List<ToastRecord>();
        internal static readonly List<NotificationRecord> NotificationList = new List<NotificationRecord>();
        internal static readonly List<Exception> ExceptionList = new List<Exception>();
        internal static readonly List<string> RegistrationList = new List<string>();

        /// <summary>The app's application context (Application.Context).</summary>
        internal static readonly Application Application = new Application();

        /// <summary>The app's assembly (Resource class, embedded resources, activities); set by the host,
        /// else by the first app activity started.</summary>
        public static Assembly AppAssembly { get; set; }

        /// <summary>Whether the device has a network (ConnectivityManager).</summary>
        public static bool Online { get; set; } = true;

        /// <summary>The Facebook account on the device, or null (a login is then cancelled).</summary>
        public static FacebookAccount FacebookAccount { get; set; }

        public static Activity CurrentActivity => ActivityStack.Top;

        /// <summary>The activity stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities => ActivityStack.Activities;

        /// <summary>Every alert shown (progress dialogs excluded), in the order last shown.</summary>
        public static IReadOnlyList<DialogRecord> Alerts => Snapshot(DialogList).Where(d => d is not ProgressDialog).Select(d => new DialogRecord(d)).ToList();

        /// <summary>The alert on screen: the latest shown and not dismissed, of the activity in front.</summary>
        public static DialogRecord OpenAlert => OpenDialog(false);
        public static DialogRecord OpenProgressDialog => OpenDialog(true);
        public static IReadOnlyList<ToastRecord> Toasts => Snapshot(ToastList);
        public static IReadOnlyList<NotificationRecord> Notifications => Snapshot(NotificationList);

        /// <summary>The exceptions thrown on the UI thread (they would crash the app on a phone).</summary>
        public static IReadOnlyList<Exception> Exceptions => Snapshot(ExceptionList);
        public static Exception LastException => Exceptions.LastOrDefault();

        /// <summary>The registration ids the app registered with its notification hub.</summary>
        public static IReadOnlyList<string> PushRegistrations => Snapshot(RegistrationList);

        /// <summary>Resets the device: no activities (none is called: the process is gone), records,
        /// preferences, Facebook token, profile or account; online. The app's statics are kept.</summary>
        public static void Reset()
        {
            WaitIdle();
            ActivityStack.Clear();
            ProfileTracker.StopAll();
            AccessToken.CurrentAccessToken = null;
            Profile.CurrentProfile = null;
            FacebookAccount = null;
            Online = true;
            lock (Prefs)
            {
                Prefs.Clear();
            }
            foreach (var list in new System.Collections.IList[] { DialogList, ToastList, NotificationList, ExceptionList, RegistrationList })
            {
                lock (list)
                {
                    list.Clear();
                }
            }
            WaitIdle();
        }

        /// <summary>Runs an action on the UI thread, then waits until the app is idle: nothing queued, no
        /// async-void operation or task a UI task returned still running, and a quiet period. What the
        /// action throws is recorded in Exceptions.</summary>
        public static void Run(Action action)
        {
            if (MainLooper.IsUiThread)
            {
                MainLooper.Guard(action);
                return;
            }
            MainLooper.Post(action).Wait();
            WaitIdle();
        }

        /// <summary>Waits until the app is idle (see Run); TimeoutException after a minute.</summary>
        public static void WaitIdle()
        {
            if (!MainLooper.IsUiThread && !MainLooper.WaitIdle(QuietPeriod, IdleTimeout))
            {
                throw new TimeoutException("The app did not become idle within " + IdleTimeout.TotalSeconds + " s.");
            }
        }

        /// <summary>Starts the app's launcher activity ([Activity(MainLauncher = true)]).</summary>
        public static Activity Launch() => Start(new Intent(Application, ActivityTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
            ?? throw new InvalidOperationException("The app has no activity with MainLauncher = true.")));

        /// <summary>Starts an activity as from the application context; returns the activity in front.</summary>
        public static Activity Start(Intent intent)
        {
            Run(() => Application.StartActivity(intent));
            return CurrentActivity;
        }

        /// <summary>Starts an app activity by simple or full class name with string extras, as a
        /// notification's intent would.</summary>
        public static Activity Start(string activityName, IDictionary<string, string> extras = null)
        {
            var type = ActivityTypes().FirstOrDefault(t => t.FullName == activityName || t.Name == activityName) ?? throw new ArgumentException("The app has no activity " + activityName + ".");
            return Start(WithExtras(new Intent(Application, type), extras));
        }

        /// <summary>A view of the activity in front by name (as VisibleViews gives it), else the first
        /// with that id name; null when none.</summary>
        public static View FindView(string name)
        {
            var all = AllViews(CurrentActivity?.ContentView).ToList();
            return all.FirstOrDefault(v => NameOf(v) == name) ?? all.FirstOrDefault(v => IdName(v) == name);
        }

        public static T FindView<T>(string name) where T : View => FindView(name) as T;

        /// <summary>The shown views of the activity in front, in tree order. A view's name is its id name;
        /// a view with no id, a list or spinner row, or a view inside a row is named by its parent's name,
        /// "/" and its index (or its id name inside a row): "LIST/0", "LIST/0/txtName".</summary>
        public static IReadOnlyList<ScreenView> VisibleViews()
        {
            var list = new List<ScreenView>();
            void Walk(View view, int depth)
            {
                if (view?.Visibility == ViewStates.Visible)
                {
                    list.Add(new ScreenView(NameOf(view), view, depth));
                    Children(view).ToList().ForEach(child => Walk(child, depth + 1));
                }
            }
            Walk(CurrentActivity?.ContentView, 0);
            return list;
        }

        /// <summary>The user types into an edit text, replacing its text.</summary>
        public static void EnterText(string name, string text)
        {
            var edit = Usable<EditText>(name);
            Run(() => edit.Text = text);
        }

        /// <summary>The user taps a shown, enabled view.</summary>
        public static void Click(string name)
        {
            var view = Usable<View>(name);
            Run(() => view.PerformClick());
        }

        /// <summary>The user taps a row of a list, or a view inside it (by id name or name relative to
        /// the row) when viewName is given.</summary>
        public static void ClickRow(string listName, int position, string viewName = null)
        {
            var list = Usable<AdapterView>(listName);
            var row = list.GetChildAt(position) ?? throw new ArgumentException(listName + " has no row " + position + " (it has " + list.ChildCount + ").");
            if (viewName == null)
            {
                Run(() => list.PerformItemClick(row, position, list.RawAdapter.GetItemId(position)));
                return;
            }
            var target = AllViews(row).FirstOrDefault(v => NameOf(v) == NameOf(row) + "/" + viewName || IdName(v) == viewName)
                ?? throw new ArgumentException("Row " + position + " of " + listName + " has no view " + viewName + ".");
            Usable(target, viewName);
            Run(() => target.PerformClick());
        }

        /// <summary>The user picks a spinner position or a number picker value.</summary>
        public static void Pick(string name, int value)
        {
            var view = Usable<View>(name);
            var (min, max, pick) = view switch
            {
                Spinner spinner => (0, spinner.Count - 1, (Action)(() => spinner.SetSelection(value))),
                NumberPicker picker => (picker.MinValue, picker.MaxValue, () => picker.Value = value),
                _ => throw new ArgumentException(name + " is a " + view.GetType().Name + ", not a Spinner or NumberPicker.")
            };
            Run(value >= min && value <= max ? pick : throw new ArgumentOutOfRangeException(nameof(value), name + " takes " + min + " to " + max + "."));
        }

        /// <summary>The user presses back: cancels the dialog on screen if it is cancelable (nothing if
        /// not), else calls OnBackPressed on the activity in front.</summary>
        public static void Back() => Run(() =>
        {
            if ((OpenAlert ?? OpenProgressDialog)?.Dialog is Dialog dialog)
            {
                if (dialog.Cancelable)
                {
                    dialog.Dismiss();
                }
                return;
            }
            CurrentActivity?.OnBackPressed();
        });

        /// <summary>The user presses a button of the alert on screen: its handler runs, then the alert
        /// is dismissed.</summary>
        public static void PressAlertButton(DialogButtonType button)
        {
            var alert = (AlertDialog)(OpenAlert ?? throw new InvalidOperationException("No alert is open.")).Dialog;
            if (alert.ButtonText(button) == null)
            {
                throw new InvalidOperationException("The open alert has no " + button + " button.");
            }
            Run(() => alert.Press(button));
        }

        /// <summary>The user taps a notification (an index into Notifications): its intent starts, and an
        /// auto-cancel notification leaves the shade.</summary>
        public static void TapNotification(int index)
        {
            var record = Notifications.ElementAtOrDefault(index);
            if (record?.IsActive != true)
            {
                throw new ArgumentException("Notification " + index + " is not in the notification shade.");
            }
            Run(() =>
            {
                record.IsActive = !record.Notification.AutoCancel;
                record.Notification.ContentIntent?.Send();
            });
        }

        /// <summary>A push message arrives: the app's GCM service gets OnMessage with the data as extras.</summary>
        public static void DeliverPush(IDictionary<string, string> data) => Run(() => GcmClient.Deliver(WithExtras(new Intent(GcmClient.MessageAction), data)));

        /// <summary>A copy of an app preferences file.</summary>
        public static IReadOnlyDictionary<string, object> Preferences(string name)
        {
            var values = PreferencesFile(name);
            lock (values)
            {
                return new Dictionary<string, object>(values);
            }
        }

        /// <summary>The drawable resource id an image view shows, or 0.</summary>
        public static int ImageResourceOf(ImageView view) => view.ImageResource;

        internal static IEnumerable<Type> ActivityTypes() => AppAssembly?.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract) ?? Type.EmptyTypes;

        internal static void Record<T>(List<T> list, T item)
        {
            lock (list)
            {
                list.Add(item);
            }
        }

        internal static void RecordException(Exception e)
        {
            while ((e is AggregateException aggregate && aggregate.InnerExceptions.Count == 1) || (e is TargetInvocationException && e.InnerException != null))
            {
                e = e.InnerException;
            }
            Record(ExceptionList, e);
        }

        /// <summary>A shown dialog goes to the end of the list (the front of the screen).</summary>
        internal static void RecordDialogShown(Dialog dialog)
        {
            lock (DialogList)
            {
                DialogList.Remove(dialog);
                DialogList.Add(dialog);
            }
        }

        internal static Dictionary<string, object> PreferencesFile(string name)
        {
            lock (Prefs)
            {
                return Prefs.TryGetValue(name, out var values) ? values : Prefs[name] = new Dictionary<string, object>();
            }
        }

        private static Intent WithExtras(Intent intent, IDictionary<string, string> extras)
        {
            foreach (var pair in extras ?? new Dictionary<string, string>())
            {
                intent.PutExtra(pair.Key, pair.Value);
            }
            return intent;
        }

        private static DialogRecord OpenDialog(bool progress)
        {
            var top = CurrentActivity;
            var dialog = Snapshot(DialogList).LastOrDefault(d => d is ProgressDialog == progress && d.IsShowing && d.Context == top);
            return dialog == null ? null : new DialogRecord(dialog);
        }

        private static List<T> Snapshot<T>(List<T> list)
        {
            lock (list)
            {
                return list.ToList();
            }
        }

        private static T Usable<T>(string name) where T : View
        {
            var view = FindView(name) ?? throw new ArgumentException((CurrentActivity?.ToString() ?? "No activity") + " has no view " + name + ".");
            return Usable(view as T ?? throw new ArgumentException(name + " is a " + view.GetType().Name + ", not a " + typeof(T).Name + "."), name);
        }

        private static T Usable<T>(T view, string name) where T : View
        {
            if (Ancestry(view).Any(v => v.Visibility != ViewStates.Visible) || !view.Enabled)
            {
                throw new InvalidOperationException(name + " is not shown or is disabled.");
            }
            return view;
        }

        private static string IdName(View view) => view.Id == View.NoId ? null : AppResources.NameOf("Id", view.Id);

        private static string NameOf(View view)
        {
            var idName = IdName(view);
            if (view.Parent is not ViewGroup parent)
            {
                return idName ?? "root";
            }
            var index = Children(parent).ToList().IndexOf(view).ToString();
            return parent is AdapterView ? NameOf(parent) + "/" + index
                : idName != null && !Ancestry(parent).Any(v => v.Parent is AdapterView) ? idName
                : NameOf(parent) + "/" + (idName ?? index);
        }

        private static IEnumerable<View> Children(View view) => view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt) : Enumerable.Empty<View>();

        private static IEnumerable<View> AllViews(View root) => root == null ? Enumerable.Empty<View>() : Children(root).SelectMany(AllViews).Prepend(root);

        private static IEnumerable<View> Ancestry(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                yield return v;
            }
        }
    }

    /// <summary>The Facebook account the device holds (host side).</summary>
    public sealed class FacebookAccount(string id, string email, string firstName, string lastName)
    {
        public string Id => id;
        public string Email => email;
        public string FirstName => firstName;
        public string LastName => lastName;
        public string Name => firstName + " " + lastName;
    }

    /// <summary>A shown view of the screen (host side): its name, the view and its depth in the tree.</summary>
    public sealed record ScreenView(string Name, View View, int Depth);

    /// <summary>A toast that was shown (host side).</summary>
    public sealed record ToastRecord(string Text);

    /// <summary>A dialog that was shown (host side), as it stands now.</summary>
    public sealed class DialogRecord(Dialog dialog)
    {
        public Dialog Dialog => dialog;
        public string Title => dialog.Title;
        public string Message => (dialog as AlertDialog)?.Message;
        public string PositiveButton => (dialog as AlertDialog)?.ButtonText(DialogButtonType.Positive);
        public string NegativeButton => (dialog as AlertDialog)?.ButtonText(DialogButtonType.Negative);
        public bool IsShowing => dialog.IsShowing;
    }

    /// <summary>A notification that was posted (host side); IsActive while in the notification shade.</summary>
    public sealed class NotificationRecord(int id, Notification notification)
    {
        public int Id => id;
        public Notification Notification => notification;
        public string Title => notification.Title;
        public string Text => notification.Text;

        /// <summary>A copy of the intent a tap starts, or null.</summary>
        public Intent Intent => notification.ContentIntent == null ? null : new Intent(notification.ContentIntent.Intent);
        public bool IsActive { get; internal set; } = true;
    }
}
