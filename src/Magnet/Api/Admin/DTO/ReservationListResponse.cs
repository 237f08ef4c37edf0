/*
 * Reply for pending reservations, with no fields beyond the error code.
 */
namespace Magnet.Api.Admin.DTO
{
    public class ReservationListResponse : BaseResponse
    {
    }
}
