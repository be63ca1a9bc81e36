/*
 * One entry of a HoursToBook list: a decimal hours value, its text and a selection flag.
 */
namespace BelnoVel.Classes
{
    public class HoursBookModel
    {
        public decimal Value { get; set; }
        public string Description { get; set; }
        public bool Selected { get; set; }
    }
}
