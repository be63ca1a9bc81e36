/*
 * A dropdown option with a numeric Value, text, a selection flag, TPerc and a Multiple flag.
 */
namespace BelnoVel.Classes
{
	public class DropdownModel
	{
		public long Value { get; set; }
		public string Description { get; set; }
		public bool Selected { get; set; }
		public string TPerc { get; set; }
		public bool Multiple { get; set; }
	}
}
