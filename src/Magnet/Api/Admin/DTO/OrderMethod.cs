/*
 * Byte codes for how an order is placed; zero names no method.
 */
namespace Magnet.Api.Admin.DTO
{
    public enum OrderMethod : byte
    {
        Delivery = 1,
        Pickup = 2,
        TableOrder = 3,
        PosOrder = 4
    }
}
