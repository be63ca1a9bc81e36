// Stand-in for Mono.Android's Android.Content (Context, Intent, shared preferences, dialogs'
// click arguments, BroadcastReceiver), Android.Content.PM (package info) and Android.OS (Bundle,
// Build) namespaces.

using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
    /// <summary>Stands in for android.content.Context. Every context of the app shares the device: its
    /// application context, preferences, system services and activity stack.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Phone.Application;

        /// <summary>The package name from the manifest.</summary>
        public virtual string PackageName => AppResources.Manifest("package");
        public virtual PackageManager PackageManager => new PackageManager();
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(Phone.PreferencesFile(name));

        /// <summary>ConnectivityService or NotificationService, else null.</summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            ConnectivityService => new Android.Net.ConnectivityManager(),
            NotificationService => new Android.App.NotificationManager(),
            _ => null
        };

        public string GetString(int resId) => AppResources.GetString(resId);
        public virtual void StartActivity(Intent intent) => ActivityStack.Start(intent);

        /// <summary>Starts the activity the intent names (the options' animations are not shown).</summary>
        public virtual void StartActivity(Intent intent, Bundle options) => StartActivity(intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    /// <summary>Stands in for android.content.Intent: the class to start, an action, flags and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(Context packageContext, Type type) => ComponentType = type;

        public Intent(Intent o)
        {
            (Action, ComponentType, Flags) = (o.Action, o.ComponentType, o.Flags);
            extras = new Dictionary<string, object>(o.extras);
        }

        public string Action { get; set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>A copy of the extras, or null when there are none.</summary>
        public Bundle Extras => extras.Count == 0 ? null : new Bundle(extras);

        /// <summary>The class the intent names, or null.</summary>
        internal Type ComponentType { get; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);

        /// <summary>An extra of the type asked for, else the default.</summary>
        public string GetStringExtra(string name) => extras.GetValueOrDefault(name) as string;
        public int GetIntExtra(string name, int defaultValue) => extras.GetValueOrDefault(name) is int value ? value : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.GetValueOrDefault(name) is bool value ? value : defaultValue;

        public override string ToString() => "Intent { " + (Action != null ? "act=" + Action + " " : "") + (ComponentType != null ? "cmp=" + ComponentType.FullName + " " : "") + "}";

        private Intent Put(string name, object value)
        {
            extras[name] = value;
            return this;
        }
    }

    /// <summary>Stands in for Intent's FLAG_ACTIVITY_ values.</summary>
    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000 }

    /// <summary>Stands in for the arguments of DialogInterface.OnClickListener: the button pressed.</summary>
    public class DialogClickEventArgs(int which) : EventArgs
    {
        public int Which => which;
    }

    /// <summary>Stands in for DialogInterface's BUTTON_ values.</summary>
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    /// <summary>Stands in for the modes of Context.getSharedPreferences.</summary>
    public enum FileCreationMode { Private = 0 }

    /// <summary>Stands in for android.content.SharedPreferences.</summary>
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Stands in for android.content.SharedPreferences.Editor: changes apply on Apply, a Clear
    /// before the puts.</summary>
    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Clear();
        void Apply();
    }

    /// <summary>One preferences file of the device.</summary>
    internal sealed class SharedPreferences(Dictionary<string, object> values) : Java.Lang.Object, ISharedPreferences
    {
        public string GetString(string key, string defValue)
        {
            lock (values)
            {
                return values.GetValueOrDefault(key) as string ?? defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(values);

        private sealed class Editor(Dictionary<string, object> values) : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly Dictionary<string, string> puts = new Dictionary<string, string>();
            private bool clear;

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                puts[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public void Apply()
            {
                lock (values)
                {
                    if (clear)
                    {
                        values.Clear();
                    }
                    foreach (var put in puts)
                    {
                        if (put.Value == null)
                        {
                            values.Remove(put.Key);
                        }
                        else
                        {
                            values[put.Key] = put.Value;
                        }
                    }
                }
                clear = false;
                puts.Clear();
            }
        }
    }

    /// <summary>Stands in for android.content.BroadcastReceiver.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Stands in for a manifest receiver entry.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    /// <summary>Stands in for android.content.ActivityNotFoundException.</summary>
    public class ActivityNotFoundException(string message) : Java.Lang.RuntimeException(message);
}

namespace Android.Content.PM
{
    /// <summary>Stands in for android.content.pm.PackageManager: the app's own package info, from its manifest.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager() { }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            PackageName = AppResources.Manifest("package") == packageName ? packageName : throw new NameNotFoundException(packageName),
            VersionCode = int.Parse(AppResources.Manifest(AppResources.AndroidNs + "versionCode") ?? "0"),
            VersionName = AppResources.Manifest(AppResources.AndroidNs + "versionName")
        };

        /// <summary>Stands in for PackageManager.NameNotFoundException.</summary>
        public class NameNotFoundException(string name) : Java.Lang.Exception(name);
    }

    /// <summary>Stands in for android.content.pm.PackageInfo.</summary>
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    /// <summary>Stands in for PackageManager's GET_ flags.</summary>
    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }
}

namespace Android.OS
{
    /// <summary>Stands in for android.os.Bundle: typed key/values.</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values;
        public Bundle() => values = new Dictionary<string, object>();
        internal Bundle(Dictionary<string, object> values) => this.values = new Dictionary<string, object>(values);

        /// <summary>A string value, or null when absent or of another type.</summary>
        public string GetString(string key) => values.GetValueOrDefault(key) as string;
    }

    /// <summary>Stands in for android.os.Build.</summary>
    public static class Build
    {
        /// <summary>The device's hardware serial number (fixed for the stand-in).</summary>
        public static string Serial => Phone.SerialNumber;
    }
}
