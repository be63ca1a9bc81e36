// Stand-in for Mono.Android's Android.App namespace: Activity, Application, Service, Dialog,
// AlertDialog, ProgressDialog, ActivityOptions, notifications and the manifest attributes.

using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    /// <summary>Stands in for android.app.Activity. The system gives it its Intent, then calls OnCreate and
    /// OnResume on the UI thread; Finish removes it from the stack (OnPause, OnDestroy).</summary>
    public class Activity : Context
    {
        private LayoutInflater layoutInflater;
        private bool resumed, destroyed;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public virtual LayoutInflater LayoutInflater => layoutInflater ??= new LayoutInflater(this);
        public virtual Window Window { get; } = new Window();

        /// <summary>The root of the content view (host side).</summary>
        internal View ContentView { get; private set; }

        public virtual void SetContentView(int layoutResID) => ContentView = AppResources.Inflate(this, layoutResID, null, false);
        public virtual View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>Runs the action now on the UI thread, or posts it there from another thread.</summary>
        public void RunOnUiThread(Action action)
        {
            if (MainLooper.IsUiThread)
            {
                action();
            }
            else
            {
                MainLooper.Post(action);
            }
        }

        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                ActivityStack.Finish(this);
            }
        }

        public virtual void OnBackPressed() => Finish();

        /// <summary>Transition animations are not shown.</summary>
        public virtual void OverridePendingTransition(int enterAnim, int exitAnim) { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }

        /// <summary>Called with the result of a Facebook login.</summary>
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        internal void DispatchCreate() => OnCreate(null);
        internal void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void DispatchResume()
        {
            if (!resumed && !IsFinishing)
            {
                resumed = true;
                OnResume();
            }
        }

        internal void DispatchPause()
        {
            if (resumed)
            {
                resumed = false;
                OnPause();
            }
        }

        internal void DispatchDestroy()
        {
            if (!destroyed)
            {
                IsFinishing = destroyed = true;
                DispatchPause();
                OnDestroy();
            }
        }

        public override string ToString() => GetType().Name;
    }

    /// <summary>Stands in for android.app.Application: the app's one application context.</summary>
    public class Application : Context
    {
        public static Context Context => Phone.Application;
    }

    /// <summary>Stands in for android.app.Service.</summary>
    public abstract class Service : Context { }

    /// <summary>Stands in for android.app.Dialog. Shown dialogs are recorded on the device (Phone.Alerts);
    /// a dialog belongs to the activity it was built with.</summary>
    public class Dialog(Context context) : Java.Lang.Object
    {
        public Context Context => context;
        public bool IsShowing { get; private set; }
        internal string Title { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        public virtual void SetTitle(string title) => Title = title;

        /// <summary>Sets whether the back key cancels the dialog.</summary>
        public virtual void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            IsShowing = true;
            Phone.RecordDialogShown(this);
        }

        public virtual void Dismiss() => IsShowing = false;
    }

    /// <summary>Stands in for android.app.AlertDialog: a title, a message and buttons.</summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context) { }

        internal string Message { get; private set; }
        public virtual void SetMessage(string message) => Message = message;

        /// <summary>Sets the positive button.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => buttons[DialogButtonType.Positive] = (text, handler);

        internal string ButtonText(DialogButtonType which) => buttons.TryGetValue(which, out var button) ? button.Text : null;

        /// <summary>Presses a button: its handler gets the button in Which, then the alert is dismissed.</summary>
        internal void Press(DialogButtonType which)
        {
            buttons[which].Handler?.Invoke(this, new DialogClickEventArgs((int)which));
            Dismiss();
        }

        /// <summary>Stands in for android.app.AlertDialog.Builder; a null button handler just dismisses.</summary>
        public class Builder(Context context) : Java.Lang.Object
        {
            private readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();

            public Builder SetTitle(string title) => Step(d => d.SetTitle(title));
            public Builder SetMessage(string message) => Step(d => d.SetMessage(message));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.buttons[DialogButtonType.Positive] = (text, handler));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.buttons[DialogButtonType.Negative] = (text, handler));
            public Builder SetCancelable(bool cancelable) => Step(d => d.SetCancelable(cancelable));

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                steps.ForEach(step => step(dialog));
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            private Builder Step(Action<AlertDialog> step)
            {
                steps.Add(step);
                return this;
            }
        }
    }

    /// <summary>Stands in for android.app.ProgressDialog.</summary>
    public class ProgressDialog(Context context) : AlertDialog(context)
    {
        public bool Indeterminate { get; set; }
        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    /// <summary>Stands in for ProgressDialog's STYLE_SPINNER and STYLE_HORIZONTAL.</summary>
    public enum ProgressDialogStyle { Spinner, Horizontal }

    /// <summary>Stands in for an activity's result codes.</summary>
    public enum Result { Canceled = 0, Ok = -1 }

    /// <summary>Stands in for android.app.ActivityOptions (transition animations are not shown).</summary>
    public class ActivityOptions : Java.Lang.Object
    {
        private ActivityOptions() { }
        public static ActivityOptions MakeCustomAnimation(Context context, int enterResId, int exitResId) => new ActivityOptions();
        public Bundle ToBundle() => new Bundle();
    }

    /// <summary>Stands in for a manifest activity entry; MainLauncher marks the launcher.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
    }

    /// <summary>Stands in for a manifest service entry.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    /// <summary>Stands in for a manifest intent filter.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions => actions;
        public string[] Categories { get; set; }
    }

    /// <summary>Stands in for android.app.Notification.</summary>
    public class Notification : Java.Lang.Object
    {
        private Notification() { }
        internal string Title { get; private set; }
        internal string Text { get; private set; }
        internal bool AutoCancel { get; private set; }
        internal PendingIntent ContentIntent { get; private set; }

        /// <summary>Stands in for android.app.Notification.Builder.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();
            public Builder(Context context) { }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) => Step(() => notification.Title = title);
            public Builder SetContentText(string text) => Step(() => notification.Text = text);
            public Builder SetAutoCancel(bool autoCancel) => Step(() => notification.AutoCancel = autoCancel);
            public Builder SetContentIntent(PendingIntent intent) => Step(() => notification.ContentIntent = intent);
            public Notification Build() => notification;

            private Builder Step(Action step)
            {
                step();
                return this;
            }
        }
    }

    /// <summary>Stands in for android.app.NotificationManager; notifications are recorded on the device
    /// (Phone.Notifications), a new one replacing the one with its id.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager() { }

        public void Notify(int id, Notification notification)
        {
            lock (Phone.NotificationList)
            {
                Phone.NotificationList.FindAll(n => n.Id == id).ForEach(n => n.IsActive = false);
                Phone.NotificationList.Add(new NotificationRecord(id, notification));
            }
        }
    }

    /// <summary>Stands in for android.app.PendingIntent: an Intent to start later.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent) => Intent = new Intent(intent);
        internal Intent Intent { get; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
        public void Send() => Phone.Application.StartActivity(new Intent(Intent));
    }

    /// <summary>Stands in for PendingIntent's FLAG_ values.</summary>
    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x08000000 }
}
