/*
 * Menu product: it belongs to the category whose ID equals CategoryID, and has its own price and a
 * list of priced sizes.
 */
namespace Magnet.Api.Admin.DTO
{
    using System.Collections.Generic;

    public class MenuProductDTO
    {
        public int ID { get; set; }
        public int CategoryID { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public List<MenuProductSizeDTO> Sizes { get; set; }
    }
}
