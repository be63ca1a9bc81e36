// Stand-in for Android's activity manager (the task's back stack and the activity lifecycle it
// drives). Internal to the stand-in.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    /// <summary>The app's one task: a stack of activities, bottom first. Starts and finishes are carried
    /// out on the UI thread after the calling code returns, as on Android.</summary>
    internal static class ActivityStack
    {
        private static readonly List<Activity> Stack = new List<Activity>();

        internal static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (Stack)
                {
                    return Stack.ToList();
                }
            }
        }

        internal static Activity Top => Activities.LastOrDefault();

        /// <summary>Starts the activity an intent names.</summary>
        internal static void Start(Intent intent)
        {
            if (intent?.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }
            var copy = new Intent(intent);
            MainLooper.Post(() => Launch(copy));
        }

        /// <summary>Removes a finishing activity; the one below comes to the front.</summary>
        internal static void Finish(Activity activity)
        {
            var wasTop = Top == activity;
            if (Remove(activity))
            {
                activity.DispatchPause();
                MainLooper.Post(() =>
                {
                    if (wasTop)
                    {
                        Top?.DispatchResume();
                    }
                    activity.DispatchDestroy();
                });
            }
        }

        /// <summary>Drops every activity without calling it (the process is gone).</summary>
        internal static void Clear()
        {
            lock (Stack)
            {
                Stack.Clear();
            }
        }

        /// <summary>ClearTask|NewTask empties the stack first; ClearTop removes the activities above an
        /// instance of the class, and the instance too unless SingleTop (then it comes to the front).</summary>
        private static void Launch(Intent intent)
        {
            var type = intent.ComponentType;
            if (type.Assembly != typeof(Phone).Assembly)
            {
                Phone.AppAssembly ??= type.Assembly;
            }
            var list = Activities.ToList();
            var clearTask = intent.Flags.HasFlag(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            var existing = intent.Flags.HasFlag(ActivityFlags.ClearTop) ? list.FindLastIndex(a => a.GetType() == type) : -1;
            if (clearTask || existing >= 0)
            {
                var keep = !clearTask && intent.Flags.HasFlag(ActivityFlags.SingleTop);
                foreach (var old in list.Skip(clearTask ? 0 : keep ? existing + 1 : existing).Reverse())
                {
                    Remove(old);
                    old.DispatchDestroy();
                }
                if (keep)
                {
                    list[existing].DispatchResume();
                    return;
                }
            }
            var previous = Top;
            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            activity.Intent = intent;
            previous?.DispatchPause();
            lock (Stack)
            {
                Stack.Add(activity);
            }
            activity.DispatchCreate();
            if (!activity.IsFinishing)
            {
                activity.DispatchResume();
            }
        }

        private static bool Remove(Activity activity)
        {
            lock (Stack)
            {
                return Stack.Remove(activity);
            }
        }
    }
}
