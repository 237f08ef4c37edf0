namespace Magnet.Api.Admin.DTO
{
    public class MenuProductSizeDTO
    {
        public int ID { get; set; }
        /// <summary>
        /// Text on the wire; the menu import turns it into a number, 0 when it is missing or not a number.
        /// </summary>
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }
}
