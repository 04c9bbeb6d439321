/*
 * Maps a setup screen's table type and option number to a database table, key column and display
 * columns, then lists, deactivates or saves rows of that table using SQL built at run time.
 * DoDataTablesSetup and GetTableInfo each hold their own option-to-table map. The first feeds
 * LoadTableSetupList, which returns rows as Structs.TableSetup items with up to three display
 * fields. The second feeds DoDataTablesDelete and SaveDataTableEntry. Deleting mostly flips the
 * IsActive flag rather than removing rows, with checks and side effects per table. Accounts and
 * contacts use a shared table name from SdlCache, and saves for those types can go to a separate
 * contacts database.
 */
namespace BelraBex
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Windows.Forms;
    using SBase;
    using static BelraBex.Enums;

    /// <summary>
    /// Static helpers behind the data tables setup screens; no instance state is kept, and each
    /// database call opens its own connection.
    /// </summary>
    public class TableSetup
    {
        #region Public Methods
        /// <summary>
        /// Translates the screen choice into query settings and hands them to LoadTableSetupList.
        /// For example, Accounts with option 3 gives the shared accounts table, key AccountID,
        /// display columns Name and AccountNumber, and the filter AccountTypeID=3. An option number
        /// with no matching case leaves the filter empty, so every row with the requested IsActive
        /// value is listed. For Tables and StockControl it also leaves the table name empty.
        /// pRoomTypeID is only read for StockControl option 2.
        /// </summary>
        public static List<Structs.TableSetup> DoDataTablesSetup(Enums.TableType pTableType, int pSelectedOptionID, bool pIsActive, int pColumns, string pFirstNameText, string pLastNameText, int pRoomTypeID)
        {
            // Empty strings rather than null, so the string checks and concatenation in
            // LoadTableSetupList see blank values for any setting a branch does not set.
            string tableName = "";
            string fieldNameID = "";
            string display1FieldName = "";
            string display2FieldName = "";
            string firstNameText = "";
            string lastNameText = "";
            string selectedTabText = "";
            string whereStr = "";

            if (pTableType == Enums.TableType.Accounts)
            {
                // The physical name comes from SdlCache and may differ from SdAccounts;
                // LoadTableSetupList adds its SdAccounts-only columns only when the returned name
                // is exactly that text.
                tableName = SdlCache.GetSharedTableName("SdAccounts");
                fieldNameID = "AccountID";
                display1FieldName = "Name";
                display2FieldName = "AccountNumber";

                // Each option number equals the AccountTypeID it filters on; unlisted numbers such
                // as 1 or 11 add no type filter.
                switch (pSelectedOptionID)
                {
                    case 3: // Travel Agents
                        whereStr = "AccountTypeID=3";
                        selectedTabText = "Travel Agents";
                        break;
                    case 5: // Companies
                        whereStr = "AccountTypeID=5";
                        selectedTabText = "Companies";
                        break;
                    case 4: // Tour Operators
                        whereStr = "AccountTypeID=4";
                        selectedTabText = "Tour Operators";
                        break;
                    case 10: // Int. Tour Operators
                        whereStr = "AccountTypeID=10";
                        selectedTabText = "Int. Tour Operators";
                        break;
                    case 6: // Other
                        whereStr = "AccountTypeID=6";
                        selectedTabText = "Other";
                        break;
                    case 2: // Patrons
                        whereStr = "AccountTypeID=2";
                        selectedTabText = "Patrons";
                        break;
                    case 8: // PCO
                        whereStr = "AccountTypeID=8";
                        selectedTabText = "PCO";
                        break;
                    case 7: // Employee Account
                        whereStr = "AccountTypeID=7";
                        selectedTabText = "Employee Account";
                        break;
                    case 9: // Internet Channels
                        whereStr = "AccountTypeID=9";
                        selectedTabText = "Internet Channels";
                        break;
                    case 12: // Deposit Account
                        whereStr = "AccountTypeID=12";
                        selectedTabText = "Deposit Account";
                        break;
                }
            }
            else if (pTableType == Enums.TableType.Contacts)
            {
                tableName = SdlCache.GetSharedTableName("SdContacts");
                fieldNameID = "ContactID";
                display1FieldName = "Firstname";
                display2FieldName = "Lastname";
                // Name filters are kept only for contacts, and LoadTableSetupList applies them
                // only when the tab text is Guests, which only option 1 sets.
                firstNameText = pFirstNameText;
                lastNameText = pLastNameText;

                // Contact options reuse the account option numbers but filter on ContactTypeID;
                // only option 1 adds the guest exclusions.
                switch (pSelectedOptionID)
                {
                    case 1: // Guest
                        // The literal Out of Service is left unquoted here and is wrapped in
                        // single quotes by LoadTableSetupList before the query runs; ContactID 1
                        // is also kept out of the guest list.
                        whereStr = " Lastname != Out of Service AND ContactID != 1 AND ContactTypeID =1";
                        selectedTabText = "Guests";
                        break;
                    case 3: // Travel Agents
                        whereStr = " ContactTypeID =3";
                        selectedTabText = "Travel Agents";
                        break;
                    case 5: // Companies
                        whereStr = " ContactTypeID =5";
                        selectedTabText = "Companies";
                        break;
                    case 4: // Tour Operators
                        whereStr = " ContactTypeID =4";
                        selectedTabText = "Tour Operators";
                        break;
                    case 10: // Int. Tour Operators
                        whereStr = " ContactTypeID =10";
                        selectedTabText = "Int. Tour Operators";
                        break;
                    case 6: // Other
                        whereStr = " ContactTypeID =6";
                        selectedTabText = "Other";
                        break;
                    case 8: // PCO
                        whereStr = " ContactTypeID =8";
                        selectedTabText = "PCO";
                        break;
                }
            }
            else if (pTableType == Enums.TableType.Tables)
            {
                // Default first display column for this group; the cases below override it where a
                // table uses another column.
                display1FieldName = "Name";

                switch (pSelectedOptionID)
                {
                    case 0:
                        selectedTabText = "Bussiness Source";
                        tableName = "SdlReferals";
                        fieldNameID = "ReferalID";
                        break;
                    case 1:
                        selectedTabText = "Expense Types";
                        tableName = "SdlExpenseTypes";
                        fieldNameID = "ExpenseTypeID";
                        display2FieldName = "Description";
                        // Options 1 and 12 read the same SdlExpenseTypes table and split it by
                        // ShowRefund, false here for expense types and true for refund types; IDs
                        // 28 and 29 are hidden from both lists.
                        whereStr = " ExpenseTypeID NOT IN (28,29) AND ShowRefund= " 
                        + SBase.Utils.SQLBoolean(false);
                        break;
                    case 2:
                        selectedTabText = "Product Statuses";
                        tableName = "SdlProductStatuses";
                        fieldNameID = "ProductStatusID";
                        display1FieldName = "Code";
                        display2FieldName = "Description";
                        break;
                    case 3:
                        selectedTabText = "Reservation Statuses";
                        tableName = "SdlReservationStatuses";
                        fieldNameID = "ReservationStatusID";
                        display1FieldName = "Code";
                        display2FieldName = "Description";
                        break;
                    case 4:
                        selectedTabText = "Reservation Types";
                        tableName = "SdlReservationTypes";
                        fieldNameID = "ReservationTypeID";
                        display1FieldName = "Code";
                        display2FieldName = "Description";
                        break;
                    case 5:
                        selectedTabText = "Titles";
                        tableName = "SdlTitles";
                        fieldNameID = "TitleID";
                        break;
                    case 6:
                        selectedTabText = "Bank Account Types";
                        tableName = "SdlBankAccountTypes";
                        fieldNameID = "BankAccountTypeID";
                        break;
                    case 7:
                        selectedTabText = "Credit Card Types";
                        tableName = "SdlCCardTypes";
                        fieldNameID = "CCardTypeID";
                        break;
                    case 8:
                        selectedTabText = "Payment Types";
                        tableName = "SdlPaymentTypes";
                        fieldNameID = "PaymentTypeID";
                        display2FieldName = "Description";
                        break;
                    case 9:
                        // Options 9 and 10 take their tab caption from the active venue's
                        // configured reservation text labels instead of a fixed string.
                        selectedTabText = SdlCache.ActiveVenue.ReservationText1;
                        tableName = "SdlMarketCategories";
                        fieldNameID = "MarketCategoryID";
                        break;
                    case 10:
                        selectedTabText = SdlCache.ActiveVenue.ReservationText3;
                        tableName = "SdlReservationText3s";
                        fieldNameID = "ReservationText3ID";
                        break;
                    case 11:
                        selectedTabText = "Reservation Reasons";
                        tableName = "SdlReservationReasons";
                        fieldNameID = "ReservationReasonID";
                        display1FieldName = "Description";
                        break;
                    case 12:
                        selectedTabText = "Refund Types";
                        tableName = "SdlExpenseTypes";
                        fieldNameID = "ExpenseTypeID";
                        display2FieldName = "Description";
                        whereStr = " ExpenseTypeID NOT IN(28, 29) AND ShowRefund ="
                            + SBase.Utils.SQLBoolean(true);
                        break;
                    case 13:
                        selectedTabText = "Levies";
                        tableName = "SdlLevies";
                        fieldNameID = "LevyID";
                        display2FieldName = "Description";
                        break;
                    case 15:
                        selectedTabText = "Taxes";
                        tableName = "SdlTaxes";
                        fieldNameID = "TaxID";
                        display1FieldName = "Name";
                        display2FieldName = "Description";
                        break;
                    case 17:
                        selectedTabText = "Terminals Setup";
                        tableName = "SdPosTerminals";
                        fieldNameID = "PosTerminalID";
                        display1FieldName = "TerminalName";
                        display2FieldName = "TerminalNo";
                        break;
                    case 18:
                        selectedTabText = "Meal Category";
                        tableName = "SdlMealCategory";
                        fieldNameID = "MealCategoryID";
                        display1FieldName = "Description";
                        break;
                    case 19:
                        selectedTabText = "Discount Reasons";
                        tableName = "SdlDiscountReasons";
                        fieldNameID = "DiscountReasonID";
                        display1FieldName = "DiscountReason";
                        break;
                    case 20:
                        selectedTabText = "Payment Devices";
                        // LoadTableSetupList adds no IsActive filter for PaymentDevices, so its
                        // list is the same whatever pIsActive is, and the ModelID column is turned
                        // into a label there.
                        tableName = "PaymentDevices";
                        fieldNameID = "PaymentDeviceID";
                        display2FieldName = "ModelID";
                        break;
                    case 21:
                        tableName = "SdlPosRevenueCentres";
                        fieldNameID = "POSRevenueID";
                        selectedTabText = "Revenue Centres";
                        break;
                }
            }
            else if (pTableType == Enums.TableType.StockControl)
            {
                // StockControl knows only options 1 and 2; any other number leaves the table name
                // empty.
                switch (pSelectedOptionID)
                {
                    case 1:
                        selectedTabText = "Room Types";
                        tableName = "SdlProductTypes";
                        fieldNameID = "ProductTypeID";
                        display1FieldName = "Name";
                        display2FieldName = "Description";
                        // Room types list only product types whose ProductTypeType is 0 or 2. The
                        // parentheses keep this OR from binding with the IsActive condition that
                        // is ANDed in front of it.
                        whereStr = "(" + 
                            "ProductTypeType=0" + " OR " +
                            "ProductTypeType=2" +
                            ")";
                        break;
                    case 2:
                        selectedTabText = "Rooms";
                        tableName = "SdlProducts";
                        fieldNameID = "ProductID";
                        display1FieldName = "Name";
                        display2FieldName = "Description";
                        // Rooms are limited to the chosen room type; for example, pRoomTypeID 4
                        // gives ProductTypeID=4.
                        whereStr = "ProductTypeID=" + pRoomTypeID.ToString();
                        break;
                }

            }

            // LoadTableSetupList already returns a List, so ToList hands the caller a new copy of
            // it.
            return LoadTableSetupList(pTableType, tableName, fieldNameID, display1FieldName, display2FieldName, firstNameText,
                lastNameText, selectedTabText, whereStr, pIsActive, pColumns).ToList();
        }

        /// <summary>
        /// Builds one SELECT from the given names, runs it and turns each row into a
        /// Structs.TableSetup holding ID, Field1 and, depending on pColumns and the table, Field2
        /// and Field3. Column positions matter: index 0 is always the ID and index 1 the first
        /// display value, with extra columns appended after them. Any failure, including a bad
        /// column name, is rethrown as a general exception with the original as its inner
        /// exception.
        /// </summary>
        public static List<Structs.TableSetup> LoadTableSetupList(Enums.TableType pTableType, string pTableName,
            string pIDFieldName, string pDisplay1FieldName, string pDisplay2FieldName, string pFirstNameText,
            string pLastNameText, string pSelectedTabText, string pWhereStr, bool pIsActive, int pColumns)
        {
            int typeID = -1;
            string strTypeName = "";
            string strInfo2 = "";
            string strInfo3 = "";
            string cmdStr = "";
            SqlDataReader reader;
            // The connection is created here but opened only once the command text is complete.
            SqlConnection con = Utils.newConnection();
            List<Structs.TableSetup> list = new List<Structs.TableSetup>();
            List<SqlParameter> parameters = new List<SqlParameter>();

            try
            {
                // The column list starts with the ID then the first display column, so from here
                // on cmdStr always contains a comma.
                cmdStr = "SELECT " + pIDFieldName + "," + pDisplay1FieldName;
                if (!(string.IsNullOrEmpty(pDisplay2FieldName)))
                {
                    // Because the comma check is always true, this branch depends only on
                    // StockControl with an empty first display column. cmdStr then already ends in
                    // a comma, so the second column fills that slot, for example SELECT
                    // ProductID,Description, instead of leaving an empty entry between two commas.
                    if (cmdStr.Contains(",") && pTableType == Enums.TableType.StockControl && pDisplay1FieldName == "")
                    {
                        cmdStr = cmdStr + pDisplay2FieldName;
                    }
                    else
                    {
                        cmdStr = cmdStr + "," + pDisplay2FieldName;
                    }
                }
                // Extra columns are appended after the display columns, which fixes their reader
                // indexes: GroupID for POS comments, the revenue centre name for terminals, and
                // CreditLimit then HasCreditLimit for accounts.
                if (pTableName == "SdlPOSComments")
                {
                    cmdStr = cmdStr + ",GroupID";
                }
                if (pTableName == "SdPosTerminals")
                {
                    // This correlated subquery returns the name of the revenue centre whose
                    // POSRevenueID matches the terminal's RevGroup; it is read later as column 3
                    // and stored in Field3.
                    cmdStr = cmdStr + ",(SELECT P.Name FROM SdlPOSRevenueCentres P WHERE P.POSRevenueID = SdPosTerminals.RevGroup)";
                }
                if (pTableName == "SdAccounts")
                {
                    cmdStr = cmdStr + ",CreditLimit";
                    cmdStr = cmdStr + ",HasCreditLimit";
                }

                cmdStr = cmdStr + " FROM " + pTableName;

                // Every table except PaymentDevices is filtered on IsActive, so pIsActive chooses
                // between active and deactivated rows; PaymentDevices rows are listed whatever the
                // flag.
                if (pTableName != "PaymentDevices")
                {
                    cmdStr = cmdStr + " WHERE IsActive=" + Utils.SQLBoolean(pIsActive);
                }

                // Extra filters are joined with AND after the IsActive condition; a null, empty or
                // whitespace-only filter is skipped.
                if (pWhereStr != null && pWhereStr.Trim() != "")
                {
                    // The guest filter arrives with Out of Service unquoted; wrapping it here
                    // makes it the string literal 'Out of Service' that Lastname is compared
                    // against.
                    if (pWhereStr.Contains("Out of Service"))
                    {
                        pWhereStr = pWhereStr.Replace("Out of Service", "'Out of Service'");
                    }
                    cmdStr = cmdStr + " AND " + pWhereStr;
                }

                // Guest searches add contains-style LIKE filters as SQL parameters. For example,
                // first name Ann becomes @FirstNameFilter = %Ann%. Only the Guests tab of contacts
                // uses them.
                if (pTableType == Enums.TableType.Contacts && pSelectedTabText == "Guests")
                {
                    if (!string.IsNullOrEmpty(pFirstNameText))
                    {
                        // Straight apostrophes are swapped for the typographic right quote before
                        // matching, so O'Neil is searched as O’Neil.
                        string name = pFirstNameText.Replace("'", "’");
                        cmdStr = cmdStr + " AND FirstName LIKE @FirstNameFilter";
                        parameters.Add(new SqlParameter("@FirstNameFilter", "%" + name + "%"));
                    }
                    if (!string.IsNullOrEmpty(pLastNameText))
                    {
                        string name = pLastNameText.Replace("'", "’");
                        cmdStr = cmdStr + " AND LastName LIKE @LastNameFilter";
                        parameters.Add(new SqlParameter("@LastNameFilter", "%" + name + "%"));
                    }
                }

                // Measure tables sort non-negative amounts first in ascending order and negative
                // ones after. For example, 500, -1 and 250 come out as 250, 500, -1 rather than
                // -1, 250, 500.
                if (pTableName == "SdlProductVolumes")
                {
                    cmdStr = cmdStr + " ORDER BY CASE WHEN AmountInML >= 0 THEN 1 ELSE 2 END,AmountInML";
                }
                else if (pTableName == "SdlProductWeights")
                {
                    cmdStr = cmdStr + " ORDER BY CASE WHEN AmountInMG >= 0 THEN 1 ELSE 2 END,AmountInMG";
                }
                else if (pTableName == "SdlCashDenominations")
                {
                    cmdStr += " ORDER BY CashDenominationType, Value";
                }
                else if (pTableName == "SdlPOSComments")
                {
                    cmdStr += " ORDER BY GroupID, POSComment";
                }
                else if (pTableName == "SdContacts")
                {
                    cmdStr += " ORDER BY Firstname, Lastname";
                }
                else if (pTableType == Enums.TableType.Tables || pTableType == Enums.TableType.Accounts)
                {
                    // The remaining Tables and Accounts lists sort by their first display column.
                    // StockControl lists get no ORDER BY, and neither do contact lists whose table
                    // name is not exactly SdContacts.
                    cmdStr += " ORDER BY " + pDisplay1FieldName;
                }

                SqlCommand cmd = new SqlCommand(cmdStr, con);
                // Only the guest name filters are passed as parameters; every other value is
                // already written into the command text.
                cmd.Parameters.AddRange(parameters.ToArray());

                con.Open();
                reader = cmd.ExecuteReader();

                // One Structs.TableSetup is added per row read, in query order.
                while (reader.Read())
                {
                    Structs.TableSetup structTableRow = new Structs.TableSetup();

                    typeID = Utils.SQLGetId(reader, 0);
                    // Cash denominations store a numeric type in column 1, which is shown as the
                    // name of the CashDenominationType member with that value; only values above
                    // zero are converted.
                    if (pTableName == "SdlCashDenominations")
                    {
                        int cashType = Utils.SQLGetId(reader, 1);
                        if (cashType > 0)
                        {
                            strTypeName = ((Enums.CashDenominationType)cashType).ToString();
                        }
                    }
                    else
                    {
                        strTypeName = Utils.SQLGetString(reader, 1);
                    }

                    // Field2 and Field3 values are read only when the caller asks for two columns;
                    // with any other pColumns value they stay empty strings.
                    if (pColumns == 2)
                    {
                        #region Getting data to be displayed in column 2

                        // Branches are chosen first by table name, then by the number of columns
                        // the query returned; a row matching none of them leaves strInfo2
                        // unchanged.
                        try
                        {
                            if (pTableName == "SdlPOSComments")
                            {
                                // Column 2 is read as text and reformatted to two decimals, for
                                // example 12.5 becomes 12.50, and column 3 goes to Field3.
                                strInfo2 = Utils.SQLGetString(reader, 2);
                                strInfo2 = Convert.ToDouble(strInfo2).ToString("0.00");

                                strInfo3 = Utils.SQLGetString(reader, 3);
                            }
                            else if (pTableName == "SdPosTerminals")
                            {
                                // Column 2 is TerminalNo and column 3 is the revenue centre name
                                // from the subquery.
                                strInfo2 = Utils.SQLGetString(reader, 2);
                                strInfo3 = Utils.SQLGetString(reader, 3);
                            }
                            else if (pTableName == "SdAccounts" && addCreditLimitCol(pTableName))
                            {
                                // For accounts, Field2 is AccountNumber. Field3 is the credit
                                // limit with two decimals when HasCreditLimit in column 4 is true
                                // (1500 becomes 1500.00), and empty otherwise.
                                strInfo2 = Utils.SQLGetString(reader, 2);
                                strInfo3 = Utils.SQLGetBoolean(reader, 4) == true ? Utils.SQLGetDecimal(reader, 3).ToString("0.00") : "";
                            }
                            else if (pTableName == "[Pre-Defined Tables]")
                            {
                                // Column 2 values TRUE and FALSE, in any letter case, are shown as
                                // Yes and No; any other text passes through unchanged.
                                strInfo2 = Utils.SQLGetString(reader, 2);

                                if (strInfo2.ToUpper() == "TRUE")
                                {
                                    strInfo2 = "Yes";
                                }
                                else if (strInfo2.ToUpper() == "FALSE")
                                {
                                    strInfo2 = "No";
                                }
                            }
                            else if (pTableName == "PaymentDevices")
                            {
                                // ModelID 1 and 2 are replaced by their device label text; any
                                // other ID is shown as its number.
                                strInfo2 = Utils.SQLGetId(reader, 2).ToString();

                                if (Convert.ToInt32(strInfo2) == 1)
                                {
                                    strInfo2 = "D220 / S920";
                                }
                                else if (Convert.ToInt32(strInfo2) == 2)
                                {
                                    strInfo2 = "S300";
                                }
                            }
                            else if (reader.FieldCount > 3)
                            {
                                // Wider results not matched above take Field2 from column 4; if
                                // that read fails, the catch below uses column 2 instead.
                                strInfo2 = Utils.SQLGetString(reader, 4);
                            }
                            else if (reader.FieldCount == 3 && 
                                (pTableType == Enums.TableType.StockControl || pTableType == Enums.TableType.Tables))
                            {
                                // For Tables and StockControl, a three-column result means ID plus
                                // two display columns, so Field2 is the second one, such as
                                // Description.
                                strInfo2 = Utils.SQLGetString(reader, 2);
                            }
                            else if (reader.FieldCount == 3 && pTableType == Enums.TableType.Contacts)
                            {
                                // Contacts return ContactID, Firstname and Lastname, so Field2
                                // here is Lastname.
                                strInfo2 = Utils.SQLGetString(reader, 2);
                            }
                        }
                        catch
                        {
                            // Any failure in the branches above, such as a non-numeric value in
                            // the two-decimal conversion, falls back to the raw text of column 2.
                            strInfo2 = Utils.SQLGetString(reader, 2);
                        }

                        #endregion
                    }

                    // Field2 is always set from strInfo2, which is only filled by the two-column
                    // block; the later pColumns check assigns the same value again.
                    structTableRow.ID = typeID;
                    structTableRow.Field1 = strTypeName;
                    structTableRow.Field2 = strInfo2;

                    if (pColumns == 2)
                    {
                        structTableRow.Field2 = strInfo2;
                    }

                    // Field3 is set only for the tables that read a third value; every other row
                    // leaves Field3 at its default.
                    if (pTableName == "SdlPOSComments")
                    {
                        structTableRow.Field3 = strInfo3;
                    }
                    else if (pTableName == "SdPosTerminals")
                    {
                        structTableRow.Field3 = strInfo3;
                    }
                    else if (pTableName == "SdAccounts" && addCreditLimitCol(pTableName))
                    {
                        structTableRow.Field3 = strInfo3;
                    }

                    list.Add(structTableRow);
                }

                reader.Close();
                con.Close();
            }
            catch (Exception ex)
            {
                // Callers see one exception whose message says the load failed, with the SQL or
                // data error kept as InnerException.
                throw new Exception("Could not load data", ex);
            }

            return list;
        }


        /// <summary>
        /// Looks up the table settings for the option and passes them on. pIsActive is the flag to
        /// write, so false deactivates a row and true restores it.
        /// </summary>
        public static Structs.ResponseStruct DoDataTablesDelete(Enums.TableType pTableType, int pSelectedOptionID, int pRowItemID, bool pIsActive)
        {
            TableData tableData;
            // GetTableInfo holds its own option map, separate from DoDataTablesSetup, so an option
            // listed only in DoDataTablesSetup arrives here with no table name.
            tableData = GetTableInfo(pSelectedOptionID, pTableType);

            return DeleteDataTableListRow(tableData.mTableName, pRowItemID, pTableType, pIsActive, tableData.mFieldNameID, tableData);
        }

        /// <summary>
        /// Sets a row's IsActive flag to pIsActive, with checks and side effects per table, and
        /// reports success in ResponseStruct.Result with the item label as MessageText. Result
        /// stays false when the row is blocked, the ID is not accepted or no row changed. Database
        /// errors are rethrown wrapped.
        /// </summary>
        public static Structs.ResponseStruct DeleteDataTableListRow(string pTableName, int pSelectedID, Enums.TableType pTableType, bool pIsActive, string pIDFieldName, TableData pTableData)
        {
            SqlConnection con;
            Structs.ResponseStruct structResultData;

            try
            {
                // Starts as a failure result; each path that changes data sets Result to true
                // before returning.
                structResultData = new Structs.ResponseStruct() {Result = false, CaptionText = "", MessageText = ""};

                // Reservation statuses are never changed here; the call returns the false result
                // at once.
                if (string.Compare(pTableName, "SdlReservationStatuses", StringComparison.CurrentCulture) == 0)
                {
                    return structResultData;
                }

                // IDs must be positive, except that product statuses also accept ID 0; any other
                // ID returns the false result without running a query.
                if (pSelectedID > 0 || (pTableData.mDataName == "Product status" && pSelectedID >= 0))
                {
                    // These checks and the device removal run only when deactivating.
                    if (pIsActive == false)
                    {
                        // A measurement still used by any product cannot be deactivated. Volumes
                        // match MeasurementTypeID 1 and weights match MeasurementTypeID 2, each
                        // with MeasurementID equal to the selected ID.
                        if (pTableName == "SdlProductVolumes" && Utils.CountRows("SdlProducts", " WHERE MeasurementTypeID=1" + " AND MeasurementID=" + pSelectedID) > 0)
                        {
                            structResultData.MessageText = "Measurement already linked to a product." + "\n" + "May not be deleted.";
                            structResultData.Result = false;

                            return structResultData;
                        }

                        if (pTableName == "SdlProductWeights" && Utils.CountRows("SdlProducts", " WHERE MeasurementTypeID=2" + " AND MeasurementID=" + pSelectedID) > 0)
                        {
                            structResultData.MessageText = "Measurement already linked to a product." + "\n" + "May not be deleted.";
                            structResultData.Result = false;

                            return structResultData;
                        }

                        // Payment devices are removed through SdlPaymentDevices.Delete instead of
                        // being flagged, and success is reported without a row count check.
                        if (pTableName == "PaymentDevices")
                        {
                            var device = new SdlPaymentDevices();
                            device.Delete(pSelectedID);
                            
                            structResultData.Result = true;
                            structResultData.MessageText = pTableData.mDataName;

                            return structResultData;
                        }
                    }

                    // Conference types are updated through their own object and Save. If no loaded
                    // type matches the ID, execution falls through to the SQL flag update below.
                    if (pTableName == "SdlConferenceTypes")
                    {
                        int conferenceTypeID = pSelectedID;

                        SdlConferenceTypes conferenceTypes = new SdlConferenceTypes();

                        if (conferenceTypes.ConferenceTypes != null)
                        {
                            for (int i = 0; i < conferenceTypes.ConferenceTypes.Count; i++)
                            {
                                if (conferenceTypes.ConferenceTypes[i].ConferenceTypeID == conferenceTypeID)
                                {
                                    SdlConferenceType sdlConferenceType = conferenceTypes.ConferenceTypes[i];

                                    sdlConferenceType.IsActive = pIsActive;

                                    sdlConferenceType.Save();

                                    structResultData.Result = true;
                                    structResultData.MessageText = pTableData.mDataName;

                                    return structResultData;
                                }
                            }
                        }
                    }

                    // Deactivating a revenue centre first deletes its SdlBudgets rows, matched on
                    // TypeID equal to the centre's ID, before the flag update.
                    if (pTableName == "SdlPosRevenueCentres" && pIsActive == false)
                    {
                        int typeID = pSelectedID;
                        String cmdStr = "DELETE FROM SdlBudgets WHERE TypeID=" + typeID;
                        con = Utils.newConnection();
                        con.Open();
                        SqlCommand cmd = new SqlCommand(cmdStr, con);
                        // CommandTimeout 0 lets the command run with no time limit.
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                        con.Close();
                    }

                    // This is the general flag update. For example, deactivating title 7 sets
                    // IsActive to Utils.SQLBoolean(false) in SdlTitles where TitleID=7. The count
                    // of changed rows decides success below.
                    var cmdStr1 = "UPDATE " + pTableName + " SET IsActive=" + Utils.SQLBoolean(pIsActive) + " WHERE " + pIDFieldName + "=" + pSelectedID;
                    con = Utils.newConnection();
                    con.Open();
                    int rowsAffected = new SqlCommand(cmdStr1, con) { CommandTimeout = 0 }.ExecuteNonQuery();
                    con.Close();

                    // After a storage area is deactivated, category links that pointed to it are
                    // moved to another storage area.
                    if (pTableType == Enums.TableType.StockControl && pTableName == "SdlStorageAreas" && pIsActive == false)
                    {
                        // The target is area 1 when the cache holds it, otherwise the first cached
                        // area; an empty cache makes First throw, which surfaces as the wrapped
                        // delete error.
                        var parStorageArea = SdlCache.StorageAreas.Find(a => a.AreaID == 1)
                            ?? SdlCache.StorageAreas.First();
                        
                        cmdStr1 = "UPDATE SxCategoryStorageArea SET StorageAreaID=" +
                                  Utils.SQLSetIdStr(parStorageArea.AreaID) +" WHERE StorageAreaID=" + pSelectedID;
                        
                        con = Utils.newConnection();
                        con.Open();
                        int changes = new SqlCommand(cmdStr1, con) { CommandTimeout = 0 }.ExecuteNonQuery();
                        con.Close();

                        // Success is returned here only if links were moved; when none were, the
                        // result falls back to the area's own update count.
                        if (changes > 0)
                        {
                            structResultData.Result = true;
                            structResultData.MessageText = pTableData.mDataName;

                            return structResultData;
                        }
                    }

                    // Success requires the flag update to have touched at least one row; zero
                    // means the ID matched nothing, and Result stays false.
                    if (rowsAffected > 0)
                    {
                        structResultData.Result = true;
                        structResultData.MessageText = pTableData.mDataName;

                        return structResultData;
                    }
                }

                return structResultData;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not delete data", ex);
            }
        }

        /// <summary>
        /// Builds the product type picker list from SdlCache.ProductTypes without a database call.
        /// Accommodation keeps active types flagged accommodation or conference, and
        /// NonAccommodation keeps the other active types. Any other typeType value, or a null
        /// cache, gives an empty list.
        /// </summary>
        public static List<Structs.TypeStruct> LoadDataTableRoomTypes(Enums.typeType type)
        {
            List<Structs.TypeStruct> typesList = new List<Structs.TypeStruct>();

            if (type == Enums.typeType.Accommodation || type == Enums.typeType.NonAccommodation)
            {
                if (SdlCache.ProductTypes != null)
                {
                    foreach (SdhProductType productType in SdlCache.ProductTypes)
                    {
                        Structs.TypeStruct typeStruct = new Structs.TypeStruct();
                        if (productType.IsActive)
                        {
                            if (type == Enums.typeType.Accommodation)
                            {
                                // continue skips types outside the requested group before any
                                // field is filled.
                                if (!(productType.IsAccommodation || productType.IsConference))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (productType.IsAccommodation || productType.IsConference)
                                {
                                    continue;
                                }
                            }

                            typeStruct.TypeID = productType.ProductTypeID;
                            // The display text joins name and description; for example, DBL and
                            // Double Room give DBL - Double Room.
                            typeStruct.TypeName = productType.Name + " - " + productType.Description;

                            typesList.Add(typeStruct);
                        }
                    }
                }
            }

            return typesList;
        }
        



        /// <summary>
        /// Inserts a new row when pItemID is negative, otherwise renames the row with that ID; only
        /// the key, the first display column and IsActive are written. Result is true when at least
        /// one row changed, and MessageText carries the item label either way.
        /// </summary>
        public static Structs.ResponseStruct SaveDataTableEntry(Enums.TableType pTableType, int pSelectedOptionID, int pItemID, string pValueStr)
        {
            Structs.ResponseStruct structResultData = new Structs.ResponseStruct();
            try
            {
                SqlConnection con;
                String cmdStr = "";
                int newID = -1;

                var tableData = GetTableInfo(pSelectedOptionID, pTableType);

                if (pItemID < 0)
                {
                    // New keys come from SdlSequence, keyed by table name, and new rows start
                    // active.
                    newID = SdlSequence.GetNextValue(tableData.mTableName);

                    cmdStr = "INSERT INTO " + tableData.mTableName + " (" + tableData.mFieldNameID 
                        + "," + tableData.mDisplay1FieldName + ",IsActive) VALUES ("
                        + Utils.SQLSetIdStr(newID) + "," + Utils.SQLString(pValueStr, false) + "," + Utils.SQLBoolean(true) + ")";
                }
                else
                {
                    // Updates change only the first display column, for example Name for
                    // TitleID=7, and leave IsActive as it is.
                    cmdStr = "UPDATE " + tableData.mTableName + " SET " + tableData.mDisplay1FieldName + "="
                        + Utils.SQLString(pValueStr, false) + " WHERE " + tableData.mFieldNameID + "=" + pItemID;
                }


                con = Utils.newConnection();

                // Contacts, accounts and suppliers are written to the venue's shared contacts
                // database when one is named; with no name they use the default connection.
                if (useSharedDatabase(pTableType) == true)
                {
                    if (string.IsNullOrEmpty(SdlCache.ActiveVenue.ContactDatabaseName))
                    {
                        con = Utils.newConnection();
                    }
                    else
                    {
                        con = Utils.newSharedContactsConnection(SdlCache.ActiveVenue.ContactDatabaseName);
                    }
                }

                con.Open();
                SqlCommand cmd = new SqlCommand(cmdStr, con);
                cmd.CommandTimeout = 0;
                int rowsAffected = cmd.ExecuteNonQuery();

                if (rowsAffected > 0)
                {
                    structResultData.Result = true;
                    structResultData.MessageText = tableData.mDataName;
                }
                else
                {
                    structResultData.Result = false;
                    structResultData.MessageText = tableData.mDataName;
                }

                con.Close();
            }
           catch (Exception ex)
            {
                // Errors reach the caller as one save exception with the original as
                // InnerException.
                throw new Exception("Could not save data", ex);
            }

            return structResultData;
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Returns the table, key column, first display column and a readable item label for an
        /// option. An option with no case leaves the fields as a new TableData has them, so callers
        /// get no table name.
        /// </summary>
        private static TableData GetTableInfo(int pSelectedOptionID, Enums.TableType pTableType)
        {
            TableData tableData = new TableData();

            if (pTableType == Enums.TableType.Accounts)
            {
                tableData.mTableName = SdlCache.GetSharedTableName("SdAccounts");
                tableData.mFieldNameID = "AccountID";
                tableData.mDisplay1FieldName = "Name";
                tableData.mDataName = "Account";
            }
            else if (pTableType == Enums.TableType.Contacts)
            {
                tableData.mTableName = SdlCache.GetSharedTableName("SdContacts");
                tableData.mFieldNameID = "ContactID";
                tableData.mDataName = "Contact";
            }
            else if (pTableType == Enums.TableType.Tables)
            {
                // Default first display column for Tables; cases override it where a table uses
                // another column, as in DoDataTablesSetup.
                tableData.mDisplay1FieldName = "Name";

                switch (pSelectedOptionID)
                {
                    case 0:
                        tableData.mTableName = "SdlReferals";
                        tableData.mFieldNameID = "ReferalID";
                        // mDataName is the label returned as MessageText by delete and save, not a
                        // column name.
                        tableData.mDataName = "Business Sources";
                        break;
                    case 1:
                        tableData.mTableName = "SdlExpenseTypes";
                        tableData.mFieldNameID = "ExpenseTypeID";
                        tableData.mDataName = "Expense Type";
                        break;
                    case 2:
                        tableData.mTableName = "SdlProductStatuses";
                        tableData.mFieldNameID = "ProductStatusID";
                        tableData.mDisplay1FieldName = "Code";
                        // DeleteDataTableListRow checks for this exact label to allow ID 0.
                        tableData.mDataName = "Product status";
                        break;
                    case 3:
                        tableData.mTableName = "SdlReservationStatuses";
                        tableData.mFieldNameID = "ReservationStatusID";
                        tableData.mDisplay1FieldName = "Code";
                        tableData.mDataName = "Reservation Status";
                        break;
                    case 4:
                        tableData.mTableName = "SdlReservationTypes";
                        tableData.mFieldNameID = "ReservationTypeID";
                        tableData.mDisplay1FieldName = "Code";
                        tableData.mDataName = "Reservation Type";
                        break;
                    case 5:
                        tableData.mTableName = "SdlTitles";
                        tableData.mFieldNameID = "TitleID";
                        tableData.mDataName = "Title";
                        break;
                    case 6:
                        tableData.mTableName = "SdlBankAccountTypes";
                        tableData.mFieldNameID = "BankAccountTypeID";
                        tableData.mDataName = "Bank Account";
                        break;
                    case 7:
                        tableData.mTableName = "SdlCCardTypes";
                        tableData.mFieldNameID = "CCardTypeID";
                        tableData.mDataName = "Credit Card Type";
                        break;
                    case 8:
                        tableData.mTableName = "SdlPaymentTypes";
                        tableData.mFieldNameID = "PaymentTypeID";
                        tableData.mDataName = "Payment Type";
                        break;
                    case 9:
                        tableData.mTableName = "SdlMarketCategories";
                        tableData.mFieldNameID = "MarketCategoryID";
                        tableData.mDataName = "Reservation Text 1";
                        break;
                    case 10:
                        tableData.mTableName = "SdlReservationText3s";
                        tableData.mFieldNameID = "ReservationText3ID";
                        tableData.mDataName = "Reservation Text 3";
                        break;
                    case 11:
                        tableData.mTableName = "SdlReservationReasons";
                        tableData.mFieldNameID = "ReservationReasonID";
                        tableData.mDisplay1FieldName = "Description";
                        tableData.mDataName = "Reservation Reason";
                        break;
                    case 12:
                        // Refund types share SdlExpenseTypes with option 1; the ShowRefund split
                        // applies only to listing, so saves and deletes address the table by
                        // ExpenseTypeID alone.
                        tableData.mTableName = "SdlExpenseTypes";
                        tableData.mFieldNameID = "ExpenseTypeID";
                        tableData.mDataName = "Refund Type";
                        break;
                    case 13:
                        tableData.mTableName = "SdlLevies";
                        tableData.mFieldNameID = "LevyID";
                        tableData.mDataName = "Levy";
                        break;
                    case 15:
                        tableData.mTableName = "SdlTaxes";
                        tableData.mFieldNameID = "TaxID";
                        tableData.mDataName = "Tax";
                        break;
                    case 17:
                        tableData.mTableName = "SdPosTerminals";
                        tableData.mFieldNameID = "PosTerminalID";
                        tableData.mDisplay1FieldName = "TerminalName";
                        tableData.mDataName = "Terminal";
                        break;
                    case 18:
                        tableData.mTableName = "SdlMealCategory";
                        tableData.mFieldNameID = "MealCategoryID";
                        tableData.mDisplay1FieldName = "Description";
                        tableData.mDataName = "Meal Category";
                        break;
                    case 19:
                        tableData.mTableName = "SdlDiscountReasons";
                        tableData.mFieldNameID = "DiscountReasonID";
                        tableData.mDisplay1FieldName = "DiscountReason";
                        tableData.mDataName = "Discount Reason";
                        break;
                    case 20:
                        tableData.mTableName = "PaymentDevices";
                        tableData.mFieldNameID = "PaymentDeviceID";
                        tableData.mDataName = "Payment Device";
                        break;
                    case 21:
                        tableData.mTableName = "SdlPosRevenueCentres";
                        tableData.mFieldNameID = "POSRevenueID";
                        tableData.mDataName = "Revenue Centre";
                        break;
                    default:
                        break;
                }
            }
            else if (pTableType == Enums.TableType.StockControl)
            {

                switch (pSelectedOptionID)
                {
                    case 1:
                        tableData.mTableName = "SdlProductTypes";
                        tableData.mFieldNameID = "ProductTypeID";
                        tableData.mDisplay1FieldName = "Name";
                        tableData.mDataName = "Room Type";
                        break;
                    case 2:
                        tableData.mTableName = "SdlProducts";
                        tableData.mFieldNameID = "ProductID";
                        tableData.mDisplay1FieldName = "Name";
                        tableData.mDataName = "Room";
                        break;
                    default:
                        break;
                }

            }

            return tableData;
        }

        /// <summary>
        /// Contacts, Accounts and Suppliers return true; every other type returns false and saves
        /// through the default connection.
        /// </summary>
        private static bool useSharedDatabase(Enums.TableType pTableType)
        {
            if (pTableType == Enums.TableType.Contacts || pTableType == Enums.TableType.Accounts
                || pTableType == Enums.TableType.Suppliers)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for the exact name SdAccounts, so the credit limit column is shown only when
        /// the shared accounts name resolves to that text.
        /// </summary>
        private static bool addCreditLimitCol(string pTableName)
        {
            if (pTableName == "SdAccounts")
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
