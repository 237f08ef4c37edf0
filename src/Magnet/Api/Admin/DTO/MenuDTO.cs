namespace Magnet.Api.Admin.DTO
{
    using System.Collections.Generic;

    public class MenuDTO
    {
        public List<MenuCategoryDTO> Categories { get; set; }
        public List<MenuProductDTO> Products { get; set; }
        /// <summary>
        /// Only enumerated by the menu import, so each option is kept as it arrives.
        /// </summary>
        public List<object> Options { get; set; }
    }
}
