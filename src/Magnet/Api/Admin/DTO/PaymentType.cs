/*
 * Byte codes for payment kinds, numbered implicitly: OnDelivery 2, PayPal 3, CreditCard 4.
 */
namespace Magnet.Api.Admin.DTO
{
    public enum PaymentType : byte
    {
        RewardPoints = 1,
        OnDelivery,
        PayPal,
        CreditCard
    }
}
