/*
 * Searches, loads, saves and audits contact records held in the venue's contact tables.
 * SearchContact works out which of first name, surname, cell number and email are filled in. It
 * turns that choice into a parameterised SELECT that uses either exact equality or LIKE matching,
 * then maps each row into a SearchContactResultModel whose survey count, visit count and last
 * arrival date are computed inside the query. LoadPersonSearchDetails copies an SdlContact into a
 * ContactSearchFields value, and SaveContactInfo writes such a value back through SdlContact.Save,
 * logging any change to the comment. DoContactActivityLogs compares an edited contact with its
 * stored copy and writes one reservation activity entry per changed field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Every method here is static, so callers use them without creating an instance.
    /// </summary>
    public class ContactSearch
    {
        /// <summary>
        /// Holds SdlCache.ActiveVenue as it was when an instance was constructed; the static
        /// methods cannot read this field and query SdlCache.ActiveVenue themselves at call time.
        /// </summary>
        SdlVenueInfo mActiveVenue = SdlCache.ActiveVenue;
        #region DataStructures

        /// <summary>
        /// A value type that serves both as search input for SearchContact and as the edit form
        /// passed between LoadPersonSearchDetails and SaveContactInfo. As a struct it is copied
        /// when passed. A default instance has null strings and zero ints, and both SearchContact
        /// and SaveContactInfo call Trim on its strings, so callers must set those strings to
        /// non-null values first.
        /// </summary>
        public struct ContactSearchFields
        {
            public string FirstName { get; set; }
            public string Surname { get; set; }
            public string PassportNo { get; set; }
            public string TelNumberCell { get; set; }

            public string TelNumberWork { get; set; }

            public string FaxNumberWork { get; set; }

            public string IDNo { get; set; }

            public string CarRegistration1 { get; set; }

            public string Comment { get; set; }

            /// <summary>
            /// SaveContactInfo never copies this member; it sets the contact flag itself, and only
            /// when the loaded contact ID is not positive. LoadPersonSearchDetails leaves it at
            /// zero.
            /// </summary>
            public byte ContactFlag { get; set; }

            public int TitleID { get; set; }

            public int AddressPostalCntryID { get; set; }

            public string AddressPostalProv { get; set; }

            public string AddressPostalCity { get; set; }

            public string AddressPostalAddress { get; set; }

            public string AddressPostalCode { get; set; }

            public string EmailAddress { get; set; }

            /// <summary>
            /// SaveContactInfo treats -1 here, and in ContactText2ID and CountryID below, as "keep
            /// the loaded value"; any value from 0 upwards, including 0, is written to the contact.
            /// </summary>
            public int ContactText1ID { get; set; }

            public int ContactText2ID { get; set; }

            public int CountryID { get; set; }

            /// <summary>
            /// Only LoadPersonSearchDetails sets this, copying the contact's CountryID;
            /// SaveContactInfo does not read it.
            /// </summary>
            public int NationalityID { get; set; }

            /// <summary>
            /// Selects the record that SaveContactInfo loads and overwrites;
            /// LoadPersonSearchDetails echoes the requested ID here even when it copies nothing
            /// else.
            /// </summary>
            public int ContactID { get; set; }

            /// <summary>
            /// Passed to SdlContact.Save and to the activity log as the acting user;
            /// LoadPersonSearchDetails leaves it at 0.
            /// </summary>
            public int ActiveUserID { get; set; }

            /// <summary>
            /// SaveContactInfo writes this member and AccountID below only when they are greater
            /// than zero, so the default 0 keeps the stored type and account.
            /// </summary>
            public int ContactTypeID { get; set; }

            public int AccountID { get; set; }
        }


        /// <summary>
        /// One row of SearchContact output, already formatted for display: the counts are strings,
        /// BlackListed is "Yes" or "No", and LastVisited is a short date or an empty string.
        /// </summary>
        public class SearchContactResultModel
        {
            /// <summary>
            /// The contact's ContactID, read from column 0 of the search query.
            /// </summary>
            public int ClientNo { get; set; }
            public string Title { get; set; }
            public string Name { get; set; }
            public string LastName { get; set; }
            public string IDNo { get; set; }
            public string PassportNo { get; set; }
            public string CellNumber { get; set; }
            /// <summary>
            /// Number of SdSurveys rows for the contact, held as text.
            /// </summary>
            public string Surveys { get; set; }
            /// <summary>
            /// "Yes" when the contact's RedFlag column reads true, otherwise "No".
            /// </summary>
            public string BlackListed { get; set; }
            /// <summary>
            /// Latest DateArrival among the active reservations linked to the contact through
            /// SxReservationContacts, formatted with the current culture's short date pattern, or
            /// empty when the column reads as SqlDateTime.MinValue.
            /// </summary>
            public string LastVisited { get; set; }
            /// <summary>
            /// Count of the contact's reservation links whose reservation is active and not marked
            /// NoShow, held as text.
            /// </summary>
            public string Visits { get; set; }
            public string EmailAddress { get; set; }
        }

        #endregion

        /// <summary>
        /// Builds and runs one SELECT over the contacts table. The WHERE clause starts with fixed
        /// exclusions, then adds one criterion chosen by which of FirstName, Surname, TelNumberCell
        /// and EmailAddress are filled in. pMatchExact switches each criterion between equality and
        /// LIKE. Rows come back ordered by ContactID, and DISTINCT removes duplicates. If all four
        /// fields are blank after trimming, no criterion is added and every active contact that
        /// passes the exclusions is returned.
        /// </summary>
        public static List<SearchContactResultModel> SearchContact(ContactSearchFields pContactSearchFields, bool pMatchExact)
        {
            // Filled row by row and returned only when the query completes; a failure inside the
            // try block discards it.
            List<SearchContactResultModel> lstContacts = new List<SearchContactResultModel>();
            //Search options
            bool searchFirstname = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.Surname.Trim() == "" &&
                                   pContactSearchFields.EmailAddress.Trim() == "" && pContactSearchFields.TelNumberCell.Trim() == "";

            // Each flag names one combination of filled and blank search fields; for example,
            // searchLastname is true for Surname "Smith" with the other three blank. Every flag
            // needs at least one field to be non-blank after trimming. These Trim calls run before
            // the try block, so a null field throws NullReferenceException directly instead of the
            // wrapped "Could not load Search data" exception.
            bool searchLastname = pContactSearchFields.Surname.Trim() != "" && pContactSearchFields.FirstName.Trim() == "" &&
                                  pContactSearchFields.EmailAddress.Trim() == "" && pContactSearchFields.TelNumberCell.Trim() == "";

            bool searchTelNumberCell = pContactSearchFields.TelNumberCell.Trim() != "" && pContactSearchFields.Surname.Trim() == "" &&
                                       pContactSearchFields.FirstName.Trim() == "" && pContactSearchFields.EmailAddress.Trim() == "";

            bool searchEmailAddress = pContactSearchFields.EmailAddress.Trim() != "" && pContactSearchFields.TelNumberCell.Trim() == "" &&
                                      pContactSearchFields.Surname.Trim() == "" && pContactSearchFields.FirstName.Trim() == "";

            bool searchFirstLastname = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.Surname.Trim() != "" &&
                                       pContactSearchFields.TelNumberCell == "" && pContactSearchFields.EmailAddress == "";

            bool searchFirstNameTelNumberCell = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.TelNumberCell != "" &&
                                                pContactSearchFields.Surname == "" && pContactSearchFields.EmailAddress == "";

            bool searchFirstLastNameTelNumberCell = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.Surname != "" &&
                                                    pContactSearchFields.TelNumberCell != "" && pContactSearchFields.EmailAddress == "";

            bool searchFirstNameEmailAddress = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.EmailAddress != "" &&
                                               pContactSearchFields.Surname == "" && pContactSearchFields.TelNumberCell == "";

            bool searchFirstLastNameEmailAddress = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.Surname != "" &&
                                                   pContactSearchFields.EmailAddress != "" && pContactSearchFields.TelNumberCell == "";

            bool searchFirstNameEmailAddressTelNumberCell = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.Surname == "" &&
                                                            pContactSearchFields.EmailAddress != "" && pContactSearchFields.TelNumberCell != "";

            bool searchLastNameTelNumberCell = pContactSearchFields.Surname.Trim() != "" && pContactSearchFields.TelNumberCell != "" &&
                                               pContactSearchFields.EmailAddress == "" && pContactSearchFields.FirstName == "";

            bool searchLastNameEmailAddress = pContactSearchFields.Surname.Trim() != "" && pContactSearchFields.EmailAddress != "" &&
                                              pContactSearchFields.TelNumberCell == "" && pContactSearchFields.FirstName == "";

            bool searchLastNameEmailAddressTelNumberCell = pContactSearchFields.Surname.Trim() != "" && pContactSearchFields.EmailAddress != "" &&
                                                           pContactSearchFields.TelNumberCell != "" && pContactSearchFields.FirstName == "";

            bool searchEmailAddressTelNumberCell = pContactSearchFields.TelNumberCell.Trim() != "" && pContactSearchFields.EmailAddress != "" &&
                                                   pContactSearchFields.Surname == "" && pContactSearchFields.FirstName == "";

            bool searchAllFields = pContactSearchFields.FirstName.Trim() != "" && pContactSearchFields.Surname != "" &&
                                   pContactSearchFields.EmailAddress != "" && pContactSearchFields.TelNumberCell != "";

            string cmdText = "";
            string sqlWhere = "";
            try
            {
                // Uses the default connection unless the active venue shares its contact database;
                // in that case it opens the shared-contacts connection named by the venue's
                // ContactDatabaseName. The using block disposes the connection once the reader is
                // finished.
                using (var sqlConnection = !SdlCache.ActiveVenue.ShareContactDatabase()
                           ? Utils.newConnection()
                           : Utils.newSharedContactsConnection(SdlCache.ActiveVenue.ContactDatabaseName))
                {
                    // The contacts, titles, countries and accounts tables are named through
                    // SdlCache.GetSharedTableName, while the surveys, reservations and
                    // reservation-contacts tables are written by their plain names.
                    string contacts = SdlCache.GetSharedTableName("SdContacts");
                    // The column order is fixed because the reader loop reads by ordinal: 0
                    // ContactID, 1 title name, 2 Firstname, 3 Lastname, 4 IDNo, 5 TelNumberCell, 6
                    // survey count, 7 RedFlag, 8 LastVisited, 9 visit count, 10 EmailAddress, 11
                    // PassportNo. Adding or moving a column here means changing every ordinal
                    // there. The text ends in WHERE, so the clause appended later must never be
                    // empty.
                    cmdText = "SELECT DISTINCT "
                                + contacts
                                + ".ContactID,"
                                + SdlCache.GetSharedTableName("SdlTitles")
                                + ".Name,Firstname,Lastname,IDNo,"
                                + contacts
                                + ".TelNumberCell,(SELECT COUNT(*) FROM SdSurveys WITH (NOLOCK) WHERE SdSurveys.ContactID="
                                + contacts
                                + ".ContactID),"
                                + contacts
                                + ".RedFlag,(SELECT TOP 1 R.DateArrival FROM SdReservations R WITH (NOLOCK) WHERE R.IsActive ="
                                + Utils.SQLBoolean(true)
                                + "AND R.ReservationID in (select X.ReservationID from SxReservationContacts X where X.ContactID = "
                                + contacts
                                + ".ContactID) ORDER BY R.DateArrival Desc) AS LastVisited,(SELECT COUNT(*) FROM SxReservationContacts WITH (NOLOCK) WHERE SxReservationContacts.ContactID="
                                + contacts
                                + ".ContactID AND SxReservationContacts.ReservationID IN (SELECT ReservationID FROM SdReservations WHERE SdReservations.IsActive="
                                + Utils.SQLBoolean(true)
                                + " AND NoShow="
                                + Utils.SQLBoolean(false)
                                + ")),EmailAddress,PassportNo FROM "
                                + contacts
                                + " LEFT OUTER JOIN "
                                + SdlCache.GetSharedTableName("SdlTitles")
                                + " ON "
                                + SdlCache.GetSharedTableName("SdlTitles")
                                + ".TitleID="
                                + contacts
                                + ".TitleID LEFT OUTER JOIN "
                                + SdlCache.GetSharedTableName("SlCountries")
                                + " ON "
                                + SdlCache.GetSharedTableName("SlCountries")
                                + ".CountryID="
                                + contacts
                                + ".CountryID LEFT OUTER JOIN  "
                                + SdlCache.GetSharedTableName("SdAccounts")
                                + " ON " + contacts + ".AccountID= " + contacts + ".AccountID WHERE ";

                    sqlWhere = "";
                    // A base filter applied to every search: it drops rows whose Firstname is
                    // 'Blocked' or whose Lastname is 'Out of Service', and the contact with
                    // ContactID 1. Under SQL Server's default null handling, rows with a NULL
                    // Firstname or Lastname also fail these <> tests. Because this makes sqlWhere
                    // non-empty, every Length check below is true and each criterion is joined
                    // with AND.
                    sqlWhere += "Firstname <> 'Blocked' AND Lastname <> 'Out of Service' AND " + contacts + ".ContactID != " + 1;

                    // The flags are tested in four separate chains: single fields here, then
                    // combinations that include a first name, then combinations with a surname but
                    // no first name, and finally email with cell number.
                    if (searchFirstname)
                    {
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        // Exact mode compares the trimmed input, with ’ in place of ', for
                        // equality. Otherwise it is a prefix match on the stored name, or on the
                        // stored name without spaces. Input "Mary Ann" gives @FirstnameLike "Mary
                        // Ann%" and @FirstnameNoSpaces "MaryAnn%", so stored "Mary Ann" matches
                        // the first test and stored "MaryAnn" matches the second.
                        if (pMatchExact)
                            sqlWhere += "Firstname = @Firstname";
                        else
                        {
                            sqlWhere += "( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                        }
                    }
                    else if (searchLastname)
                    {
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        // Same pattern as the first-name branch, using the Lastname column and
                        // parameters.
                        if (pMatchExact)
                            sqlWhere += "Lastname = @Lastname";
                        else
                        {
                            sqlWhere += "( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Lastname, ' ', '') LIKE @LastnameNoSpaces)";
                        }
                    }
                    else if (searchTelNumberCell)
                    {
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        // Exact mode compares the stored cell number as it stands. Otherwise two
                        // prefix forms are tried: spaces removed on both sides, or '+' replaced by
                        // "00" on both sides. Input "0015550" finds stored "+15550100" through the
                        // second form, because the column becomes "0015550100" and is compared
                        // with "0015550%".
                        if (pMatchExact)
                            sqlWhere += "SdContacts.TelNumberCell = @TelNumberCell";
                        else
                        {
                            sqlWhere += "( REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl)";
                        }
                    }
                    else if (searchEmailAddress)
                    {
                        // Exact mode compares the whole address; otherwise the input is wrapped in
                        // %, so "example" becomes "%example%" and matches any address containing
                        // it.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "EmailAddress = @EmailAddress";
                        else
                            sqlWhere += "EmailAddress LIKE @EmailAddressLike";
                    }

                    // Combinations with a first name. For first name plus surname, exact mode
                    // needs both names equal and LIKE mode needs both to match by prefix, each
                    // with or without spaces.
                    if (searchFirstLastname)
                    {
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Firstname = @Firstname"
                                      + " AND "
                                      + "Lastname = @Lastname )";
                        else
                        {
                            sqlWhere += "(";
                            sqlWhere += "( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                            sqlWhere += " AND ";
                            sqlWhere += "( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Lastname, ' ', '') LIKE @LastnameNoSpaces)";
                            sqlWhere += ")";
                        }
                    }
                    else if (searchFirstLastNameTelNumberCell)
                    {
                        // First name, surname and cell number: exact mode needs all three equal;
                        // LIKE mode accepts a row where both names match by prefix, or where the
                        // cell number matches either prefix form.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Firstname = @Firstname"
                                      + " AND "
                                      + "Lastname = @Lastname"
                                      + " AND "
                                      + "SdContacts.TelNumberCell = @TelNumberCell )";
                        else
                        {
                            sqlWhere += "(";
                            sqlWhere += " ( ( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                            sqlWhere += " AND ";
                            sqlWhere += "( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Lastname, ' ', '') LIKE @LastnameNoSpaces)";
                            sqlWhere += ")";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl";
                            sqlWhere += ")";
                        }
                    }
                    else if (searchFirstNameTelNumberCell)
                    {
                        // First name and cell number: exact mode needs both equal; LIKE mode
                        // accepts a row matching the first-name prefix or either cell-number form.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Firstname = @Firstname"
                                      + " AND "
                                      + "SdContacts.TelNumberCell = @TelNumberCell )";
                        else
                        {
                            sqlWhere += "( ( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl)";
                        }
                    }
                    else if (searchFirstNameEmailAddress)
                    {
                        // First name and email: exact mode needs both equal; LIKE mode accepts a
                        // first-name prefix match or an email containing the input.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Firstname = @Firstname"
                                      + " AND "
                                      + "EmailAddress = @EmailAddress )";
                        else
                        {
                            sqlWhere += "( ( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                            sqlWhere += " OR ";
                            sqlWhere += "EmailAddress LIKE @EmailAddressLike)";
                        }
                    }
                    else if (searchFirstLastNameEmailAddress)
                    {
                        // First name, surname and email: exact mode needs all three equal; LIKE
                        // mode accepts both names matching by prefix, or an email containing the
                        // input.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Firstname = @Firstname"
                                      + " AND "
                                      + "EmailAddress = @EmailAddress"
                                      + " AND "
                                      + "Lastname = @Lastname )";
                        else
                        {
                            sqlWhere += "(";
                            sqlWhere += "( ( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                            sqlWhere += " AND ";
                            sqlWhere += "( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Lastname, ' ', '') LIKE @LastnameNoSpaces)";
                            sqlWhere += ")";
                            sqlWhere += " OR ";
                            sqlWhere += "EmailAddress LIKE @EmailAddressLike)";
                        }
                    }

                    else if (searchFirstNameEmailAddressTelNumberCell)
                    {
                        // First name, email and cell number without a surname: exact mode needs
                        // all three equal; LIKE mode accepts any one of a first-name prefix,
                        // either cell-number form, or an email containing the input.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Firstname = @Firstname"
                                      + " AND "
                                      + "EmailAddress = @EmailAddress"
                                      + " AND "
                                      + "SdContacts.TelNumberCell = @TelNumberCell )";
                        else
                        {
                            sqlWhere += "( ( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl";
                            sqlWhere += " OR ";
                            sqlWhere += "EmailAddress LIKE @EmailAddressLike)";
                        }
                    }
                    else if (searchAllFields)
                    {
                        // All four fields filled: exact mode needs every one equal; LIKE mode
                        // accepts both names matching by prefix, or the email containing the
                        // input, or either cell-number form.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Firstname = @Firstname"
                                      + " AND "
                                      + "EmailAddress = @EmailAddress"
                                      + " AND "
                                      + "Lastname = @Lastname"
                                      + " AND "
                                      + " SdContacts.TelNumberCell = @TelNumberCell )";
                        else
                        {
                            sqlWhere += "(";
                            sqlWhere += "( ( Firstname LIKE @FirstnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Firstname, ' ', '') LIKE @FirstnameNoSpaces)";
                            sqlWhere += " AND ";
                            sqlWhere += "( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Lastname, ' ', '') LIKE @LastnameNoSpaces)";
                            sqlWhere += ")";
                            sqlWhere += " OR ";
                            sqlWhere += "EmailAddress LIKE @EmailAddressLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl)";
                        }
                    }
                    // Combinations with a surname but no first name. Surname and cell number:
                    // exact mode needs both equal; LIKE mode accepts a surname prefix match or
                    // either cell-number form.
                    if (searchLastNameTelNumberCell)
                    {
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Lastname = @Lastname"
                                      + " AND "
                                      + "SdContacts.TelNumberCell = @TelNumberCell )";
                        else
                        {
                            sqlWhere += "( ( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Lastname, ' ', '') LIKE @LastnameNoSpaces)";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl)";
                        }
                    }
                    else if (searchLastNameEmailAddress)
                    {
                        // Surname and email: exact mode needs both equal; LIKE mode accepts a
                        // surname prefix match, with or without spaces, or an email containing the
                        // input.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Lastname = @Lastname"
                                      + " AND "
                                      + "EmailAddress = @EmailAddress )";
                        else
                        {
                            sqlWhere += "( ( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(Lastname, ' ', '') LIKE @LastnameNoSpaces)";
                            sqlWhere += " OR ";
                            sqlWhere += "EmailAddress LIKE @EmailAddressLike)";
                        }
                    }
                    else if (searchLastNameEmailAddressTelNumberCell)
                    {
                        // Surname, email and cell number: exact mode needs all three equal. In
                        // LIKE mode the surname is tried only as a plain prefix, without the
                        // spaces-removed form, alongside either cell-number form and the email
                        // contains test.
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( Lastname = @Lastname"
                                      + " AND "
                                      + "EmailAddress = @EmailAddress"
                                      + " AND "
                                      + "SdContacts.TelNumberCell = @TelNumberCell )";
                        else
                        {
                            sqlWhere += "( Lastname LIKE @LastnameLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl";
                            sqlWhere += " OR ";
                            sqlWhere += "EmailAddress LIKE @EmailAddressLike)";
                        }
                    }
                    // Email and cell number only: exact mode needs both equal; LIKE mode accepts a
                    // row matching either one.
                    if (searchEmailAddressTelNumberCell)
                    {
                        if (sqlWhere.Length > 0) sqlWhere += " AND ";
                        if (pMatchExact)
                            sqlWhere += "( EmailAddress = @EmailAddress"
                                      + " AND "
                                      + "SdContacts.TelNumberCell = @TelNumberCell )";
                        else
                        {
                            sqlWhere += "( EmailAddress LIKE @EmailAddressLike";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, ' ', '') LIKE @TelNumberCellNoSpaces";
                            sqlWhere += " OR ";
                            sqlWhere += " REPLACE(SdContacts.TelNumberCell, '+', '00') LIKE @TelNumberCellIntl)";
                        }
                    }

                    // Appends the active-contact test with AND after the chosen criterion, so only
                    // active contacts are returned in every mode, and sorts by ContactID
                    // ascending.
                    cmdText += sqlWhere + " AND " + SdlCache.GetSharedTableName("SdContacts") + ".IsActive=" + Utils.SQLBoolean(true) + " ORDER BY " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID";

                    // The search values enter the query only through the parameters below; all
                    // eleven are bound on every call, whichever of them the WHERE text names.
                    using (var cmd = new SqlCommand(cmdText, sqlConnection))
                    {
                        // Exact-match values are trimmed and have each straight apostrophe
                        // replaced by ’, so "O'Neil" only equals a stored "O’Neil".
                        cmd.Parameters.Add("@Firstname", SqlDbType.VarChar).Value = pContactSearchFields.FirstName.Trim().Replace("'", "’");
                        cmd.Parameters.Add("@Lastname", SqlDbType.VarChar).Value = pContactSearchFields.Surname.Trim().Replace("'", "’");
                        cmd.Parameters.Add("@TelNumberCell", SqlDbType.VarChar).Value = pContactSearchFields.TelNumberCell.Trim().Replace("'", "’");
                        cmd.Parameters.Add("@EmailAddress", SqlDbType.VarChar).Value = pContactSearchFields.EmailAddress.Trim().Replace("'", "’");
                        // LIKE values get a trailing % for prefix matching. A % or _ typed by the
                        // user is passed through and acts as a LIKE wildcard.
                        cmd.Parameters.Add("@FirstnameLike", SqlDbType.VarChar).Value = pContactSearchFields.FirstName.Trim().Replace("'", "’") + "%";
                        // The spaces-removed variants drop every space before the trailing % and
                        // keep straight apostrophes as typed.
                        cmd.Parameters.Add("@FirstnameNoSpaces", SqlDbType.VarChar).Value = pContactSearchFields.FirstName.Replace(" ", "").Trim() + "%";
                        cmd.Parameters.Add("@LastnameLike", SqlDbType.VarChar).Value = pContactSearchFields.Surname.Trim().Replace("'", "’") + "%";
                        cmd.Parameters.Add("@LastnameNoSpaces", SqlDbType.VarChar).Value = pContactSearchFields.Surname.Replace(" ", "").Trim() + "%";
                        cmd.Parameters.Add("@TelNumberCellNoSpaces", SqlDbType.VarChar).Value = pContactSearchFields.TelNumberCell.Replace(" ", "").Trim() + "%";
                        // '+' becomes "00" but spaces are kept, so "+1 555" gives "001 555%".
                        cmd.Parameters.Add("@TelNumberCellIntl", SqlDbType.VarChar).Value = pContactSearchFields.TelNumberCell.Replace("+", "00").Trim() + "%";
                        // Wrapped in % on both sides, which makes email a contains match rather
                        // than a prefix match.
                        cmd.Parameters.Add("@EmailAddressLike", SqlDbType.VarChar).Value = "%" + pContactSearchFields.EmailAddress.Trim().Replace("'", "’") + "%";

                        // The connection opens only once the command text and parameters are
                        // complete, just before execution.
                        sqlConnection.Open();
                        using (SqlDataReader drDataReader = cmd.ExecuteReader())
                        {
                            while (drDataReader.Read())
                            {
                                SearchContactResultModel result = new SearchContactResultModel();
                                // Each ordinal must match the SELECT list; the two counts are read
                                // as ints and turned into text.
                                result.ClientNo = Utils.SQLGetId(drDataReader, 0);
                                result.Title = Utils.SQLGetString(drDataReader, 1);
                                result.Name = Utils.SQLGetString(drDataReader, 2);
                                result.LastName = Utils.SQLGetString(drDataReader, 3);
                                result.IDNo = Utils.SQLGetString(drDataReader, 4);
                                result.CellNumber = Utils.SQLGetString(drDataReader, 5);
                                result.Surveys = Utils.SQLGetId(drDataReader, 6).ToString();
                                // The RedFlag column becomes the display text "Yes" or "No".
                                result.BlackListed = Utils.SQLGetBoolean(drDataReader, 7) ? "Yes" : "No";
                                // The date is read twice, once for the test and once for
                                // formatting; a value equal to SqlDateTime.MinValue is shown as an
                                // empty string.
                                if (Utils.SQLGetDateTime(drDataReader, 8) != SqlDateTime.MinValue)
                                    result.LastVisited = Utils.SQLGetDateTime(drDataReader, 8).ToShortDateString();
                                else
                                    result.LastVisited = "";
                                result.Visits = Utils.SQLGetId(drDataReader, 9).ToString();
                                result.EmailAddress = Utils.SQLGetString(drDataReader, 10);
                                result.PassportNo = Utils.SQLGetString(drDataReader, 11);
                                lstContacts.Add(result);
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // Any failure while connecting, querying or reading is rethrown as a plain
                // Exception with the original as InnerException, and the partly filled list is
                // dropped.
                throw new Exception("Could not load Search data", E);
            }
            // An empty list means no row matched.
            return lstContacts;
        }

        /// <summary>
        /// Loads the contact by ContactID, overwrites its fields from the input, saves it through
        /// SdlContact.Save as ActiveUserID, and returns the contact's ID as it stands after Save.
        /// When the comment text differs from the loaded one, the change is passed on to
        /// reservations and recorded in the activity log.
        /// </summary>
        public static int SaveContactInfo(ContactSearchFields pContactSearchFields)
        {
            // Captured before any field is overwritten; the comparison after Save depends on this
            // order.
            string strOldRemarks = string.Empty;
            SdlContact objCon = new SdlContact(pContactSearchFields.ContactID);

            strOldRemarks = objCon.Comment;
            // Identity and contact strings are trimmed, so a null member throws here before
            // anything is saved.
            objCon.Firstname = pContactSearchFields.FirstName.Trim();
            objCon.Lastname = pContactSearchFields.Surname.Trim();
            objCon.PassportNo = pContactSearchFields.PassportNo.Trim();
            objCon.TelNumberCell = pContactSearchFields.TelNumberCell.Trim();
            objCon.TelNumberWork = pContactSearchFields.TelNumberWork.Trim();
            objCon.FaxNumberWork = pContactSearchFields.FaxNumberWork.Trim();
            objCon.IDNo = pContactSearchFields.IDNo.Trim();
            objCon.CarRegistration1 = pContactSearchFields.CarRegistration1.Trim();
            // Trimmed, so a loaded comment " quiet room " saved back unchanged becomes "quiet
            // room", no longer equals the old text, and triggers the remarks update and log entry.
            objCon.Comment = pContactSearchFields.Comment.Trim();
            // Only a contact whose loaded ID is not positive gets this flag; an existing contact
            // keeps its current flag.
            if (objCon.ContactID <= 0) objCon.ContactFlag = 17;
            // Converting the int to text and parsing it back gives the same TitleID.
            objCon.TitleID = int.Parse(pContactSearchFields.TitleID.ToString());
            // The postal address members are copied untrimmed and unconditionally, so whatever the
            // input holds, null included, replaces the stored value.
            objCon.AddressPostalCntryID = pContactSearchFields.AddressPostalCntryID;
            objCon.AddressPostalProv = pContactSearchFields.AddressPostalProv;
            objCon.AddressPostalCity = pContactSearchFields.AddressPostalCity;
            objCon.AddressPostalAddress = pContactSearchFields.AddressPostalAddress;
            objCon.AddressPostalCode = pContactSearchFields.AddressPostalCode;
            objCon.EmailAddress = pContactSearchFields.EmailAddress.Trim();
            // -1 keeps the loaded value; any value from 0 upwards is written.
            if (pContactSearchFields.ContactText1ID > -1)
                objCon.ContactText1ID = pContactSearchFields.ContactText1ID;
            if (pContactSearchFields.ContactText2ID > -1)
                objCon.ContactText2ID = pContactSearchFields.ContactText2ID;
            if (pContactSearchFields.CountryID > -1)
                objCon.CountryID = pContactSearchFields.CountryID;
            // Written only when positive; 0 keeps the loaded account.
            if (pContactSearchFields.AccountID > 0) objCon.accountID = pContactSearchFields.AccountID;

            if (pContactSearchFields.ContactTypeID > 0)
                objCon.ContactTypeID = pContactSearchFields.ContactTypeID;

            // Persists all the assignments above in one call, attributed to ActiveUserID.
            objCon.Save(pContactSearchFields.ActiveUserID);

            // The remarks follow-up runs only when the contact has a positive ID after Save.
            if (objCon.ContactID > 0)
            {
                int intContactID = objCon.ContactID;

                //Log the remarks change if any?
                if (objCon.Comment != strOldRemarks)
                {
                    // Hands the saved contact and the previous comment to
                    // SdhReservation.UpdateContactRemarks, then logs the old and new text under
                    // the Contact category against this contact's ID.
                    SdhReservation.UpdateContactRemarks(objCon, strOldRemarks);
                    SdlActivityLog.AddActivity("User changed contact special requirements from " + strOldRemarks + " to " + objCon.Comment, Enums.ActivityCategory.Contact, intContactID, pContactSearchFields.ActiveUserID);
                }
            }

            // The ID after Save, which the caller uses to refer to the stored record.
            return objCon.ContactID;
        }

        /// <summary>
        /// Writes one Reservation-category activity entry, keyed by pResID, for each tracked field
        /// that differs between pContact (edited values) and DBContact (stored values). Returns
        /// true whenever the comparison runs, even if nothing differed, and false when the contact
        /// ID or pResID is not positive.
        /// </summary>
        public static bool DoContactActivityLogs(SdlContact pContact, SdlContact DBContact, int pResID, int pActiveUserID)
        {
            bool OK = false;

            // ContactID 1 is kept only when its Lastname reads "UNKNOWN" in any letter case;
            // otherwise pContact's ID is set to -1, the next check fails, nothing is logged and
            // false is returned. ToUpper runs only when the ID is 1, so a null Lastname throws
            // only in that case.
            if (pContact.ContactID == 1 && pContact.Lastname.ToUpper() != "UNKNOWN")
            {
                pContact.ContactID = -1;
            }

            if (pContact.ContactID > 0 && pResID > 0)
            {
                // Built from pContact, so every log line names the contact by its edited name, for
                // example "Ann Lee" after a rename from "Anne Lee".
                string contactName = pContact.Firstname + " " + pContact.Lastname;
                // For string members, != is an ordinal, case-sensitive test, so a change from
                // "smith" to "Smith" is logged, and so is a change from null to "".
                if (pContact.Firstname != DBContact.Firstname)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") firstname from " + DBContact.Firstname + " to " + pContact.Firstname, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.Lastname != DBContact.Lastname)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") lastname from " + DBContact.Lastname + " to " + pContact.Lastname, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.EmailAddress != DBContact.EmailAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") email address from " + DBContact.EmailAddress + " to " + pContact.EmailAddress, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.TelNumberCell != DBContact.TelNumberCell)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") cell number from " + DBContact.TelNumberCell + " to " + pContact.TelNumberCell, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressPostalCode != DBContact.AddressPostalCode)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") postal code from " + DBContact.AddressPostalCode + " to " + pContact.AddressPostalCode, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                // The phone numbers and the home, work and postal address parts follow the same
                // pattern, each with its own entry, so changing three fields writes three entries.
                if (pContact.TelNumberHome != DBContact.TelNumberHome)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") home tel number from " + DBContact.TelNumberHome + " to " + pContact.TelNumberHome, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.TelNumberWork != DBContact.TelNumberWork)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") work tel number from " + DBContact.TelNumberWork + " to " + pContact.TelNumberWork, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressHomeAddress != DBContact.AddressHomeAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") home address from " + DBContact.AddressHomeAddress + " to " + pContact.AddressHomeAddress, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressHomeCity != DBContact.AddressHomeCity)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") home city from " + DBContact.AddressHomeCity + " to " + pContact.AddressHomeCity, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressHomeCntry != DBContact.AddressHomeCntry)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") home country from " + DBContact.AddressHomeCntry + " to " + pContact.AddressHomeCntry, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressHomeProv != DBContact.AddressHomeProv)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") home province from " + DBContact.AddressHomeProv + " to " + pContact.AddressHomeProv, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressHomeCode != DBContact.AddressHomeCode)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") home code from " + DBContact.AddressHomeCode + " to " + pContact.AddressHomeCode, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressWorkAddress != DBContact.AddressWorkAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") work address from " + DBContact.AddressWorkAddress + " to " + pContact.AddressWorkAddress, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressWorkCity != DBContact.AddressWorkCity)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") work city from " + DBContact.AddressWorkCity + " to " + pContact.AddressWorkCity, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressWorkCntry != DBContact.AddressWorkCntry)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") work country from " + DBContact.AddressWorkCntry + " to " + pContact.AddressWorkCntry, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressWorkProv != DBContact.AddressWorkProv)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") work province from " + DBContact.AddressWorkProv + " to " + pContact.AddressWorkProv, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressWorkCode != DBContact.AddressWorkCode)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") work code from " + DBContact.AddressWorkCode + " to " + pContact.AddressWorkCode, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressPostalAddress != DBContact.AddressPostalAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") postal address from " + DBContact.AddressPostalAddress + " to " + pContact.AddressPostalAddress, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressPostalCity != DBContact.AddressPostalCity)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") postal city from " + DBContact.AddressPostalCity + " to " + pContact.AddressPostalCity, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                if (pContact.AddressPostalCntry != DBContact.AddressPostalCntry)
                {
                    SdlActivityLog.AddActivity("User changed contact (" + contactName + ") postal country from " + DBContact.AddressPostalCntry + " to " + pContact.AddressPostalCntry, Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
                }
                // Set once the comparison block runs, however many entries were written.
                OK = true;
            }
            return OK;
        }
        /// <summary>
        /// Builds a ContactSearchFields from the stored contact, echoing pContactID even when
        /// nothing else is copied. An SdlContact is constructed for every ID, but its fields are
        /// copied only for positive IDs. For 0 or less the result has null strings and zero IDs,
        /// which SearchContact and SaveContactInfo would throw on when they call Trim.
        /// </summary>
        public static ContactSearchFields LoadPersonSearchDetails(int pContactID)
        {
            ContactSearchFields result = new ContactSearchFields();
            result.ContactID = pContactID;
            SdlContact objCon = new SdlContact(pContactID);

            if (pContactID > 0)
            {

                result.FirstName = objCon.Firstname;
                result.Surname = objCon.Lastname;
                result.PassportNo = objCon.PassportNo;
                result.TelNumberCell = objCon.TelNumberCell;
                result.TelNumberWork = objCon.TelNumberWork;
                result.FaxNumberWork = objCon.FaxNumberWork;
                result.IDNo = objCon.IDNo;
                result.CarRegistration1 = objCon.CarRegistration1;
                result.Comment = objCon.Comment;
                // ContactFlag, ActiveUserID, ContactTypeID and AccountID are never copied and stay
                // 0. Passing the result straight to SaveContactInfo therefore leaves the type and
                // account unchanged, and ActiveUserID stays 0 unless the caller sets it.
                result.TitleID = objCon.TitleID;
                result.AddressPostalCntryID = objCon.AddressPostalCntryID;
                result.AddressPostalProv = objCon.AddressPostalProv;
                result.AddressPostalCity = objCon.AddressPostalCity;
                result.AddressPostalCode = objCon.AddressPostalCode;
                result.AddressPostalAddress = objCon.AddressPostalAddress;
                result.CountryID = objCon.CountryID;
                result.EmailAddress = objCon.EmailAddress;
                // Copied as stored; SaveContactInfo writes any of these back when it is above -1.
                result.ContactText1ID = objCon.ContactText1ID;
                result.ContactText2ID = objCon.ContactText2ID;
                // Filled from CountryID, so NationalityID and CountryID always hold the same value
                // in this result.
                result.NationalityID = objCon.CountryID;
            }
            return result;
        }
    }
}
