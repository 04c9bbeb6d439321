/*
 * Handles the guest side of self-service check-in: it saves a guest's details onto a reservation,
 * marks the reservation arrived, produces per-guest PDF documents, finds reservations to check in
 * and returns the venue's consent texts. Save either inserts a new contact through SdhReservation
 * (when ContactID is 1) or updates the shared contacts table directly. Only if that write
 * succeeded and the requested status is Arrived does it update the reservation status, on the same
 * connection. Search collects reservation IDs and closes its connection before loading each
 * SdhReservation, while GetArrivals loads each one as it reads. Venue settings are read from
 * SdlCache.ActiveVenue at call time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using SBase;

namespace BelraBex {

    /// <summary>
    /// Carries one guest's check-in form: contact fields, marketing consent flags, and the target
    /// reservation and status. Saved holds the outcome of the last Save.
    /// </summary>
    public class SdhReservationCheckIn {

        #region Public Properties
        /// <summary>
        /// Image ID. Only values above zero are written to the contact.
        /// </summary>
        public Int32 Photo { get; set; }
        public String PhotoString { get; set; }
        public Int32 ContactID { get; set; }
        public String CarRegistration1 { get; set; }
        public String EmailAddress { get; set; }
        public String AddressPostalAddress { get; set; }
        public String AddressPostalCode { get; set; }
        public Int32 ContactText1ID { get; set; }
        public Int32 ContactText2ID { get; set; }
        public String TelNumberCell { get; set; }
        public String TelNumberHome { get; set; }
        public Int32 CountryID { get; set; }
        public Int32 TitleID { get; set; }
        public String Lastname { get; set; }
        public String Firstname { get; set; }
        public String IDNo { get; set; }
        public String PassportNo { get; set; }
        public Boolean Saved { get; set; }
        public Int32 ReservationID { get; set; }
        public Int32 ReservationStatusID { get; set; }
        /// <summary>
        /// Any value at or below the SQL Server minimum datetime, including an unset DateTime, is
        /// treated as an unknown birth date.
        /// </summary>
        public DateTime BirthDate { get; set; }
        /// <summary>
        /// Written to the reservation only when above -1, and only on check-in.
        /// </summary>
        public Int32 ReferalID { get; set; }
        /// <summary>
        /// A null value is stored as a database null on the update path.
        /// </summary>
        public Nullable<Boolean> ResidentialStatus { get; set; }
        /// <summary>
        /// Combined with MarketingBySMS into ContactFlag by getContactFlag.
        /// </summary>
        public Boolean MarketingByEmail { get; set; }
        public Boolean MarketingBySMS { get; set; }
        #endregion Public Properties

        #region Actions
        /// <summary>
        /// Returns the contact ID that now holds the details, or -1 when the contact write or the
        /// status update changed nothing. Any exception is logged and rethrown wrapped.
        /// </summary>
        public Int32 Save() {

            String mySQL = String.Empty;
            SqlCommand mySqlCommand;
            // Created here but opened only on the update path or for the status update.
            SqlConnection SqlCn = Utils.newConnection();
            SdlContact Contact = null;
            Int32 newContactID = -1;

            try {

                // ContactID 1 marks a guest not yet on file. Every other value is treated as an
                // existing contact row to update.
                if (ContactID == 1) //New Contact
                {

                    Contact = new SdlContact();

                    //Populate Contact Details
                    Contact.CountryID = CountryID;
                    Contact.TitleID = TitleID;
                    Contact.Lastname = Lastname;
                    Contact.Firstname = Firstname;
                    Contact.CarRegistration1 = CarRegistration1;
                    Contact.TelNumberCell = TelNumberCell;
                    Contact.TelNumberHome = TelNumberHome;
                    Contact.AddressPostalAddress = AddressPostalAddress;
                    Contact.AddressPostalCode = AddressPostalCode;
                    Contact.ContactText1ID = ContactText1ID;
                    Contact.ContactText2ID = ContactText2ID;
                    Contact.EmailAddress = EmailAddress;

                    if (Photo > 0) {
                        Contact.image = Photo;
                    }

                    // getBirthDate clamps out-of-range dates to SqlDateTime.MinValue, which then
                    // means unknown. For example, a default DateTime leaves Birthdate unset and
                    // birthDateKnown false.
                    var tempBirthDate = getBirthDate(BirthDate);
                    if (tempBirthDate != System.Data.SqlTypes.SqlDateTime.MinValue.Value) {
                        Contact.Birthdate = tempBirthDate;
                        Contact.birthDateKnown = true;
                    }


                    Contact.IDNo = IDNo;
                    Contact.PassportNo = PassportNo;
                    Contact.ContactFlag = this.getContactFlag();
                    Contact.ResidentialStatus = ResidentialStatus;
                    // Marked as an account holder, so it can qualify when a new main contact is
                    // chosen below.
                    Contact.HaveAccount = true;

                    // Saved and newContactID both come from AddContactToReservation. The block
                    // below runs only when a positive ID came back.
                    Saved = SdhReservation.AddContactToReservation(ReservationID, Contact, out newContactID);

                    if (newContactID > 0) {
                        //Check Existing Transactions
                        if (!SdhTransaction.TranInvoicedOnBillAccount(ReservationID, -1, ContactID)) {

                            //Remove Contact
                            SdhReservation tempReservation = new SdhReservation(ReservationID);
                            // ContactID is still 1 here, so the contact with ID 1 is removed from
                            // the reservation. This step and the recharging below are skipped when
                            // TranInvoicedOnBillAccount reports invoiced transactions for it.
                            tempReservation.RemoveContact(ContactID);

                            // If the removed contact was the reservation's main contact, the first
                            // remaining contact with HaveAccount set takes over. If none has it,
                            // the main contact ID is left as it was.
                            if (ContactID == tempReservation.ContactID) {
                                foreach (SdlContact con in tempReservation.Contacts) {
                                    if (con.HaveAccount) {
                                        tempReservation.ContactID = con.ContactID;
                                        break;
                                    }
                                }
                            }

                            // Transactions are cancelled and regenerated only after the
                            // reservation change has been saved under the venue's interface user.
                            if (tempReservation.Save(SdlCache.ActiveVenue.InterfaceUserID)) {

                                //Delete Existing Transactions
                                if (SdhTransaction.CheckTransactionsExist(ReservationID, -1, ContactID)) {
                                    // Cancels any transactions still linked to contact 1 on this
                                    // reservation before charges are regenerated.
                                    SdhTransaction.CancelContactTransactions(ReservationID, ContactID, SdlCache.ActiveVenue.InterfaceUserID);
                                }

                                // Charges are regenerated only when the venue automates
                                // transactions for this reservation. A GroupReservationFolio of
                                // zero or less means a single reservation; otherwise the whole
                                // group is charged through its charge master.
                                if (SdlCache.ActiveVenue.AutomateTransactions(tempReservation) != Enums.AutomateTransConsts.None) {

                                    SdhTransactionGenerate tg = new SdhTransactionGenerate();

                                    if (tempReservation.GroupReservationFolio <= 0) { //Single Reservation
                                        tg.ChargeReservation(tempReservation, true, tempReservation.RateNameID, SdlCache.ActiveVenue.InterfaceUserID, true, false);
                                    } else {
                                        //Group Reservation
                                        tg.ChargeGroupReservations(tempReservation.GroupReservationFolio, tempReservation.ChargeMaster, SdlCache.ActiveVenue.InterfaceUserID, tempReservation.DateArrival);
                                    }
                                }

                            }
                        }
                    }

                } else { //Update Contact

                    // The table name comes from SdlCache.GetSharedTableName and is concatenated
                    // in, while every value is passed as a parameter. Only one identity column is
                    // written: IDNo when PassportNo is null or empty, otherwise PassportNo.
                    mySQL = "UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET CountryID=@CountryID,TitleID=@TitleID,Lastname=@Lastname,Firstname=@Firstname,CarRegistration1=@CarRegistration1,TelNumberCell=@TelNumberCell,TelNumberHome=@TelNumberHome,AddressPostalAddress=@AddressPostalAddress,AddressPostalCode=@AddressPostalCode,ContactText1ID=@ContactText1ID,ContactText2ID=@ContactText2ID,EmailAddress=@EmailAddress,Birthdate=@Birthdate";
                    if (String.IsNullOrEmpty(PassportNo)) {
                        mySQL += ",IDNo=@IDNo";
                    } else {
                        mySQL += ",PassportNo=@PassportNo";
                    }
                    // ImageID is included only for a positive Photo, so an update without a photo
                    // keeps the stored image.
                    if (Photo > 0) {
                        mySQL += ",ImageID=@ImageID";
                    }
                    mySQL += ",ContactFlag=@ContactFlag";

                    mySQL += ",ResidentialStatus=@ResidentialStatus";

                    mySQL += " WHERE ContactID=@ContactID";

                    SqlCn.Open();

                    if (ContactID != 1) {
                        // All parameters are added whichever optional SET clauses were appended.
                        // String values pass through Tables.SQLStringParm with their column name,
                        // and ID values pass through SQLSetIdParm.
                        mySqlCommand = new SqlCommand(mySQL, SqlCn);
                        mySqlCommand.Parameters.Add("@CountryID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(CountryID);
                        mySqlCommand.Parameters.Add("@TitleID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(TitleID);
                        mySqlCommand.Parameters.Add("@Lastname", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Lastname", Lastname, false);
                        mySqlCommand.Parameters.Add("@Firstname", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Firstname", Firstname, false);
                        mySqlCommand.Parameters.Add("@CarRegistration1", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "CarRegistration1", CarRegistration1, true);
                        mySqlCommand.Parameters.Add("@TelNumberCell", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "TelNumberCell", TelNumberCell, true);
                        mySqlCommand.Parameters.Add("@TelNumberHome", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "TelNumberHome", TelNumberHome, true);
                        mySqlCommand.Parameters.Add("@AddressPostalAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressPostalAddress", AddressPostalAddress, true);
                        mySqlCommand.Parameters.Add("@AddressPostalCode", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressPostalCode", AddressPostalCode, true);
                        mySqlCommand.Parameters.Add("@ContactText1ID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(ContactText1ID);
                        mySqlCommand.Parameters.Add("@ContactText2ID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(ContactText2ID);
                        mySqlCommand.Parameters.Add("@EmailAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "EmailAddress", EmailAddress, true);
                        mySqlCommand.Parameters.Add("@ImageID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(Photo);
                        mySqlCommand.Parameters.Add("@ContactID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(ContactID);


                        var tempBirthDate = getBirthDate(BirthDate);
                        // An unknown birth date clears the stored one with a database null,
                        // whereas the insert path just leaves Birthdate unset.
                        if (tempBirthDate == System.Data.SqlTypes.SqlDateTime.MinValue.Value) {
                            mySqlCommand.Parameters.Add("@Birthdate", SqlDbType.DateTime).Value = DBNull.Value;
                        } else {
                            mySqlCommand.Parameters.Add("@Birthdate", SqlDbType.DateTime).Value = tempBirthDate;
                        }

                        mySqlCommand.Parameters.Add("@IDNo", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "IDNo", IDNo, true);
                        mySqlCommand.Parameters.Add("@PassportNo", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "PassportNo", PassportNo, true);
                        mySqlCommand.Parameters.Add("@ContactFlag", SqlDbType.TinyInt).Value = getContactFlag();
                        // A null ResidentialStatus is written as a database null rather than
                        // false.
                        mySqlCommand.Parameters.Add("@ResidentialStatus", System.Data.SqlDbType.Bit).Value = ResidentialStatus != null ? (object)ResidentialStatus : (object)DBNull.Value;
                        // Saved is true only if a row with this ContactID existed. newContactID
                        // then echoes the existing ID.
                        Saved = mySqlCommand.ExecuteNonQuery() > 0;
                        newContactID = ContactID;
                    }
                }

                if (Saved) {
                    // The reservation is updated only for the Arrived status. Any other requested
                    // status counts as success once the contact is saved.
                    if (ReservationStatusID == (Int32)Enums.ReservationStatus.Arrived) { //Check In

                        // The status value and ReservationID are integers formatted into the text.
                        // ReferalID is a parameter added to the SET list only when above -1, so -1
                        // leaves the stored referral untouched.
                        mySQL = "UPDATE SdReservations SET ReservationStatusID=" + ((Int32)Enums.ReservationStatus.Arrived).ToString();
                        if (ReferalID > -1) {
                            mySQL += ",ReferalID=@ReferalID";
                        }
                        mySQL += " WHERE ReservationID=" + ReservationID.ToString();

                        // The new-contact path never opened this connection, so it is opened here
                        // on demand.
                        if (SqlCn.State != System.Data.ConnectionState.Open) {
                            SqlCn.Open();
                        }

                        mySqlCommand = new SqlCommand(mySQL, SqlCn);
                        mySqlCommand.Parameters.Add("@ReferalID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(ReferalID);
                        // Saved becomes false if no reservation row matched.
                        Saved = mySqlCommand.ExecuteNonQuery() > 0;
                    } else {
                        Saved = true;
                    }
                }

                SqlCn.Close();
            } catch (Exception ex) {
                // The connection is closed before the error is logged under the CheckIn log type
                // and rethrown with the original as inner exception.
                SqlCn.Close();
                Utils.WriteLog("Error checking in Reservations for Check In App! " + ex?.ToString(), Utils.LogType.CheckIn);
                throw new Exception("Error while checking in !", ex);
            }

            // A failed save maps to -1 even if AddContactToReservation produced an ID.
            if (Saved == false) {
                return -1;
            } else {
                return newContactID;
            }
        }

        /// <summary>
        /// Renders one SelfServiceCheckIn PDF per contact ID from a single template object,
        /// refilling its variables for each contact. It returns true whenever no exception escapes,
        /// so an empty list produces no documents and still returns true.
        /// </summary>
        public static Boolean GenerateGuestDetailsDocument(Int32 pReservationID, List<Int32> pContactIDS) {

            // The template is loaded outside the try, so failures here are neither caught nor
            // logged by this method.
            SdhHTMLDoc SelfServiceCheckInTemplate = new SdhHTMLDoc(SdhHTMLDoc.GetHTMLDocID(Enums.HTMLDocType.SelfServiceCheckIn));

            try {

                String tmpCrsURL = SdlCache.ActiveVenue.CRSAddress;
                var tmpEnv = Enums.Environment.Debug;
                // The environment is chosen by substring of the venue's CRS address, checked in
                // this order: localhost, demo, debug, otherwise Live. The initial Debug value is
                // always overwritten. An address containing both localhost and demo resolves to
                // Local.
                if (tmpCrsURL.Contains("localhost")) {
                    tmpEnv = Enums.Environment.Local;
                } else if (tmpCrsURL.Contains("demo")) {
                    tmpEnv = Enums.Environment.Demo;
                } else if (tmpCrsURL.Contains("debug")) {
                    tmpEnv = Enums.Environment.Debug;
                } else
                    tmpEnv = Enums.Environment.Live;

                foreach (Int32 reg in pContactIDS) { // iterate through the contacts of the reservation

                    SelfServiceCheckInTemplate.AddVariables(-1, pReservationID, reg, -1, -1, -1, Enums.HTMLDocType.SelfServiceCheckIn, Enums.InvoiceType.Custom, false, false, tmpEnv);
                    SdhHTMLDoc.SaveToPDF(SelfServiceCheckInTemplate, reg, -1, pReservationID, true);
                }

            } catch (ApplicationException ae) {
                Utils.WriteLog(ae, Utils.LogType.PDFMaker);
                // Only ApplicationException is caught. It is logged under PDFMaker and rethrown as
                // a plain Exception that carries its message and its inner exception, not the
                // caught exception itself. Other exception types pass through unlogged.
                throw new Exception(ae.Message, ae.InnerException);
            }

            return true;

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Packs the marketing consents into a bit flag: email sets 1 and SMS sets 16. Both
        /// together give 17, and neither gives 0.
        /// </summary>
        private Byte getContactFlag() {

            Byte flagint = 0;

            if (this.MarketingByEmail)
                flagint += 1;


            if (this.MarketingBySMS)
                flagint += 16;

            return flagint;

        }

        /// <summary>
        /// Clamps any date at or below SqlDateTime.MinValue, the smallest SQL Server datetime, to
        /// exactly that value, so callers can test for it with equality. Later dates pass through
        /// unchanged.
        /// </summary>
        private DateTime getBirthDate(DateTime pDate) {
            if (pDate <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                return System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            else
                return pDate;
        }
        #endregion

        #region Search Methods

        /// <summary>
        /// Finds reservations to check in from one free-text term, matched against reservation or
        /// group ID, product name and web reservation number. The term must not be null, because
        /// ToString is called on it before the try.
        /// </summary>
        public static List<SdhReservation> Search(string pSearchString) {
            string sqlCmd;

            SqlDataReader rdr;
            SqlConnection SqlCn = Utils.newConnection();

            List<SdhReservation> foundReservations = new List<SdhReservation>();

            List<Int32> foundReservationIDS = new List<Int32>();

            Structs.ReservationCheckInOutSearchStruct mySearchStruct;

            mySearchStruct = new Structs.ReservationCheckInOutSearchStruct();
            Int32 folio = -1;
            // A numeric term is also tried as a reservation ID, and non-numeric text gives -1. The
            // same trimmed text serves as both product name and web reference, so "105" is checked
            // as ID 105, product "105" and web reference "105".
            mySearchStruct.FolioNumber = Int32.TryParse(pSearchString, out folio) ? folio : -1;
            mySearchStruct.RoomNumber = mySearchStruct.WebReference = pSearchString.ToString().Trim();

            try {
                sqlCmd = "SELECT  ReservationID FROM SdReservations";
                // Returns only active, non-no-show reservations whose status ID is at or below
                // Arrived's, so reservations already marked Arrived still match.
                sqlCmd += " WHERE (ReservationID=@ReservationID OR Group_ReservationID=@ReservationID OR ProductID = (SELECT ProductID FROM SdlProducts WHERE Name=@ProductID) OR WebResNumber=@WebResNumber) AND IsActive=@IsActive AND NoShow=@NoShow AND ReservationStatusID <= @StatusInHouse";

                // Unless the venue turns this off, results are limited to an arrival date equal to
                // today at midnight, since DATEADD/DATEDIFF strip the time from GETDATE().
                if (!SdlCache.ActiveVenue.IgnoreDatesOnCheckInAppSearch) {
                    sqlCmd += " AND DateArrival = (DATEADD(day, DATEDIFF(day, 0, GETDATE()), 0))";
                }

                SqlCn.Open();
                var dboCommand = new SqlCommand(sqlCmd, SqlCn);
                dboCommand.Parameters.Add("@ReservationID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mySearchStruct.FolioNumber);
                dboCommand.Parameters.Add("@ProductID", SqlDbType.VarChar).Value = mySearchStruct.RoomNumber;
                dboCommand.Parameters.Add("@WebResNumber", SqlDbType.VarChar).Value = mySearchStruct.WebReference;
                dboCommand.Parameters.Add("@IsActive", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(true);
                dboCommand.Parameters.Add("@NoShow", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(false);
                dboCommand.Parameters.Add("@StatusInHouse", SqlDbType.Int).Value = (Int32)Enums.ReservationStatus.Arrived;
                rdr = dboCommand.ExecuteReader();

                while (rdr.Read()) {
                    foundReservationIDS.Add(rdr.GetInt32(0));
                }

                // The connection is closed before each SdhReservation is constructed from its ID.
                SqlCn.Close();

                if (foundReservationIDS.Count > 0) {
                    SdhReservation resToAdd;
                    foreach (Int32 resID in foundReservationIDS) {
                        resToAdd = new SdhReservation(resID);
                        foundReservations.Add(resToAdd);
                    }
                }
            } catch (Exception ex) {
                SqlCn.Close();
                Utils.WriteLog("Error while Searching Reservations for Check In App ! \n" + ex?.ToString(), Utils.LogType.CheckIn);
                throw new Exception("Error while Searching Reservations for Check In App !", ex);
            }

            return foundReservations;
        }

        /// <summary>
        /// Lists reservations arriving on pDate that are active, not no-shows and have a status ID
        /// strictly below Arrived's. Unlike Search, it excludes guests already checked in. pDate is
        /// compared by equality, with no truncation of its time part.
        /// </summary>
        public static List<SdhReservation> GetArrivals(DateTime pDate) {

            String mySQL;

            List<SdhReservation> arrivals = new List<SdhReservation>();

            try {
                mySQL = "SELECT " +
                    "ReservationID " +
                    "FROM SdReservations " +
                    "WHERE DateArrival=@Date " +
                    "AND IsActive=@IsActive " +
                    "AND NoShow=@NoShow " +
                    "AND ReservationStatusID < @StatusInHouse";

                // The using blocks dispose the connection, command and reader on every path. Each
                // SdhReservation is built while the reader is still open.
                using (SqlConnection SqlCn = Utils.newConnection()) {
                    using (SqlCommand dboCommand = new SqlCommand(mySQL, SqlCn)) {
                        dboCommand.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate;
                        dboCommand.Parameters.Add("@IsActive", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(true);
                        dboCommand.Parameters.Add("@NoShow", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(false);
                        dboCommand.Parameters.Add("@StatusInHouse", SqlDbType.Int).Value = (Int32)Enums.ReservationStatus.Arrived;

                        SqlCn.Open();

                        using (SqlDataReader rdr = dboCommand.ExecuteReader()) {
                            if (rdr != null && rdr.HasRows) {
                                while (rdr.Read()) {
                                    arrivals.Add(new SdhReservation(rdr.GetInt32(0)));
                                }
                            }
                        }
                    }
                }


            } catch (Exception ex) {
                Utils.WriteLog("Error while Loading Arrival Reservations for Check In App ! \n" + ex?.ToString(), Utils.LogType.CheckIn);
                throw new Exception("Error while Loading Arrival Reservations for Check In App !", ex);
            }

            return arrivals;
        }

        /// <summary>
        /// Holds the venue's three consent texts. GetCheckInTextsJSON emits the same three values
        /// under keys named like these fields.
        /// </summary>
        public struct CheckInTextsStruct {
            public string IndemnityText;
            public string PersonalInfoAuthText;
            public string MarketingAuthText;
        }

        /// <summary>
        /// Serialises the active venue's three texts as one JSON object. A null text becomes a JSON
        /// null.
        /// </summary>
        public static string GetCheckInTextsJSON() {

            return JsonConvert.SerializeObject(new Dictionary<string, string>{
                { "IndemnityText", SdlCache.ActiveVenue.IndemnityText },
                { "PersonalInfoAuthText", SdlCache.ActiveVenue.PersonalInfoAuthText },
                { "MarketingAuthText", SdlCache.ActiveVenue.MarketingAuthText }
            });

        }

        /// <summary>
        /// Returns the same three texts as GetCheckInTextsJSON, but as a struct.
        /// </summary>
        public static CheckInTextsStruct GetCheckInTexts() {

            return new CheckInTextsStruct {
                IndemnityText = SdlCache.ActiveVenue.IndemnityText,
                PersonalInfoAuthText = SdlCache.ActiveVenue.PersonalInfoAuthText,
                MarketingAuthText = SdlCache.ActiveVenue.MarketingAuthText
            };

        }
        #endregion


    }

}
