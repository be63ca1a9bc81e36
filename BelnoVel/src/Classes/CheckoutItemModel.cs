/*
 * Carries the checkout summary values, already formatted as strings (date and hour, duration, tax
 * percentage, currency, promo code, discount, extras, taxes, total), plus two display flags.
 */
namespace BelnoVel.Classes
{
    public class CheckoutItemModel
    {
        public string SDateHour { get; set; }
        public string SDuration { get; set; }
        public string TaxesPerc { get; set; }
        public string SCurrencyCode { get; set; }
        public string SPromoCode { get; set; }
        public string SDiscountPrice { get; set; }
        public string SCExtraPrice { get; set; }
        public string STaxes { get; set; }
        public string STotal { get; set; }
        public bool PostWork { get; set; }
        public bool ShowPromotionalSection { get; set; }
    }
}
