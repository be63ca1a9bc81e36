/*
 * One menu entry with an int ID, an int image value and its description.
 */
namespace BelnoVel.Classes
{
	public class FreeCleaningsOptionsMenu
{
		public int FreeCleaningMenuID { get; set; }
		public int FreeCleaningMenuImage { get; set; }
		public string FreeCleaningMenuDescription { get; set; }
		public FreeCleaningsOptionsMenu ()
		{
		}
	}
}
