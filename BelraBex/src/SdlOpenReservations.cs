/*
 * Tracks which user has a reservation or group reservation open by keeping rows in the
 * SsOpenReservations table, each row tying a reservation and its group folio to one user.
 * ReservationExist removes and re-inserts a row for the active user, GetUserID and
 * MayRightClickOnOpenRes read who holds a reservation, and the Remove methods delete rows for one
 * reservation and user, for one user, or for everyone. Each database method gets a fresh
 * connection from Utils.newConnection, builds its SQL by string concatenation, and closes the
 * connection before returning or before rethrowing a failure wrapped in a new Exception. The
 * methods share no fields; their only shared state is the table itself.
 */
using System;
using System.Data.SqlClient;
using SBase;



//as these methods are required to run very quickly, I added new class
//to reduce parameter passing and time, as we need to carry out several
//open connections in quick succession


namespace BelraBex
{


    public class SdlOpenReservations
    {




        /// <summary>
        /// Returns false for a null reservation or a non-positive ID. When pUserID &gt; 0 and
        /// pResetToActive is set, it deletes the row held by pUserID and inserts one for
        /// pActiveUserID. When pUserID &lt;= 0, it inserts directly. A successful insert of one row
        /// returns false. Example: pUserID 5 with pResetToActive false touches nothing and returns
        /// true.
        /// </summary>
        public static bool ReservationExist(SdhReservation pRes, int pUserID, bool pResetToActive,int pActiveUserID)
        {

            //if reservation exists, find out if it is actually open at that reservation
            if(pRes==null)
            {

                return false;
            }

            if (pRes.ReservationID <= 0)
            {
                       return false;
            }

            int ResId = pRes.ReservationID;

           
            if (pUserID > 0)
            {
                  if (pResetToActive==true )
                    {

                    //try to remove if not equal to current user id
                    RemoveReservation(ResId, pUserID);
                    //try to add it back
                    if (addReservation(pRes, pActiveUserID))
                    {
                        return false;
                    }

                    } //if resetToactive true

    

            } else {
                if (addReservation(pRes, pActiveUserID)) {
                    return false;
                     }
            }


            // Reached when no insert reported exactly one row, or when no reset was requested, so
            // the result depends only on whether a holder was given.
            return (pUserID > 0);


        }


        public static int GetUserID(int pResID, int pGroupResID, int pActiveUserID) {



            int result = -1;

            string s;
            SqlDataReader reader;

            SqlConnection conn = Utils.newConnection();
			try
			{
                

                s = "SELECT UserID FROM SsOpenReservations";

                // A positive group ID takes precedence, so pResID is ignored whenever pGroupResID
                // > 0.
                if (pGroupResID > 0)
                {
                    // Rows of the active user are excluded, so any ID returned belongs to a
                    // different user.
                    s = s + " WHERE UserID!=" + pActiveUserID.ToString()+" AND Group_ReservationID=" + pGroupResID.ToString();
                } else {

                    s = s + " WHERE UserID!=" + pActiveUserID.ToString() + " AND ReservationID=" + pResID.ToString();

                }


                conn.Open();

                
                var command = new SqlCommand(s, conn);
                reader = command.ExecuteReader();


                while (reader.Read())
                {
                    // Each row overwrites result, so with several holders the last row read wins;
                    // result stays -1 when nothing matches.
                    result = Utils.SQLGetId(reader, 0);
                }

                reader.Close();
                conn.Close();
            }
			catch (Exception e)
			{
				
                conn.Close();
				throw new Exception("Could not load user details", e);
			}


            //this shows who has current reserv opened
            return result;






        }


        /// <summary>
        /// Unlike GetUserID, the active user is not excluded, so a reservation the caller has open
        /// also blocks the right click.
        /// </summary>
        public static bool MayRightClickOnOpenRes(int pResID, int pGroupResID)
        {



            int result = -1;

            string s;
            SqlDataReader reader;

            SqlConnection conn = Utils.newConnection();
            try
            {


                s = "SELECT UserID FROM SsOpenReservations";

                if (pGroupResID > 0)
                {
                    s = s + " WHERE Group_ReservationID=" + pGroupResID.ToString();
                }
                else
                {

                    s = s + " WHERE ReservationID=" + pResID.ToString();

                }


                conn.Open();


                var command = new SqlCommand(s, conn);
                reader = command.ExecuteReader();


                while (reader.Read())
                {
                    result = Utils.SQLGetId(reader, 0);
                }

                reader.Close();
                conn.Close();
            }
            catch (Exception e)
            {

                conn.Close();
                throw new Exception("Could not load user details", e);
            }


            //result==-1 = not in open res table
            //result==> 0 is in open res table
            return (result < 0);






        }







        /// <summary>
        /// Returns true only when the INSERT reports exactly one affected row. The row key comes
        /// from SdlSequence.GetNextValue rather than from the database.
        /// </summary>
        private static bool addReservation(SdhReservation pRes,int pActiveUserID)
        {
            bool result = false;

            SqlConnection conn = Utils.newConnection();

            // The connection object already exists here but has not been opened, so returning
            // early needs no Close.
            if (pRes == null) {
                return false;
            }

            try
            {

                string s = "INSERT INTO SsOpenReservations (OpenReservationID,ReservationID,Group_ReservationID,UserID) VALUES (";

                s = s + SdlSequence.GetNextValue("SsOpenReservations").ToString()+ ",";
                s = s + Utils.SQLSetIdStr(pRes.ReservationID)+ ",";
                s = s + Utils.SQLSetIdStr(pRes.GroupReservationFolio)+ ",";
                s = s + Utils.SQLSetIdStr(pActiveUserID) + ")";


                conn.Open();
                var command = new SqlCommand(s, conn);
                result = (command.ExecuteNonQuery() == 1);
                conn.Close();

            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception("Could not add user reservations", e);
            }

            return result;
        }



        /// <summary>
        /// Matches on ReservationID only, not on the group folio. Non-positive IDs are ignored
        /// without touching the database.
        /// </summary>
        public static void RemoveReservation(int pResID, int pUserID)
        {

            SqlConnection conn = Utils.newConnection();
            string s;

            if (pResID <= 0)
            {
                return;
            }

            try
            {
                // TOP(1) deletes at most one matching row, so duplicate rows for the same
                // reservation and user need repeated calls.
                s = "DELETE TOP(1) FROM SsOpenReservations WHERE ReservationID=" + pResID.ToString() + " AND UserID="+pUserID.ToString();

                conn.Open();
                var command = new SqlCommand(s, conn);
                command.ExecuteNonQuery();
                conn.Close();



            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception("Could not remove reservation", e);
            }

        }




        /// <summary>
        /// Deletes every row for the user regardless of reservation, in a single statement.
        /// </summary>
        public static void RemoveUserReservations(int pActiveUserID) {



            SqlConnection conn = Utils.newConnection();

            try
            {
                string s = "DELETE FROM SsOpenReservations WHERE UserID=" + pActiveUserID.ToString();

                conn.Open();
                var command = new SqlCommand(s, conn);
                command.ExecuteNonQuery();
                conn.Close();



            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception("Could not remove user reservations", e);
            }




        }








        public static void RemoveAllReservations()
        {
            //this method is to be called if SS+ crashes, and needs to remove
            //any resv that may have remained locked


            SqlConnection conn = Utils.newConnection();

            try
            {
                // No WHERE clause, so rows held by every user are removed, including those of
                // sessions still running.
                string s = "DELETE FROM SsOpenReservations";

                conn.Open();
                var command = new SqlCommand(s, conn);
                command.ExecuteNonQuery();
                conn.Close();



            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception("Could not remove reservations", e);
            }




        }

    }

}
