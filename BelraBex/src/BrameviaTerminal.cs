/*
 * Loads and saves POS terminal settings held in SdPosTerminals, along with each terminal's
 * category-to-storage-area printer rows in SxCategoryStorageArea. SdhTerminal is the in-memory
 * record. SdhTerminals reads terminals either all at once (LoadAll) or singly by ID or terminal
 * number, both of which go through load. Each read then fills the printer list through
 * getCategoryStoragePrinter on a separate connection. Save writes the terminal row, replaces all
 * of its printer rows and reloads every terminal into GarletorCache.Terminals, while
 * loadTerminalPrinters lists printer names installed on the local machine.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// A new instance has only C# defaults (IDs 0, strings and lists null, flags false), and
    /// Initialise must be called to get the working defaults. The Load methods return such
    /// uninitialised instances when given an empty key.
    /// </summary>
    public class SdhTerminal
    {
        /// <summary>
        /// Save deletes and rewrites the stored rows from this list, so it must hold the full set
        /// rather than just changes; a null list leaves the terminal with no stored rows after
        /// Save.
        /// </summary>
        public List<Structs.CategoryStoragePrinter> CategoryStoragePrinterList { get; set; }

        //---------

        public int VenueID { get; set; }
        public string TermName { get; set; }
        public string TermNo { get; set; }
        public int RevGroup { get; set; }
        /// <summary>
        /// Stored as one comma-separated string in the ProductTypes column; Save joins it and the
        /// loaders split it back, skipping empty parts.
        /// </summary>
        public List<int> ProductTypes { get; set; }
        /// <summary>
        /// Read from the comma-separated SalesDepartments column in the same way as ProductTypes.
        /// </summary>
        public List<int> SalesDepartments { get; set; }
        public bool IsActive { get; set; }
		public string Printer { get; set; }
		public bool PrintRaw { get; set; }
		public int ChequeReplacementID { get; set; }
		public bool ExcludeResSystem { get; set; }
		public bool IgnorePrintWarnings { get; set; }
		public bool TableQuickClose { get; set; }
		/// <summary>
		/// Set to -1 by Initialise. Save treats any value of zero or below as a new terminal and
		/// allocates an ID from the sequence.
		/// </summary>
		public int PosTerminalID { get; set; }

		public bool ShowGratuityInvoice { get; set; }

		public bool ShowGratuityProForma { get; set; }

		public bool ShowSignatureProForma { get; set; }


		public bool ShowSignatureInvoice { get; set; }

		public string FooterInvoice { get; set; }

		public string FooterProForma { get; set; }


		/// <summary>
		/// Sets the working defaults, with -1 marking an unsaved terminal or an unset link. The
		/// gratuity, signature and PrintRaw flags start true, the same value the loaders use when
		/// those columns are NULL, and RevGroup starts at 1.
		/// </summary>
		public void Initialise()
		{
			PosTerminalID = -1;
			VenueID = -1;
			TermName = "";
			TermNo = "";
			RevGroup = 1;
			SalesDepartments = new List<int> ();
			IsActive = true;
			Printer = "";
			CategoryStoragePrinterList = new List<Structs.CategoryStoragePrinter>();
			ChequeReplacementID = -1;
			ExcludeResSystem = false;
			IgnorePrintWarnings = false;
			TableQuickClose = false;
			ShowGratuityInvoice = true;
			ShowGratuityProForma = true;
			ShowSignatureProForma = true;
			ShowSignatureInvoice = true;
			FooterInvoice = string.Empty;
			FooterProForma = string.Empty;
			PrintRaw = true;
		}
	}

    public partial class SdhTerminals
    {
        /// <summary>
        /// Reads every row of SdPosTerminals in one query and builds a terminal per row. It then
        /// fetches each terminal's printer list with one further query per terminal. Any failure,
        /// including a bad list entry, is rethrown wrapped as "Could not load Terminals".
        /// </summary>
        public static List<SdhTerminal> LoadAll()
        {
            SdhTerminal posTerminal;
            SqlCommand cmd;
            SqlConnection conn;
            SqlDataReader reader;
            string sql;
            List<SdhTerminal> loadedlist = new List<SdhTerminal>();

            conn = Utils.newConnection();
            try
            {
                // The reader below uses fixed indexes 0 to 19 in exactly this column order, so a
                // new column must be appended or every later index shifted.
                sql = "SELECT PosTerminalID" + 
                    ",VenueID,TerminalName,TerminalNo,RevGroup" + 
                    ",SalesDepartments,IsActive,ProductTypes" +
                          ",Printer,ChequeReplacementID,ExcludeResSystem,IgnorePrintWarnings" +
                          ",TableQuickClose,ShowGratuityInvoice,ShowGratuityProForma,ShowSignatureInvoice,ShowSignatureProForma" +
                                ",FooterInvoice,FooterProForma, PrintRaw" +
                                " FROM SdPosTerminals";
                conn.Open();
                cmd = new SqlCommand(sql, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    posTerminal = new SdhTerminal();
                    posTerminal.PosTerminalID = Utils.SQLGetId(reader, 0);
                    posTerminal.VenueID = Utils.SQLGetId(reader, 1);

                    // Names are not trimmed here, unlike in load, which trims TermName and TermNo.
                    posTerminal.TermName = Utils.SQLGetString(reader, 2);
                    posTerminal.TermNo = Utils.SQLGetString(reader, 3);
                    posTerminal.RevGroup = Utils.SQLGetId(reader, 4);
                    // Convert.ToBoolean throws on DBNull, so IsActive, ExcludeResSystem,
                    // IgnorePrintWarnings and TableQuickClose must be non-null for the load to
                    // succeed.
                    posTerminal.IsActive = Convert.ToBoolean(reader[6]);

                    // Splits on commas and skips empty parts, so "3,7," becomes [3, 7] and an
                    // empty column gives an empty list. A non-numeric part makes Convert.ToInt32
                    // throw, which aborts the whole load.
                    string[] SalesDepartments = Utils.SQLGetString(reader, 5).Split(',');
                    posTerminal.SalesDepartments = new List<int>();
                    foreach (string iDep in SalesDepartments)
                    {
                        if (!String.IsNullOrEmpty(iDep))
                        {
                            posTerminal.SalesDepartments.Add(Convert.ToInt32(iDep));
                        }
                    }

                    string[] ProductTypes = Utils.SQLGetString(reader, 7).Split(',');
                    posTerminal.ProductTypes = new List<int>();
                    foreach (string item in ProductTypes)
                    {
                        if (!String.IsNullOrEmpty(item))
                        {
                            posTerminal.ProductTypes.Add(Convert.ToInt32(item));
                        }
                    }

                    posTerminal.Printer = Utils.SQLGetString(reader, 8);
                    posTerminal.ChequeReplacementID = Utils.SQLGetId(reader, 9);
                    posTerminal.ExcludeResSystem = Convert.ToBoolean(reader[10]);
                    posTerminal.IgnorePrintWarnings = Convert.ToBoolean(reader[11]);
					posTerminal.TableQuickClose = Convert.ToBoolean(reader[12]);
					// NULL in these optional flag columns reads as true, the same default
					// Initialise uses; only a stored false turns the option off.
					posTerminal.ShowGratuityInvoice = reader.IsDBNull(13) || reader.GetBoolean(13);
					posTerminal.ShowGratuityProForma = reader.IsDBNull(14) || reader.GetBoolean(14);
					posTerminal.ShowSignatureInvoice = reader.IsDBNull(15) || reader.GetBoolean(15);
					posTerminal.ShowSignatureProForma = reader.IsDBNull(16) || reader.GetBoolean(16);
					posTerminal.FooterInvoice = Utils.SQLGetString(reader, 17);
					posTerminal.FooterProForma = Utils.SQLGetString(reader, 18);
					posTerminal.PrintRaw = reader.IsDBNull(19) || reader.GetBoolean(19);
					loadedlist.Add(posTerminal);
                }
                // The reader and connection are closed before the printer lists are fetched,
                // because getCategoryStoragePrinter opens its own connection for each terminal.
                reader.Close();
                cmd.Connection.Close();
                conn.Close();

                foreach (var terminal in loadedlist)
                {
                    terminal.CategoryStoragePrinterList = getCategoryStoragePrinter(terminal.PosTerminalID);
                }
            }
            catch (Exception ex)
            {
                // Closes the connection so a failed read does not leave it open, then wraps the
                // error.
                conn.Close();
                throw new Exception("Could not load Terminals", ex);
            }
            return loadedlist;
        }

        //---------

        static List<Structs.CategoryStoragePrinter> getCategoryStoragePrinter(int pTerminalID)
        {
            // Returns the SxCategoryStorageArea rows linked to one terminal, or an empty list when
            // there are none. Errors are not caught here; they propagate to the caller, and inside
            // LoadAll they are wrapped there.
            List<Structs.CategoryStoragePrinter> list = new List<Structs.CategoryStoragePrinter>();
            Structs.CategoryStoragePrinter item = new Structs.CategoryStoragePrinter();
            SqlConnection conn;
            SqlDataReader reader;
            SqlCommand cmd;
            string sql;

            conn = Utils.newConnection();

            sql = "SELECT CategoryID, StorageAreaID, Printer, Printer2, CombinedPrint, UseRecipeStorageArea FROM SxCategoryStorageArea " +
                "WHERE TerminalID=" + Utils.SQLSetIdStr(pTerminalID);

            conn.Open();
            cmd = new SqlCommand(sql, conn);
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                item.CategoryID = Utils.SQLGetId(reader, 0);
                item.StorageAreaID = Utils.SQLGetId(reader, 1);
                item.Printer = Utils.SQLGetString(reader, 2);
                item.Printer2 = Utils.SQLGetString(reader, 3);
                // GetBoolean throws on NULL, so CombinedPrint and UseRecipeStorageArea must hold a
                // value in every row for this terminal.
                item.CombinedPrint = reader.GetBoolean(4);
                item.UseRecipeStorageArea = reader.GetBoolean(5);
                list.Add(item);
            }
            reader.Close();
            cmd.Connection.Close();
            conn.Close();

            return list;
        }

        //---------

        public static SdhTerminal Load(int pTerminalID)
        {
            // An ID of zero or below is treated as "no terminal", and an empty, uninitialised
            // instance is returned without a query.
            if (pTerminalID <= 0)
            {
                return new SdhTerminal();
            }

            return load(" WHERE PosTerminalID = " + Utils.SQLSetIdStr(pTerminalID));
        }

        //---------

        public static SdhTerminal Load(string pTerminalNo)
        {
            // A null or empty terminal number returns an empty, uninitialised terminal without a
            // query.
            if (String.IsNullOrEmpty(pTerminalNo))
            {
                return new SdhTerminal();
            }
            return load(" WHERE TerminalNo = " + Utils.SQLString(pTerminalNo, false));
        }

        //---------

        static SdhTerminal load(string pWhere)
        {
            // Reads only the first row matching pWhere, which must begin with a space and refer to
            // SdPosTerminals columns. When no row matches, the result keeps its C# defaults
            // (PosTerminalID 0, null lists), and its printer list is still queried for ID 0.
            SdhTerminal posTerminal;
            SqlCommand cmd;
            SqlConnection conn;
            SqlDataReader reader;
            string sql;
            string[] SalesDepartments;

            conn = Utils.newConnection();
            posTerminal = new SdhTerminal();

            sql = "SELECT PosTerminalID" +
                ",VenueID,TerminalName,TerminalNo,RevGroup" +
                ",SalesDepartments,IsActive,ProductTypes" +
                      ",Printer,ChequeReplacementID,ExcludeResSystem,IgnorePrintWarnings" +
                      ",TableQuickClose,ShowGratuityInvoice,ShowGratuityProForma,ShowSignatureInvoice,ShowSignatureProForma" +
                      ",FooterInvoice,FooterProForma, PrintRaw FROM SdPosTerminals" + pWhere;

            conn.Open();
            cmd = new SqlCommand(sql, conn);
            reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                posTerminal.PosTerminalID = Utils.SQLGetId(reader, 0);
                posTerminal.VenueID = Utils.SQLGetId(reader, 1);
                // Because of this trimming, a terminal read singly can differ in TermName and
                // TermNo from the same terminal read by LoadAll when the stored values carry
                // padding.
                posTerminal.TermName = Utils.SQLGetString(reader, 2).Trim();
                posTerminal.TermNo = Utils.SQLGetString(reader, 3).Trim();
                posTerminal.RevGroup = Utils.SQLGetId(reader, 4);
                posTerminal.IsActive = Convert.ToBoolean(reader[6]);
                posTerminal.Printer = Utils.SQLGetString(reader, 8);
                posTerminal.ChequeReplacementID = Utils.SQLGetId(reader, 9);
                posTerminal.ExcludeResSystem = Convert.ToBoolean(reader[10]);
                posTerminal.IgnorePrintWarnings = Convert.ToBoolean(reader[11]);
                posTerminal.TableQuickClose = Convert.ToBoolean(reader[12]);

                posTerminal.ShowGratuityInvoice = reader.IsDBNull(13) || reader.GetBoolean(13);
                posTerminal.ShowGratuityProForma = reader.IsDBNull(14) || reader.GetBoolean(14);
                posTerminal.ShowSignatureInvoice = reader.IsDBNull(15) || reader.GetBoolean(15);
                posTerminal.ShowSignatureProForma = reader.IsDBNull(16) || reader.GetBoolean(16);
                posTerminal.FooterInvoice = Utils.SQLGetString(reader, 17);
                posTerminal.FooterProForma = Utils.SQLGetString(reader, 18);
                posTerminal.PrintRaw = reader.IsDBNull(19) || reader.GetBoolean(19);

                SalesDepartments = Utils.SQLGetString(reader, 5).Split(',');
                posTerminal.SalesDepartments = new List<int>();
                foreach (string iDep in SalesDepartments)
                {
                    if (!String.IsNullOrEmpty(iDep))
                    {
                        posTerminal.SalesDepartments.Add(Convert.ToInt32(iDep));
                    }
                }

                var productTypesCol = Utils.SQLGetString(reader, 7).Split(',');
                posTerminal.ProductTypes = new List<int>();
                foreach (string item2 in productTypesCol)
                {
                    if (!String.IsNullOrEmpty(item2))
                    {
                        posTerminal.ProductTypes.Add(Convert.ToInt32(item2));
                    }
                }
            }
            reader.Close();
            conn.Close();
            // Runs after the reader and connection are closed, on its own connection, and runs
            // even when no row was found.
            posTerminal.CategoryStoragePrinterList = getCategoryStoragePrinter(posTerminal.PosTerminalID);
            return posTerminal;
        }

        //---------

        public static bool Save(ref SdhTerminal pTerminal)
        {
            // Writes the terminal, replaces its printer rows, then reloads the terminal cache. It
            // returns true whenever it completes; a database error surfaces as an exception rather
            // than false.
            SqlConnection conn = Utils.newConnection();

            string sql;
            // Joins ProductTypes into the stored comma form: [3, 7] builds "3,7," and the trailing
            // comma is cut to give "3,7". A null or empty list stores an empty string.
            string productTypes = "";
            if (pTerminal.ProductTypes != null)
            {
                foreach (int item in pTerminal.ProductTypes)
                {
                    productTypes += item.ToString() + ",";
                }
                if (productTypes.Length > 1)
                {
                    productTypes = productTypes.Substring(0, productTypes.Length - 1);
                }
            }

            // A new ID is taken from the sequence and written back to pTerminal before the INSERT.
            // The printer rows below therefore use that ID, and the caller sees it afterwards.
            if (pTerminal.PosTerminalID <= 0)
            {
                pTerminal.PosTerminalID = GarletorSequence.GetNextValue("SdPosTerminals");
				
                sql = "INSERT INTO SdPosTerminals " +
                    "(PosTerminalID" +
                    ",VenueID,TerminalName,TerminalNo,RevGroup" +
                    ",IsActive,ProductTypes,Printer" +
                    ",ChequeReplacementID,ExcludeResSystem,IgnorePrintWarnings" +
                    ",TableQuickClose" +
                    ",ShowGratuityInvoice,ShowGratuityProForma,ShowSignatureInvoice,ShowSignatureProForma" +
                    ",FooterInvoice,FooterProForma,PrintRaw)" +
                    " VALUES (" + Utils.SQLSetIdStr(pTerminal.PosTerminalID) +
                     "," + Utils.SQLSetIdStr(pTerminal.VenueID) + ",@TermName" +
                     ",@TermNo," + Utils.SQLSetIdStr(pTerminal.RevGroup) +
                     "," + Utils.SQLBoolean(pTerminal.IsActive) + "," + Utils.SQLString(productTypes, true) +
                     "," + Utils.SQLString(pTerminal.Printer, true) + "," + Utils.SQLSetIdStr(pTerminal.ChequeReplacementID) +
                     "," + Utils.SQLBoolean(pTerminal.ExcludeResSystem) + "," + Utils.SQLBoolean(pTerminal.IgnorePrintWarnings) +
                     "," + Utils.SQLBoolean(pTerminal.TableQuickClose)
                     + ","+ Utils.SQLBoolean(pTerminal.ShowGratuityInvoice)
                     + "," + Utils.SQLBoolean(pTerminal.ShowGratuityProForma)
                     + "," + Utils.SQLBoolean(pTerminal.ShowSignatureInvoice)
                     + "," + Utils.SQLBoolean(pTerminal.ShowSignatureProForma)
                     + "," + Utils.SQLString(pTerminal.FooterInvoice,true)
                     + "," + Utils.SQLString(pTerminal.FooterProForma, true)
                     + "," + Utils.SQLBoolean(pTerminal.PrintRaw)
                     + ")";
            }
            else
            {
                sql = "UPDATE SdPosTerminals SET VenueID=" + Utils.SQLSetIdStr(pTerminal.VenueID) +
                    ",TerminalName=@TermName,TerminalNo=@TermNo" +
                         ",RevGroup=" + Utils.SQLSetIdStr(pTerminal.RevGroup) +
                         ",IsActive=" + Utils.SQLBoolean(pTerminal.IsActive) +
                         ",ProductTypes=" + Utils.SQLString(productTypes, true) +
                         ",Printer=" + Utils.SQLString(pTerminal.Printer, true) +
                         ",ChequeReplacementID=" + Utils.SQLSetIdStr(pTerminal.ChequeReplacementID) +
                         ",ExcludeResSystem=" + Utils.SQLBoolean(pTerminal.ExcludeResSystem) +
                         ",IgnorePrintWarnings=" + Utils.SQLBoolean(pTerminal.IgnorePrintWarnings) +
                         ",TableQuickClose=" + Utils.SQLBoolean(pTerminal.TableQuickClose)
                         + ",ShowGratuityInvoice=" + Utils.SQLBoolean(pTerminal.ShowGratuityInvoice)
                         + ",ShowGratuityProForma=" + Utils.SQLBoolean(pTerminal.ShowGratuityProForma)
                         + ",ShowSignatureInvoice=" + Utils.SQLBoolean(pTerminal.ShowSignatureInvoice)
                         + ",ShowSignatureProForma=" + Utils.SQLBoolean(pTerminal.ShowSignatureProForma)
                         + ",FooterInvoice=" + Utils.SQLString(pTerminal.FooterInvoice, true)
                         + ",FooterProForma=" + Utils.SQLString(pTerminal.FooterProForma, true)
                         + ",PrintRaw=" + Utils.SQLBoolean(pTerminal.PrintRaw)
                         + " WHERE PosTerminalID=" + pTerminal.PosTerminalID.ToString();
            }

            conn.Open();
            var cmd = new SqlCommand(sql, conn);
            // Name and number are passed as parameters, with null stored as an empty string.
            cmd.Parameters.AddWithValue("@TermName", pTerminal.TermName ?? "");
            cmd.Parameters.AddWithValue("@TermNo", pTerminal.TermNo ?? "");
            cmd.ExecuteNonQuery();

            // All existing printer rows for the terminal are deleted and rebuilt from the list, so
            // an entry missing from the list disappears from the table.
            sql = "DELETE FROM SxCategoryStorageArea WHERE TerminalID=" + Utils.SQLSetIdStr(pTerminal.PosTerminalID);
            cmd = new SqlCommand(sql, conn);
            cmd.ExecuteNonQuery();
            
                if (pTerminal.CategoryStoragePrinterList != null)
                {
                    
                        for (int i = 0; i < pTerminal.CategoryStoragePrinterList.Count; i++)
                        {
                            // Each row gets its own LinkID, with one sequence call per row.
                            sql = "INSERT INTO SxCategoryStorageArea (LinkID,TerminalID, CategoryID, StorageAreaID, Printer, Printer2, CombinedPrint, UseRecipeStorageArea) VALUES ("
                                                + (GarletorSequence.GetNextValue("SxCategoryStorageArea")).ToString() + "," + Utils.SQLSetIdStr(pTerminal.PosTerminalID)
                                                + "," + Utils.SQLSetIdStr(pTerminal.CategoryStoragePrinterList[i].CategoryID) + "," + Utils.SQLSetIdStr(pTerminal.CategoryStoragePrinterList[i].StorageAreaID) + ","
                                                + Utils.SQLString(pTerminal.CategoryStoragePrinterList[i].Printer, true) + ","
                                                + Utils.SQLString(pTerminal.CategoryStoragePrinterList[i].Printer2, true) + ","
                                                 + Utils.SQLBoolean(pTerminal.CategoryStoragePrinterList[i].CombinedPrint) + "," + Utils.SQLBoolean(pTerminal.CategoryStoragePrinterList[i].UseRecipeStorageArea) + ")";
                            cmd = new SqlCommand(sql, conn);
                            cmd.ExecuteNonQuery();
                        }
                    
                }
            
            cmd.Connection.Close();
            conn.Close();

            // A full reload refreshes the shared cache, so every Save also reads all terminals and
            // their printer lists. The cache changes only after all the writes above have
            // succeeded.
            GarletorCache.Terminals = LoadAll();

            return true;
        }

        //---------
	    public static List<string> loadTerminalPrinters()
        {
            // Collects the names of installed printers in enumeration order. Any error while
            // enumerating is swallowed, and whatever was collected so far, possibly nothing, is
            // returned.
            List<string> list = new List<string>();

            try
            {
                if (System.Drawing.Printing.PrinterSettings.InstalledPrinters != null)
                {
                    if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count  > 0)
                    {
                        for (int i = 0; i < System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count; i++)
                        {
                            list.Add(System.Drawing.Printing.PrinterSettings.InstalledPrinters[i]);
                        }
                    }
                }

            }
            catch
            {
            }

            return list;
        }
        
    }
}
