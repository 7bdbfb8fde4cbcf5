/*
 * Carries one payment record: who paid for which product, its three timestamps, the amount and
 * original amount, currency, wallet, applied code and confirmation flag, with the state kept as a
 * raw integer.
 */
using System;

namespace telrizo.FOMO.Core.DTO
{
    public class CryptoPaymentStatusData
    {
        public long ID { get; set; }
        public long UserID { get; set; }
        public int ProductID { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime PayTime { get; set; }
        public DateTime ConfirmedTime { get; set; }
        public string Extra { get; set; }
        public int PaymentStateI { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string Wallet { get; set; }
        public bool IsConfirmed { get; set; }
        public string AppliedCode { get; set; }
        public decimal OrgAmount { get; set; }
        /// <summary>
        /// Casts the stored integer to the enum; an integer with no matching member is returned as
        /// is, because enum casts do not check.
        /// </summary>
        public ProductPaymentStates GetPaymentStates() { return (ProductPaymentStates)PaymentStateI; }
    }
}
