/*
 * Reads and updates reservations and their transactions in SQL Server. It looks up deposit
 * percentages, detects room-type changes, updates the restored and long-stay flags, moves a
 * reservation to another room or dates, changes its status, finds who pays, and loads blocked
 * rooms. MoveReservationTo is the central path: it checks locks, status, overbooking and the
 * target rate, then either reverses and recharges accommodation, shifts the existing charges to
 * the new room and dates, or falls back to ChangeRoomCharges, before saving the reservation and
 * writing an activity-log entry. ChangeReservationStatus follows a similar pattern: it checks
 * deposit, occupancy, contact fields and balance, saves, and then updates product check-in or
 * check-out statuses and, optionally, the whole group. Most database helpers open their own
 * connection for each call, and several wrap failures in a new Exception that keeps the original
 * as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

using System.Windows.Forms;
using SBase;
using System.Runtime.InteropServices;


namespace BelraBex
{
    #region Reservations Classes
    public partial class SdhReservation
    {
        /// <summary>
        /// Get the deposit percentage on a reservation
        /// </summary>
        /// <param name="pRes">The reservaion</param>
        /// <returns>The percentage</returns>
        public static float GetDepositPerc(SdhReservation pRes)
        {
            // Every branch below assigns this value, so the initial zero is only a placeholder.
            float depPerc = 0;

            // A linked account, meaning an ID above zero, takes precedence: its own deposit
            // percentage is used and the venue settings are ignored.
            if (pRes.OtherAccID > 0)
            {
                depPerc = SdlAccount.getDepositPercentage(pRes.OtherAccID);
            }
            else
            {
                // Without an account, conference reservations use the venue's conference
                // percentage and all other reservations use the venue's standard percentage.
                if (pRes.IsConference)
                {
                    depPerc = SdlCache.ActiveVenue.ConfDepositPercentage;
                }
                else
                {
                    depPerc = SdlCache.ActiveVenue.DepositPercentage;
                }
            }

            return depPerc;
        }



        /// <summary>
        /// See if a reservation changed room types
        /// </summary>
        /// <param name="pResID">The reservation ID</param>
        /// <param name="pProductID">The product ID</param>
        /// <returns>True/False</returns>
        public static bool OtherRoomChange(
            int pResID,
            int pProductID)
        {
            bool changed = false;

            // Counts non-cancelled accommodation-type transactions whose product differs from
            // pProductID, on this reservation or transferred from it. For example, a reservation
            // in product 12 that still has a nightly charge posted on product 7 matches one row,
            // so the method reports a change.
            string wherestr =
                " INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID "
                + "INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID "
                + "WHERE SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString()
                + " AND SdTransactions.ProductID<>" + pProductID.ToString()
                + " AND (SdTransactions.ReservationID=" + pResID.ToString()
                + " OR TransferedFrom_ReservationID=" + pResID.ToString()
                + ") AND SdTransactions.Cancel_TransactionID IS NULL";

            // A single matching row is enough to report that accommodation was charged on a
            // product other than the given one.
            if (SBase.Utils.CountRows("SdTransactions", wherestr) > 0)
            {
                changed = true;
            }

            return changed;
        }



        /// <summary>
        /// Update the RestoredID of a reservation
        /// </summary>
        /// <param name="pResID">The reservation ID</param>
        /// <param name="pRestoredID">The restored reservation ID</param>
        public static void UpdateRestoredID(
            int pResID,
            int pRestoredID)
        {
            // A new connection is made per call; it is closed on both the success and the failure
            // path.
            SqlConnection myConn = SBase.Utils.newConnection();

            try
            {
                // Writes pRestoredID onto reservation pResID. Neither ID is checked, so an unknown
                // pResID simply updates no rows and no error is raised.
                SqlCommand myCmd = new SqlCommand(
                    "UPDATE SdReservations SET "
                    + "Restored_ReservationID=" + pRestoredID.ToString()
                    + " WHERE ReservationID=" + pResID.ToString(),
                    myConn);

                myConn.Open();
                myCmd.ExecuteNonQuery();
                myConn.Close();
            }
            catch (Exception exc)
            {
                // The connection is closed before rethrowing, and the original exception is kept
                // as the inner exception of the new one.
                myConn.Close();
                throw new Exception("Could not change the reservationID", exc);
            }
        }



        /// <summary>
        /// Change the ForceLongStayRule, for an entire group
        /// or a single reservation
        /// </summary>
        /// <param name="pForceLongStayRule">ForceLongStayRule</param>
        /// <param name="pID">ID of either group or reservation</param>
        /// <param name="pIsGroup">True if pID is pointing to a group</param>
        /// <returns>True/Fasle</returns>
        public static bool UpdateForceLongStayRule(
            bool pForceLongStayRule,
            int pID,
            bool pIsGroup)
        {
            // Stays false when the update touches no rows, for example an unknown ID or a group
            // whose reservations are all inactive.
            bool res = false;

            SqlConnection myConn = SBase.Utils.newConnection();

            string run = "";

            try
            {
                run = "UPDATE SdReservations SET "
                    + "ForceLongStayRule=" + SBase.Utils.SQLBoolean(pForceLongStayRule);

                // With pIsGroup, the ID is matched against the group column, so every active
                // member of that group gets the flag; otherwise only the single reservation is
                // updated.
                if (pIsGroup)
                {
                    run = run + " WHERE Group_ReservationID=" + pID.ToString();
                }
                else
                {
                    run = run + " WHERE ReservationID=" + pID.ToString();
                }

                // Inactive reservations keep their old value in both cases, because this condition
                // is appended after either WHERE clause.
                run = run + " AND Isactive=" + SBase.Utils.SQLBoolean(true);

                SqlCommand myCmd = new SqlCommand(run, myConn);
                myConn.Open();
                // True when at least one row changed; for a group with three active reservations
                // the count is 3 and the result is true.
                res = (myCmd.ExecuteNonQuery() > 0) ? true : false;
                myConn.Close();
            }
            catch (Exception exc)
            {
                myConn.Close();
                throw new Exception("Could not update group ForceLongStayRule", exc);
            }

            return res;
        }


        /// <summary>
        /// Legacy code - Please use the new MoveReservation.
        /// Move reservation to another room
        /// </summary>
        /// <param name="moveRes">The reservation to be moved</param>
        /// <param name="prodID">The room where the reservation will go to</param>
        /// <param name="doRates">Apply rates (true/false)</param>
        /// <param name="pMessage">The error message, if any</param>
        /// <returns>True/False</returns>
        public static bool MoveReservationTo(
            ref SdhReservation moveRes,
            int prodID,
            bool doRates,
            out string pMessage,
            out string pMessageHeader,
            bool pApplyTargetRate,
            int pActiveUserID)
        {
            // Just pass that argument allongside of a null out string holder
            pMessage = "";
            pMessageHeader = "";
            // Delegates using the reservation's current arrival and departure, so only the room
            // changes; the long-stay opt-out is passed as false.
            return MoveReservationTo(ref moveRes, moveRes.DateArrival, moveRes.DateDeparture, prodID, doRates, out pMessage, out pMessageHeader, pApplyTargetRate, pActiveUserID, false);
        }

        /// <summary>
        /// Adapter for callers that hold a request struct: it builds the reservation from its ID,
        /// runs the full move, and copies the out texts into a ResponseStruct.
        /// </summary>
        public static Structs.ResponseStruct MoveReservationTo(Structs.MoveReservationStruct pMoveResDetails, int pActiveUserID)
        {
            // The defaults describe a failure, so both early returns below report a failed move
            // with these texts and Result false.
            Structs.ResponseStruct moveResStruct = new Structs.ResponseStruct();
            moveResStruct.MessageText = "Failed to move reservation";
            moveResStruct.CaptionText = "Move Failed";
            moveResStruct.Result = false;
            string Message;
            string Header = string.Empty;
            if(pMoveResDetails.ReservationID <= 0)
            {                
                return moveResStruct;
            }

            // The move runs on a reservation object built from the ID alone, not on any object the
            // caller already holds.
            SdhReservation moveRes = new SdhReservation(pMoveResDetails.ReservationID);
            if (moveRes == null || moveRes.ReservationID <= 0)
            {                
                return moveResStruct;
            }
            // Caption and message are copied whatever the result, so on success they carry
            // whatever the move left in them.
            moveResStruct.Result = SdhReservation.MoveReservationTo(
                ref moveRes,
                pMoveResDetails.DateArrival,
                pMoveResDetails.DateDeparture,
                pMoveResDetails.ProductID,
                pMoveResDetails.ApplyTargetRate,
                out Message,
                out Header,
                pMoveResDetails.ApplyTargetRate,
                pActiveUserID,
                pMoveResDetails.NoLongStay
                );
            moveResStruct.CaptionText = Header;
            moveResStruct.MessageText = Message;
            return moveResStruct;
        }
        /// <summary>
        /// Move reservation to another room
        /// </summary>
        /// <param name="moveRes">The reservation to be moved</param>
        /// <param name="prodID">The room where the reservation will go to</param>
        /// <param name="doRates">Apply rates (true/false)</param>
        /// <param name="pMessage">The error message, if any</param>
        /// <returns>True/False</returns>
        public static bool MoveReservationTo(
            ref SdhReservation moveRes,
            DateTime pArrivalDate,
            DateTime pDepartDate,
            int prodID,
            bool doRates,
            out string pMessage,
            out string pMessageHeader,
            bool pApplyTargetRate,
            int pActiveUserID,
            bool pNoLongStay = false)
        {
            // Both outputs start empty, so every early return without its own text gives the
            // caller empty strings alongside false.
            pMessage = "";
            pMessageHeader = "";

            bool datesChanged = false;
            bool moveError = false;

            if (moveRes == null)
            {
                return false;
            }

            // If room locked from move
            if (IsRoomsLocked(moveRes.ConfResID))
            {
                // Locked conference rooms block any move of their reservations, and this check
                // runs before all others.
                pMessage = SBase.SdlResources.getValue("strResLockConf");
                pMessageHeader = Constant.DefaultLordaliaName;
                return false;
            }

            // A reservation flagged NoMove is refused with a fixed English message rather than a
            // resource text.
            if (moveRes.NoMove)
            {
                pMessageHeader = SdlResources.GetStringValue("strMoveBooking");
                pMessage = "This reservation is not allowed to move.";
                return false;
            }

            // Reservations that are already checked out or marked no-show cannot be moved.
            if (moveRes.ReservationStatusID == (int)Enums.ReservationStatus.CheckedOut
                || moveRes.ReservationStatusID == (int)Enums.ReservationStatus.NoShow)
            {
                pMessageHeader = SdlResources.GetStringValue("strMoveBooking");
                pMessage = "You may not move a reservation with this status.";
                return false;
            }

            // The source product is needed for the product-type comparison and the audit text. A
            // missing source, a source without a type, or a non-positive target ID returns false
            // with empty messages.
            SdhProduct fromProd = SdhProducts.GetProduct(moveRes.ProductID);
            if (fromProd == null || fromProd.ProductTypeID <= 0 || prodID <= 0)
            {
                return false;
            }

            // An in-house guest cannot be moved into a product that already has another in-house
            // reservation; the reservation's own ID is excluded from the count.
            if (moveRes.ReservationStatusID == (int)Enums.ReservationStatus.InHouse
                && SdlCache.ActiveVenue.CountReservationStatusOnProduct(prodID, (int)Enums.ReservationStatus.InHouse, moveRes.ReservationID) > 0)
            {
                pMessageHeader = SdlResources.GetStringValue("strMoveBooking");
                pMessage = SdlResources.GetStringValue("strErrInHouseRes");
                return false;
            }

            if (moveRes.NoMove && moveRes.NoShow)
            {
                pMessageHeader = SdlResources.GetStringValue("strMoveBooking");
                pMessage = SdlResources.GetStringValue("strResLocked");
                return false;
            }

            // Any difference in arrival or departure counts as a date change. It needs the
            // conference dates to be unlocked, and once allowed it drives the re-rating and audit
            // steps below.
            if (pArrivalDate != moveRes.DateArrival
                || pDepartDate != moveRes.DateDeparture)
            {
                if (IsDatesLockedFromConferences(moveRes.ConfResID))
                {
                    pMessage = SBase.SdlResources.getValue("strDatesLocked");
                    pMessageHeader = Constant.DefaultLordaliaName;
                    return false;
                }
                else
                {
                    datesChanged = true;
                }
            }

            // Check for overbooking
            if (SdlCache.ActiveVenue.CountReservationsOnProduct(pArrivalDate, pDepartDate, "", "", prodID, moveRes.ReservationID) > 0)
            {
                // Any other reservation on the target product overlapping the requested dates
                // counts as overbooking; the moving reservation itself is excluded from the count.
                pMessageHeader = SdlResources.GetStringValue("strMoveBooking");
                pMessage = SdlResources.GetStringValue("strErrRoomRes");
                return false;
            }

            // isowner is true only when the target product exists, is active, is not hidden and
            // has a different product type from the source, i.e. a real room-type change.
            SdhProduct pToProduct = SdhProducts.GetProduct(prodID);
            bool isowner = (pToProduct != null && pToProduct.IsActive && !pToProduct.IsHidden && pToProduct.ProductTypeID != fromProd.ProductTypeID);

            // Check that the rate exists for the target room
            if (!SdhMonthRates.productExist(prodID, moveRes.RateNameID, out pMessage))
            {
                // The reservation's rate name must be defined for the target product. On failure,
                // productExist's own message is replaced by the resource text.
                pMessageHeader = SdlResources.GetStringValue("strMoveBooking");
                pMessage = SdlResources.GetStringValue("strErrRateNotValid");
                return false;
            }

            // Set once the rate path has saved and logged, so the final log entry further down is
            // not written a second time.
            bool auditHappened = false;

            // Built before the product is changed, so it still names the source room first.
            string auditMessage = "User moved reservation from " + fromProd.Name + " - " + fromProd.Description + " to " + pToProduct.Name + " - " + pToProduct.Description;

            // Apply Rates
            if (doRates)
            {
                // Rates are reworked only when dates change or the reservation already has
                // accommodation charges on a product other than the target. Otherwise none of this
                // block runs, and only the product and dates are saved below.
                if (datesChanged || OtherRoomChange(moveRes.ReservationID, prodID))
                {
                    // Check if invoice has been done
                    if (!datesChanged
                        && SdhInvoice.IsResTransInvoiced(moveRes.ReservationID, moveRes.GroupReservationFolio, moveRes.ConfResID))
                    {
                        // An invoiced reservation whose dates stay the same is not re-rated;
                        // moveError routes it to ChangeRoomCharges, which moves its existing
                        // charges to the new room.
                        moveError = true;
                    }
                    else if (isowner || datesChanged)
                    {
                        // A same-type move without a date change, or a type change without a date
                        // change where pApplyTargetRate is false, also ends in moveError and
                        // therefore in ChangeRoomCharges.
                        if (pApplyTargetRate || datesChanged)
                        {
                            DateTime oldArrivalDate = moveRes.DateArrival; // When we change the rate we have to know when the old arrival date was
                            List<string> messages;
                            bool success;
                            if (pApplyTargetRate)
                            {
                                // With the target rate, the existing accommodation charges are
                                // reversed first; new charges at the target product are raised
                                // further down, after the reservation has been saved.
                                success = SdhTransaction.ReverseAccom(moveRes, out messages, "Moved Reservation", pActiveUserID, SdhTransaction.GetSingleResTrans(moveRes.ReservationID));
                            }
                            else
                            {
                                // Without the target rate, each existing product charge keeps its
                                // amount but is shifted by the arrival offset and reassigned to
                                // the target room. For example, moving arrival from the 10th to
                                // the 12th shifts a charge dated the 11th to the 13th.
                                List<SdhTransaction> trans = SdhTransaction.GetSingleResTrans(moveRes.ReservationID);

                                for (int i = 0; i < trans.Count; i++)
                                {
                                    // Only rows with a product are shifted and reassigned; rows
                                    // without a product are left as they are.
                                    if (trans[i].ProductID > 0)
                                    {
                                        trans[i].DateEffective = trans[i].DateEffective.AddDays((pArrivalDate - oldArrivalDate).Days);
                                        trans[i].ProductID = prodID;
                                        trans[i].Comments = pToProduct.Description;
                                        trans[i].EditTransaction("Moved Reservation", pActiveUserID);
                                    }
                                }

                                // Check if guest wants to stay longer
                                if ((pDepartDate - pArrivalDate).Days > (moveRes.DateDeparture - moveRes.DateArrival).Days)
                                {
                                    // For a longer stay the reservation takes the new dates first,
                                    // so ChargeReservation covers the whole new range. For
                                    // example, 3 nights growing to 5 produces charges for 5 dates.
                                    if (datesChanged)
                                    {
                                        moveRes.DateArrival = pArrivalDate;
                                        moveRes.DateDeparture = pDepartDate;
                                    }

                                    SdhTransactionGenerate transGen = new SdhTransactionGenerate();
                                    List<SdhTransaction> rateTrans =
                                        transGen.ChargeReservation(
                                        moveRes, false,
                                        moveRes.RateNameID, pActiveUserID, true, pNoLongStay);

                                    // Each generated charge is saved only if no shifted charge on
                                    // the target product has the same effective date, so nights
                                    // already carried over are not charged twice.
                                    if (!SdlCache.ListIsNullOrEmpty<SdhTransaction>(rateTrans))
                                    {
                                        for (int i = 0; i < rateTrans.Count; i++)
                                        {
                                            if (!trans.Any(T => T.ProductID == prodID
                                                && T.DateEffective == rateTrans[i].DateEffective))
                                            {
                                                rateTrans[i].ProductID = prodID;
                                                rateTrans[i].Comments = pToProduct.Description;
                                                rateTrans[i].SaveResTran(pActiveUserID, true);
                                            }
                                        }
                                    }
                                }

                                // Reloaded so that CheckTransactionDates sees both the shifted
                                // rows and the newly saved ones; its result decides whether the
                                // reservation is saved in this branch.
                                trans = SdhTransaction.GetSingleResTrans(moveRes.ReservationID);

                                success = SdhTransaction.CheckTransactionDates(
                                    moveRes.ReservationID, moveRes.Is24Hours, moveRes.IsConfRoom, moveRes.IsConference,
                                    pArrivalDate, pDepartDate, trans, out messages, pActiveUserID, oldArrivalDate);
                            }

                            // If reversal or the date check failed, nothing is saved here and
                            // moveError stays false, so control falls through to the final save
                            // with the new product.
                            if (success)
                            {
                                if (datesChanged)
                                {
                                    // Applied again because the stay-longer branch only sets the
                                    // dates when it runs.
                                    moveRes.DateArrival = pArrivalDate;
                                    moveRes.DateDeparture = pDepartDate;
                                }

                                // Built after the dates were applied, so both dates in the text
                                // are the new values.
                                string moveAuditMessage = "User moved reservation from " + fromProd.Name + " - " + fromProd.Description + " to " + pToProduct.Name + " - " + pToProduct.Description
                                    + " and changed arrival date to: " + moveRes.DateArrival.ToString("dd/MM/yyyy")
                                    + " and departure date to: " + moveRes.DateDeparture.ToString("dd/MM/yyyy");

                                // Saved before charging, so the group or single charging below
                                // works on the reservation's new product and dates.
                                moveRes.ProductID = prodID;
                                if (moveRes.Save(pActiveUserID))
                                {
                                    SdlActivityLog.AddActivity(
                                            moveAuditMessage,
                                            Enums.ActivityCategory.Reservation,
                                            moveRes.ReservationID,
                                            pActiveUserID);

                                    auditHappened = true;

                                    // The reservation was then saved and
                                    // the room changes was confirmed
                                    // below may now charge the rates on the
                                    // new dates
                                    if (pApplyTargetRate) // Charge rates with the new product
                                    {
                                        // Group and conference members are charged through the
                                        // group folio, with the old arrival passed along; single
                                        // reservations are charged directly and their dates then
                                        // checked.
                                        List<SdhTransaction> chargedTransaction = null;

                                        SdhTransactionGenerate transGen = new SdhTransactionGenerate();                                       
                                        if (moveRes.GroupReservationFolio > 0 || moveRes.ConfResID > 0)
                                        {
                                            transGen.ChargeGroupReservations(
                                               moveRes.GroupReservationFolio,
                                               moveRes.ChargeMaster,
                                               pActiveUserID,
                                               oldArrivalDate);

                                            // Only this reservation's transactions within the
                                            // group set are checked for missing rates.
                                            chargedTransaction = SdhTransaction.GetResGroupTrans(moveRes.ReservationID, false);
                                        }
                                        else
                                        {
                                            // Charges at the target product's rates; the returned
                                            // list is the set examined for zero amounts.
                                            List<SdhTransaction> res = transGen.ChargeReservation(
                                                moveRes, true,
                                                moveRes.RateNameID,
                                                pActiveUserID, true, pNoLongStay);

                                            chargedTransaction = res;

                                            List<SdhTransaction> trans1 = SdhTransaction.GetSingleResTrans(moveRes.ReservationID);
                                            SdhTransaction.CheckTransactionDates(
                                                moveRes.ReservationID, moveRes.Is24Hours, moveRes.IsConfRoom, moveRes.IsConference,
                                                moveRes.DateArrival, moveRes.DateDeparture, trans1, out messages, pActiveUserID, oldArrivalDate);
                                        }

                                        // Room blocks skip the missing-rate check. Any charged row
                                        // with a zero amount adds its date and product to the
                                        // message, and the method returns false even though the
                                        // reservation is already saved and logged.
                                        if ((moveRes.ResTypeID != (int)Enums.ResTypes.ROOMBLOCK) && chargedTransaction != null)
                                        {
                                            bool failed = false;
                                            // The message starts with this header, and each
                                            // zero-amount night adds one line holding its long
                                            // date, product name and product description.
                                            pMessage = "No rate has been defined for the following:\n";
                                            for (int j = 0; j < chargedTransaction.Count; j++)
                                            {
                                                if (chargedTransaction[j].Amount == 0)
                                                {
                                                    failed = true;
                                                    pMessage = pMessage + "\n" + chargedTransaction[j].DateEffective.ToString("dd MMMM yyyy") + " - " + SdhProducts.GetProductName(chargedTransaction[j].ProductID) + " - " + SdhProducts.GetProductDescription(chargedTransaction[j].ProductID);
                                                    pMessageHeader = "Rates";
                                                }
                                            }

                                            if (failed)
                                            {
                                                return false;
                                            }

                                            // With no zero-amount rows, both outputs are reset so
                                            // the caller sees no rate message.
                                            pMessage = "";
                                            pMessageHeader = "";
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            moveError = true;
                        }
                    }
                    else
                    {
                        moveError = true;
                    }
                }

            }

            // Move the charges if rates are not applied
            if (moveError)
            {
                // This path only repoints charges on the old product within the current stay to
                // the target product; amounts are kept. It relies on moveRes.ProductID and the
                // current dates before they are overwritten below.
                ChangeRoomCharges(moveRes.ReservationID, moveRes.ProductID, prodID, moveRes.DateArrival, moveRes.DateDeparture);
            }

            if (datesChanged)
            {
                // The old dates are read from moveRes before the next lines overwrite them with
                // the requested ones.
                auditMessage = auditMessage + ". Dates changed from ("
                    + moveRes.DateArrival.ToString("dd/MM/yyyy")
                    + " - " + moveRes.DateDeparture.ToString("dd/MM/yyyy") + ")"
                    + " to ("
                    + pArrivalDate.ToString("dd/MM/yyyy")
                    + " - " + pDepartDate.ToString("dd/MM/yyyy")
                    + ")";
                moveRes.DateArrival = pArrivalDate;
                moveRes.DateDeparture = pDepartDate;
            }

            // Also reached after the rate path, which then saves the reservation a second time;
            // the result of this save is what the method returns.
            moveRes.ProductID = prodID;
            bool save = moveRes.Save(pActiveUserID);

            // Logs the plain move text only when the rate path did not already write its own entry
            // and this save succeeded.
            if (!auditHappened && save)
            {
                SdlActivityLog.AddActivity(
                    auditMessage,
                    Enums.ActivityCategory.Reservation,
                    moveRes.ReservationID,
                    pActiveUserID);
            }

            return save;
        }


        /// <summary>
        /// Check the invoice dates and warn the user if the
        /// dates are exceeded
        /// </summary>
        /// <param name="pReservationID">The reservation ID</param>
        /// <param name="pNewArrivalDate">The new arrival date</param>
        /// <param name="pNewDepartDate">The new departure date</param>
        /// <param name="pMessage">The message output parameter</param>
        /// <param name="pMessageHeader">The message header output parameter</param>
        /// <returns>True if dates are inside previously invoiced, otherwise false</returns>
        public static bool CheckInvoiceDates(
            int pReservationID,
            DateTime pNewArrivalDate,
            DateTime pNewDepartDate,
            out string pMessage,
            out string pMessageHeader)
        {
            pMessage = string.Empty;
            pMessageHeader = string.Empty;
            try
            {
                DateTime invoiceDate;
                // Selects issue dates of the reservation's non-cancelled invoices; NOLOCK reads
                // without waiting on locks held by other transactions.
                string wherestr =
                    "SELECT SdInvoices.IssueDate FROM SdInvoices (NOLOCK) Where " +
                    "SdInvoices.ReservationID = " + pReservationID.ToString() +
                    " AND SdInvoices.IsCancelled = " + SBase.Utils.SQLBoolean(false);

                using(SqlConnection myConn = SBase.Utils.newConnection())
                {
                    using(SqlCommand myCmd = new SqlCommand(wherestr, myConn))
                    {
                        myConn.Open();
                        using(SqlDataReader myReader = myCmd.ExecuteReader())
                        {
                            // No invoices at all means the new dates cannot conflict, so true is
                            // returned at once.
                            if(myReader != null && myReader.HasRows)
                            {
                                while (myReader.Read())
                                {
                                    invoiceDate = SBase.Utils.SQLGetDateTime(myReader, 0);
                                    // Returns false with a confirmation prompt as soon as one
                                    // issue date falls before the new arrival or after the new
                                    // departure. For example, an invoice issued on day 5 with new
                                    // dates of day 6 to day 9 fails, because arrival 6 is after 5.
                                    if(pNewArrivalDate > Convert.ToDateTime(invoiceDate) ||
                                        pNewDepartDate < Convert.ToDateTime(invoiceDate))
                                    {
                                        pMessage = "This reservation has already been invoiced. By continuing the system will generate new transactions for the new dates.\n\nContinue?";
                                        pMessageHeader = SBase.Constant.DefaultLordaliaName;
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // No invoices exist so we can move around.
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any database error is logged and treated as no conflict, so the method then
                // returns true.
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.Error);
            }
            return true;
        }


        /// <summary>
        /// Change accommodation charges from one product id to another
        /// </summary>
        /// <param name="pResID">The reservation ID</param>
        /// <param name="pOldProductID">The old product ID</param>
        /// <param name="pNewProductID">The new product ID</param>
        /// <param name="pStartDate">The start date of the charges/reservation</param>
        /// <param name="pEndDate">The end date of charges/reservation</param>
        public static void ChangeRoomCharges(
            int pResID,
            int pOldProductID,
            int pNewProductID,
            DateTime pStartDate,
            DateTime pEndDate)
        {
            // A non-positive ID or an unchanged product makes the call do nothing, without
            // querying the database.
            if (pResID <= 0)
            {
                return; 
            }
            if (pOldProductID <= 0)
            {
                return;
            }
            if (pNewProductID <= 0)
            {
                return;
            }
            if (pOldProductID == pNewProductID)
            {
                return;
            }

            try
            {
                // All IDs are read and the connection disposed before any transaction is updated.
                List<int> transIds = new List<int>();
                using (SqlConnection myConn = SBase.Utils.newConnection())
                {
                    // Transactions posted directly to this reservation and those transferred from
                    // it are selected. The end date is exclusive, so the departure night is
                    // not moved.
                    using (SqlCommand myCmd = new SqlCommand(
                    "SELECT TransactionID FROM SdTransactions WHERE ProductID="
                    + pOldProductID.ToString() + " AND ("
                    + "ReservationID=" + pResID.ToString()
                    + " OR TransferedFrom_ReservationID=" + pResID.ToString() + ") "
                    + "AND Cancel_TransactionID IS NULL "
                    + "AND DateEffective >= @StartDate AND DateEffective < @EndDate", myConn))
                    {
                        // Only the date parts are passed, and the end date is exclusive. For
                        // example, a stay from the 10th to the 13th moves charges dated the 10th,
                        // 11th and 12th.
                        myCmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = SBase.Utils.SQLSetDateTimeParm(pStartDate.Date);
                        myCmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = SBase.Utils.SQLSetDateTimeParm(pEndDate.Date);
                        myConn.Open();

                        using (SqlDataReader myReader = myCmd.ExecuteReader())
                        {
                            while (myReader.Read())
                            {
                                int transId = SBase.Utils.SQLGetId(myReader, 0);
                                transIds.Add(transId);
                            }
                        }
                    }
                }
                if (!SdlCache.ListIsNullOrEmpty<int>(transIds))
                {
                    foreach (int transId in transIds)
                    {
                        // Each collected transaction gets the new product through its own UpdateID
                        // call.
                        SdhTransaction.UpdateID(SdhTransaction.UpdateType.Product, transId, pNewProductID, -1);
                    }
                }
            }
            catch (Exception exc)
            {
                // A failure in the query or in any update is wrapped; updates already made before
                // the failure are not undone here.
                throw new Exception("Could not change transactions", exc);
            }
        }

        
        /// <summary>
        /// Add a reservation to an array
        /// </summary>
        /// <param name="res">The reservation to add</param>
        /// <param name="resers">Target array</param>
        private static void addResToResArray(SdhReservation res, ref SdhReservation[] resers)
        {
            // Grows the array by copying into a new one with one extra slot, keeping the order and
            // putting the new reservation last. The caller's reference is replaced, and a null
            // array becomes a one-element array.
            SdhReservation[] NewList = null;

            if (resers == null)
            {
                resers = new SdhReservation[1];
                resers[0] = res;
            }
            else
            {
                NewList = new SdhReservation[resers.Length + 1];
                for (int i = 0; i < resers.Length; i++)
                {
                    NewList[i] = resers[i];
                }
                NewList[resers.Length] = res;
            }

            if (NewList != null)
            {
                resers = NewList;
            }
        }


        /// <summary>
        /// Reset reservations to be uploaded for a survey
        /// </summary>
        public static void ResetSurveyReservations()
        {
            // Sets SurveyUploaded to true for every reservation departing before one month ago
            // today. For example, run on the 15th it covers departures up to the 14th of the
            // previous month; AddMonths clamps short months, so on the 31st the cutoff is the last
            // day of a shorter previous month.
            SqlConnection myConn = SBase.Utils.newConnection();

            try
            {
                string wherestr = "UPDATE SdReservations SET "
                    + "SurveyUploaded=" + SBase.Utils.SQLBoolean(true)
                    + " WHERE SdReservations.DateDepart<@DateDepart";

                SqlCommand myCmd = new SqlCommand(wherestr, myConn);
                myConn.Open();

                // The parameter is added after Open; it only has to exist before ExecuteNonQuery
                // runs.
                SqlParameter oDateDepart = myCmd.Parameters.Add("@DateDepart", SqlDbType.DateTime);
                oDateDepart.Value = DateTime.Today.AddMonths(-1).Date;

                myCmd.ExecuteNonQuery();
                myConn.Close();

            }
            catch (Exception exc)
            {
                myConn.Close();
                throw new Exception("Could not update reservations", exc);
            }
        }
        /// <summary>
        /// Add a reservation to an existing array making it bigger
        /// </summary>
        /// <param name="resID">The reservation id</param>
        /// <param name="resers">The target array</param>
        private static void addResIDToResIDArray(int resID, ref List<int> resers)
        {
            // Builds a new list with the old IDs plus resID at the end and replaces the caller's
            // reference, so the previous list object is left unchanged. Duplicate IDs are not
            // checked.
            List<int> NewList = null;
            if (resers == null)
            {
                resers = new List<int>();
                resers.Add(resID);
            }
            else
            {
                NewList = new List<int>();
                for (int i = 0; i < resers.Count; i++)
                {
                    NewList.Add(resers[i]);
                }
                NewList.Add(resID);
            }

            if (NewList != null)
            {
                resers = NewList;
            }
        }


        /// <summary>
        /// Change the reservation status
        /// </summary>
        /// <param name="pRes">The reservation</param>
        /// <param name="pChangeToStatus">Change to this reservation status</param>
        /// <param name="pCheckGroup">Also change group/conference reservations...</param>
        /// <param name="pMessage">Any message</param>
        /// <returns>True/False</returns>
        public static bool ChangeReservationStatus(
            ref SdhReservation pRes,
            int pChangeToStatus,
            bool pCheckGroup,
            bool pActiveUserMayCheckout,
            out string pMessage,
            bool pEntireGroup,
            Enums.StatusChangeAllowed pAllowedStatus,
            int pActiveUserID)
        {
            pMessage = "";

            // Negative target statuses and reservations with an ID of zero or less are rejected
            // with an empty message.
            if (pChangeToStatus < 0)
            {
                return false;
            }

            if (pRes.ReservationID <= 0)
            {
                return false;
            }

            // Kept to restore the in-memory status if the save fails and to build the from-to text
            // for the activity log.
            int oldStatus = pRes.ReservationStatusID;
            List<SdhReservation> GroupResers = null;

            // Group members are loaded only when both flags are set; otherwise GroupResers stays
            // null, which later skips all group handling.
            if (pCheckGroup)
            {
                if (pEntireGroup)
                {
                    GroupResers = SdhGroupReservation.GetGroupResers(pRes.GroupReservationFolio);
                }
            }

            // Check deposit payment requirement
            if (pChangeToStatus == (int)Enums.ReservationStatus.Confirmed
                    && SdlCache.ActiveVenue.ForceDepositPayment
                    && pRes.ResTypeID != (int)Enums.ResTypes.ROOMBLOCK
                    && (pRes.OtherAccID <= 0 || SdlCache.GetAccountDepositPercentage(pRes.OtherAccID) > 0))
            {
                // Confirming needs a deposit when the venue forces one, except for room blocks and
                // accounts whose deposit percentage is zero. The count looks for at least one
                // non-cancelled payment row whose effective date is after its bank date.
                string whereclause =
                    " WHERE Cancel_TransactionID IS NULL "
                    + "AND PaymentTypeID IS NOT NULL "
                    + "AND DateEffective > BankDate AND ReservationID =";

                // For a conference member the paying reservation is chosen in SQL: the conference
                // reservation if it is ChargeMaster, otherwise the group folio if there is one,
                // otherwise the reservation itself. For example, ConfResID 40 without ChargeMaster
                // and folio 55 checks payments on 55.
                if (pRes.ConfResID > -1)
                {
                    whereclause += "(CASE WHEN (SELECT ChargeMaster FROM SdReservations "
                        + "WHERE ReservationID = "
                        + pRes.ConfResID.ToString() + ")=" + SBase.Utils.SQLBoolean(true) + " THEN "
                            + pRes.ConfResID.ToString() + " ELSE "
                        + (pRes.GroupReservationFolio > -1 ? pRes.GroupReservationFolio : pRes.ReservationID).ToString()
                    + " END)";
                }
                else if (pRes.GroupReservationFolio > -1 && pRes.ChargeMaster)
                {
                    // A ChargeMaster group member is checked on its group folio; everyone else is
                    // checked on their own reservation ID.
                    whereclause += pRes.GroupReservationFolio.ToString();
                }
                else
                {
                    whereclause += pRes.ReservationID.ToString();
                }
                if (SBase.Utils.CountRows("SdTransactions",
                    whereclause) <= 0)
                {
                    // pMessage carries resource key names here and in the checks below rather than
                    // display text; the balance case holds two keys separated by a comma.
                    pMessage = "strErrConfirmResNoDep";
                    return false;
                }
            }

            if (pChangeToStatus == (int)Enums.ReservationStatus.InHouse)
            {
                // Check for occupied room
                if (SdlCache.ActiveVenue.CountReservationStatusOnProduct(
                    pRes.ProductID, (int)Enums.ReservationStatus.InHouse, pRes.ReservationID) > 0)
                {
                    pMessage = "strErrInHouseRes";
                    return false;
                }

                // Each contact must pass its enforced-field check; the first failing contact's
                // message is returned unchanged.
                if (pRes.Contacts != null)
                {
                    for (int i = 0; i < pRes.Contacts.Count; i++)
                    {
                        if (!pRes.Contacts[i].CheckEnforcedFields(out pMessage))
                        {
                            return false;
                        }
                    }
                }
            }

            // Checking out with a non-zero combined company and guest balance needs the force
            // check-out right. For example, a company balance of 100 and a guest balance of -100
            // sum to 0 and pass.
            if (pChangeToStatus == (int)Enums.ReservationStatus.CheckedOut)
            {
                // If there are any payments due by the reservation
                // the user must have 'Force Check-Out' authorized
                if (!pActiveUserMayCheckout && (pRes.BalanceCompany + pRes.BalanceGuest) != 0)
                {
                    pMessage = "strErrNoCheckOutBalOuts,strReqCorrectAuthority";
                    return false;
                }

                // ActiveOut turns the check-out into a no-show, None refuses it with an empty
                // message, and any other value keeps CheckedOut.
                if (pAllowedStatus == Enums.StatusChangeAllowed.ActiveOut)
                {
                    pChangeToStatus = (int)Enums.ReservationStatus.NoShow;
                }
                else if (pAllowedStatus == Enums.StatusChangeAllowed.None)
                {
                    return false;
                }
            }

            // Change the reservation status
            pRes.ReservationStatusID = pChangeToStatus;

            // If status is higher than 0. That means the reservation is not only in the options.
            if (pRes.ReservationStatusID > 0 && pRes.IsTentative)
            {
                pRes.IsTentative = false;
            }

            // Product check-in or check-out statuses and the group update only happen after the
            // reservation itself has saved.
            if (pRes.Save(pActiveUserID))
            {
                if (pChangeToStatus == (int)Enums.ReservationStatus.InHouse)
                {
                    // Update product checkin status
                    SdhProductStatuses.ActivateCheckInStatusOnProduct(pRes.ProductID);
                }

                // A no-show, including one converted from a check-out above, updates the product's
                // check-out status just like a check-out.
                if (pChangeToStatus == (int)Enums.ReservationStatus.CheckedOut
                    || pChangeToStatus == (int)Enums.ReservationStatus.NoShow)
                {
                    // Update product checkout status
                    SdhProductStatuses.ActivateCheckOutStatusOnProduct(pRes.ProductID);
                }

                // singleres is set only when the group path runs; it then suppresses the
                // single-reservation log entry below.
                bool singleres = false;
                if (pEntireGroup && GroupResers != null)
                {
                    singleres = true;

                    bool suc = true;


                    // ChangeGroupStatus reports success through suc. On failure its text becomes
                    // pMessage, but the method still returns true because the main reservation is
                    // already saved.
                    string message = SdhGroupReservation.ChangeGroupStatus(pChangeToStatus, ref GroupResers, out suc, pActiveUserID);

                    if (!suc)
                    {
                        pMessage = message;
                    }
                    else
                    {
                        // On success each member takes pRes's survey setting and gets the same
                        // product check-in or check-out update as the main room.
                        foreach (SdhReservation r in GroupResers)
                        {
                            r.SurveyManualControl = pRes.SurveyManualControl;
                            if (pChangeToStatus == (int)Enums.ReservationStatus.InHouse)
                            {
                                SdhProductStatuses.ActivateCheckInStatusOnProduct(r.ProductID);
                            }
                            else if (pChangeToStatus == (int)Enums.ReservationStatus.CheckedOut
                                || pChangeToStatus == (int)Enums.ReservationStatus.NoShow)
                            {
                                SdhProductStatuses.ActivateCheckOutStatusOnProduct(r.ProductID);
                            }
                        }
                    }
                }

                // Logged only when the status really changed and no group update ran.
                if (!singleres && oldStatus != pChangeToStatus)
                {
                    SdlActivityLog.AddActivity("User changed reservation status from " + SdlReservationStatuses.getStatus(oldStatus).Description + " to " + SdlReservationStatuses.getStatus(pChangeToStatus).Description,
                        Enums.ActivityCategory.Reservation, pRes.ReservationID, pActiveUserID);
                }
            }
            else
            {
                // A failed save puts the previous status back on pRes before returning false.
                pRes.ReservationStatusID = oldStatus;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Get the account and contact ID of the payment responsibility
        /// </summary>
        /// <param name="pResID">The reservaton ID</param>
        /// <returns>The account / contact ID</returns>
        public static Structs.PaymentResponsibility GetPaymentResponsibility(int pResID)
        {
            // Returned with its default values for a negative ID or when no row matches.
            Structs.PaymentResponsibility result = new Structs.PaymentResponsibility();

            if (pResID < 0)
            {
                return result;
            }

            SqlConnection myConn = SBase.Utils.newConnection();

            try
            {
                SqlCommand myCmd = new SqlCommand(
                    "SELECT Agent_AccountID, ContactID FROM SdReservations WHERE ReservationID = " + pResID.ToString(), myConn);
                myConn.Open();
                SqlDataReader myReader = myCmd.ExecuteReader();

                if (myReader.Read())
                {
                    // The agent account is reported as the payment responsibility, together with
                    // the contact from the same row.
                    result.PaymentResponsibilityID = SBase.Utils.SQLGetId(myReader, 0);
                    result.ContactID = SBase.Utils.SQLGetId(myReader, 1);
                }

                myReader.Close();
                myCmd.Connection.Close();
            }
            catch (Exception exc)
            {
                myConn.Close();
                throw new Exception("Could not load the account details", exc);
            }

            return result;
        }

        public static bool IsReservationBlockedRoom(int pResID)
        {
            // True only for a positive ID whose row has the blocked-room status; the active flag
            // is not checked here.
            if (pResID > 0)
            {
                return SBase.Utils.CountRows("SdReservations", "WHERE ReservationID=" + pResID.ToString()
                               + " AND ReservationStatusID=" + ((int)Enums.ReservationStatus.BlockedRoom).ToString()) > 0;
            }

            return false;
        }

        public static List<Structs.BlockedReservation> LoadBlockedRoomReservations(
          DateTime pFromDate,
          DateTime pToDate)
        {
            // This one instance is filled again for every row read.
            Structs.BlockedReservation blockRoom = new Structs.BlockedReservation();
            // Stays null when no active blocked reservation arrives in the range, so callers get
            // null rather than an empty list.
            List<Structs.BlockedReservation> blockArray = null;
            SqlDataReader dr;
            SqlConnection myConn = SBase.Utils.newConnection();

            try
            {
                myConn.Open();
                SqlCommand myCmd =
                    new SqlCommand("SELECT ProductID,ReservationID,DateArrival,DateDepart,StartTime,EndTime,Remarks" +
                    " FROM SdReservations WHERE DateArrival>=@DateArrivalFrom AND DateArrival<=@DateArrivalTo " +
                    "AND IsActive=" + SBase.Utils.SQLBoolean(true) +
                    " AND ReservationStatusID=" + ((int)Enums.ReservationStatus.BlockedRoom).ToString(), myConn);

                // Both bounds are date-only and inclusive, but an arrival stored with a time later
                // on the last day is excluded, since the upper bound is that day's midnight.
                myCmd.Parameters.Add("@DateArrivalFrom", SqlDbType.DateTime).Value = pFromDate.Date;
                myCmd.Parameters.Add("@DateArrivalTo", SqlDbType.DateTime).Value = pToDate.Date;

                dr = myCmd.ExecuteReader();

                while (dr.Read())
                {
                    blockRoom.ProductID = SBase.Utils.SQLGetId(dr, 0);
                    blockRoom.ReservationID = SBase.Utils.SQLGetId(dr, 1);
                    blockRoom.DateArrival = dr.GetDateTime(2);
                    blockRoom.DateDeparture = dr.GetDateTime(3);

                    // StartTime and EndTime are text columns. When present, their hour, minute and
                    // second replace the time on the arrival and departure dates; for example, a
                    // StartTime of 14:30 turns the arrival date into that day at 14:30:00.
                    if (!dr.IsDBNull(4))
                    {
                        blockRoom.DateArrival = new DateTime(blockRoom.DateArrival.Year, blockRoom.DateArrival.Month,
                            blockRoom.DateArrival.Day, Convert.ToDateTime(dr.GetString(4)).Hour,
                            Convert.ToDateTime(dr.GetString(4)).Minute, Convert.ToDateTime(dr.GetString(4)).Second);
                    }

                    if (!dr.IsDBNull(5))
                    {
                        blockRoom.DateDeparture = new DateTime(blockRoom.DateDeparture.Year, blockRoom.DateDeparture.Month,
                                                   blockRoom.DateDeparture.Day, Convert.ToDateTime(dr.GetString(5)).Hour,
                                                   Convert.ToDateTime(dr.GetString(5)).Minute, Convert.ToDateTime(dr.GetString(5)).Second);
                    }

                    blockRoom.Remarks = SBase.Utils.SQLGetString(dr, 6);

                    // Appended through the copying helper, which replaces the list object on every
                    // row.
                    addBlockedReservationToArray(blockRoom, ref blockArray);
                }
                dr.Close();
                myConn.Close();
            }
            catch (Exception exc)
            {
                myConn.Close();
                throw new Exception("Error checking blocked room", exc);
            }

            return blockArray;
        }

        private static void addBlockedReservationToArray(Structs.BlockedReservation blockRoom, ref List<Structs.BlockedReservation> blockArray)
        {
            // Same growth pattern as the other helpers: a null list becomes a one-item list;
            // otherwise a copy is made with the new entry last, and the caller's reference is
            // replaced.
            List<Structs.BlockedReservation> NewList = null;

            if (blockArray == null)
            {
                blockArray = new List<Structs.BlockedReservation>();
                blockArray.Add(blockRoom);
            }
            else
            {
                NewList = new List<Structs.BlockedReservation>();
                for (int i = 0; i < blockArray.Count; i++)
                {
                    NewList.Add(blockArray[i]);
                }
                NewList.Add(blockRoom);
            }

            if (NewList != null)
            {
                blockArray = NewList;
            }
        }

        /// <summary>
        /// Clone the reservation, clearing its CRS folio
        /// </summary>
        public SdhReservation Clone()
        {
            // MemberwiseClone is shallow, so reference-type members stay shared between the
            // original and the clone.
            SdhReservation myClone = (SdhReservation)this.MemberwiseClone();
            // Only the CRS folio differs from the original: it is set to -1, while every other
            // value is copied as is.
            myClone.CRSFolio = -1;
            return myClone;
        }
    }
    #endregion
}
