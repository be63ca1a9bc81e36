extern alias Server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.StandIn;
using Android.Widget;
using BelnoVel.Classes;
using BelnoVel.Droid;
using Xunit;
using BookingServer = Server::BelnoVel.Server.BookingServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelnoVel.Tests
{
    /// <summary>
    /// Each test starts on a fresh stand-in device and a booking service reloaded from its seed.
    /// </summary>
    public abstract class AppTest
    {
        protected const string AnaEmail = "ana.silva@exemplo.pt";
        protected const string AnaPassword = "Ana12345";
        protected readonly StringWriter ServiceLog = new StringWriter();

        protected AppTest()
        {
            BookingServer.Stop();
            BookingServer.Log = ServiceLog;
            BookingServer.Start();
            Phone.AppAssembly = typeof(MainActivity).Assembly;
            Phone.Reset();
        }

        protected static string Screen
        {
            get { return Phone.CurrentActivity.GetType().Name; }
        }

        protected static string Text(string Name)
        {
            return Phone.FindView<TextView>(Name).Text;
        }

        protected static string AlertMessage
        {
            get { return Phone.OpenAlert?.Message; }
        }

        protected static string Encrypted(string Plain)
        {
            return Encription.Instance.StringEncrypt(Plain);
        }

        /// <summary>
        /// Starts the app and logs in through MainActivity's form.
        /// </summary>
        protected static void LogIn(string Email = AnaEmail, string Password = AnaPassword)
        {
            Phone.Launch();
            Phone.EnterText("input_email", Email);
            Phone.EnterText("input_password", Password);
            Phone.Click("MainbtnLogin");
        }

        /// <summary>
        /// Starts an activity with string extras, as an Intent from another screen gives them.
        /// </summary>
        protected static void Open<TActivity>(params (string Key, object Value)[] Extras)
        {
            var intent = new Intent(Application.Context, typeof(TActivity));
            foreach (var Extra in Extras)
            {
                intent.PutExtra(Extra.Key, Extra.Value as string ?? Newtonsoft.Json.JsonConvert.SerializeObject(Extra.Value));
            }
            Phone.Start(intent);
        }

        /// <summary>
        /// The text of each row of a list, from the row's views in order.
        /// </summary>
        protected static List<string> Rows(string ListName)
        {
            var List = Phone.FindView<ListView>(ListName);
            return Enumerable.Range(0, List.Adapter.Count).Select(i => RowText(List.GetChildAt(i))).ToList();
        }

        /// <summary>
        /// The row the list's adapter gives for a position when handed the view of another row
        /// to reuse, as a scrolling list does.
        /// </summary>
        protected static Android.Views.View Recycled(string ListName, int Position, int FromPosition)
        {
            var List = Phone.FindView<ListView>(ListName);
            return List.Adapter.GetView(Position, List.GetChildAt(FromPosition), List);
        }

        protected static string RowText(Android.Views.View Row)
        {
            if (Row is TextView Text)
            {
                return Text.Text;
            }
            var Group = Row as Android.Views.ViewGroup;
            return Group == null ? "" : string.Join(" | ", Enumerable.Range(0, Group.ChildCount).Select(i => RowText(Group.GetChildAt(i))).Where(t => t.Length > 0));
        }

        protected string SmsCode()
        {
            return Regex.Matches(ServiceLog.ToString(), @"confirmation code (\d{6})").Last().Groups[1].Value;
        }
    }
}
