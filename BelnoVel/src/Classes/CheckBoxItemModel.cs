/*
 * Holds one checkbox option: its ID, its text and whether it is checked.
 */
using Android.Widget;

namespace BelnoVel.Classes
{
	public class CheckBoxItemModel
	{
		public string ID { get; set;}
		public string Description { get; set; }
		public bool Check { get; set; }
	}
}
