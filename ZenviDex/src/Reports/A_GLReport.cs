namespace ZenviDex
{
    /// <summary>
    /// The GL code report, run straight from the report centre: each GL account with what is
    /// mapped to it and the active transactions posted through it.
    /// </summary>
    public static class A_GLReport
    {
        private class GLCodeReport : ReportGridForm
        {
            public GLCodeReport() : base("GL Code Report")
            {
            }

            protected override string GetSql()
            {
                return "SELECT G.GLAccount,G.GLAccountDescription," + ProductName("G.ProductID") + " AS Product,G.PaymentTypeID,G.ExpenseTypeID,G.LevyID," +
                    "(SELECT SUM(T.Amount) FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate " +
                    "AND (T.ProductID=G.ProductID OR T.PaymentTypeID=G.PaymentTypeID OR T.ExpenseTypeID=G.ExpenseTypeID OR T.LevyID=G.LevyID)) AS Amount " +
                    "FROM SdlGLCodes G (NOLOCK) ORDER BY G.GLAccount";
            }
        }

        public static void RunGLCodeReport()
        {
            new GLCodeReport().RunReport();
        }
    }
}
