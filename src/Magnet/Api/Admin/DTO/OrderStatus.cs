/*
 * Byte codes for order states; the default value 0 reads as Deleted.
 */
namespace Magnet.Api.Admin.DTO
{
    public enum OrderStatus : byte
    {
        Deleted = 0,
        Pending = 1,
        Accepted = 2,
        Rejected = 3
    }
}
