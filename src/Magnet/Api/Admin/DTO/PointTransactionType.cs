/*
 * Byte codes for point transaction kinds, numbered implicitly from Spent 1 to PosOrderReward 6.
 */
namespace Magnet.Api.Admin.DTO
{
    public enum PointTransactionType : byte
    {
        Spent = 1,
        RegisterReward,
        OrderReward,
        ManualSubtraction,
        ManualAddition,
        PosOrderReward
    }
}
