/*
 * Defines three data holders for a booking detail screen: a one-line extra item, the descriptive
 * header of one booking, and a service line with quantity and description. None of them has
 * behavior, and their empty constructors only make the parameterless form explicit.
 */
namespace BelnoVel.Classes
{
    public class BookingDetailEMenuItemModel
    {
        public string Description { get; set; }
        public BookingDetailEMenuItemModel()
        {
        }
    }

    public class BookingDetailsDescriptiveModel
    {
        public string BookingID { get; set; }
        public int ResourceType { get; set; }
        public string BookingDetailTableTitleDescription { get; set; }
        public string BookingDetailTableServiceDescription { get; set; }
        public string BookingDetailTableServiceQuantity { get; set; }
        public string BookingDetailTableExtrasDescription { get; set; }
        public string BookingDetailTableCommentsDescription { get; set; }
        /// <summary>
        /// Each flag pairs with the string property of the same action below,
        /// BookingDetailTableCancel or BookingDetailTableRating.
        /// </summary>
        public bool BookingDetailTableButtonCancelPossible { get; set; }
        public bool BookingDetailTableButtonRatingPossible { get; set; }
        public string BookingDetailTableCancel { get; set; }
        public string BookingDetailTableRating { get; set; }
        public BookingDetailsDescriptiveModel()
        {
        }
    }

    public class BookingDetailSDMenuItemModel
    {
        public string Quantity { get; set; }
        public string Description { get; set; }
        public BookingDetailSDMenuItemModel()
        {
        }
    }
}
