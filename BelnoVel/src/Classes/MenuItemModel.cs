namespace BelnoVel.Classes
{
    /// <summary>
    /// One category row of the main menu; the images and the colour are resource ids.
    /// </summary>
    public class MenuItemModel
    {
        public int MenuID { get; set; }
        public string ServiceName { get; set; }
        public bool Available { get; set; }
        public int ImageServiceCategory { get; set; }
        public int ImageServiceCategoryIcon { get; set; }
        public int CColor { get; set; }
    }
}
