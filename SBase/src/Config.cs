/*
 * Builds a DataSet with two typed tables of typed rows, so the settings file can be read and
 * written as DataSet XML while code reads its columns as properties. The constructor creates both
 * tables and registers them. Each table's row-factory overrides make every row it creates an
 * instance of its typed row class, which is why the indexers and row properties can cast without
 * failing. Reading a column that holds DBNull through a property throws, so callers test the
 * Is...Null methods first where they exist.
 */
using System;
using System.Data;

namespace SBase
{
    /// <summary>
    /// The installation settings file (Lordalia.config beside the program), read and written as
    /// a typed DataSet: AppSettings holds the replication prefix, TerminalSettings the bank
    /// terminals.
    /// </summary>
    public class Config : DataSet
    {
        public Config()
        {
            // This name and the table names set below are the element names in the written XML,
            // and existing files are matched to the tables by those table names.
            DataSetName = "Config";
            AppSettings = new AppSettingsDataTable();
            TerminalSettings = new TerminalSettingsDataTable();
            // Registering the tables here makes ReadXml fill these typed tables instead of
            // inferring new untyped ones.
            Tables.Add(AppSettings);
            Tables.Add(TerminalSettings);
        }

        public AppSettingsDataTable AppSettings { get; private set; }

        public TerminalSettingsDataTable TerminalSettings { get; private set; }

        public class AppSettingsDataTable : DataTable
        {
            public AppSettingsDataTable()
            {
                TableName = "AppSettings";
                Columns.Add("IDPrefix", typeof(string));
            }

            public AppSettingsRow this[int index] { get { return (AppSettingsRow)Rows[index]; } }

            public int Count { get { return Rows.Count; } }

            protected override Type GetRowType() { return typeof(AppSettingsRow); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new AppSettingsRow(builder); }
        }

        public class AppSettingsRow : DataRow
        {
            internal AppSettingsRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// Casting DBNull to string throws InvalidCastException, so a row whose IDPrefix is
            /// null must be checked with IsIDPrefixNull before this getter is used.
            /// </summary>
            public string IDPrefix { get { return (string)this["IDPrefix"]; } set { this["IDPrefix"] = value; } }

            public bool IsIDPrefixNull() { return IsNull("IDPrefix"); }
        }

        public class TerminalSettingsDataTable : DataTable
        {
            public TerminalSettingsDataTable()
            {
                TableName = "TerminalSettings";
                Columns.Add("TerminalName", typeof(string));
                Columns.Add("TerminalID", typeof(string));
                Columns.Add("TerminalType", typeof(string));
                Columns.Add("PortNumber", typeof(int));
                Columns.Add("TerminalURL", typeof(string));
            }

            public TerminalSettingsRow this[int index] { get { return (TerminalSettingsRow)Rows[index]; } }

            public int Count { get { return Rows.Count; } }

            protected override Type GetRowType() { return typeof(TerminalSettingsRow); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TerminalSettingsRow(builder); }
        }

        public class TerminalSettingsRow : DataRow
        {
            internal TerminalSettingsRow(DataRowBuilder builder) : base(builder) { }

            public string TerminalName { get { return (string)this["TerminalName"]; } set { this["TerminalName"] = value; } }
            public string TerminalID { get { return (string)this["TerminalID"]; } set { this["TerminalID"] = value; } }
            public string TerminalType { get { return (string)this["TerminalType"]; } set { this["TerminalType"] = value; } }
            /// <summary>
            /// A null PortNumber makes this getter throw InvalidCastException, because the cast
            /// from DBNull to int fails.
            /// </summary>
            public int PortNumber { get { return (int)this["PortNumber"]; } set { this["PortNumber"] = value; } }
            public string TerminalURL { get { return (string)this["TerminalURL"]; } set { this["TerminalURL"] = value; } }

            public bool IsTerminalURLNull() { return IsNull("TerminalURL"); }
        }
    }
}
