/*
 * Byte codes for reservation states; the default value 0 reads as Deleted.
 */
namespace Magnet.Api.Admin.DTO
{
    public enum ReservationStatus : byte
    {
        Deleted = 0,
        Pending = 1,
        Accepted = 2,
        Rejected = 3,
        Cancelled = 4
    }
}
