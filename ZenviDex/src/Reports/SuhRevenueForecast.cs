namespace ZenviDex
{
    /// <summary>
    /// Revenue booked on active reservations, per month of its effective date in the chosen range.
    /// </summary>
    public class SuhRevenueForecast : ReportGridForm
    {
        public SuhRevenueForecast() : base("Revenue Forecast")
        {
            EndDateTimePicker.Value = StartDateTimePicker.Value.AddYears(1).AddDays(-1);
        }

        protected override string GetSql()
        {
            return "SELECT YEAR(T.DateEffective) AS Year,MONTH(T.DateEffective) AS Month,SUM(T.Amount) AS Revenue,SUM(T.Tax1) AS Tax FROM SdTransactions T (NOLOCK) " +
                "INNER JOIN SdReservations R (NOLOCK) ON R.ReservationID=T.ReservationID WHERE R.IsActive=@Yes AND T.Cancel_TransactionID IS NULL AND T.PaymentTypeID IS NULL " +
                "AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate GROUP BY YEAR(T.DateEffective),MONTH(T.DateEffective) ORDER BY Year,Month";
        }
    }
}
