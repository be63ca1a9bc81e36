namespace BelnoVel.Classes
{
    /// <summary>
    /// One address or payment method row of the account; the type is Global.ManageAccountAddress
    /// or Global.ManageAccountPaymentMethod and the user id is the account's email.
    /// </summary>
    public class ManageAccountMenuItemModel
    {
        public int ManageAccountMenuItemID { get; set; }
        public string ManageAccountMenuItemName { get; set; }
        public string ManageAccountMenuItemDescription { get; set; }
        public string ManageAccountMenuItemType { get; set; }
        public string ManageAccountUserID { get; set; }
    }
}
