/*
 * Adapter over a list of address strings for a spinner, showing each string in a single text view
 * of its item layout. GetAllItems hands back the same list the adapter reads, so changes made
 * through it change the rows the adapter reports.
 */
using System.Collections.Generic;
using BelnoVel.Classes;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Content;
using Android.App;
using Android.OS;
using BelnoVel.Droid.Views;
using ZalraNor;

namespace BelnoVel.Droid.Adapters
{
    public class ServiceLocationAdapter : BaseAdapter<string>
    {
        /// <summary>
        /// Held by reference from the constructor, not copied.
        /// </summary>
        List<string> LAddresses;
        Activity Context;

        public ServiceLocationAdapter(Activity context, List<string> items)
            : base()
        {
            Context = context;
            this.LAddresses = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }


        public override string this[int position]
        {
            get { return LAddresses[position]; }
        }

        public override int Count
        {
            get { return LAddresses.Count; }
        }

        /// <summary>
        /// Returns the live list, not a copy. Callers that change it should refresh the adapter
        /// before it next draws.
        /// </summary>
        public List<string> GetAllItems()
        {
            return LAddresses;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            string item = LAddresses[position];
            View view = convertView;

            if (view == null)
            {
                // Inflated only when no row is handed in for reuse.
                view = Context.LayoutInflater.Inflate(Resource.Layout.ServiceLocationSpinnerItemView, null);

            }
            // The text is set outside the null check, so recycled rows always show the current
            // address.
            view.FindViewById<TextView>(Resource.Id.txtSpinnerSelected).Text = item;

            return view;
        }
    }
}
