/*
 * Holds one booking's data for a list entry: booking and user IDs, the user's email, category ID,
 * icon and service texts, an int color value, an address alias, and the booking date as both a
 * string and a DateTime.
 */
using System;

using Android.Widget;

namespace BelnoVel.Classes
{
	public class BookingMenuItemModel
	{
		public long BookingID { get; set; }

        public long BookingUserID { get; set; }

        public string BookingUserEmail { get; set; }

        public string ServiceCategoryID { get; set; }

		public string BookingMenuItemIcon { get; set; }

		public string ServiceTypeDescription { get; set; }

        public string ServiceBookingDate { get; set; }

        public int BookingServiceTypeColor { get; set; }

        public string AddressAlias { get; set; }

        public DateTime BookingDate { get; set; }
		
	}
}
