// Stand-in for the Zapper payment SDK (the QR-code payment provider's library): only the members
// that BelraBex calls. Setup keeps the merchant settings it is given; payments themselves are read
// by BelraBex from the merchant's Zapper point over HTTP.
using System;

namespace Zapper
{
    public static class Setup
    {
        public static long MerchantID { get; private set; }
        public static long SiteID { get; private set; }
        public static Guid MerchantKey { get; private set; }
        public static Guid Token { get; private set; }
        public static int CurrencyID { get; private set; }
        public static string Url { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Initialize(long pMerchantID, long pSiteID, Guid pKey, Guid pToken, int pCurrencyID, string pUrl)
        {
            MerchantID = pMerchantID;
            SiteID = pSiteID;
            MerchantKey = pKey;
            Token = pToken;
            CurrencyID = pCurrencyID;
            Url = pUrl;
            IsInitialized = true;
        }

        public static void Uninitialize()
        {
            MerchantID = SiteID = 0;
            MerchantKey = Token = Guid.Empty;
            Url = null;
            CurrencyID = 0;
            IsInitialized = false;
        }
    }

    /// <summary>
    /// The ways a Zapper payment can be settled: the names BelraBex reads. The accounting export
    /// compares them with the program's own payment-type IDs (SdTransactions.PaymentTypeID), so
    /// Cash, CreditCard, Cheque and EFT take those IDs from BelraBex.Enums.PaymentTypeConsts (EFT
    /// as BankTransfer). The SDK's numbers for the rest are not known here; the compiler numbers
    /// them on from EFT.
    /// </summary>
    public enum PaymentTypes
    {
        Cash = 1,
        CreditCard = 2,
        Cheque = 3,
        EFT = 4,
        ZapperAmEx,
        PartnerCashIn,
        ThirdPartyVouchers,
        EScan,
        FirstData,
        Ikhokha,
        Peach,
        Snapscan,
        RainCard,
        InstantEft,
        Mobicred,
        Sephamobile
    }
}

namespace Zapper.Common
{
    public class Enums
    {
        public enum ReceiptStatus
        {
            Listening
        }
    }
}

namespace Zapper.QRCode
{
    public class Enums
    {
        /// <summary>The SDK's currencies: not known here, so the stand-in lists none.</summary>
        public enum Currency
        {
        }
    }
}

namespace Zapper.Payments
{
    public class PaymentService
    {
        public bool AutoConfirm { get; set; } = true;
    }

    /// <summary>One payment made against an invoice reference.</summary>
    public class Payment
    {
        public int PaymentID { get; set; }
        public string MerchantOrderID { get; set; }
        public DateTime PaymentDate { get; set; }
        public string ZapperID { get; set; }
        public decimal PaidAmount { get; set; }
        public decimal InvoicedAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal ZapperAmount { get; set; }
        public decimal MerchantAmount { get; set; }
        public decimal TotalVoucherAmount { get; set; }
        public string CustomerFullName { get; set; }
        public string CurrencyIso { get; set; }
        public string PaymentStatus { get; set; }
    }
}
