/*
 * Supports self-service check-out. Save can update a guest's email in the shared contacts table
 * and then marks the reservation Departed with the guest's remarks. Search and GetDepartures find
 * reservations that are currently Arrived and due to leave. Save uses one connection for both
 * updates and opens it only when needed, reporting success only if each executed update changed a
 * row. Search requires a matching guest surname on the reservation as well as a reservation
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex {

    public class SdhReservationCheckOut {

        #region Public Properties
        public Boolean Saved { get; set; }
        public Int32 ContactID { get; set; }
        public String Remarks { get; set; }
        public String EmailAddress { get; set; }
        public Int32 ReservationID { get; set; }


        #endregion Public Properties

        #region Actions
        /// <summary>
        /// Returns Saved, which starts as true so that a check-out without an email update still
        /// proceeds. It ends false when the email update matches no row, when ReservationID is zero
        /// or less, or when no reservation row is updated. Exceptions are logged and rethrown
        /// wrapped.
        /// </summary>
        public Boolean Save() {

            Saved = true;

            String mySQL;
            SqlCommand mySqlCommand;
            SqlConnection SqlCn = Utils.newConnection();

            try {

                // The email is written only for a non-empty address and a positive ContactID other
                // than 1. For example, ContactID 1 goes straight to the status update.
                if (!String.IsNullOrEmpty(EmailAddress) && ContactID > 0 && ContactID != 1) {

                    mySQL = "UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET EmailAddress=@EmailAddress WHERE ContactID=@ContactID";
                    SqlCn.Open();
                    mySqlCommand = new SqlCommand(mySQL, SqlCn);
                    mySqlCommand.Parameters.Add("@EmailAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "EmailAddress", EmailAddress, true);
                    mySqlCommand.Parameters.Add("@ContactID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(ContactID);
                    Saved = mySqlCommand.ExecuteNonQuery() > 0;
                }

                if (Saved) {
                    // A ReservationID of zero or less fails the save even if the email was
                    // updated.
                    if (ReservationID > 0) { //Check Out

                        mySQL = "UPDATE SdReservations SET ReservationStatusID = @ReservationStatusID ,Remarks=@Remarks WHERE ReservationID=@ReservationID";

                        // Opened here when the email step was skipped and left the connection
                        // closed.
                        if (SqlCn.State != System.Data.ConnectionState.Open) {
                            SqlCn.Open();
                        }

                        mySqlCommand = new SqlCommand(mySQL, SqlCn);
                        // Remarks is passed as-is; a null value is sent as a database null.
                        mySqlCommand.Parameters.Add("@Remarks", SqlDbType.VarChar).Value = (object)Remarks ?? DBNull.Value;
                        mySqlCommand.Parameters.Add("@ReservationID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(ReservationID);
                        // Sets the status to Departed and overwrites Remarks, so a null Remarks
                        // clears any stored remarks.
                        mySqlCommand.Parameters.Add("@ReservationStatusID", SqlDbType.Int).Value = (Int32)Enums.ReservationStatus.Departed;

                        Saved = mySqlCommand.ExecuteNonQuery() > 0;

                    } else {

                        Saved = false;


                    }
                }

                SqlCn.Close();

            } catch (Exception ex) {
                // The connection is closed before the error is logged under the CheckIn log type
                // and rethrown with the original as inner exception.
                SqlCn.Close();
                Utils.WriteLog(ex, Utils.LogType.CheckIn);
                throw new Exception("Error while checking out !", ex);
            }

            return Saved;
        }

        #endregion

        #region Search Methods


        /// <summary>
        /// Finds reservations to check out from one reference term plus the guest's last name. Both
        /// strings are trimmed and must not be null, because ToString is called on them before the
        /// try.
        /// </summary>
        public static List<SdhReservation> Search(String pSearchString, string pLastName) {
            string sqlCmd;

            SqlDataReader rdr;
            SqlConnection SqlCn = Utils.newConnection();

            List<SdhReservation> foundReservations = new List<SdhReservation>();

            List<Int32> foundReservationIDS = new List<Int32>();

            Structs.ReservationCheckInOutSearchStruct mySearchStruct;

            mySearchStruct = new Structs.ReservationCheckInOutSearchStruct();
            int folio = -1;
            // When numeric, the term is also tried as a reservation ID, otherwise -1 is used. It
            // also serves as product name and web reference, as in the check-in search.
            mySearchStruct.FolioNumber = Int32.TryParse(pSearchString, out folio) ? folio : -1;
            mySearchStruct.RoomNumber = pSearchString.ToString().Trim();
            mySearchStruct.WebReference = pSearchString.ToString().Trim();
            mySearchStruct.GuestLastName = pLastName.ToString().Trim();
            try {
                sqlCmd = "SELECT  ReservationID FROM SdReservations";
                // Matches only active, non-no-show reservations whose status equals Arrived and
                // whose departure date is today or earlier. It also requires a contact linked
                // through SxReservationContacts whose Lastname equals the given name under the
                // database's comparison rules. The shared contacts table name is concatenated in.
                sqlCmd += " WHERE (ReservationID=@ReservationID OR Group_ReservationID=@ReservationID OR ProductID = (SELECT ProductID FROM SdlProducts WHERE Name=@ProductID) OR WebResNumber=@WebResNumber) AND IsActive=@IsActive AND NoShow=@NoShow AND ReservationStatusID = @ReservationStatusID AND DateDepart <= (DATEADD(day, DATEDIFF(day, 0, GETDATE()), 0)) AND SdReservations.ReservationID IN (SELECT DISTINCT(ResCont.ReservationID) FROM SxReservationContacts AS ResCont INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " AS Contacts ON Contacts.ContactID = ResCont.ContactID WHERE ResCont.ReservationID=SdReservations.ReservationID AND Contacts.Lastname = @GuestLastName)";
                SqlCn.Open();

                var dboCommand = new SqlCommand(sqlCmd, SqlCn);
                dboCommand.Parameters.Add("@ReservationID", SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(mySearchStruct.FolioNumber);
                dboCommand.Parameters.Add("@ProductID", SqlDbType.VarChar).Value = mySearchStruct.RoomNumber;
                dboCommand.Parameters.Add("@WebResNumber", SqlDbType.VarChar).Value = mySearchStruct.WebReference;
                dboCommand.Parameters.Add("@GuestLastName", SqlDbType.VarChar).Value = mySearchStruct.GuestLastName;
                dboCommand.Parameters.Add("@IsActive", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(true);
                dboCommand.Parameters.Add("@NoShow", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(false);
                dboCommand.Parameters.Add("@ReservationStatusID", SqlDbType.Int).Value = (Int32)Enums.ReservationStatus.Arrived;
                rdr = dboCommand.ExecuteReader();

                while (rdr.Read()) {
                    foundReservationIDS.Add(rdr.GetInt32(0));
                }

                // The connection is closed before each SdhReservation is loaded from its ID.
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
                Utils.WriteLog("Error while Searching Reservations for Check Out App ! \n" + ex?.ToString(), Utils.LogType.CheckIn);
                throw new Exception("Error while Searching Reservations for Check Out App !", ex);
            }

            return foundReservations;
        }

        /// <summary>
        /// Lists reservations departing on pDate, compared by equality, that are active, not
        /// no-shows and still Arrived. Each must also have at least one linked contact row that
        /// joins to the shared contacts table.
        /// </summary>
        public static List<SdhReservation> GetDepartures(DateTime pDate) {

            String mySQL;

            List<SdhReservation> departures = new List<SdhReservation>();

            try {
                mySQL =
            "SELECT  ReservationID FROM SdReservations  WHERE DateDepart=@Date " +
                   " AND IsActive=@IsActive AND NoShow=@NoShow AND ReservationStatusID = @ReservationStatusID " +
                  " AND SdReservations.ReservationID IN " +
                  " (SELECT DISTINCT(ResCont.ReservationID) FROM SxReservationContacts AS ResCont INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " AS Contacts ON Contacts.ContactID = ResCont.ContactID WHERE ResCont.ReservationID=SdReservations.ReservationID)";

                // The using blocks dispose the connection, command and reader on every path.
                // Reservations are loaded while the reader is still open.
                using (SqlConnection SqlCn = Utils.newConnection()) {
                    using (SqlCommand dboCommand = new SqlCommand(mySQL, SqlCn)) {

                        dboCommand.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate;
                        dboCommand.Parameters.Add("@IsActive", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(true);
                        dboCommand.Parameters.Add("@NoShow", SqlDbType.VarChar).Value = SBase.Utils.SQLBoolean(false);
                        dboCommand.Parameters.Add("@ReservationStatusID", SqlDbType.Int).Value = (Int32)Enums.ReservationStatus.Arrived;

                        SqlCn.Open();

                        using (SqlDataReader rdr = dboCommand.ExecuteReader()) {
                            if (rdr != null && rdr.HasRows) {
                                while (rdr.Read()) {
                                    departures.Add(new SdhReservation(rdr.GetInt32(0)));
                                }
                            }
                        }
                    }
                }


            } catch (Exception ex) {
                // Errors are logged under the CheckIn log type, like the other check-out methods,
                // and rethrown wrapped with the original as inner exception.
                Utils.WriteLog("Error while Loading Departure Reservations for Check Out App ! \n" + ex?.ToString(), Utils.LogType.CheckIn);
                throw new Exception("Error while Loading Departure Reservations for Check Out App !", ex);
            }

            return departures;
        }
        #endregion
    }
}
