namespace BelraBex
{
    /// <summary>
    /// Where one setup tab keeps its rows: the table, its ID column, the first display column and
    /// the name used in messages. TableSetup fills it per tab; a tab it does not know keeps the
    /// empty names.
    /// </summary>
    public class TableData
    {
        public string mTableName = "";
        public string mFieldNameID = "";
        public string mDisplay1FieldName = "";
        public string mDataName = "";
    }
}
