/*
 * Static helpers for an Android app: they read the installed package's version code and name,
 * check whether an active network is connected, show a one- or two-button alert or a spinner the
 * user cannot cancel, and save, read and clear an email and password pair. The three credential
 * methods share one private preferences file, UserInfo, under the keys UEInfo and UPInfo. Reading
 * before any save returns nulls, and after ClearCredentials it returns nulls again. ShowLoading
 * returns its dialog so the caller can dismiss it later.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Input;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using BelnoVel.Droid;

namespace BelnoVel.Droid
{
    public class MobileUtils
    {
        public static int GetAppVersionCode()
        {
            PackageInfo info = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0);
            return info.VersionCode;
        }

        public static string GetAppVersionName()
        {
            PackageInfo info = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0);
            return info.VersionName;
        }

        public static bool CheckInternetConnection(Context CActivity, string ServiceName)
        {
            // ServiceName goes straight to GetSystemService and the result is cast to
            // ConnectivityManager, so callers must pass the connectivity service name or the cast
            // fails.
            ConnectivityManager CM = (ConnectivityManager)CActivity.GetSystemService(ServiceName);
            NetworkInfo NI = CM.ActiveNetworkInfo;
            // With no active network ActiveNetworkInfo is null, and that case counts as offline
            // instead of throwing.
            if (NI == null)
            {
                return false;
            }
            else
            {
                return NI.IsConnected;
            }
        }

        public static void ShowAlert(Context CActivity, string Title, string Message, string Button1, string Button2 = null, EventHandler<DialogClickEventArgs> PListener = null, EventHandler<DialogClickEventArgs> NListener = null)
        {
            AlertDialog.Builder AlertDialog = new AlertDialog.Builder(CActivity);
            AlertDialog.SetTitle(Title);
            AlertDialog.SetMessage(Message);
            AlertDialog.SetPositiveButton(Button1, PListener);
            // A null, empty or whitespace Button2 leaves only the positive button, and NListener
            // is then ignored.
            if (!string.IsNullOrWhiteSpace(Button2))
            {
                AlertDialog.SetNegativeButton(Button2, NListener);
            }
            var Dialog = AlertDialog.Create();
            Dialog.Show();
        }

        /// <summary>
        /// Shows the spinner with Global.LoadingMessage that a screen keeps up during a service call.
        /// </summary>
        public static ProgressDialog ShowLoading(Context CActivity)
        {
            var mDialog = new ProgressDialog(CActivity);
            mDialog.Indeterminate = true;
            mDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            mDialog.SetMessage(ZalraNor.Global.LoadingMessage);
            mDialog.SetCancelable(false);
            mDialog.Show();
            return mDialog;
        }

        public static void SaveCredentials(string UEmail, string UPass)
        {
            var Editor = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).Edit();
            Editor.PutString("UEInfo", UEmail);
            Editor.PutString("UPInfo", UPass);
            // Apply writes in the background, so the method returns before the values reach
            // storage.
            Editor.Apply();
        }

        public static Tuple<string, string> GetCredentials()
        {
            var Pref = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            // A missing key yields null, so either item of the tuple may be null.
            var Email = Pref.GetString("UEInfo", null);
            var Pass = Pref.GetString("UPInfo", null);
            return new Tuple<string, string>(Email, Pass);
        }

        public static void ClearCredentials()
        {
            var Editor = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).Edit();
            // Clear removes every key in the UserInfo file, not just the two credential keys.
            Editor.Clear();
            Editor.Apply();
        }
    }
}
