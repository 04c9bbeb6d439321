namespace BelraBex
{
    public partial class Enums
    {
        /// <summary>
        /// The kinds of setup lists whose rows SdlCache.SetIsActive switches on or off; each maps to
        /// one table and its ID column there.
        /// </summary>
        public enum ProductShortcut
        {
            Users = 1,
            MarketGroup = 2,
            ReservationReasons = 3,
            Documents = 4,
            EventType = 5
        }

        /// <summary>
        /// Payment type IDs under the names the server code reads them by; the ones that
        /// PaymentTypeConsts holds keep its numbers.
        /// </summary>
        public enum PaymentType
        {
            Online_CC = PaymentTypeConsts.InternetCC,
            CashOut = PaymentTypeConsts.PayOut,
            Expenses = 40
        }
    }
}
