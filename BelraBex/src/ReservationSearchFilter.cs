/*
 * Builds and runs the reservation search: Search assembles a SELECT that joins reservations to
 * their contacts and invoices, appends the WHERE clause from getFilterString, then turns each row
 * into a SearchResultsModel. getFilterString turns the optional SearchFields into SQL conditions
 * and adds values for most of them to a shared parameter list. The arrival, departure and
 * created-date values are added in Search, not in getFilterString, so the two must test the same
 * Add flags in the same way for the placeholder names to line up. Display names for users,
 * products and statuses are resolved from SdlCache for each row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace BelraBex
{ 
    //This is responsible for filtering the DB based on the values entered
    public class ReservationSearchFilter
    {
        //store all the needed parameters and pass these around
        public struct SearchFields
        { 
            /// <summary>
            /// The status filter applies only when ResStatus is true and ReserStatusID is zero or
            /// more.
            /// </summary>
            public bool ResStatus { get; set; }
            public int ReserStatusID { get; set; }

            /// <summary>
            /// Each flag turns on the matching date filter; the date value is ignored while its
            /// flag is false.
            /// </summary>
            public bool AddArrival { get; set; }
            public bool AddDeparture { get; set; }
            public bool AddCreated { get; set; }

            public DateTime ArrivalDate { get; set; }
            public DateTime DepartureDate { get; set; }
            public DateTime CreatedDate { get; set; }

            /// <summary>
            /// True keeps only rows whose IsActive equals the true value.
            /// </summary>
            public bool ExcludeCancelledBookings { get; set; }

            /// <summary>
            /// Both are compared with "" and must not be null; an empty string turns that text
            /// search off.
            /// </summary>
            public string ReservationText { get; set; }
            public string PersonText { get; set; }
            /// <summary>
            /// Any positive amount must equal a transaction amount on the reservation; zero or less
            /// turns this off.
            /// </summary>
            public decimal AmountText { get; set; }
            /// <summary>
            /// Any positive value must equal the reservation's deposit amount exactly.
            /// </summary>
            public decimal DepositDueAmount { get; set; }
            /// <summary>
            /// ProductID and UserID filter when zero or more, so -1 is needed to turn them off;
            /// AccountID filters only when positive.
            /// </summary>
            public int UserID { get; set; }
            public int ProductID { get; set; }
            public int AccountID { get; set; }
        }

        /// <summary>
        /// One reservation row as shown in the results, with ids resolved to display text.
        /// </summary>
        public class SearchResultsModel
        {
            public string ProductDescription { get; set; }
            public int ReservationID { get; set; }
            /// <summary>
            /// Invoice ids joined with ", ", or empty when there are none.
            /// </summary>
            public string Invoice { get; set; }

            public DateTime ArrivalDate { get; set; }
            public DateTime DepartureDate { get; set; }

            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string GroupName { get; set; }
            /// <summary>
            /// Group reservation id, or -1 when the stored value is zero or less.
            /// </summary>
            public int GroupFolio { get; set; }

            public DateTime DateCreated { get; set; }
            public decimal DepositDueAmount { get; set; }

            public string Vehicle1RegNo { get; set; }
            public string Vehicle2RegNo { get; set; }
            public string UserName { get; set; }

            public string PayResponsibility { get; set; }
            /// <summary>
            /// The paying account's name, or "&lt;Guest&gt;" when the reservation has no account.
            /// </summary>
            public string Bookby { get; set; }
            public string ReservationStatus { get; set; }

            public string WebReference { get; set; }
            /// <summary>
            /// Empty unless the stored CRS folio number is positive.
            /// </summary>
            public string CRSFolio { get; set; }

            public bool IsActive { get; set; }
        }

        /// <summary>
        /// Returns an empty list, never null, when nothing matches; any failure is rethrown wrapped
        /// as "Could not load Search data".
        /// </summary>
        public static List<SearchResultsModel> Search(SearchFields pSearchFields)
        {
            List<SearchResultsModel> v_List = new List<SearchResultsModel>();

            try
            {
                using (SqlConnection v_Connection = SBase.Utils.newConnection())
                {
                    // getFilterString fills this list while it builds the WHERE text, so the list
                    // must be created before that call and added to the command after it.
                    List<SqlParameter> v_FilterParameters = new List<SqlParameter>();

                    //create the sql call
                    string v_SqlVal1 = "SELECT DISTINCT(A.ReservationID),A.ProductID," +
                        "(SELECT CAST(IV.InvoiceID AS nvarchar) + ', ' as [text()] FROM SdInvoices IV (NOLOCK)" +
                        " WHERE ((IV.ContactID = X.ContactID AND IV.ReservationID = A.ReservationID)" +
                        " OR (IV.AccountID = A.Other_AccountID AND IV.ReservationID = A.ReservationID)) FOR XML PATH('')) AS Invoices," +
                        "A.DateArrival,A.DateDepart,C.Firstname,C.Lastname,A.GroupName,A.Group_ReservationID" +
                        ",A.DateCreated,A.DepositAmount,C.CarRegistration1,C.CarRegistration2,A.UserID,A.IsActive" +
                        ",ISNULL((SELECT Name FROM SdAccounts Ac (NOLOCK) WHERE Ac.AccountID=A.Other_AccountID),'<Guest>')" +
                        ",A.ReservationStatusID,A.WebResNumber,A.CRSFolio" +
                        " FROM SdReservations A (NOLOCK)" +
                        " INNER JOIN SxReservationContacts X (NOLOCK) ON A.ReservationID = X.ReservationID" +
                        " INNER JOIN SdContacts C (NOLOCK) ON X.ContactID = C.ContactID";
                        v_SqlVal1 += " LEFT JOIN SdInvoices I (NOLOCK) ON (X.ContactID = I.ContactID AND I.ReservationID = A.ReservationID) OR (I.AccountID = A.Other_AccountID AND I.ReservationID = A.ReservationID)";

                        //add the filter call 
                        v_SqlVal1 += getFilterString(pSearchFields, v_FilterParameters);

                    using (SqlCommand v_Command = new SqlCommand(v_SqlVal1, v_Connection))
                    {
                        //add the SQL parameters
                        v_Command.Parameters.AddRange(v_FilterParameters.ToArray());

                        //if both set then need to search multi day i.e Nov 01 - Nov 10 - so no exact
                        if (pSearchFields.AddArrival && pSearchFields.AddDeparture)
                        {
                            // Only the date part is bound, so 14:30 on Nov 01 is searched as
                            // midnight Nov 01.
                            v_Command.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pSearchFields.ArrivalDate.Date;
                            v_Command.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pSearchFields.DepartureDate.Date;
                        }
                        else if (pSearchFields.AddArrival) //exact arrival day
                            v_Command.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pSearchFields.ArrivalDate.Date;
                        else if (pSearchFields.AddDeparture) //exact departure day
                            v_Command.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pSearchFields.DepartureDate.Date;

                        if (pSearchFields.AddCreated)
                        {
                            // One whole creation day as a half-open range: Nov 01 00:00 inclusive
                            // up to Nov 02 00:00 exclusive.
                            v_Command.Parameters.Add("@DateCreated1", SqlDbType.DateTime).Value = pSearchFields.CreatedDate.Date;
                            v_Command.Parameters.Add("@DateCreated2", SqlDbType.DateTime).Value = pSearchFields.CreatedDate.Date.AddDays(1);
                        }

                        //run the db call
                        v_Connection.Open();
                        // Column ordinals follow the SELECT list: 0 ReservationID, 1 ProductID, 2
                        // Invoices, through 13 UserID, 14 IsActive, 15 account name, 16 status, 17
                        // web reference, 18 CRS folio.
                        using (SqlDataReader v_Reader = v_Command.ExecuteReader())
                        {
                            while (v_Reader.Read())
                            {
                                SearchResultsModel v_ResultModel = new SearchResultsModel();

                                // Stays empty when no cached user matches column 13, for example
                                // when it is null.
                                v_ResultModel.UserName = "";
                                //user maybe null
                                foreach (SdlUser v_User in SdlCache.Users)
                                {
                                    if (v_User.UserID == SBase.Utils.SQLGetId(v_Reader, 13))
                                    {
                                        v_ResultModel.UserName = SdlCache.UserDisplayName(v_User);
                                        break;
                                    }
                                }

                                v_ResultModel.ReservationID = SBase.Utils.SQLGetId(v_Reader, 0);
                                
                                //product may be null
                                v_ResultModel.ProductDescription = "";
                                foreach (SdhProduct v_Product in SdlCache.Products)
                                {
                                    // A product name is shown only when the product belongs to the
                                    // active venue and is accommodation; otherwise the description
                                    // stays empty.
                                    if (v_Product.ProductID == SBase.Utils.SQLGetId(v_Reader, 1) && v_Product.VenueID == SdlCache.ActiveVenue.VenueID && SdlCache.IsAccommodation(v_Product.ProductID))
                                    {
                                        v_ResultModel.ProductDescription = v_Product.Name + " - " + v_Product.Description;
                                        break;
                                    }
                                }

                                // FOR XML PATH('') returns "12, 15, ": Trim gives "12, 15," and
                                // removing the last character gives "12, 15".
                                string v_Inv = SBase.Utils.SQLGetString(v_Reader, 2).Trim();
                                if (!string.IsNullOrEmpty(v_Inv))
                                { v_Inv = v_Inv.Remove(v_Inv.Length - 1); }
                                v_ResultModel.Invoice = v_Inv;

                                v_ResultModel.ArrivalDate = SBase.Utils.SQLGetDateTime(v_Reader, 3);
                                v_ResultModel.DepartureDate = SBase.Utils.SQLGetDateTime(v_Reader, 4);

                                v_ResultModel.FirstName = SBase.Utils.SQLGetString(v_Reader, 5);
                                v_ResultModel.LastName = SBase.Utils.SQLGetString(v_Reader, 6);

                                v_ResultModel.GroupName = SBase.Utils.SQLGetString(v_Reader, 7);
                                // Column 8 is read twice: a non-positive value becomes -1, any
                                // other value is kept.
                                v_ResultModel.GroupFolio = SBase.Utils.SQLGetId(v_Reader, 8) <= 0 ? -1 : SBase.Utils.SQLGetId(v_Reader, 8);

                                v_ResultModel.DateCreated = SBase.Utils.SQLGetDateTime(v_Reader, 9);
                                v_ResultModel.DepositDueAmount = SBase.Utils.SQLGetDecimal(v_Reader, 10);

                                v_ResultModel.Vehicle1RegNo = SBase.Utils.SQLGetString(v_Reader, 11);
                                v_ResultModel.Vehicle2RegNo = SBase.Utils.SQLGetString(v_Reader, 12);

                                v_ResultModel.IsActive = SBase.Utils.SQLGetBoolean(v_Reader, 14);
                                // Column 15 is the account name from the subquery, which is
                                // already '<Guest>' when there is no matching account.
                                v_ResultModel.Bookby = SBase.Utils.SQLGetString(v_Reader, 15);

                                // A separate lookup runs for each row; an empty or null name is
                                // shown as "<Guest>".
                                string v_PayName = SdhReservation.GetPayRespName(v_ResultModel.ReservationID);
                                v_ResultModel.PayResponsibility = (String.IsNullOrEmpty(v_PayName) ? "<Guest>" : v_PayName);

                                // An unknown status id gives an empty description instead of
                                // throwing.
                                SdlReservationStatus v_ReservationStatus = SdlCache.GetReservationStatus(SBase.Utils.SQLGetId(v_Reader, 16));
                                v_ResultModel.ReservationStatus = (v_ReservationStatus != null ? v_ReservationStatus.Description : "");

                                v_ResultModel.WebReference = SBase.Utils.SQLGetString(v_Reader, 17);

                                v_ResultModel.CRSFolio = (SBase.Utils.SQLGetId(v_Reader, 18) > 0 ? SBase.Utils.SQLGetId(v_Reader, 18).ToString() : "");

                                v_List.Add(v_ResultModel);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load Search data", ex);
            }

            return v_List;
        }

        //adds a filter parameter to the list
        static void addParameter(List<SqlParameter> pParameters, string pName, SqlDbType pType, object pValue)
        {
            // Each call adds a new SqlParameter, so a name passed twice would appear twice in the
            // list.
            SqlParameter v_Parameter = new SqlParameter(pName, pType);
            v_Parameter.Value = pValue;
            pParameters.Add(v_Parameter);
        }

        //builds the SQL filter string
        static string getFilterString(SearchFields pSearchFields, List<SqlParameter> pParameters)
        {
            // Every condition added below begins with " AND", so it can follow the venue test
            // placed in front of it at the end.
            string v_Reservations = "";

            try
            {
                int v_ReservationID = -1;

                if (pSearchFields.ResStatus)
                {
                    int v_StatusID = pSearchFields.ReserStatusID;

                    if (v_StatusID >= 0)
                    {
                        // The status id is an int added as literal text, e.g. " AND
                        // A.ReservationStatusID=3".
                        v_Reservations += " AND A.ReservationStatusID=" + v_StatusID;
                    }
                }

                // With both texts given, the result is AND (reservation terms OR (person terms));
                // the opening bracket is closed by the "))" after the person loop.
                if ((pSearchFields.ReservationText != "" || pSearchFields.ReservationText.Length > 0)
                    && (pSearchFields.PersonText != "" || pSearchFields.PersonText.Length > 0))
                {
                    // Numeric text such as "1024" is compared as an id against reservation,
                    // invoice, group and CRS folio, and as text against web number, voucher and
                    // group name; other text is matched only as text.
                    if (int.TryParse(pSearchFields.ReservationText, out v_ReservationID))
                    {
                        addParameter(pParameters, "@ReservationNo", SqlDbType.Int, v_ReservationID);
                        v_Reservations += " AND((A.ReservationID=@ReservationNo" +
                            " OR I.InvoiceID=@ReservationNo" +
                            " OR A.Group_ReservationID=@ReservationNo" +
                            " OR A.WebResNumber=@ReservationTextTrim" +
                            " OR A.Voucher LIKE '%' + @ReservationTextTrim + '%'" +
                            " OR A.CRSFolio=@ReservationNo" +
                            " OR A.GroupName=@ReservationTextTrim)";
                    }
                    else
                        v_Reservations += " AND (A.GroupName LIKE '%' + @ReservationText + '%'" +
                            " OR A.WebResNumber=@ReservationTextTrim" +
                            " OR A.Voucher LIKE '%' + @ReservationTextTrim + '%'";

                    // Added in both branches because both SQL forms refer to @ReservationTextTrim,
                    // and the non-numeric form also to @ReservationText.
                    addParameter(pParameters, "@ReservationText", SqlDbType.NVarChar, pSearchFields.ReservationText);
                    addParameter(pParameters, "@ReservationTextTrim", SqlDbType.NVarChar, pSearchFields.ReservationText.Trim());

                    // Each word searched for becomes its own @PersonN pair. Straight apostrophes
                    // are changed to ’ before matching. Repeated spaces give no empty words.
                    string[] v_Persons = pSearchFields.PersonText.Replace("'", "’").Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Text made of spaces only leaves no words, so one empty word is used; its
                    // prefix patterns then match any non-null name or email.
                    if (v_Persons.Length == 0) v_Persons = new string[] { "" };
                    // Phone matching uses the whole text with spaces removed, not single words:
                    // "082 555 1234" becomes "0825551234" and is matched against stored numbers
                    // with their spaces removed.
                    addParameter(pParameters, "@PersonPhone", SqlDbType.NVarChar, pSearchFields.PersonText.Replace(" ", "").Trim());
                    // Joins the person terms to the reservation terms with OR inside the bracket
                    // opened above.
                    v_Reservations += " OR (";

                    for (int i = 0; i < v_Persons.Length; i++)
                    {
                        string v_Person = v_Persons[i];
                        // Numbered names keep each word's parameters apart: "Ann Smith" gives
                        // @Person0 = "Ann" and @Person1 = "Smith".
                        addParameter(pParameters, "@Person" + i, SqlDbType.NVarChar, v_Person);
                        addParameter(pParameters, "@PersonTrim" + i, SqlDbType.NVarChar, v_Person.Trim());

                        // Words are joined with OR, so a contact matching any one word is
                        // returned; names and email match as prefixes, ID and passport exactly,
                        // and vehicle registrations anywhere in the text.
                        v_Reservations += (i == 0 ? "" : " OR") +
                            " C.Firstname LIKE @Person" + i + " + '%'" +
                            " OR C.Lastname LIKE @Person" + i + " + '%'" +
                            " OR C.EmailAddress LIKE @PersonTrim" + i + " + '%'" +
                            " OR (C.IDno=@Person" + i + " OR C.PassportNo=@Person" + i + ")" +
                            " OR REPLACE(C.TelNumberWork, ' ', '') LIKE @PersonPhone + '%'" +
                            " OR REPLACE(C.TelNumberHome, ' ', '') LIKE @PersonPhone + '%'" +
                            " OR REPLACE(C.TelNumberCell, ' ', '') LIKE @PersonPhone + '%'" +
                            " OR C.CarRegistration1 LIKE '%' + @Person" + i + " + '%'" +
                            " OR C.CarRegistration2 LIKE '%' + @Person" + i + " + '%'";
                    }
                    // Closes the person group and the bracket opened after AND.
                    v_Reservations += "))";
                }
                else if (pSearchFields.ReservationText != "" || pSearchFields.ReservationText.Length > 0)
                {
                    // Reservation text only: the same terms as above, with the bracket closed here
                    // since no person terms follow.
                    if (int.TryParse(pSearchFields.ReservationText, out v_ReservationID))
                    {
                        addParameter(pParameters, "@ReservationNo", SqlDbType.Int, v_ReservationID);
                        v_Reservations += " AND (A.ReservationID=@ReservationNo" + 
                            " OR I.InvoiceID=@ReservationNo" + 
                            " OR A.Group_ReservationID=@ReservationNo" +
                            " OR A.WebResNumber=@ReservationTextTrim" +
                            " OR A.Voucher LIKE '%' + @ReservationTextTrim + '%'" +
                            " OR A.CRSFolio=@ReservationNo" +
                            " OR A.GroupName=@ReservationTextTrim)";
                    }
                    else
                        v_Reservations += " AND (A.GroupName LIKE '%' + @ReservationText + '%'" +
                            " OR A.WebResNumber=@ReservationTextTrim" +
                            " OR A.Voucher LIKE '%' + @ReservationTextTrim + '%')";

                    addParameter(pParameters, "@ReservationText", SqlDbType.NVarChar, pSearchFields.ReservationText);
                    addParameter(pParameters, "@ReservationTextTrim", SqlDbType.NVarChar, pSearchFields.ReservationText.Trim());
                }
                else if (pSearchFields.PersonText != "" || pSearchFields.PersonText.Length > 0)
                {
                    // Person text only: the same word split and empty-word rule as in the combined
                    // branch.
                    string[] v_Persons = pSearchFields.PersonText.Replace("'", "’").Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (v_Persons.Length == 0) v_Persons = new string[] { "" };
                    addParameter(pParameters, "@PersonPhone", SqlDbType.NVarChar, pSearchFields.PersonText.Replace(" ", "").Trim());
                    // The person terms are grouped so that their ORs stay inside this one AND.
                    v_Reservations += " AND (";

                    for (int i = 0; i < v_Persons.Length; i++)
                    {
                        string v_Person = v_Persons[i];
                        addParameter(pParameters, "@Person" + i, SqlDbType.NVarChar, v_Person);
                        addParameter(pParameters, "@PersonTrim" + i, SqlDbType.NVarChar, v_Person.Trim());

                        v_Reservations += (i == 0 ? "" : " OR") +
                            " C.Firstname LIKE @Person" + i + " + '%'" +
                            " OR C.Lastname LIKE @Person" + i + " + '%'" +
                            " OR C.EmailAddress LIKE @PersonTrim" + i + " + '%'" +
                            " OR (C.IDno=@Person" + i + " OR C.PassportNo=@Person" + i + ")" +
                            " OR REPLACE(C.TelNumberWork, ' ', '') LIKE @PersonPhone + '%'" +
                            " OR REPLACE(C.TelNumberHome, ' ', '') LIKE @PersonPhone + '%'" +
                            " OR REPLACE(C.TelNumberCell, ' ', '') LIKE @PersonPhone + '%'" +
                            " OR C.CarRegistration1 LIKE '%' + @Person" + i + " + '%'" +
                            " OR C.CarRegistration2 LIKE '%' + @Person" + i + " + '%'";
                    }
                    v_Reservations += ")";
                }

                if (pSearchFields.DepositDueAmount > 0)
                {
                    addParameter(pParameters, "@DepositDueAmount", SqlDbType.Decimal, pSearchFields.DepositDueAmount);
                    v_Reservations += " AND A.DepositAmount=@DepositDueAmount";
                }
                if (pSearchFields.AmountText > 0)
                {
                    addParameter(pParameters, "@AmountText", SqlDbType.Decimal, pSearchFields.AmountText);
                    // Matches a reservation if any one of its transactions has exactly this
                    // amount.
                    v_Reservations += " AND A.ReservationID IN (SELECT ReservationID FROM SdTransactions WHERE Amount=@AmountText)";
                }

                //if both set then need to search multi day i.e Nov 01 - Nov 10 - so no exact
                if (pSearchFields.AddArrival && pSearchFields.AddDeparture)
                {
                    // With both dates the test is for overlapping stays: for Nov 01 to Nov 10, a
                    // stay from Oct 30 to Nov 02 matches, while one leaving on Nov 01 does not.
                    v_Reservations += " AND A.DateDepart>@DateArrival AND A.DateArrival<@DateDepart";
                    pSearchFields.AddArrival = pSearchFields.AddDeparture = true;
                }
                else if (pSearchFields.AddArrival)
                {
                    // A single date uses equality with midnight, so only rows whose stored value
                    // has no time part match.
                    v_Reservations += " AND A.DateArrival=@DateArrival";
                    pSearchFields.AddArrival = true;
                }
                else if (pSearchFields.AddDeparture)
                {
                    v_Reservations += " AND A.DateDepart=@DateDepart";
                    pSearchFields.AddDeparture = true;
                }

                if (pSearchFields.AddCreated)
                {
                    // Uses @DateCreated1 and @DateCreated2, which Search binds when AddCreated is
                    // true.
                    v_Reservations += " AND (A.DateCreated>=@DateCreated1";
                    v_Reservations +=" AND A.DateCreated<@DateCreated2)";
                    pSearchFields.AddCreated=true;
                }

                // The ids are ints added as literal text; zero counts as a value, so the default 0
                // in a new struct filters on product 0.
                if (pSearchFields.ProductID >= 0)
                    v_Reservations += " AND A.ProductID=" + pSearchFields.ProductID;
                if (pSearchFields.UserID >= 0)
                    v_Reservations += " and a.userid=" + pSearchFields.UserID;
                
                if (pSearchFields.AccountID > 0)
                    v_Reservations += " AND A.Other_AccountID=" + pSearchFields.AccountID;

                // Without exclusion, a >= comparison against the false value is used instead of an
                // equality test against true.
                if (pSearchFields.ExcludeCancelledBookings)
                    v_Reservations += " AND A.IsActive=" + SBase.Utils.SQLBoolean(true);
                else
                    v_Reservations += " AND A.IsActive >=" + SBase.Utils.SQLBoolean(false);

                // The active venue always limits the search, whatever else is set.
                return " WHERE A.VenueID=" + SdlCache.ActiveVenue.VenueID + v_Reservations;
            }
            catch (Exception ex)
            {
                // Wrapped here, and then wrapped again by Search's own handler.
                throw new Exception("Could not load data", ex);
            }
        }
    }
}
