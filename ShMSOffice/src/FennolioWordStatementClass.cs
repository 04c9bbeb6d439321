namespace ShMSOffice
{
    /// <summary>
    /// Statements written as Word documents.
    /// </summary>
    public partial class FennolioWordStatementClass
    {
        /// <summary>
        /// All shows every row; Custom only rows within the chosen dates; Current hides future rows
        /// and paid credit notes.
        /// </summary>
        public enum StatementType
        {
            All = 0,
            Custom = 1,
            Current = 2
        }
    }
}
