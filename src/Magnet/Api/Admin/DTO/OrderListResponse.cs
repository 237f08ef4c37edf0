/*
 * Reply for an order list, with no fields beyond the error code.
 */
namespace Magnet.Api.Admin.DTO
{
    public class OrderListResponse : BaseResponse
    {
    }
}
