/*
 * Converts a reservation, or its whole group, into a saved waitlist quote, reconciles stored
 * nightly prices with the reservation's accommodation transactions, reports whether an edit
 * touches availability, emails auto-confirmation documents, and maintains the contact links and
 * per-night rate rows of a reservation. ConvertToWaitlist saves the quote first and only then
 * cancels each reservation and copies its charges to that quote, because the copies need the new
 * QuoteID. SetCRSRateDetails groups transaction amounts by date and, when their total differs from
 * what the per-day prices would charge, rewrites those prices and writes them through
 * saveCRSRateDetails. doAutoConfirmDocuments picks a template and an address, and SendHtmlDocEmail
 * fills the template through GetDocumentWithVariables before sending it. Contacts live in
 * mContacts, and several methods set mContactID to the contact whenever the list holds exactly
 * one; saveReservationContacts turns that list into link rows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;
using BelraBex;
using System.Linq;

namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// Returns the result of saving the new quote. Any exception is rethrown wrapped in a
        /// general one. With pEntireGroup set, every reservation of the group is converted,
        /// otherwise only pReservationID.
        /// </summary>
        public static bool ConvertToWaitlist(int pReservationID, bool pEntireGroup, int pActiveUserID)
        {
            bool success = false;
            try
            {
                List<SdhReservation> resList = new List<SdhReservation>();
                SdhReservation res = new SdhReservation(pReservationID);

                // A reservation whose GroupReservationFolio is 0 or less has no group, so
                // pEntireGroup has no effect on it and only this one reservation is converted.
                if (pEntireGroup && res.GroupReservationFolio > 0)
                {
                    resList = SdhGroupReservation.GetGroupResers(res.GroupReservationFolio);
                }
                else
                {
                    resList.Add(res);
                }

                SdhQuote waitList = new SdhQuote();
                waitList.AccProducts = new List<SdhQuote.SdhQuoteProduct>();

                // Add all reservations fields to the new waitlist
                foreach (SdhReservation r in resList)
                {
                    // Quote header fields come from the group folio row, which is the row whose
                    // ReservationID equals its GroupReservationFolio, or from the sole row when
                    // the list has one entry. In a list of several rows where none is the folio,
                    // the header keeps the values of a new SdhQuote.
                    if (r.ReservationID == r.GroupReservationFolio || resList.Count < 2)
                    {
                        waitList.AccomArrivalDateTime = r.DateArrival;
                        waitList.AccomDepartureDateTime = r.DateDeparture;
                        waitList.AccomRemarks = r.Remarks;
                        waitList.ContactID = r.ContactID;
                        waitList.CustomRateID = r.CustomRateID;
                        waitList.GroupName = r.GroupName;
                        waitList.IsWaitlist = true;
                        waitList.OtherAccID = r.OtherAccID;
                        waitList.RateNameID = r.RateNameID;
                        waitList.ReferralID = r.ReferalID;
                        waitList.UserID = r.UserID;
                        waitList.BookedByContactID = r.BookedByContactID;
                        waitList.AccomArrivalDateTime = r.DateArrival;
                        waitList.AccomIs24Hours = r.Is24Hours;
                        waitList.IsActive = r.IsActive;
                        waitList.ConfArrivalDateTime = DateTime.Now.Date;
                        waitList.ConfDepartureDateTime = DateTime.Now.Date;
                        waitList.DateArrival = r.DateArrival;
                        waitList.DateDeparture = r.DateDeparture;
                    }

                    // Add the product info
                    SdhQuote.SdhQuoteProduct pQuote = new SdhQuote.SdhQuoteProduct();
                    // Every reservation becomes one quote product, the folio row included,
                    // carrying its own pax, dates and product. A group of four reservations gives
                    // four AccProducts.
                    pQuote.Adults = r.Adults;
                    pQuote.ArrivalDate = r.DateArrival;
                    pQuote.Child1 = r.Child1;
                    pQuote.Child2 = r.Child2;
                    pQuote.Child3 = r.Child3;
                    pQuote.DepartureDate = r.DateDeparture;
                    pQuote.ProductID = r.ProductID;

                    if (r.ReservationRates != null)
                    {
                        // Each nightly rate is copied field by field into a new ReservationRates
                        // object. Fields that aren't listed, such as the owning reservation, keep
                        // the defaults of a new object.
                        pQuote.ReservationRates = new List<ReservationRates>();
                        foreach (ReservationRates resRate in r.ReservationRates)
                        {
                            pQuote.ReservationRates.Add(new ReservationRates()
                            {
                                Adults = resRate.Adults,
                                Child1 = resRate.Child1,
                                Child2 = resRate.Child2,
                                Child3 = resRate.Child3,
                                CustomRateID = resRate.CustomRateID,
                                Date = resRate.Date,
                                RateName = resRate.RateName,
                                RateNameID = resRate.RateNameID,
                            });
                        }
                    }

                    pQuote.RateNameID = r.RateNameID;
                    pQuote.CustomRateNameID = r.CustomRateID;

                    waitList.AccProducts.Add(pQuote);
                }

                // The quote has to be saved before any reservation changes, because the charges
                // copied below refer to waitList.QuoteID. If the save fails, no reservation is
                // cancelled and false is returned.
                success = waitList.Save();
                if (success)
                {
                    // Move the Charges to the Quote
                    foreach (SdhReservation r in resList)
                    {
                        // The folio row is skipped here and cancelled after this loop, so group
                        // members are handled before their folio. A reservation without a group
                        // never equals its folio value of 0 or less, so it is always cancelled
                        // here.
                        if (r.ReservationID != r.GroupReservationFolio)
                        {
                            r.IsActive = false;
                            r.CancelDate = DateTime.Now;
                            r.CancelReason = "Converted to waitlist";
                            r.CancelByUserID = pActiveUserID;

                            // Charges are moved only when the cancelled state saves. If the save
                            // fails, this reservation keeps its transactions and no activity entry
                            // is written.
                            if (r.Save(pActiveUserID))
                            {
                                List<SdhTransaction> resTrans = SdhTransaction.GetSingleResTrans(r.ReservationID);
                                if (resTrans != null)
                                {
                                    foreach (SdhTransaction t in resTrans)
                                    {
                                        // Only plain charges are copied to the quote. Levy rows
                                        // (LevyID > 0) and rows that point to a levy source
                                        // transaction are left out.
                                        if (t.LevyID <= 0 && t.LevySource_TransactionID <= 0)
                                            t.InsertQuote(DateTime.Now, t.AccountID, waitList.QuoteID, pActiveUserID);
                                    }
                                }

                                // After the copy, all transactions of this reservation are
                                // cancelled with the same reason, so the charges stay only on the
                                // quote.
                                SdhTransaction.CancelAllTransactions(r.ReservationID, false, "Converted to waitlist", pActiveUserID, true);
                                // The message names res, the reservation the call started from,
                                // and not r. In a group, every member's entry therefore quotes the
                                // same starting ID, while each entry is filed under that member's
                                // own ReservationID.
                                SdlActivityLog.AddActivity("User converted reservation #" + res.ReservationID.ToString() + " to waitlist #" + waitList.QuoteID.ToString(),
                                    Enums.ActivityCategory.Reservation, r.ReservationID, pActiveUserID);
                            }
                        }
                    }

                    // Set group folio as Converted to Waitlist
                    SdhReservation resGroup = resList.Where(R => R.GroupReservationFolio == R.ReservationID).FirstOrDefault();
                    // For a reservation without a group, no row equals its folio, so resGroup is
                    // null and this block is skipped. If the one reservation passed in is itself a
                    // folio, it is cancelled only here.
                    if (resGroup != null && resGroup.ReservationID > 0)
                    {
                        resGroup.IsActive = false;
                        resGroup.CancelDate = DateTime.Now;
                        resGroup.CancelReason = "Converted to waitlist";
                        resGroup.CancelByUserID = pActiveUserID;

                        if (resGroup.Save(pActiveUserID))
                        {
                            List<SdhTransaction> resTrans = SdhTransaction.GetSingleResTrans(resGroup.ReservationID);
                            if (resTrans != null)
                            {
                                foreach (SdhTransaction t in resTrans)
                                {
                                    // Unlike the member loop, every transaction of the folio is
                                    // copied to the quote, levy rows included.
                                    t.InsertQuote(DateTime.Now, t.AccountID, waitList.QuoteID, pActiveUserID);
                                }
                            }

                            SdhTransaction.CancelAllTransactions(resGroup.ReservationID, false, "Converted to waitlist", pActiveUserID, true);
                            SdlActivityLog.AddActivity("User Converted Reservation " + res.ReservationID.ToString() + "to waitlist " + waitList.QuoteID.ToString(),
                                Enums.ActivityCategory.Reservation, resGroup.ReservationID, pActiveUserID);
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // The original exception becomes the inner exception, so the real cause can still
                // be traced from this message.
                throw new Exception("Could not convert reservation to waitlist", E);
            }

            // Only the quote save decides the result. A member whose cancellation save failed
            // still leaves this returning true.
            return success;
        }
        /// <summary>
        /// Totals this reservation's accommodation and package transactions into one RateInfo per
        /// effective date and returns that list, which is empty when no such transaction exists. If
        /// the total differs from what the stored per-day prices would charge, the prices are
        /// rewritten to give that total and are saved.
        /// </summary>
        public List<RateInfo> SetCRSRateDetails()
        {
            bool productRateExistsInTrans = false;
            decimal productCRSAmountExcTax = 0;

            decimal amountCalc = 0;

            RateInfo r;

            // Whole nights between the two calendar dates, ignoring times of day; arrival 10 Mar
            // 14:00 and departure 13 Mar 10:00 give 3. If both fall on one date this counts as 1,
            // so a same-day stay is priced as a single night.
            decimal totalNights = Math.Max(1, mDateDeparture.Date.Subtract(mDateArrival.Date).Days);
            List<RateInfo> productResRates = new List<RateInfo>();

            List<SdhTransaction> resResTrans = null;

            // Transactions that point to a different original reservation are skipped. Only those
            // with no original (0 or less) or with this reservation as the original are counted.
            resResTrans = SdhTransaction.GetSingleResTrans(mReservationID);

            if (resResTrans != null)
            {
                foreach (SdhTransaction t in resResTrans)
                {
                    if (t.OriginalReservationID <= 0 || t.OriginalReservationID == mReservationID)
                    {
                        // Accommodation products and package lines are treated exactly alike: both
                        // add to the grand total and to the entry for their date. All other
                        // transactions are ignored.
                        if (t.ProductID > 0 && SdhProducts.IsAccommodation(t.ProductID))
                        {
                            productRateExistsInTrans = true;
                            // t.Amount is added as stored. The same amount is also added to the
                            // per-date AmountAfterTax below.
                            productCRSAmountExcTax = productCRSAmountExcTax + t.Amount;
                            bool exists = false;

                            // Looks for an entry with the same effective date. A match gets the
                            // amount added and is removed and added back, which moves it to the
                            // end of the list. For example, dates 1st 100, 2nd 100 and 1st 50 end
                            // as [2nd 100, 1st 150].
                            for (int i = 0; i < productResRates.Count(); i++)
                            {
                                if (productResRates[i].EffectiveDate == t.DateEffective)
                                {
                                    r = new RateInfo();
                                    r = productResRates[i];
                                    r.AmountAfterTax = r.AmountAfterTax + t.Amount;

                                    productResRates.Remove(productResRates[i]);
                                    productResRates.Add(r);
                                    exists = true;
                                    break;
                                }
                            }

                            if (!exists)
                            {
                                // The first amount seen for a date starts a new entry holding that
                                // amount.
                                r = new RateInfo();

                                r.AmountAfterTax = t.Amount;
                                r.EffectiveDate = t.DateEffective;

                                productResRates.Add(r);
                            }
                        }
                        else if (t.PackageID > 0)
                        {
                            productRateExistsInTrans = true;

                            productCRSAmountExcTax = productCRSAmountExcTax + t.Amount;
                            bool exists = false;

                            // Same per-date merge as the accommodation branch above, applied to
                            // package transactions.
                            for (int i = 0; i < productResRates.Count(); i++)
                            {
                                if (productResRates[i].EffectiveDate == t.DateEffective)
                                {
                                    r = new RateInfo();
                                    r = productResRates[i];
                                    r.AmountAfterTax = r.AmountAfterTax + t.Amount;

                                    productResRates.Remove(productResRates[i]);
                                    productResRates.Add(r);
                                    exists = true;
                                    break;
                                }
                            }

                            if (!exists)
                            {
                                r = new RateInfo();

                                r.AmountAfterTax = t.Amount;
                                r.EffectiveDate = t.DateEffective;

                                productResRates.Add(r);
                            }
                        }
                    }
                }
            }


            // Prices are reconciled only when at least one counted transaction exists. Otherwise
            // nothing is written and an empty list is returned.
            if (productRateExistsInTrans)
            {
                // A unit price replaces all per-person pricing. For example, a unit price of 500
                // over 3 nights expects 1500.
                if (mPricePerDayUnit > 0)
                {
                    amountCalc += mPricePerDayUnit * totalNights;
                }
                else
                {
                    // The adult rate is chosen by head count and then multiplied by every adult: 1
                    // adult uses the single rate, 2 use the sharing rate and 3 or more use the
                    // extra-adult rate. For example, 2 adults sharing at 300 for 3 nights expect
                    // 1800. Children are then added per head per night.
                    if (mAdults == 1 && mPricePerDaySingle > 0)
                        amountCalc += mAdults * mPricePerDaySingle * totalNights;
                    if (mAdults == 2 && mPricePerDaySharing > 0)
                        amountCalc += mAdults * mPricePerDaySharing * totalNights;
                    if (mAdults >= 3 && mPricePerDayExtraAdult > 0)
                        amountCalc += mAdults * mPricePerDayExtraAdult * totalNights;

                    amountCalc += Child1 * mPricePerDayChild1 * totalNights;
                    amountCalc += Child2 * mPricePerDayChild2 * totalNights;
                    amountCalc += Child3 * mPricePerDayChild3 * totalNights;
                }

                // This is an exact decimal comparison, so any difference, even one cent, leads to
                // a rewrite and a save.
                if (productCRSAmountExcTax != amountCalc)
                {
                    // Change in Accommodation Totals done via CRS Interface must always lead to "No charge rates".
                    if (productCRSAmountExcTax == 0)
                    {
                        mPricePerDayUnit = 0;
                        mPricePerDaySingle = 0;
                        mPricePerDaySharing = 0;
                        mPricePerDayExtraAdult = 0;
                        mPricePerDayChild1 = 0;
                        mPricePerDayChild2 = 0;
                        mPricePerDayChild3 = 0;

                        mNoChargeSingleAdult = false;
                        mNoChargeSharingAdult = false;
                        mNoChargeExtraAdult = false;
                        mNoChargeUnitPrice = true;
                        mNoChargeChild1 = false;
                        mNoChargeChild2 = false;
                        mNoChargeChild3 = false;
                    }
                    else if (mChild1 + mChild2 + mChild3 > 0)
                    {
                        // With children present, the whole total is charged as one unit price per
                        // night. For example, 1200 over 3 nights gives a unit price of 400. The
                        // no-charge flags are left as they were in this branch.
                        mPricePerDayUnit = productCRSAmountExcTax / totalNights;
                        mPricePerDaySingle = 0;
                        mPricePerDaySharing = 0;
                        mPricePerDayExtraAdult = 0;
                        mPricePerDayChild1 = 0;
                        mPricePerDayChild2 = 0;
                        mPricePerDayChild3 = 0;
                    }
                    else
                    {
                        // With adults only, the total is split per night and then per adult, so
                        // feeding the new price back through the calculation above gives the
                        // transaction total again. If mAdults is 0, none of the adult prices is
                        // changed here.
                        if (mAdults == 1)
                        {
                            mPricePerDaySingle = productCRSAmountExcTax / totalNights;
                            mPricePerDaySharing = 0;
                            mPricePerDayExtraAdult = 0;
                        }
                        else if (mAdults == 2)
                        {
                            // For example, 1800 over 3 nights for 2 adults gives a sharing price
                            // of 300, and 2 × 300 × 3 = 1800.
                            mPricePerDaySharing = (productCRSAmountExcTax / totalNights) / mAdults;
                            mPricePerDaySingle = 0;
                            mPricePerDayExtraAdult = 0;
                        }
                        else if (mAdults >= 3)
                        {
                            // For example, 2700 over 3 nights for 3 adults gives an extra-adult
                            // price of 300 per adult.
                            mPricePerDayExtraAdult = (productCRSAmountExcTax / totalNights) / mAdults;
                            mPricePerDaySingle = 0;
                            mPricePerDaySharing = 0;
                        }

                        mPricePerDayUnit = 0;
                        mPricePerDayChild1 = 0;
                        mPricePerDayChild2 = 0;
                        mPricePerDayChild3 = 0;

                        // Clears every no-charge flag, so the rates written in this branch are
                        // charged as normal rates.
                        mNoChargeSingleAdult = false;
                        mNoChargeSharingAdult = false;
                        mNoChargeExtraAdult = false;
                        mNoChargeUnitPrice = false;
                        mNoChargeChild1 = false;
                        mNoChargeChild2 = false;
                        mNoChargeChild3 = false;
                    }

                    // The transaction total becomes the stored accommodation total, and then the
                    // new prices are written. This happens only when a difference was found.
                    mAccommodationTotal = productCRSAmountExcTax;

                    saveCRSRateDetails();
                }
            }

            return productResRates;
        }
        /// <summary>
        /// Writes the current per-day prices, the accommodation total and all no-charge flags to
        /// this reservation's row. The decimals are passed as parameters, and the flags are placed
        /// in the SQL as text made by Utils.SQLBoolean. The connection is closed on both paths, and
        /// a failure is rethrown wrapped.
        /// </summary>
        private void saveCRSRateDetails()
        {
            SqlConnection connection = Utils.newConnection();
            try
            {
                SqlCommand cmd = new SqlCommand("UPDATE SdReservations SET PricePerdayChild1 =@PricePerdayChild1" +
                    ",PricePerdayChild2 =@PricePerdayChild2" +
                    ",PricePerdayChild3 =@PricePerdayChild3" +
                    ",PricePerdaySingle =@PricePerdaySingle" +
                    ",PricePerDaySharing=@PricePerDaySharing" +
                    ",PricePerdayExtraAdult =@PricePerdayExtraAdult" +
                    ",PricePerdayUnit =@PricePerdayUnit" +
                    ",AccomodationTotal =@AccomodationTotal" +
                    ",NoChargeChild1=" + Utils.SQLBoolean(mNoChargeChild1) +
                    ",NoChargeChild2=" + Utils.SQLBoolean(mNoChargeChild2) +
                    ",NoChargeChild3=" + Utils.SQLBoolean(mNoChargeChild3) +
                    ",NoChargeSingleAdult=" + Utils.SQLBoolean(mNoChargeSingleAdult) +
                    ",NoChargeSharingAdult=" + Utils.SQLBoolean(mNoChargeSharingAdult) +
                    ",NoChargeExtraAdult=" + Utils.SQLBoolean(mNoChargeExtraAdult) +
                    ",NoChargeUnitPrice=" + Utils.SQLBoolean(mNoChargeUnitPrice) +
                    " WHERE ReservationID=@ReservationID", connection);
                cmd.Parameters.Add("@PricePerdayChild1", SqlDbType.Decimal).Value = mPricePerDayChild1;
                cmd.Parameters.Add("@PricePerdayChild2", SqlDbType.Decimal).Value = mPricePerDayChild2;
                cmd.Parameters.Add("@PricePerdayChild3", SqlDbType.Decimal).Value = mPricePerDayChild3;
                cmd.Parameters.Add("@PricePerdaySingle", SqlDbType.Decimal).Value = mPricePerDaySingle;
                cmd.Parameters.Add("@PricePerDaySharing", SqlDbType.Decimal).Value = mPricePerDaySharing;
                cmd.Parameters.Add("@PricePerdayExtraAdult", SqlDbType.Decimal).Value = mPricePerDayExtraAdult;
                cmd.Parameters.Add("@PricePerdayUnit", SqlDbType.Decimal).Value = mPricePerDayUnit;
                cmd.Parameters.Add("@AccomodationTotal", SqlDbType.Decimal).Value = mAccommodationTotal;
                cmd.Parameters.Add("@ReservationID", SqlDbType.Int).Value = mReservationID;
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
            catch (Exception E)
            {
                connection.Close();
                throw new Exception("Could not update the rate details", E);
            }
        }
        /// <summary>
        /// Returns true for a new reservation (pOldReservationID of 0 or less) or when any field
        /// compared here differs from OriginalClass. It returns false when OriginalClass is null or
        /// when all of them match.
        /// </summary>
        private bool willChangeAvailability(int pOldReservationID)
        {
            if (pOldReservationID <= 0)
                return true;

            SdhReservation originalRes = OriginalClass;
            try
            {
                if (originalRes != null)
                {
                    if (originalRes.Adults != Adults)
                        return true;
                    if (originalRes.Child1 != Child1)
                        return true;
                    if (originalRes.Child2 != Child2)
                        return true;
                    if (originalRes.Child3 != Child3)
                        return true;
                    if (originalRes.ProductID != ProductID)
                        return true;
                    if (originalRes.OtherAccID != OtherAccID)
                        return true;
                    if (originalRes.AgentID != AgentID)
                        return true;
                    if (originalRes.RateNameID != RateNameID)
                        return true;
                    if (originalRes.ReservationStatusID != ReservationStatusID)
                        return true;
                    // Arrival and departure are compared by calendar date only. Moving arrival
                    // from 14:00 to 16:00 on the same day does not count as a change.
                    if (originalRes.DateArrival.Date != DateArrival.Date)
                        return true;
                    if (originalRes.DateDeparture.Date != DateDeparture.Date)
                        return true;
                    if (originalRes.NoShow != NoShow)
                        return true;
                    if (originalRes.IsActive != IsActive)
                        return true;
                    if (originalRes.Is24Hours != Is24Hours)
                        return true;
                    if (originalRes.IsTempStorage != IsTempStorage)
                        return true;
                    if (originalRes.GroupReservationFolio != GroupReservationFolio)
                        return true;
                    if (originalRes.GroupName != GroupName)
                        return true;

                }
            }
            catch { throw; }

            return false;
        }
        /// <summary>
        /// Picks the venue's confirmation template from whether the reservation is in a group and
        /// whether it has an agent account. It then emails the filled document to the matching
        /// person. A null reservation is ignored.
        /// </summary>
        public static void doAutoConfirmDocuments(SdhReservation pRes, int pActiveUserID, int pTranID)
        {
            if (pRes == null)
                return;

            Structs.DocumentWithVariables pDocVariables = new Structs.DocumentWithVariables();

            // If Group Res & Company
            if (pRes.GroupReservationFolio > 0 && pRes.AgentID > 0)
            {
                // The two company templates address PaymentContactID, and the two guest templates
                // address ContactID. All four set a Custom document type, so
                // GetDocumentWithVariables fills them through AddVariables.
                pDocVariables = new Structs.DocumentWithVariables()
                {
                    HTMLDocID = SdlCache.ActiveVenue.ConfirmGroupCompanyDocumentID,
                    ReservationID = pRes.ReservationID,
                    ContactID = pRes.PaymentContactID,
                    AccountID = pRes.AgentID,
                    InvoiceID = -1,
                    ActiveUserID = pActiveUserID,
                    HTMLDocType = Enums.HTMLDocType.Custom,
                    InvoiceType = Enums.InvoiceType.Custom,
                    UseGroupPax = true,
                    Email = true,
                    TranID = pTranID,
                    EndDate = DateTime.Now
                };

            }
            else if (pRes.GroupReservationFolio > 0 && pRes.AgentID < 0)
            {
                // Guest branches need AgentID below 0. When AgentID is exactly 0, none of the four
                // branches applies and pDocVariables keeps its initial value.
                pDocVariables = new Structs.DocumentWithVariables()
                {
                    HTMLDocID = SdlCache.ActiveVenue.ConfirmGroupGuestDocumentID,
                    ReservationID = pRes.ReservationID,
                    ContactID = pRes.ContactID,
                    AccountID = pRes.AgentID,
                    InvoiceID = -1,
                    ActiveUserID = pActiveUserID,
                    HTMLDocType = Enums.HTMLDocType.Custom,
                    InvoiceType = Enums.InvoiceType.Custom,
                    UseGroupPax = true,
                    Email = true,
                    TranID = pTranID,
                    EndDate = DateTime.Now
                };
            }
            else if (pRes.GroupReservationFolio <= 0 && pRes.AgentID > 0) // Single My Booking Company
            {
                pDocVariables = new Structs.DocumentWithVariables()
                {
                    HTMLDocID = SdlCache.ActiveVenue.ConfirmCompanyDocumentID,
                    ReservationID = pRes.ReservationID,
                    ContactID = pRes.PaymentContactID,
                    AccountID = pRes.AgentID,
                    InvoiceID = -1,
                    ActiveUserID = pActiveUserID,
                    HTMLDocType = Enums.HTMLDocType.Custom,
                    InvoiceType = Enums.InvoiceType.Custom,
                    UseGroupPax = true,
                    Email = true,
                    TranID = pTranID,
                    EndDate = DateTime.Now
                };
            }
            else if (pRes.GroupReservationFolio <= 0 && pRes.AgentID < 0) // Single My Booking Guest
            {
                pDocVariables = new Structs.DocumentWithVariables()
                {
                    HTMLDocID = SdlCache.ActiveVenue.ConfirmGuestDocumentID,
                    ReservationID = pRes.ReservationID,
                    ContactID = pRes.ContactID,
                    AccountID = pRes.AgentID,
                    InvoiceID = -1,
                    ActiveUserID = pActiveUserID,
                    HTMLDocType = Enums.HTMLDocType.Custom,
                    InvoiceType = Enums.InvoiceType.Custom,
                    UseGroupPax = true,
                    Email = true,
                    TranID = pTranID,
                    EndDate = DateTime.Now
                };
            }

            // The account route is taken only when an agent account ID was set. Every other case
            // emails the address stored for ContactID.
            if (pDocVariables.AccountID > 0)
            {

                string accountEmail = "";

                // With a payment contact, the email is sent only if that contact is in the
                // account's contact list. If the contact isn't found, nothing is sent and the
                // method simply ends.
                if (pRes.PaymentContactID > 0)
                {
                    List<Structs.AccountContactDetails> contactDetails = SdlAccount.GetContactDetails(pDocVariables.AccountID);

                    foreach (Structs.AccountContactDetails d in contactDetails)
                    {
                        if (d.ContactID == pRes.PaymentContactID)
                        {
                            accountEmail = d.ContactEmail;
                            SendHtmlDocEmail(pDocVariables, pActiveUserID, d.ContactEmail);
                            // Sends to the first matching contact and stops, so a contact listed
                            // twice gets one email.
                            return;
                        }
                    }
                }
                else if (string.IsNullOrEmpty(accountEmail))
                {
                    // accountEmail is still empty at this point, so this branch runs whenever the
                    // reservation has no payment contact. It uses the account's own email, and the
                    // cell number is read but not used.
                    string emailAddress;
                    string cellNumber;
                    SdlAccount.GetAccountEmailCell(pDocVariables.AccountID, out emailAddress, out cellNumber);
                    SendHtmlDocEmail(pDocVariables, pActiveUserID, emailAddress);
                    return;
                }
            }
            else
            {
                // With no agent account, the address comes from the reservation's contact, or the
                // payment contact for a group or single company booking.
                string contactEmail = SdlContact.GetContactEmail(pDocVariables.ContactID);
                SendHtmlDocEmail(pDocVariables, pActiveUserID, contactEmail);
            }

        }

        /// <summary>
        /// Loads the template, fills it and saves it as a PDF through GetDocumentWithVariables,
        /// then sends it to the one trimmed address. The subject has the form "venue name -
        /// document name". A missing address is logged and nothing is built. The send result is
        /// only written to the log, never returned.
        /// </summary>
        private static void SendHtmlDocEmail(Structs.DocumentWithVariables pDocVariables, int pActiveUserID, string pContactEmail)
        {
            if (string.IsNullOrEmpty(pContactEmail))
            {
                // All log lines in this method use LogType.Authorize, so messages about empty
                // addresses and send results are found there.
                Utils.WriteLog("No email address", Utils.LogType.Authorize);
                return;
            }

            SdhHTMLDoc pDoc = new SdhHTMLDoc(pDocVariables.HTMLDocID);

            GetDocumentWithVariables(ref pDoc, pDocVariables, pActiveUserID);


            Structs.Email email = new Structs.Email()
            { 
                TO = new string[] { pContactEmail.Trim() }.ToList(),
                Body = pDoc.HTMLBody,
                Subject = string.Format("{0} - {1}", SdlCache.ActiveVenue.Name, pDoc.Name)
            };


            Utils.WriteLog("Busy Sending Email to : " + email.TO[0], Utils.LogType.Authorize);

            if (SdlMapiEmail.SendServer(email))
                Utils.WriteLog("Email Sent Successfully", Utils.LogType.Authorize);
            else
                Utils.WriteLog("Email Could not be sent", Utils.LogType.Authorize);
        }


        /// <summary>
        /// Fills doc in place, using the routine that matches the document type, then saves it as a
        /// PDF for the contact, account and reservation, and returns the same doc.
        /// </summary>
        private static SdhHTMLDoc GetDocumentWithVariables(ref SdhHTMLDoc doc, Structs.DocumentWithVariables pDocVariables, int pActiveUserID)
        {
            // Which Server Are we Printing From
            string addressCheck = SdlCache.ActiveVenue.CRSAddress;
            // This starting value is always replaced below. The venue's CRS address is tested with
            // case-sensitive substring checks in a fixed order: localhost, demo, debug, and
            // otherwise Live. An address containing both "demo" and "debug" counts as Demo.
            Enums.Environment CRSServer = Enums.Environment.Debug;

            if (addressCheck.Contains("localhost"))
            {
                CRSServer = Enums.Environment.Local;
            }
            else if (addressCheck.Contains("demo"))
            {
                CRSServer = Enums.Environment.Demo;
            }
            else if (addressCheck.Contains("debug"))
            {
                CRSServer = Enums.Environment.Debug;
            }
            else
            {
                CRSServer = Enums.Environment.Live;
            }

            // Statements also pass StatementType and EndDate, and payment receipts pass TranID.
            // All other types, Custom included, use the general AddVariables.
            if (pDocVariables.HTMLDocType == Enums.HTMLDocType.GuestStatement || pDocVariables.HTMLDocType == Enums.HTMLDocType.CompanyStatement)
            {
                doc.AddStatementVariables(pDocVariables.HTMLDocID, pDocVariables.ReservationID, pDocVariables.ContactID, pDocVariables.AccountID, pDocVariables.InvoiceID,
                pActiveUserID, pDocVariables.HTMLDocType, pDocVariables.InvoiceType, pDocVariables.UseGroupPax, pDocVariables.Email, pDocVariables.StatementType, pDocVariables.EndDate, CRSServer);
            }
            else if (pDocVariables.HTMLDocType == Enums.HTMLDocType.PaymentReceipt)
            {
                doc.AddPaymentVariables(pDocVariables.HTMLDocID, pDocVariables.ReservationID, pDocVariables.ContactID, pDocVariables.AccountID, pDocVariables.InvoiceID,
                pActiveUserID, pDocVariables.HTMLDocType, pDocVariables.InvoiceType, pDocVariables.UseGroupPax, pDocVariables.Email, pDocVariables.TranID, CRSServer);
            }
            else
            {
                doc.AddVariables(pDocVariables.HTMLDocID, pDocVariables.ReservationID, pDocVariables.ContactID, pDocVariables.AccountID, pDocVariables.InvoiceID,
                pActiveUserID, pDocVariables.HTMLDocType, pDocVariables.InvoiceType, pDocVariables.UseGroupPax, pDocVariables.Email, CRSServer);
            }

            // Save this confirmation to PDF
            SdhHTMLDoc.SaveToPDF(doc, pDocVariables.ContactID, pDocVariables.AccountID, pDocVariables.ReservationID, false);

            return doc;
        }
        /// <summary>
        /// Builds one SdlContact per link row of this reservation, taking HaveAccount from the link
        /// row. Read errors are logged and rethrown wrapped. mContactID is set only when exactly
        /// one contact is linked; with none or several, it is left unchanged.
        /// </summary>
        private List<SdlContact> loadReservationContacts()
        {
            SqlDataReader reader;

            SqlConnection connection = Utils.newConnection();
            List<SdlContact> loadedContacts = new List<SdlContact>();
            try
            {
                // The reservation ID is an int, so it is added to the SQL as plain digits.
                string sql = "SELECT ContactID,HaveAccount FROM SxReservationContacts WHERE ReservationID=" + mReservationID.ToString();
                connection.Open();
                SqlCommand cmd = new SqlCommand(sql, connection);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    SdlContact sdlc = new SdlContact(Utils.SQLGetId(reader, 0));
                    sdlc.HaveAccount = reader.GetBoolean(1);
                    loadedContacts.Add(sdlc);
                }
                reader.Close();
                connection.Close();
            }
            catch (Exception E)
            {
                connection.Close();
                Utils.WriteLog(E, Utils.LogType.Error);
                throw new Exception("Could not load contacts", E);
            }
            if (loadedContacts.Count == 1)
            {
                mContactID = loadedContacts[0].ContactID;
            }
            return loadedContacts;
        }
        /// <summary>
        /// Same as the overload below for callers that don't need the contact's ID.
        /// </summary>
        public static bool AddContactToReservation(int pReservationID, SdlContact pContact)
        {
            int contactID = -1;

            return AddContactToReservation(pReservationID, pContact, out contactID);
        }
        /// <summary>
        /// Saves the contact first, as the venue's interface user, so that it has a ContactID, and
        /// then inserts one link row. If the save fails, it returns false without a link and
        /// pContactID stays -1. No check is made for an existing link, so calling it twice for one
        /// contact adds two rows.
        /// </summary>
        public static bool AddContactToReservation(int pReservationID, SdlContact pContact, out int pContactID)
        {
            pContactID = -1;

            int linkID = -1;
            SqlConnection connection = Utils.newConnection();
            try
            {
                if (!pContact.Save(SdlCache.ActiveVenue.InterfaceUserID))
                {
                    return false;
                }

                pContactID = pContact.ContactID;
                connection.Open();
                // Each link row takes the next value of the SxReservationContacts sequence as its
                // LinkID.
                linkID = SdlSequence.GetNextValue("SxReservationContacts");
                SqlCommand cmd = new SqlCommand("INSERT INTO SxReservationContacts (LinkID,ReservationID,ContactID,HaveAccount) SELECT " + Utils.SQLSetIdStr(linkID) +
                    "," + Utils.SQLSetIdStr(pReservationID) +
                    "," + Utils.SQLSetIdStr(pContact.ContactID) +
                    "," + Utils.SQLBoolean(pContact.HaveAccount), connection);
                cmd.ExecuteNonQuery();
                connection.Close();
                return true;
            }
            catch (Exception E)
            {
                connection.Close();
                throw new Exception("Could not save contacts", E);
            }
        }
        /// <summary>
        /// Replaces every link row of this reservation with the contents of mContacts, then saves
        /// each contact as pActiveUserID. Failures are rethrown wrapped.
        /// </summary>
        private void saveReservationContacts(int pActiveUserID)
        {
            int linkID = -1;

            SqlConnection connection = Utils.newConnection();
            try
            {
                // An empty list falls back to mContactID. For example, no contacts and mContactID
                // 42 gives a one-entry list with contact 42, which the next block then marks
                // HaveAccount.
                if (mContacts == null || mContacts.Count <= 0)
                {
                    if (mContactID > 0)
                    {
                        mContacts = new List<SdlContact>();
                        mContacts.Add(new SdlContact(mContactID));
                    }
                }

                // A sole contact always gets HaveAccount true and becomes mContactID, whatever
                // flag it had before.
                if (mContacts != null && mContacts.Count == 1)
                {
                    mContactID = mContacts[0].ContactID;
                    mContacts[0].HaveAccount = true;
                }

                connection.Open();

                // The delete runs even when mContacts is still null, which happens when there are
                // no contacts and mContactID is 0 or less. All links are then removed and none are
                // inserted.
                SqlCommand cmd = new SqlCommand("DELETE FROM SxReservationContacts WHERE ReservationID=" + mReservationID.ToString(), connection);
                cmd.ExecuteNonQuery();
                if (mContacts != null)
                {
                    for (int i = 0; i < mContacts.Count; i++)
                    {
                        linkID = SdlSequence.GetNextValue("SxReservationContacts");
                        cmd = new SqlCommand("INSERT INTO SxReservationContacts (LinkID,ReservationID,ContactID,HaveAccount) SELECT " + Utils.SQLSetIdStr(linkID) +
                            "," + Utils.SQLSetIdStr(mReservationID) +
                            "," + Utils.SQLSetIdStr(mContacts[i].ContactID) +
                            "," + Utils.SQLBoolean(mContacts[i].HaveAccount), connection);
                        cmd.ExecuteNonQuery();
                    }
                }
                connection.Close();
                if (mContacts != null)
                {
                    for (int i = 0; i < mContacts.Count; i++)
                    {
                        mContacts[i].Save(pActiveUserID);
                    }
                }
            }
            catch (Exception E)
            {
                connection.Close();
                throw new Exception("Could not save contacts", E);
            }
        }
        /// <summary>
        /// Lists active reservations that are neither checked in nor checked out and are either
        /// Confirmed or InHouse, or have any other status with arrival today or later. The guest's
        /// name and the product name come from subqueries. Read errors are logged and rethrown
        /// wrapped.
        /// </summary>
        public static List<Structs.CreditNoteReservations> GetCreditNoteReservations()
        {
            SqlConnection connection = Utils.newConnection();
            SqlDataReader reader;
            List<Structs.CreditNoteReservations> reservations = new List<Structs.CreditNoteReservations>();
            try
            {
                // For example, a Confirmed booking that arrived yesterday is listed, while a
                // booking with another status that arrived yesterday is not. The contacts table
                // name is resolved through SdlCache.GetSharedTableName and is not written
                // literally.
                string sql = "SELECT SdReservations.ReservationID," +
                    "(SELECT Firstname + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdReservations.ContactID)" +
                    ",(SELECT Name FROM SdlProducts WHERE ProductID = SdReservations.ProductID) " +
                    "FROM SdReservations WHERE IsActive=" + Utils.SQLBoolean(true) +
                    " AND ReservationStatusID<>" + ((int)Enums.ReservationStatus.CheckedOut).ToString() +
                    " AND ReservationStatusID<>" + ((int)Enums.ReservationStatus.CheckedIn).ToString() +
                    " AND (((ReservationStatusID=" + ((int)Enums.ReservationStatus.Confirmed).ToString() +
                        ") OR (ReservationStatusID = " + ((int)Enums.ReservationStatus.InHouse).ToString() + ")) " +
                        " OR ((ReservationStatusID<>" + ((int)Enums.ReservationStatus.Confirmed).ToString() +
                        ") AND (ReservationStatusID<>" + ((int)Enums.ReservationStatus.InHouse).ToString() + ")" +
                        " AND (DateArrival>=@DateArrival)))";
                connection.Open();
                SqlCommand cmd = new SqlCommand(sql, connection);
                // DateTime.Today is midnight, so every arrival time on today's date passes the
                // DateArrival test.
                cmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = DateTime.Today.Date;
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    Structs.CreditNoteReservations cnr = new Structs.CreditNoteReservations();
                    cnr.ResID = Utils.SQLGetId(reader, 0);
                    cnr.GuestName = Utils.SQLGetString(reader, 1);
                    cnr.RoomName = Utils.SQLGetString(reader, 2);
                    reservations.Add(cnr);
                }
                reader.Close();
                connection.Close();
            }
            catch (Exception E)
            {
                connection.Close();
                Utils.WriteLog(E, Utils.LogType.Error);
                throw new Exception("Could not load contacts", E);
            }
            return reservations;
        }
        /// <summary>
        /// Deletes stored nightly rates outside the stay and saves the rest against this
        /// reservation, with no quote product (-1). If the list is null or empty, all stored rates
        /// of the reservation are deleted instead.
        /// </summary>
        private void saveReservationRates()
        {
            if (ReservationRates != null && ReservationRates.Count > 0)
            {
                List<ReservationRates> resListToDelete = new List<ReservationRates>();

                // For a 24-hour stay the departure date is excluded, and for other stays it is
                // kept. With arrival on the 10th and departure on the 13th, the first keeps the
                // 10th to the 12th, the second the 10th to the 13th.
                if (Is24Hours)
                {
                    resListToDelete = ReservationRates.Where(RR => RR.Date < DateArrival.Date || RR.Date >= DateDeparture.Date).ToList();
                }
                else
                {
                    resListToDelete = ReservationRates.Where(RR => RR.Date < DateArrival.Date || RR.Date > DateDeparture.Date).ToList();
                }

                // Matches go into a separate list first, because removing items from
                // ReservationRates while the Where query runs over it would break the enumeration.
                foreach (ReservationRates resRate in resListToDelete)
                {
                    resRate.Delete();
                    ReservationRates.Remove(resRate);
                }

                for (int i = 0; i < ReservationRates.Count; i++)
                {
                    ReservationRates[i].ReservationID = mReservationID;
                    ReservationRates[i].QuoteProductID = -1;
                    ReservationRates[i].Save();
                }
            }
            else
            {
                BelraBex.ReservationRates.DeleteReservationRates(mReservationID);
            }
        }
        /// <summary>
        /// Adds the contact with HaveAccount left false.
        /// </summary>
        public void AddContact(int contactID)
        {
            AddContact(contactID, false);
        }
        /// <summary>
        /// Appends the contact to a new copy of mContacts unless it is already in the list. An
        /// existing entry is left unchanged, flag included.
        /// </summary>
        public void AddContact(int contactID, bool pHaveAccount)
        {
            List<SdlContact> newList;
            if (contactID <= 0)
            {
                newList = null;
            }
            if (mContacts == null)
            {
                newList = new List<SdlContact>();
                newList.Add(new SdlContact(contactID));
            }
            else
            {
                for (int i = 0; i < mContacts.Count; i++)
                {
                    if (mContacts[i].ContactID == contactID)
                        return;
                }
                newList = new List<SdlContact>();
                for (int i = 0; i < mContacts.Count; i++)
                {
                    newList.Add(mContacts[i]);
                }
                newList.Add(new SdlContact(contactID));
                if (pHaveAccount)
                {
                    // The appended contact sits at index mContacts.Count of the new list. With two
                    // existing contacts, it is entry 2.
                    newList[mContacts.Count].HaveAccount = pHaveAccount;
                }
            }
            mContacts = newList;
            // Keeps mContactID equal to the contact whenever exactly one is listed. With more than
            // one, mContactID is not changed.
            if (mContacts != null && mContacts.Count == 1)
            {
                mContactID = mContacts[0].ContactID;
            }
        }
        /// <summary>
        /// Clears only the in-memory list. On the next saveReservationContacts, the links are
        /// rebuilt from mContactID if it is above 0.
        /// </summary>
        public void DeleteAllContacts()
        {
            mContacts = null;
        }
        /// <summary>
        /// Replaces pOldContactID with pNewContactID on this reservation and moves the old
        /// contact's transactions to the new one. A pNewContactID of 0 or less removes the old
        /// contact only. A pOldContactID of 0 or less just adds the new one.
        /// </summary>
        public void ChangeContact(int pOldContactID, int pNewContactID, int pActiveUserID)
        {
            if (pOldContactID > 0)
            {
                // When an old contact is replaced, the reservation is saved first. If that save
                // fails, nothing else happens, no transactions included.
                if (!Save(pActiveUserID))
                    return;
            }
            // Reached in every call that isn't stopped by the save above, including calls with no
            // old contact.
            SdhTransaction.TransferContactTransactions(mReservationID, pOldContactID, pNewContactID, pActiveUserID);

            List<SdlContact> newList;
            if (mContacts != null && pOldContactID > 0 && pNewContactID <= 0)
            {
                for (int i = 0; i < mContacts.Count; i++)
                {
                    if (mContacts[i].ContactID == pOldContactID)
                    {
                        RemoveContact(pOldContactID);
                        break;
                    }
                }
            }
            // A removal with no new contact ends here, so mContactID is not changed on this path.
            if (pNewContactID <= 0)
                return;
            if (mContacts == null)
            {
                newList = new List<SdlContact>();
                newList.Add(new SdlContact(pNewContactID));
            }
            else
            {
                if (pOldContactID > 0)
                {
                    for (int i = 0; i < mContacts.Count; i++)
                    {
                        if (mContacts[i].ContactID == pOldContactID)
                        {
                            RemoveContact(pOldContactID);
                            break;
                        }
                    }
                }
                if (mContacts == null)
                {
                    newList = new List<SdlContact>();
                    newList.Add(new SdlContact(pNewContactID));
                }
                else
                {
                    // If the new contact is already listed, the method returns here and mContactID
                    // is not changed.
                    for (int i = 0; i < mContacts.Count; i++)
                    {
                        if (mContacts[i].ContactID == pNewContactID)
                            return;
                    }
                    newList = new List<SdlContact>();
                    for (int i = 0; i < mContacts.Count; i++)
                    {
                        newList.Add(mContacts[i]);
                    }
                    newList.Add(new SdlContact(pNewContactID));
                }
            }
            mContacts = newList;
            // For example, with contacts [A, B], mContactID A and a change from A to C, the list
            // becomes [B, C] and mContactID moves from A to C because it pointed to the old
            // contact.
            if (mContacts != null)
            {
                if (mContacts.Count == 1)
                {
                    mContactID = mContacts[0].ContactID;
                }
                else
                {
                    if (mContactID == pOldContactID)
                    {
                        mContactID = pNewContactID;
                    }
                }
            }
        }
    }
}
