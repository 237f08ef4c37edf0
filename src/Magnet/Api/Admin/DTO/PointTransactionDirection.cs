/*
 * Short-backed so Decrease can be -1; the default value 0 names no direction.
 */
namespace Magnet.Api.Admin.DTO
{
    public enum PointTransactionDirection : short
    {
        Decrease = -1,
        Increase = 1
    }
}
