/*
 * Fills placeholder words in the active Word document with payment hyperlinks, substituted text or
 * nothing, and offers helpers for statement rows, money formatting, purchase-order lines and
 * package visibility. The constructor loads the active venue once into mActiveVenue, which the
 * link builders and the package check read afterwards. addHyperlinks works through a fixed set of
 * placeholders, restarting every search at the document start, and either turns a found
 * placeholder into a hyperlink or replaces it with empty text. It calls insertGOSHyperlink, which
 * relies on insertText to splice long text into the document before linking a tag. getReference
 * and the gateway reference builder stamp the current time into each reference.
 */
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Microsoft.Office.Interop.Word;

namespace ShMSOffice
{
    public partial class BookmarkClass
    {
        /// <summary>
        /// Venue read once at construction; email, venue ID and package flags are taken from this
        /// snapshot for the object's lifetime.
        /// </summary>
        private SdlVenueInfo mActiveVenue;

        public BookmarkClass()
        {
            mActiveVenue = SdlDB.DBServer.GetActiveVenue();
        }

        /// <summary>
        /// Handles the reservation placeholders (deposit, selected amount, reservation balance,
        /// company and guest) only when pRes is given, then the gateway placeholders in every case.
        /// A placeholder whose amount is zero or negative is removed, and any other found
        /// placeholder becomes a hyperlink with a newline inserted after it. pCheckAccounts
        /// together with pIsCompany picks which account side keeps its links. pAccID and pCntID
        /// only shape the gateway link.
        /// </summary>
        private void addHyperlinks(Microsoft.Office.Interop.Word.Application pWordApp, SdhReservation pRes, decimal pSelectedBalance, bool pIsCompany, bool pCheckAccounts, int pAccID, int pCntID)
        {
            // These objects fill Find.Execute's positional arguments, not what their names say.
            // matchCase becomes the find text and matchWildCards the replacement text.
            // matchSoundsLike is the Replace mode, matchAllWordForms is false for most flags, and
            // Forward is true for both whole-word and forward.
            object matchCase = "";
            object matchWildCards = "";
            object matchSoundsLike = 2;
            object matchAllWordForms = false;
            object Forward = true;
            object Wrap = 2;

            Microsoft.Office.Interop.Word.Hyperlinks myLinks = pWordApp.ActiveDocument.Hyperlinks;
            // Every search restarts from an empty range at the start of the document, because a
            // successful Find redefines the range to the matched text.
            Microsoft.Office.Interop.Word.Range myRange = pWordApp.ActiveDocument.Range(0, 0);
            object myTarget = "";

            if (pRes != null)
            {
                myRange = pWordApp.ActiveDocument.Range(0, 0);

                // A find with all options missing only tests whether the placeholder is present.
                // On success myRange now spans the placeholder, so Select puts the Word selection
                // on it.
                if (myRange.Find.Execute("PayDeposit", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
                {
                    myRange.Select();

                    // With no deposit due, the placeholder is replaced by the empty replacement
                    // text instead of being linked.
                    if (pRes.DepositAmount <= 0)
                    {
                        matchCase = "PayDeposit";
                        // This runs on myRange, which now covers only the found placeholder. The
                        // empty string in matchWildCards is the replacement, so the placeholder
                        // text leaves the document.
                        myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);
                    }
                    else
                    {
                        // The pay link carries the venue, the manager email (or a fixed fallback
                        // when it is empty), a reference from getReference and the amount as two
                        // decimals, for example 150 as "150.00".
                        myTarget = "https://www.clientportal.example/clientportal/paylink.aspx?pVenueID=" + SdlCache.ActiveVenueID.ToString()
                            + "&pEmail=" + (string.IsNullOrEmpty(mActiveVenue.EmailManager) ? "info@clientportal.example" : mActiveVenue.EmailManager)
                            + "&pReference=" + getReference("Deposit", pRes.ReservationID)
                            + "&pAmount=" + pRes.DepositAmount.ToString("0.00")
                            + "&pAlign=left";
                        // Only spaces are escaped; the reference text contains spaces such as
                        // those in "Deposit - Folio 12 - ...".
                        myTarget = myTarget.ToString().Replace(" ", "%20");

                        // The found placeholder range becomes the anchor, so the placeholder text
                        // is replaced by the display text "Pay Deposit".
                        myLinks.Add(myRange, ref myTarget, Missing.Value, Missing.Value, "Pay Deposit");

                        // The selection still sits on the placeholder, so the newline goes after
                        // the new link.
                        pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                    }
                }

                myRange = pWordApp.ActiveDocument.Range(0, 0);

                if (myRange.Find.Execute("PaySelected", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
                {
                    myRange.Select();

                    // The selected amount comes from the caller, not from the reservation, so it
                    // can differ from the balances used below.
                    if (pSelectedBalance <= 0)
                    {
                        matchCase = "PaySelected";
                        myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);
                    }
                    else
                    {
                        myTarget = "https://www.clientportal.example/clientportal/paylink.aspx?pVenueID=" + SdlCache.ActiveVenueID.ToString()
                            + "&pEmail=" + (string.IsNullOrEmpty(mActiveVenue.EmailManager) ? "info@clientportal.example" : mActiveVenue.EmailManager)
                            + "&pReference=" + getReference("Payment", pRes.ReservationID)
                            + "&pAmount=" + pSelectedBalance.ToString("0.00")
                            + "&pAlign=left";
                        myTarget = myTarget.ToString().Replace(" ", "%20");

                        myLinks.Add(myRange, ref myTarget, Missing.Value, Missing.Value, "Make Payment");

                        pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                    }
                }

                myRange = pWordApp.ActiveDocument.Range(0, 0);

                if (myRange.Find.Execute("PayReservationBalance", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
                {
                    myRange.Select();
                    // The reservation balance is company plus guest. For example, 200 and -50 give
                    // a 150 link, while 100 and -100 sum to 0 and remove the placeholder.
                    if (pRes.BalanceCompany + pRes.BalanceGuest <= 0)
                    {
                        matchCase = "PayReservationBalance";
                        myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);
                    }
                    else
                    {
                        myTarget = "https://www.clientportal.example/clientportal/paylink.aspx?pVenueID=" + SdlCache.ActiveVenueID.ToString()
                            + "&pEmail=" + (string.IsNullOrEmpty(mActiveVenue.EmailManager) ? "info@clientportal.example" : mActiveVenue.EmailManager)
                            + "&pReference=" + getReference("Payment", pRes.ReservationID)
                            + "&pAmount=" + (pRes.BalanceCompany + pRes.BalanceGuest).ToString("0.00")
                            + "&pAlign=left";
                        myTarget = myTarget.ToString().Replace(" ", "%20");

                        myLinks.Add(myRange, ref myTarget, Missing.Value, Missing.Value, "Make Payment");

                        pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                    }
                }

                // The company block runs when pIsCompany is set or account checking is off; the
                // guest block below runs when pIsCompany is clear or checking is off. With
                // pCheckAccounts false both blocks run. With it true exactly one runs, and that
                // block first strips the other side's placeholders.
                if (pIsCompany || !pCheckAccounts)
                {
                    // Removes the guest placeholders so a company document does not keep guest pay
                    // links. PayGuestBalance goes first because PayGuest is a prefix of it.
                    if (pCheckAccounts)
                    {
                        myRange = pWordApp.ActiveDocument.Range(0, 0);
                        matchCase = "PayGuestBalance";
                        myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);

                        myRange = pWordApp.ActiveDocument.Range(0, 0);
                        matchCase = "PayGuest";
                        myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);
                    }

                    myRange = pWordApp.ActiveDocument.Range(0, 0);

                    // PayCompanyBalance is handled before PayCompany, so the shorter name's search
                    // cannot land on the start of the longer placeholder.
                    if (myRange.Find.Execute("PayCompanyBalance", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
                    {
                        myRange.Select();
                        // Uses only the company part of the balance; a company balance of 0
                        // removes the placeholder even when the guest still owes money.
                        if (pRes.BalanceCompany <= 0)
                        {
                            matchCase = "PayCompanyBalance";
                            myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                                matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                                matchAllWordForms, matchAllWordForms, matchAllWordForms);
                        }
                        else
                        {
                            myTarget = "https://www.clientportal.example/clientportal/paylink.aspx?pVenueID=" + SdlCache.ActiveVenueID.ToString()
                                + "&pEmail=" + (string.IsNullOrEmpty(mActiveVenue.EmailManager) ? "info@clientportal.example" : mActiveVenue.EmailManager)
                                + "&pReference=" + getReference("Payment", pRes.ReservationID)
                                + "&pAmount=" + pRes.BalanceCompany.ToString("0.00")
                                + "&pAlign=left";
                            myTarget = myTarget.ToString().Replace(" ", "%20");

                            myLinks.Add(myRange, ref myTarget, Missing.Value, Missing.Value, "Make Payment");

                            pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                        }
                    }

                    myRange = pWordApp.ActiveDocument.Range(0, 0);

                    if (myRange.Find.Execute("PayCompany", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
                    {
                        myRange.Select();
                        if (pSelectedBalance <= 0)
                        {
                            matchCase = "PayCompany";
                            myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                                matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                                matchAllWordForms, matchAllWordForms, matchAllWordForms);
                        }
                        else
                        {
                            myTarget = "https://www.clientportal.example/clientportal/paylink.aspx?pVenueID=" + SdlCache.ActiveVenueID.ToString()
                                + "&pEmail=" + (string.IsNullOrEmpty(mActiveVenue.EmailManager) ? "info@clientportal.example" : mActiveVenue.EmailManager)
                                + "&pReference=" + getReference("Payment", pRes.ReservationID)
                                + "&pAmount=" + pSelectedBalance.ToString("0.00")
                                + "&pAlign=left";
                            myTarget = myTarget.ToString().Replace(" ", "%20");

                            myLinks.Add(myRange, ref myTarget, Missing.Value, Missing.Value, "Make Payment");

                            pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                        }
                    }
                }

                // Mirror of the company block: strip the company placeholders when checking
                // accounts, then fill the guest ones, longer name first.
                if (!pIsCompany || !pCheckAccounts)
                {
                    if (pCheckAccounts)
                    {
                        myRange = pWordApp.ActiveDocument.Range(0, 0);
                        matchCase = "PayCompanyBalance";
                        myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);
                        myRange = pWordApp.ActiveDocument.Range(0, 0);
                        matchCase = "PayCompany";
                        myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);
                    }

                    myRange = pWordApp.ActiveDocument.Range(0, 0);

                    if (myRange.Find.Execute("PayGuestBalance", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
                    {
                        myRange.Select();
                        // Uses only the guest part of the balance, the counterpart of the
                        // company-balance check above.
                        if (pRes.BalanceGuest <= 0)
                        {
                            matchCase = "PayGuestBalance";
                            myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                                matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                                matchAllWordForms, matchAllWordForms, matchAllWordForms);
                        }
                        else
                        {
                            myTarget = "https://www.clientportal.example/clientportal/paylink.aspx?pVenueID=" + SdlCache.ActiveVenueID.ToString()
                                + "&pEmail=" + (string.IsNullOrEmpty(mActiveVenue.EmailManager) ? "info@clientportal.example" : mActiveVenue.EmailManager)
                                + "&pReference=" + getReference("Payment", pRes.ReservationID)
                                + "&pAmount=" + pRes.BalanceGuest.ToString("0.00")
                                + "&pAlign=left";
                            myTarget = myTarget.ToString().Replace(" ", "%20");

                            myLinks.Add(myRange, ref myTarget, Missing.Value, Missing.Value, "Make Payment");

                            pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                        }
                    }

                    myRange = pWordApp.ActiveDocument.Range(0, 0);

                    if (myRange.Find.Execute("PayGuest", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
                    {
                        myRange.Select();
                        if (pSelectedBalance <= 0)
                        {
                            matchCase = "PayGuest";
                            myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                            matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                            matchAllWordForms, matchAllWordForms, matchAllWordForms);
                        }
                        else
                        {
                            myTarget = "https://www.clientportal.example/clientportal/paylink.aspx?pVenueID=" + SdlCache.ActiveVenueID.ToString()
                                + "&pEmail=" + (string.IsNullOrEmpty(mActiveVenue.EmailManager) ? "info@clientportal.example" : mActiveVenue.EmailManager)
                                + "&pReference=" + getReference("Payment", pRes.ReservationID)
                                + "&pAmount=" + pSelectedBalance.ToString("0.00")
                                + "&pAlign=left";
                            myTarget = myTarget.ToString().Replace(" ", "%20");

                            myLinks.Add(myRange, ref myTarget, Missing.Value, Missing.Value, "Make Payment");

                            pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                        }
                    }
                }

                // Fills the two guest-portal placeholders: the account link without, and the
                // registration link with, the registration-form flag. myRange is passed in but is
                // reassigned inside.
                insertGOSHyperlink(pWordApp, myLinks, myRange, pRes, "eGuestAccLink", false);

                insertGOSHyperlink(pWordApp, myLinks, myRange, pRes, "eGuestRegLink", true);
            }
            else
            {
                // An empty reservation stands in so the gateway section below can read
                // ReservationID and DepositAmount without a null check.
                pRes = new SdhReservation();
            }

            // The gateway base address switches to the debug endpoint when the venue's CRS address
            // contains "crsdebug" or "crsdev", compared in lower case.
            myTarget = "https://services.paygateway.example/BPay/BPayLink.aspx/";
            if (SdlCache.ActiveVenueCRSAddress.ToLower().Contains("crsdebug"))
            {
                myTarget = "https://internal.paygateway.example/BPayDebug/BPayLink.aspx/";
            }
            else if (SdlCache.ActiveVenueCRSAddress.ToLower().Contains("crsdev"))
            {
                myTarget = "https://internal.paygateway.example/BPayDebug/BPayLink.aspx/";
            }
            // cntid is sent as -1 whenever an account ID is positive. For example, pAccID 12 with
            // pCntID 7 gives accid=12&cntid=-1, and pAccID 0 with pCntID 7 gives accid=0&cntid=7.
            myTarget = myTarget
                + "?desc=" + getReference("Payment", pRes.ReservationID)
                + "&reference=" + getBidvestReferenceNumber(pRes.ReservationID, pAccID, pCntID)
                + "&resid=" + pRes.ReservationID.ToString()
                + "&accid=" + pAccID.ToString()
                + "&cntid=" + (pAccID > 0 ? -1 : pCntID).ToString()
                + "&download=false"
                + "&venueid=" + SdlCache.ActiveVenueID.ToString();
            // This shared base is built once; each gateway placeholder below appends its own total
            // to a copy in target1.
            myTarget = myTarget.ToString().Replace(" ", "%20");

            myRange = pWordApp.ActiveDocument.Range(0, 0);
            if (myRange.Find.Execute("BPayDeposit", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
            {
                myRange.Select();

                // As with the portal deposit link, a zero or negative deposit removes the
                // placeholder rather than linking it.
                if (pRes.DepositAmount <= 0)
                {
                    matchCase = "BPayDeposit";
                    myRange.Find.Execute(matchCase, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                        matchAllWordForms, Forward, Wrap, matchAllWordForms, matchWildCards, matchSoundsLike, matchAllWordForms,
                        matchAllWordForms, matchAllWordForms, matchAllWordForms);
                }
                else
                {
                    object target1;
                    target1 = myTarget + "&total=" + pRes.DepositAmount.ToString("0.00");

                    myLinks.Add(myRange, ref target1, Missing.Value, Missing.Value, "Click Here");

                    pWordApp.ActiveWindow.Selection.InsertAfter("\n");
                }
            }
            myRange = pWordApp.ActiveDocument.Range(0, 0);
            // The payment link is never removed: a zero or negative selected amount still links,
            // with total=0.
            if (myRange.Find.Execute("BPayPayment", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
            {
                myRange.Select();

                object target1;
                target1 = myTarget + "&total=" + (pSelectedBalance <= 0 ? "0" : pSelectedBalance.ToString("0.00"));

                myLinks.Add(myRange, ref target1, Missing.Value, Missing.Value, "Click Here");

                pWordApp.ActiveWindow.Selection.InsertAfter("\n");
            }
        }

        /// <summary>
        /// Replaces the placeholder pString with the venue's activation text followed by a link. It
        /// falls back to empty text unless the venue allows the guest portal and the reservation is
        /// a saved, non-conference, non-room-booking one. The reservation must also have contacts,
        /// not be checked out, and have a main contact with a positive ID.
        /// </summary>
        private void insertGOSHyperlink(Microsoft.Office.Interop.Word.Application pWordApp, Microsoft.Office.Interop.Word.Hyperlinks myLinks, Microsoft.Office.Interop.Word.Range myRange, SdhReservation pRes, string pString, bool pIsRegForm)
        {
            // Each check below can only clear the flag, so the placeholder is linked only when
            // every condition passes.
            bool isEMail = true;

            if (!SdlCache.ActiveVenueAllowGOA)
            { 
                isEMail = false;
            }

            if ((pRes == null) || (pRes.ReservationID <= 0) || (pRes.IsConference) || (pRes.IsConfRoom))
            {
                isEMail = false;
            }

            if (pRes.Contacts.Count <= 0)
            {
                isEMail = false;
            }

            if (pRes.ReservationStatusID == (int)ReservationStatusConsts.CheckedOut)
            {
                isEMail = false;
            }

            SdlContact thiscontact = SdlCache.GetReservationMainContact(pRes);

            if ((thiscontact == null) || (thiscontact.ContactID <= 0))
            {
                isEMail = false;
            }

            if (!isEMail)
            {
                // The placeholder is still consumed, replaced with empty text, so it never appears
                // in the output.
                insertText(pWordApp, pString, "");
                return;
            }

            GOSWebLinkData myData = SdlDB.DBServer.GetGOSWebLinkData(pRes.ReservationID, thiscontact.ContactID, pIsRegForm);
            // Word uses "\r" as its paragraph mark. "\r\n" is collapsed first so that it becomes
            // one "\r" rather than two, and any lone "\n" is converted afterwards.
            myData.VenueActivationText = myData.VenueActivationText.Replace("\r\n", "\r").Replace("\n", "\r");

            string tag = "#|GOSLink|#";

            // The tag sits on its own paragraph after the text and marks where the link is placed
            // once the text is in the document.
            myData.VenueActivationText = myData.VenueActivationText + "\r" + tag;

            insertText(pWordApp, pString, myData.VenueActivationText);

            myRange = pWordApp.ActiveDocument.Range(0, 0);

            // The search starts again at the document start because insertText moved the
            // selection. Only the first occurrence of the tag is linked, with "Click here to view"
            // replacing the tag text.
            if (myRange.Find.Execute(tag, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
            {
                myRange.Select();

                myLinks.Add(myRange, myData.WebLink, Missing.Value, Missing.Value, "Click here to view");

                pWordApp.ActiveWindow.Selection.InsertAfter("\n");
            }
        }

        /// <summary>
        /// Replaces the first occurrence of pFindValue with pReplaceValue, splitting replacement
        /// text longer than 200 characters into chunks. Nothing happens when the find text is
        /// absent.
        /// </summary>
        private void insertText(Microsoft.Office.Interop.Word.Application pWordApp, string pFindValue, string pReplaceValue)
        {
            object findText = pFindValue;
            object replaceWithText = pReplaceValue;

            object matchSoundsLike = 2;
            object matchAllWordForms = false;
            object Forward = true;
            object Wrap = 2;

            Microsoft.Office.Interop.Word.Range myRange = pWordApp.ActiveDocument.Range(0, 0);

            if (myRange.Find.Execute(findText, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing) == true)
            {
                myRange.Select();

                string sRemainder = "";
                // Long text goes in as 197 characters plus the three-character marker "#|#", 200
                // in all. Each later pass swaps the marker for the next chunk. Text of 198 to 200
                // characters is not split.
                bool isLong = replaceWithText.ToString().Length > 200;
                if (isLong)
                {
                    sRemainder = replaceWithText.ToString().Substring(197, replaceWithText.ToString().Length - 197);
                    replaceWithText = replaceWithText.ToString().Substring(0, 197) + "#|#";
                }


                // Positional arguments as in addHyperlinks: the fixed find text is replaced by
                // replaceWithText, with the whole-word and forward flags set.
                myRange.Find.Execute(findText, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                                matchAllWordForms, Forward, Wrap, matchAllWordForms, replaceWithText, matchSoundsLike, matchAllWordForms,
                                matchAllWordForms, matchAllWordForms, matchAllWordForms);

                if (isLong)
                {
                    findText = "#|#";

                    // For a 450-character value: the first replace inserts characters 0 to 196
                    // plus the marker, leaving 253. The loop inserts 197 more plus the marker,
                    // leaving 56. Those 56 then replace the marker, giving 450 characters and no
                    // marker left.
                    while (sRemainder.Length > 0)
                    {
                        if (sRemainder.Length > 200)
                        {
                            replaceWithText = sRemainder.ToString().Substring(0, 197) + "#|#";
                            // Later passes search from the Word selection, not from myRange,
                            // looking for the marker left by the previous pass.
                            pWordApp.ActiveWindow.Selection.Find.Execute(findText, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                                matchAllWordForms, Forward, Wrap, matchAllWordForms, replaceWithText, matchSoundsLike, matchAllWordForms,
                                matchAllWordForms, matchAllWordForms, matchAllWordForms);
                            sRemainder = sRemainder.Substring(197, sRemainder.Length - 197);
                        }
                        else
                        {
                            replaceWithText = sRemainder.ToString();
                            pWordApp.ActiveWindow.Selection.Find.Execute(findText, matchAllWordForms, Forward, matchAllWordForms, matchAllWordForms,
                                matchAllWordForms, Forward, Wrap, matchAllWordForms, replaceWithText, matchSoundsLike, matchAllWordForms,
                                matchAllWordForms, matchAllWordForms, matchAllWordForms);
                            sRemainder = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a readable reference from the type, the folio number when the reservation ID is
        /// positive, the venue ID and the time as HHmmss with no separator. For example, "Payment",
        /// reservation 1234, venue 5 at 14:03:07 give "Payment - Folio 1234 - 5140307", and
        /// reservation 0 gives "Payment - 5140307".
        /// </summary>
        private string getReference(string pType, int pReservationID)
        {
            return (pReservationID > 0 ? pType + ' ' + "- Folio" + ' ' + pReservationID.ToString() + ' ' + "-" + ' ' + mActiveVenue.VenueID.ToString() + DateTime.Now.ToString("HHmmss") : pType + ' ' + "-" + ' ' + mActiveVenue.VenueID.ToString() + DateTime.Now.ToString("HHmmss"));
        }

        /// <summary>
        /// Builds the gateway reference: "V" and the venue ID, then "-R" and the reservation ID and
        /// "-A" and the account ID when each is positive, then a date-time stamp. Venue 5,
        /// reservation 1234 and account 12 give "V5-R1234-A12-" followed by the stamp.
        /// </summary>
        private string getBidvestReferenceNumber(int pResID, int pAccID, int pCntID)
        {
            string bidvestReference = "V" + SdlCache.ActiveVenueID.ToString();

            if (pResID > 0)
            {
                bidvestReference = bidvestReference + "-" + "R" + pResID.ToString();
            }

            if (pAccID > 0)
            {
                bidvestReference = bidvestReference + "-" + "A" + pAccID.ToString();
            }

            // The stamp has second resolution, so two references built for the same IDs within one
            // second are identical.
            bidvestReference = bidvestReference + "-" + DateTime.Now.ToString("yyyy:MM:dd-HH:mm:ss");

            return bidvestReference;
        }

        /// <summary>
        /// Returns true when a statement row must be hidden. Custom statements hide rows dated
        /// outside the start-to-end range, comparing whole dates. Current statements hide
        /// future-dated rows and rows whose credit note is paid. Every other statement type shows
        /// the row.
        /// </summary>
        public bool mayNotShow(DateTime pDate, DateTime pStartDate, DateTime pEndDate, bool pCreditNotePaid, FennolioWordStatementClass.StatementType pStatementType)
        {
            if (pStatementType == FennolioWordStatementClass.StatementType.Custom)
            {
                if ((pDate.Date > pEndDate.Date) || (pDate.Date < pStartDate.Date))
                {
                    return true; //row may not show
                }
            }
            else if (pStatementType == FennolioWordStatementClass.StatementType.Current)
            {
                //if pDate is greater than today's date - do not include item
                if (pDate.Date > DateTime.Now)
                {
                    return true;
                }

                if (pCreditNotePaid)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only current statements hide zero rows. Decimal.Round uses banker's rounding, so 0.004
        /// and 0.005 both round to 0.00 and are hidden, while 0.006 rounds to 0.01 and is shown.
        /// </summary>
        private bool mayNotShow(decimal pAmount, FennolioWordStatementClass.StatementType pStatementType)
        {
            if (pStatementType == FennolioWordStatementClass.StatementType.Current)
            {
                if (Decimal.Round(pAmount, 2) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The currency symbol is placed inside a custom numeric format, so $ with 1234.5 gives
        /// "$1,234.50" under a culture that groups with commas. The group and decimal separators
        /// follow the current culture.
        /// </summary>
        public string getAmountString(Decimal mAmount)
        {
            return mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "##,###0.00");
        }

        /// <summary>
        /// Reads the detail lines of one purchase order. Columns are read by position, so the
        /// SELECT list order must match the indexes below. The result is an empty list, not null,
        /// when the order has no lines.
        /// </summary>
        private List<PurchaseOrderDetailsStruct> getProductsList(string pOrderNo)
        {
            List<PurchaseOrderDetailsStruct> PoList = new List<PurchaseOrderDetailsStruct>();
            string SQL = string.Empty;

            SQL = "SELECT ProductID,Remarks,UnitsOrdered,PriceIncl,ExcludeVat FROM SdlPurchaseOrderDetail WHERE OrderNumber=" + SdlDB.SQLString(pOrderNo, false);
            DataTable dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(SQL));

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow myRow in dt.Rows)
                {
                    PurchaseOrderDetailsStruct pod = new PurchaseOrderDetailsStruct();
                    pod.ProductID = SdlDB.SQLGetId(myRow[0]);
                    pod.Remarks = SdlDB.SQLGetString(myRow[1]);
                    pod.UnitsOrdered = SdlDB.SQLGetDecimal(myRow[2]);
                    pod.PriceIncl = SdlDB.SQLGetDecimal(myRow[3]);
                    // The ExcludeVat column is stored in the struct's ExcludeTax field.
                    pod.ExcludeTax = SdlDB.SQLGetBoolean(myRow[4]);

                    PoList.Add(pod);
                }
            }

            return PoList;
        }

        /// <summary>
        /// Maps each document type to the venue flag that allows package details. ProForm and Bill
        /// share ProFormaPackage, TaxInvoice and Invoice share InvoicePackage, and any other
        /// document type returns false.
        /// </summary>
        public Boolean mayShowPackageDetails(HTMLDocType pMayShowPackageDetails)
        {
            if ((pMayShowPackageDetails == HTMLDocType.Confirmation && mActiveVenue.DepositPackage) ||
                (pMayShowPackageDetails == HTMLDocType.ProForm && mActiveVenue.ProFormaPackage) ||
                (pMayShowPackageDetails == HTMLDocType.Bill && mActiveVenue.ProFormaPackage) ||
                (pMayShowPackageDetails == HTMLDocType.Quote && mActiveVenue.QuotationPackage) ||
                (pMayShowPackageDetails == HTMLDocType.TaxInvoice && mActiveVenue.InvoicePackage) ||
                (pMayShowPackageDetails == HTMLDocType.Invoice && mActiveVenue.InvoicePackage) ||
                (pMayShowPackageDetails == HTMLDocType.WaitList && mActiveVenue.WaitlistPackage))
            {
                return true;
            }

            return false;
        }  
    }
}
