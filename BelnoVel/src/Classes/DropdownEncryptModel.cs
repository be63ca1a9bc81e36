/*
 * A dropdown option with a string Value, text, a selection flag and TPerc.
 */
namespace BelnoVel.Classes
{
	public class DropdownEncryptModel
	{
		public string Value { get; set; }
		public string Description { get; set; }
		public bool Selected { get; set; }
		public string TPerc { get; set; }
	}
}
