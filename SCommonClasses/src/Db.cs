namespace SCommonClasses
{
    /// <summary>Column indexes of the program's fixed SELECT lists.</summary>
    public class Db
    {
        /// <summary>The reservation-contact accounts query of BelraBex.AllowCheckOut, in its column order.</summary>
        public enum SRes_Selects
        {
            ContactID,
            Other_AccountID,
            Agent_AccountID,
            Agent2_AccountID,
            ContactAmount,
            BookedByAmount,
            PayRespAmount,
            PayResp2Amount,
            ContactIsInvoiced,
            BookedByIsInvoiced,
            PaymentRespIsInvoiced,
            PaymentResp2IsInvoiced,
            ReservationID
        }
    }
}
