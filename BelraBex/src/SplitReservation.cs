/*
 * Splits one reservation at a later arrival date: the original keeps the early nights, and a new
 * reservation cloned from it takes the rest in another room. GetSplitRoomsList builds the
 * candidate rooms from SdlCache, and the caller marks one as Selected. Split then saves the new
 * reservation, shortens the original, groups both under one folio and calls doTrans. doTrans moves
 * accommodation charges to the new reservation by date and other charges to the group folio. It
 * can also repost accommodation and report zero-amount charges.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace BelraBex
{
    public class SplitReservation
    {

        /// <summary>
        /// Candidate target room for a split; the caller sets Selected, and the dates become the
        /// new reservation's stay.
        /// </summary>
        public struct ResSplitRoomItem
        {
            public bool Selected;
            public int ProductID;
            public string ProductName;
            public string ProductDescription;
            public string ProductTypeName;
            public DateTime DateArrival;
            public DateTime DateDeparture;
        }

        /// <summary>
        /// Lists every active, non-hidden accommodation room of the active venue except pProductID,
        /// each unselected, with arrival one day after pDateArrival and departure on
        /// pDateDeparture, times dropped. A stay from the 5th to the 9th gives items from the 6th
        /// to the 9th. Returns an empty list when either cache is null.
        /// </summary>
        public static List<ResSplitRoomItem> GetSplitRoomsList(int pProductID, DateTime pDateArrival, DateTime pDateDeparture)
        {
            List<ResSplitRoomItem> ret = new List<ResSplitRoomItem>();

            if (SdlCache.Products != null && SdlCache.ProductTypes != null)
            {

                ResSplitRoomItem newItem;

                foreach (SdhProduct prod in SdlCache.Products)
                {
                    if (prod.IsActive && !prod.IsHidden && prod.VenueID == SdlCache.ActiveVenue.VenueID)
                    {
                        foreach (SdhProductType prodt in SdlCache.ProductTypes)
                        {
                            // The product's type is found by scanning the type cache, and the
                            // break keeps each room to one item. The excluded room, and rooms
                            // whose type is not accommodation, match no type and are skipped.
                            if (prodt.ProductTypeID == prod.ProductTypeID && prodt.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation && pProductID != prod.ProductID)
                            {
                                newItem = new ResSplitRoomItem();
                                newItem.Selected = false;
                                newItem.ProductID = prod.ProductID;
                                newItem.ProductTypeName = prodt.Name;
                                newItem.ProductName = prod.Name;
                                newItem.ProductDescription = prod.Description;
                                newItem.DateArrival = pDateArrival.AddDays(1).Date;
                                newItem.DateDeparture = pDateDeparture.Date;
                                ret.Add(newItem);
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        public struct NewResSplitDetails
        {
            public int ResID;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public int ProductID;
        }

        /// <summary>
        /// Result is true only when the new reservation, the split group and the shortened original
        /// all save. ID is always pReservationID. MessageText holds either the failure reason or
        /// doTrans's list of zero-amount charges, so it can be non-empty on success. With no room
        /// selected, or an arrival not after the original's, Result is false.
        /// </summary>
        public static Structs.ResponseStruct Split(List<ResSplitRoomItem> pSelectedRooms, int pReservationID, bool pApplyTargetRate, int pActiveUserID, string pActiveTerminalNo)
        {
            Structs.ResponseStruct retVal = new Structs.ResponseStruct();
            retVal.Result = false;
            retVal.ID = -1;
            retVal.CaptionText = "";
            retVal.MessageText = "";

            SdhReservation res = new SdhReservation(pReservationID);
            SdhTransactionGenerate tg = new SdhTransactionGenerate(pActiveTerminalNo);
            // The original's rate total is recalculated and stored before any change, so it is
            // written even when no split follows.
            var origAmt = tg.GetReservationRateAmount(res);
            SdhReservation.ChangeRateTotal(pReservationID, origAmt);
            //now do the room splitting
            bool Save = false, setDate = false;
            string errorMsg = string.Empty;
            List<NewResSplitDetails> newRes = new List<NewResSplitDetails>();
            NewResSplitDetails detailItem = new NewResSplitDetails();

            List<int> ResersIDs = new List<int>();
            SdhReservation resNew = null;
            // A confirmed original gives a confirmed new reservation; any other status gives a
            // provisional one.
            int createType = (res.ReservationStatusID == (int)Enums.ReservationStatus.Confirm) ? (int)Enums.ReservationStatus.Confirm : (int)Enums.ReservationStatus.Provisional;
            for (int i = 0; i < pSelectedRooms.Count; i++)
            {
                // Every path inside this branch ends in break, so only the first selected room is
                // used.
                if (pSelectedRooms[i].Selected)
                {
                    //Create new reservation
                    resNew = res.Clone();
                    resNew.ReservationStatusID = createType;
                    resNew.ProductID = pSelectedRooms[i].ProductID;
                    resNew.DateArrival = pSelectedRooms[i].DateArrival;
                    resNew.DateDeparture = pSelectedRooms[i].DateDeparture;
                    // The new part must start after the original's arrival; otherwise the original
                    // would be left with no nights, so the loop stops with nothing saved.
                    if (resNew.DateArrival.Date <= res.DateArrival.Date)
                    {
                        break;
                    }
                    else
                    {
                        if (res.GroupReservationFolio > 0)
                        {
                            //this is important if we need to move transactions to group master folio
                            resNew.GroupName = res.GroupName;
                            resNew.GroupReservationFolio = res.GroupReservationFolio;
                            resNew.ChargeMaster = res.ChargeMaster;
                        }
                        // Links the clone back to the original. The cloned ReservationID and
                        // CRSFolio are reset to -1 before saving, and after a successful Save,
                        // resNew.ReservationID is read as the new ID.
                        resNew.Split_ReservationID = res.ReservationID;

                        //Save
                        resNew.ReservationID = -1;
                        resNew.CRSFolio = -1;
                        if (resNew.Save(pActiveUserID))
                        {
                            Save = true;
                            ResersIDs.Add(resNew.ReservationID);
                            detailItem = new NewResSplitDetails();
                            detailItem.ResID = resNew.ReservationID;
                            detailItem.DateArrival = resNew.DateArrival;
                            detailItem.DateDeparture = resNew.DateDeparture;
                            detailItem.ProductID = resNew.ProductID;
                            newRes.Add(detailItem);
                        }
                        else
                        {
                            break;
                        }

                        SdhReservation.ChangeRateTotal(resNew.ReservationID, tg.GetReservationRateAmount(resNew));

                        // The original now ends on the new part's arrival: an original from the
                        // 5th to the 9th, split into a room from the 6th, becomes the 5th to the
                        // 6th, and the new reservation runs from the 6th to the 9th.
                        if (!setDate)
                        {
                            //and set the arrival dates for our current reservation
                            res.DateDeparture = resNew.DateArrival;
                        }

                        setDate = true;
                        break;
                    }
                }
            }

            //save changes to our existing reservation
            if (setDate)
            {
                SdlActivityLog.AddActivity("User split the reservation", Enums.ActivityCategory.Reservation, res.ReservationID, pActiveUserID);

                if (ResersIDs.Count > 0)
                {
                    // The shared folio is the original's existing group folio when it has one,
                    // else the new reservation's ID; the group takes the guest's last name.
                    int newResFolio = (res.GroupReservationFolio > 0) ? res.GroupReservationFolio : ResersIDs[ResersIDs.Count - 1];
                    string lastName = SdlContact.getContact(res.ContactID).Lastname;
                    if (SdhGroupReservation.CreateNewSplitGroup(ResersIDs, newResFolio, lastName))
                    {
                        res.GroupName = lastName;
                        res.GroupReservationFolio = newResFolio;
                        // ChargeMaster lets doTrans move the original's non-accommodation charges
                        // to the group folio; Split_ReservationID now points at the new
                        // reservation.
                        res.ChargeMaster = true;
                        res.Split_ReservationID = resNew.ReservationID;
                        if (res.Save(pActiveUserID))
                        {
                            // Transactions move only after the shortened original has saved.
                            // Otherwise Result is false and the message says why.
                            SdhReservation.ChangeRateTotal(res.ReservationID, tg.GetReservationRateAmount(res));
                            errorMsg = doTrans(res, newRes, pActiveUserID, pActiveTerminalNo, pApplyTargetRate);
                        }
                        else
                        {
                            Save = false;
                            errorMsg = "The original reservation could not be saved.";
                        }
                    }
                    else
                    {
                        Save = false;
                        errorMsg = "The split group could not be created.";
                    }
                }
            }

            return new Structs.ResponseStruct { Result = Save, ID = pReservationID, CaptionText = "", MessageText = errorMsg };
        }


        /// <summary>
        /// Moves the original's charges to their new folios and returns a message listing
        /// zero-amount charges from automated posting, or an empty string. Only transactions still
        /// on the original reservation are moved, and each UpdateID call stores one change.
        /// </summary>
        private static string doTrans(SdhReservation pRes, List<NewResSplitDetails> pNewResers, int pActiveUserID, string pActiveTerminalNo, bool pApplyTargetRate)
        {
            string errorMsg = string.Empty;
            SdhTransaction t = new SdhTransaction(Enums.TransactionTypes.Income);
            List<SdhTransaction> list = null;

            bool diff = false;

            //update transactions for split room
            list = SdhTransaction.GetResGroupTrans(pRes.ReservationID, false);
            if (list != null)
            {
                foreach (SdhTransaction newT in list)
                {
                    if (newT.ReservationID == pRes.ReservationID)
                    {
                        if (SdlCache.IsAccommodation(newT.ProductID))
                        {
                            foreach (NewResSplitDetails newSplit in pNewResers)
                            {
                                // Only charges dated within the split entry's stay move to it.
                                // The date range check below decides only whether its room and
                                // product change.
                                if ((newT.DateEffective.Date >= newSplit.DateArrival.Date) &&
                                    (newT.DateEffective.Date < newSplit.DateDeparture.Date))
                                {
                                    // A charge dated on or after the shortened original's
                                    // departure belongs to the new room, so its product and
                                    // comments change. With the original from the 5th to the 6th
                                    // and a split from the 6th to the 9th, a charge on the 7th
                                    // moves and is relabelled, while one on the 5th matches no
                                    // split entry and stays.
                                    if (newT.DateEffective.Date < pRes.DateArrival.Date || newT.DateEffective.Date >= pRes.DateDeparture.Date)
                                    {
                                        //this is important if the room has been changed
                                        newT.OriginalReservationID = newSplit.ResID;
                                        newT.ProductID = newSplit.ProductID;
                                        newT.Comments = SdhProducts.GetProductDescription(newSplit.ProductID);
                                    }
                                    newT.ReservationID = newSplit.ResID;
                                    SdhTransaction.UpdateID(SdhTransaction.UpdateType.Product, newT.TransactionID, newT.ProductID, newT.OriginalReservationID);
                                    SdhTransaction.UpdateID(SdhTransaction.UpdateType.Folio, newT.TransactionID, newT.ReservationID, -1);
                                    // Overwritten for each moved charge, so after the loop it
                                    // reflects the last one: true when the new room's product type
                                    // differs from the original room's.
                                    diff = (SdhProducts.GetProductTypeID(pRes.ProductID) != SdhProducts.GetProductTypeID(newSplit.ProductID));
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //these transactions need to be charged to group master
                            if (pRes.ChargeMaster && pRes.ReservationID != pRes.GroupReservationFolio && newT.ReservationID != pRes.GroupReservationFolio)
                            {
                                // The charge moves to the group folio and keeps its source
                                // reservation in OriginalReservationID. Without an earlier group,
                                // that folio is the new reservation's ID: with original 100 and
                                // new 101, an extra on 100 moves to 101.
                                newT.OriginalReservationID = newT.ReservationID;
                                newT.ReservationID = pRes.GroupReservationFolio;
                                SdhTransaction.UpdateID(SdhTransaction.UpdateType.Folio, newT.TransactionID, newT.ReservationID, newT.OriginalReservationID);
                            }
                        }
                    }
                }
            }
            
            // Accommodation is reversed and recharged only when the room type changed and the
            // caller asked for the target rate.
            bool resetOtherTrans = false;
            if (diff)
            {
                resetOtherTrans = pApplyTargetRate;
            }

            //POST ACCOMMODATION?
            if (SdlCache.ActiveVenue.AutomateTransactions(pRes) == Enums.AutomateTransConsts.Always && pRes.GroupReservationFolio > 0)
            {
                // Runs only when the venue always automates transactions for this reservation and
                // the reservation has a group folio; the whole group is charged from the original
                // arrival date.
                SdhTransactionGenerate tg = new SdhTransactionGenerate(pActiveTerminalNo);
                // If the reversal fails, nothing is charged, and list still holds the transactions
                // loaded above, so the zero-amount scan runs over those.
                if (resetOtherTrans)
                {
                    //remove existing accommodation
                    if (SdhTransaction.ReverseAccom(pRes, "Room was split", pActiveUserID))
                    {
                        list = tg.ChargeGroupReservations(pRes.GroupReservationFolio, pRes.ChargeMaster, pActiveUserID, pRes.DateArrival);
                    }
                }
                else
                {
                    list = tg.ChargeGroupReservations(pRes.GroupReservationFolio, pRes.ChargeMaster, pActiveUserID, pRes.DateArrival);
                }

                // Complimentary reservations skip the scan; for the others each zero-amount charge
                // adds a line with its date, product name and description.
                if (pRes.ResTypeID != (int)Enums.ReservationTypes.Complimentary && list != null)
                {
                    bool noRate = false;
                    string tMsg = "No rate has been defined for the following:\n";
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].Amount == 0)
                        {
                            noRate = true;
                            tMsg += "\n" + list[i].DateEffective.ToString("dd MMMM yyyy") + " - " + SdhProducts.GetProductName(list[i].ProductID) + " - " + SdhProducts.GetProductDescription(list[i].ProductID);
                        }
                    }

                    if (noRate)
                    {
                        errorMsg = tMsg;
                    }
                }
            }
            return errorMsg;
        }

    }
}
