/*
 * Reply to a restaurant status change, with only the error code.
 */
namespace Magnet.Api.Admin.DTO
{
    public class ChangeRestaurantStatusResponse : BaseResponse
    {
    }
}
