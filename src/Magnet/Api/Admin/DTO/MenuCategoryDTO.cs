/*
 * Menu category that a product points to when its CategoryID equals ID.
 */
namespace Magnet.Api.Admin.DTO
{
    public class MenuCategoryDTO
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
