/*
 * Lists stock take lines scheduled within the chosen range where the counted units differ from the
 * balance available, with each line's storage area name looked up, ordered by area then product.
 */
namespace ZenviDex
{
    /// <summary>
    /// Stock take variances per storage area: the balance available against the units counted.
    /// </summary>
    public class StorageAreaVariance : ReportGridForm
    {
        public StorageAreaVariance() : base("Storage Area Variance")
        {
        }

        protected override string GetSql()
        {
            // Variance is counted minus available, so 8 counted against 10 available gives -2;
            // lines where the two match are left out.
            return "SELECT (SELECT S.Name FROM SdlStorageAreas S (NOLOCK) WHERE S.AreaID=X.StorageAreaID) AS StorageArea,X.ScheduledDateTime," + ProductName("X.ProductID") + " AS Product," +
                "X.BalanceAvailable,X.UnitsRecorded,X.UnitsRecorded - X.BalanceAvailable AS Variance FROM SdlStockTake X (NOLOCK) " +
                "WHERE X.ScheduledDateTime >= @StartDate AND X.ScheduledDateTime <= @EndDate AND X.BalanceAvailable <> X.UnitsRecorded ORDER BY StorageArea,Product";
        }
    }
}
