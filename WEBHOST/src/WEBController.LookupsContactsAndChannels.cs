/*
 * Exposes read-oriented HTTP GET actions on the Web API controller for cashups, invoices,
 * contacts, lookups, HTML documents and channel management, each forwarding its query-string
 * arguments to a static method, constructor or cached object in the BelraBex layer and returning
 * the result for serialization. Almost every action wraps its single call in the same try/catch,
 * which rethrows a new Exception built from the caught exception's message and inner exception.
 * The filter differs: most actions catch only System.ApplicationException, while the cashup and
 * channel-management ones catch every Exception. Several actions read the shared SdlCache,
 * especially its active venue object. LoadHTMLDocWithVariables is the one action with real control
 * flow, choosing how to fill a document before saving it and logging the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Data;
using SBase;
using BelraBex;
using static BelraBex.Enums;
using System.Net.Http;
using static BelraBex.Structs;
using Newtonsoft.Json;
using static BelraBex.Cashup;
using static BelraBex.ChannelManagement;
using WEBHOST.Attributes;
using LANREVO;
using SdlContact = BelraBex.SdlContact;
using SdlImage = BelraBex.SdlImage;
using SdlAccount = BelraBex.SdlAccount;
using System.Net;
using static BelraBex.Cashup.HistoryCashupModel;

namespace WEBHOST
{
    public partial class WEBController : ApiController
    {

        /// <summary>
        /// Returns the user entries for the cashup search combo box straight from Cashup. Unlike
        /// most actions here, its catch takes every Exception type, so any failure reaches the
        /// client as a plain Exception with the original message.
        /// </summary>
        [HttpGet]
        public List<SearchUserComboModel> loadCashupSearchUserComboBox()
        {
            try
            {
                return Cashup.loadCashupSearchUserComboBox();
            }
            catch (Exception ex)
            {
                // The new Exception gets ex.InnerException as its inner, not ex itself, so the
                // caught exception's own type and stack trace are not passed on; only its message
                // survives at the top level.
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Loads cashup history filtered by the given cashup id and user id, with pIgnore passed
        /// through unchanged. This is one of the few wrappers that writes the failure to the file
        /// log before rethrowing.
        /// </summary>
        [HttpGet]
        public List<HistoryCashupModel> LoadHistoryCashups(bool pIgnore, int pCashUpSearchID, int pUserIDSearch)
        {
            try
            {
                return Cashup.LoadHistoryCashups(pIgnore, pCashUpSearchID, pUserIDSearch);
            }
            catch (Exception ex)
            {
                // Logging the original exception first keeps its full detail, including the stack
                // trace, on the server. The exception thrown on the next line carries only the
                // message and inner exception.
                Utils.WriteLog(ex, Utils.LogType.File);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the exclude flag and both radio-button flags to Cashup.LoadCashupTransactions
        /// as separate booleans. This action does not check that the detail and summary flags form
        /// a consistent pair; that is left to the caller and the Cashup method.
        /// </summary>
        [HttpGet]
        public List<TransactionModel> LoadCashupTransactions(int pUserID, int pCashUpID, bool pExcludeCheckBox, bool pDetailRadioButton, bool pSummaryRadioButton)
        {
            try
            {
                return Cashup.LoadCashupTransactions(pUserID, pCashUpID, pExcludeCheckBox, pDetailRadioButton, pSummaryRadioButton);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached active venue object from SdlCache unchanged. From here on most catch
        /// blocks filter on System.ApplicationException only, so any other exception type escapes
        /// unwrapped and is handled by Web API's normal error handling.
        /// </summary>
        [HttpGet]
        public SdlVenueInfo GetActiveVenue()
        {
            try
            {
                return SdlCache.ActiveVenueFromDB;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The cancel decision is made entirely in SdhInvoice.AllowCancel. This action adds only
        /// the error rewrapping.
        /// </summary>
        [HttpGet]
        public bool AllowInvoiceCancel(int pInvoiceID)
        {
            try
            {
                return SdhInvoice.AllowCancel(pInvoiceID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Although this is an HttpGet action, it forwards a credit-note request for pInvID and
        /// pActiveUserID. Web API binds both ids from the query string, because simple-type
        /// parameters come from the URI by default. The ResponseStruct is returned without being
        /// inspected.
        /// </summary>
        [HttpGet]
        public ResponseStruct CreateCreditNoteOnInvoice(int pInvID, int pActiveUserID)
        {
            try
            {
                return SdhInvoice.CreateCreditNoteOnInvoice(pInvID, pActiveUserID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdhInvoice's ResponseStruct as-is, so the client must read success or failure
        /// from that struct. No exception is raised here for a negative response.
        /// </summary>
        [HttpGet]
        public ResponseStruct RemoveAllocationOnInvoice(int pInvoiceID)
        {
            try
            {
                return SdhInvoice.RemoveAllocationOnInvoice(pInvoiceID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the list object held by the cached titles lookup. No copy is made here, so the
        /// serialized result is whatever that cache list holds at call time.
        /// </summary>
        [HttpGet]
        public List<SdlLookupElement> GetLookupTitles()
        {
            try
            {
                return SdlCache.LuLookupTitles.list;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards both the candidate name and an account id. The true or false answer comes
        /// entirely from SdlAccount.CheckIfAccountNameExist.
        /// </summary>
        [HttpGet]
        public bool CheckIfAccountNameExist(string pAccountName, int pAccountID)
        {
            try
            {
                return SdlAccount.CheckIfAccountNameExist(pAccountName, pAccountID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdlContact.IsRedFlag's answer for one contact id, with no extra checks.
        /// </summary>
        [HttpGet]
        public bool ContactIsRedFlag(int pContactID)
        {
            try
            {
                return SdlContact.IsRedFlag(pContactID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Together with CheckTransactionsExist below, this takes the same reservation, account and
        /// contact id triple and forwards it to a different SdhTransaction query.
        /// </summary>
        [HttpGet]
        public bool TransactionInvoicedOnBillAccount(int pResID, int pAccountID, int pContactID)
        {
            try
            {
                return SdhTransaction.TranInvoicedOnBillAccount(pResID, pAccountID, pContactID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same id triple as TransactionInvoicedOnBillAccount, but it asks SdhTransaction whether
        /// any transactions exist rather than whether they were invoiced.
        /// </summary>
        [HttpGet]
        public bool CheckTransactionsExist(int pResID, int pAccountID, int pContactID)
        {
            try
            {
                return SdhTransaction.CheckTransactionsExist(pResID, pAccountID, pContactID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the ContactSearchFields built by ContactSearch for one contact id.
        /// </summary>
        [HttpGet]
        public ContactSearch.ContactSearchFields LoadPersonSearchDetails(int pContactID)
        {
            try
            {
                return ContactSearch.LoadPersonSearchDetails(pContactID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds an SdlContact from the id through its constructor, so whatever loading that
        /// constructor does runs on every request. The whole object is then serialized back.
        /// </summary>
        [HttpGet]
        public SdlContact GetContact(int pContactID)
        {
            try
            {
                return new SdlContact(pContactID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Does the same construction as GetContact but returns only the EmailAddress property.
        /// </summary>
        [HttpGet]
        public String GetContactEmail(int pContactID)
        {
            try
            {
                return new SdlContact(pContactID).EmailAddress;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Checks the text with IPAddress.TryParse, which accepts both IPv4 and IPv6 notation and
        /// returns false, rather than throwing, for null or unparsable input. TryParse also accepts
        /// some shorthand forms, such as a bare number, so true means the text parsed, not that it
        /// was written in full dotted form.
        /// </summary>
        [HttpGet]
        public bool IsValidIPAddress(string pAddress)
        {
            try
            {
                // The parsed value written to ip is never read; only TryParse's bool decides the
                // result.
                IPAddress ip = null;
                if (IPAddress.TryParse(pAddress, out ip))
                    return true;
                else
                    return false;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Like the other lookup actions below, this returns the .list member of a cached SdlCache
        /// lookup directly instead of querying here.
        /// </summary>
        [HttpGet]
        public List<SdlLookupElement> GetLookupRelationshipTypes()
        {
            try
            {
                return SdlCache.LuLookupRelationshipTypes.list;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached status lookup list as-is.
        /// </summary>
        [HttpGet]
        public List<SdlLookupElement> GetLookupStatuses()
        {
            try
            {
                return SdlCache.LuLookupStatus.list;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached ethnicity lookup list as-is.
        /// </summary>
        [HttpGet]
        public List<SdlLookupElement> GetLookupEthnicities()
        {
            try
            {
                return SdlCache.LuLookupEthnicities.list;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached religion lookup list as-is.
        /// </summary>
        [HttpGet]
        public List<SdlLookupElement> GetLookupReligions()
        {
            try
            {
                return SdlCache.LuLookupReligions.list;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached language lookup list as-is.
        /// </summary>
        [HttpGet]
        public List<SdlLookupElement> GetLookupLanguages()
        {
            try
            {
                return SdlCache.LuLookupLanguages.list;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds an SdlImage from the id. GetImage further down does the identical construction.
        /// </summary>
        [HttpGet]
        public SdlImage LoadImage(int pImgID)
        {
            try
            {
                return new SdlImage(pImgID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Runs three steps in order: load the reservation, add the contact to that loaded object,
        /// then Save it with the acting user id. The returned bool is Save's result only, so any
        /// outcome of AddContact itself is not reported unless it throws. Without the Save call,
        /// the addition would exist only on the local lRes, which is discarded when the method
        /// returns.
        /// </summary>
        [HttpGet]
        public bool AddContactToRes(int pResID, int pContactID, int pActiveUserID)
        {
            try
            {
                var lRes = new SdhReservation(pResID);
                lRes.AddContact(pContactID);
                return lRes.Save(pActiveUserID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Uses the same load, add and save sequence as AddContactToRes, but calls the AddContact
        /// overload that also takes pHaveAccount.
        /// </summary>
        [HttpGet]
        public bool AddContact1(int pResID, int pContactID, bool pHaveAccount, int pActiveUserID)
        {
            try
            {
                var lRes = new SdhReservation(pResID);
                lRes.AddContact(pContactID, pHaveAccount);
                return lRes.Save(pActiveUserID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns nothing on success. The client therefore learns of a problem only through an
        /// error response. It forwards the source reservation, target reservation, contact and
        /// acting user ids.
        /// </summary>
        [HttpGet]
        public void TransferContactTransactionsToReservation(int pResID, int pNewResID, int pContactID, int pActiveUserID)
        {
            try
            {
                SdhTransaction.TransferContactTransactionsToReservation(pResID, pNewResID, pContactID, pActiveUserID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Forwards the date range, reservation id, table name and pSearchDates flag unchanged. The
        /// DateTime values are bound from the query string, so how they are parsed follows Web
        /// API's URI binding.
        /// </summary>
        [HttpGet]
        public List<ActivityDetails> GetActivities(DateTime pStartDate, DateTime pEndDate, int pResID, string pTableName, bool pSearchDates)
        {
            try
            {
                return SdlActivityLog.GetActivities(pStartDate, pEndDate, pResID, pTableName, pSearchDates);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pCurrentApp is an enum bound from the query string, so Web API accepts either its name
        /// or its numeric value.
        /// </summary>
        [HttpGet]
        public List<SdlActivityLog.Categories> LoadCategories(ShAppTypes pCurrentApp)
        {
            try
            {
                return SdlActivityLog.LoadCategories(pCurrentApp);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdhReservation.IsConferenceReservation's answer for the given reservation id.
        /// </summary>
        [HttpGet]
        public bool IsConferenceReservation(int pResID)
        {
            try
            {
                return SdhReservation.IsConferenceReservation(pResID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the payment type name from SdlPaymentTypes, with no null handling added here.
        /// </summary>
        [HttpGet]
        public string GetPaymentTypeName(int pPaymentTypeID)
        {
            try
            {
                return SdlPaymentTypes.GetPaymentTypeName(pPaymentTypeID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the calendar properties for one user from CalendarClass.
        /// </summary>
        [HttpGet]
        public BelraBex.CalendarClass.CalendarProperties GetUserCalendarProperties(int pUserID)
        {
            try
            {
                return BelraBex.CalendarClass.GetUsersCalendarProperties(pUserID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds and returns a full SdhReservation from the id, which is the same constructor that
        /// AddContactToRes uses.
        /// </summary>
        [HttpGet]
        public SdhReservation GetReservation(int pReservationID)
        {
            try
            {
                return new SdhReservation(pReservationID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Filtering happens in memory after LoadAll, using exact IsActive equality, so there is no
        /// way to get both groups in one call. For example, with 3 active and 2 inactive
        /// categories, true returns 3 and false returns only the 2 inactive ones.
        /// </summary>
        [HttpGet]
        public List<SdlMarketCategory> GetAllMarketCategories(bool pIsActive)
        {
            try
            {
                return SdlMarketCategories.LoadAll().Where(R => R.IsActive == pIsActive).ToList();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Uses the same in-memory IsActive equality filter as GetAllMarketCategories, so false
        /// returns only inactive entries.
        /// </summary>
        [HttpGet]
        public List<SdlReservationTextThree> GetAllReservationText3s(bool pIsActive)
        {
            try
            {
                return SdlReservationTextThrees.LoadAll().Where(R => R.IsActive == pIsActive).ToList();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every country from SdlCountries.LoadAll with no filtering.
        /// </summary>
        [HttpGet]
        public List<SdlCountry> GetCountries()
        {
            try
            {
                return SdlCountries.LoadAll();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every SdlContactText1 entry, unfiltered.
        /// </summary>
        [HttpGet]
        public List<SdlContactText1> GetAllContactText1s()
        {
            try
            {
                return SdlContactText1s.LoadAll();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every SdlContactText2 entry, unfiltered.
        /// </summary>
        [HttpGet]
        public List<SdlContactText2> GetAllContactText2s()
        {
            try
            {
                return SdlContactText2s.LoadAll();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every reservation type, unfiltered.
        /// </summary>
        [HttpGet]
        public List<SdlReservationType> GetReservationTypes()
        {
            try
            {
                return SdlReservationTypes.LoadAll();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Counts SxUserAppSecurity rows whose UserID and AppSecuretyID match, with both ids
        /// appended to the WHERE text. Any count above zero gives true, so duplicate rows still
        /// give true and zero rows give false.
        /// </summary>
        [HttpGet]
        public bool UserAppSecurityExist(int pActiveUserID, int pAppSecurityID)
        {
            try
            {
                return Utils.CountRows("SxUserAppSecurity", " WHERE UserID=" + pActiveUserID + " AND AppSecuretyID="+pAppSecurityID) > 0;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Loads every AppSecurityInfo and keeps the first one whose mAppSecuretyID matches. If
        /// none matches, FirstOrDefault returns null, which is serialized as null. If several
        /// match, the earliest one in LoadAll's order wins.
        /// </summary>
        [HttpGet]
        public AppSecurityInfo LoadAppSecurity(int pAppSecurityID)
        {
            try
            {
                return SdhUserSecurity.LoadAll().FirstOrDefault(A => A.mAppSecuretyID == pAppSecurityID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the full AppSecurityInfo list that LoadAppSecurity searches.
        /// </summary>
        [HttpGet]
        public List<AppSecurityInfo> LoadAllAppSecurities()
        {
            try
            {
                return SdhUserSecurity.LoadAll();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// LoadAll is given the requested id and returns a list, and this action takes its first
        /// element. When the list is empty, it returns a freshly constructed SdlReservationReason
        /// instead of null, so the client always gets an object whose values come from the
        /// parameterless constructor.
        /// </summary>
        [HttpGet]
        public SdlReservationReason LoadReservationReason(int pReservationReasonID)
        {
            try
            {
                var lRes = SdlReservationReasons.LoadAll(pReservationReasonID);
                if (lRes.Count > 0) return lRes[0];
                return new SdlReservationReason();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the same loader with -1 instead of a caller's id, then keeps only the items whose
        /// IsActive equals pIsActive. As a result, false yields only the inactive reasons.
        /// </summary>
        [HttpGet]
        public List<SdlReservationReason> GetReservationReasons(bool pIsActive)
        {
            try
            {
                return SdlReservationReasons.LoadAll(-1).Where(R => R.IsActive == pIsActive).ToList();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds an SdhHTMLDoc from the id without filling any variables. Compare this with
        /// LoadHTMLDocWithVariables below.
        /// </summary>
        [HttpGet]
        public SdhHTMLDoc LoadHTMLDoc(int pHTMLDocID)
        {
            try
            {
                return new SdhHTMLDoc(pHTMLDocID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Maps an HTMLDocType to a document id through SdhHTMLDoc.GetHTMLDocID.
        /// </summary>
        [HttpGet]
        public int GetHTMLDocID(HTMLDocType pHTMLDocType)
        {
            try
            {
                return SdhHTMLDoc.GetHTMLDocID(pHTMLDocType);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Loads an HTML document, fills its variables with one of three methods chosen by document
        /// type, saves it to PDF and returns the same document object. Nested handlers log
        /// failures, and a finally block logs the body whether or not the steps succeed.
        /// </summary>
        [HttpGet]
        public SdhHTMLDoc LoadHTMLDocWithVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, HTMLDocType pHTMLDocType, InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, int pTranID, BelraBex.Enums.Environment pEnvironment, BelraBex.SdhHTMLDoc.StatementType pStatementType, DateTime pEndDate)
        {
            try
            {
                // If this constructor throws, lHTMLDoc is never assigned and the inner try/finally
                // is never entered. Only the outer catch logs the failure.
                var lHTMLDoc = new SdhHTMLDoc(pHTMLDocID);
                try
                {
                    // Each branch uses different extra arguments. Statements use pStatementType
                    // and pEndDate, Payment uses pTranID, and all other types use neither. For
                    // example, with pHTMLDocType Payment and pTranID 42, AddPaymentVariables
                    // receives 42, while pStatementType and pEndDate are ignored.
                    if (pHTMLDocType == HTMLDocType.AccountStatement || pHTMLDocType == HTMLDocType.ContactStatement)
                    {
                        lHTMLDoc.AddStatementVariables(pHTMLDocID, pReservationID, pContactID, pAccountID, pInvoiceID, pActiveUserID, pHTMLDocType, pInvoiceType, pUseGroupPax, pEmail, pStatementType, pEndDate, pEnvironment);
                    }
                    else if (pHTMLDocType == HTMLDocType.Payment)
                    {
                        lHTMLDoc.AddPaymentVariables(pHTMLDocID, pReservationID, pContactID, pAccountID, pInvoiceID, pActiveUserID, pHTMLDocType, pInvoiceType, pUseGroupPax, pEmail, pTranID, pEnvironment);
                    }
                    else
                    {
                        lHTMLDoc.AddVariables(pHTMLDocID, pReservationID, pContactID, pAccountID, pInvoiceID, pActiveUserID, pHTMLDocType, pInvoiceType, pUseGroupPax, pEmail, pEnvironment);
                    }
                    // SaveToPDF is reached only after one variable-filling call has returned
                    // normally. The literal false is passed as its last argument. Its return
                    // value, if any, is not used; the action returns lHTMLDoc itself.
                    SdhHTMLDoc.SaveToPDF(lHTMLDoc, pContactID, pAccountID, pReservationID, false);
                    return lHTMLDoc;
                }
                catch (System.ApplicationException ex)
                {
                    // An ApplicationException is logged here and rewrapped as a plain Exception.
                    // The outer catch then catches it again, logs it a second time and rewraps it
                    // once more, so these failures appear twice in the file log. Other exception
                    // types skip this catch, still run the finally block, and are logged once by
                    // the outer catch.
                    Utils.WriteLog(ex, Utils.LogType.File);
                    throw new Exception(ex.Message, ex.InnerException);
                }
                finally
                {
                    // Runs on success and on failure alike. It writes the document's HTMLBody as
                    // it stands at that moment, including when variable filling or SaveToPDF threw
                    // partway through.
                    Utils.WriteLog(lHTMLDoc.HTMLBody, Utils.LogType.File);
                }
            }
            catch (Exception ex)
            {
                // This catch takes every exception type, including the one rethrown by the inner
                // catch.
                Utils.WriteLog(ex, Utils.LogType.File);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards pIsActive together with a literal true to SdhHTMLDoc.LoadHTMLDocs.
        /// </summary>
        [HttpGet]
        public List<SdhHTMLDoc> LoadHTMLDocs(bool pIsActive)
        {
            try
            {
                return SdhHTMLDoc.LoadHTMLDocs(pIsActive, true);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every referral from SdlReferals.LoadAll, unfiltered.
        /// </summary>
        [HttpGet]
        public List<SdlReferal> GetReferals()
        {
            try
            {
                return SdlReferals.LoadAll();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the reservation, contact and account ids and the pReturnContactBalance flag
        /// unchanged, and returns the decimal that SdhTransaction calculates.
        /// </summary>
        [HttpGet]
        public decimal GetReservationContactAccountBalance(int pReservationID, int pContactID, int pAccountID, bool pReturnContactBalance)
        {
            try
            {
                return SdhTransaction.CalcReservationContactAccountBalance(pReservationID, pContactID, pAccountID, pReturnContactBalance);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The cached venue is read once into a local, so all three child texts come from the same
        /// object even if a later read of the cache property returned a different instance.
        /// </summary>
        [HttpGet]
        public ChildTexts GetChildTexts()
        {
            try
            {
                SdlVenueInfo lActVenue = SdlCache.ActiveVenueFromDB;
                return new ChildTexts {
                    Child1Text = lActVenue.Child1Text,
                    Child2Text = lActVenue.Child2Text,
                    Child3Text = lActVenue.Child3Text
                };
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Reads the cached venue once, like GetChildTexts, and copies its four reservation texts
        /// into the response object.
        /// </summary>
        [HttpGet]
        public ReservationTexts GetReservationTexts()
        {
            try
            {
                SdlVenueInfo lActVenue = SdlCache.ActiveVenueFromDB;
                return new ReservationTexts
                {
                    ReservationText1 = lActVenue.ReservationText1,
                    ReservationText2 = lActVenue.ReservationText2,
                    ReservationText3 = lActVenue.ReservationText3,
                    ReservationText4 = lActVenue.ReservationText4
                };
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Reads the cached venue once and copies its two contact texts.
        /// </summary>
        [HttpGet]
        public ContactTexts GetContactTexts()
        {
            try
            {
                SdlVenueInfo lActVenue = SdlCache.ActiveVenueFromDB;
                return new ContactTexts
                {
                    ContactText1 = lActVenue.ContactText1,
                    ContactText2 = lActVenue.ContactText2
                };
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached venue's Name. A null venue would raise NullReferenceException, which
        /// is not an ApplicationException and so passes through unwrapped.
        /// </summary>
        [HttpGet]
        public String GetVenueName()
        {
            try
            {
                return SdlCache.ActiveVenueFromDB.Name;
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the RoomStatusStruct loaded by SdhProductStatuses for one product id.
        /// </summary>
        [HttpGet]
        public RoomStatusStruct GetRoomStatus(int pProductID)
        {
            try
            {
                return SdhProductStatuses.LoadRoomStatus(pProductID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the account name from SdlAccount.GetName.
        /// </summary>
        [HttpGet]
        public String GetAccountName(int pAccountID)
        {
            try
            {
                return SdlAccount.GetName(pAccountID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every room type facility from ChannelManagementRooms.
        /// </summary>
        [HttpGet]
        public List<SdlRoomType.RoomTypeFacility> GetAllRoomTypeFacilities()
        {
            try
            {
                return ChannelManagementRooms.GetAllRoomTypeFacilities();
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the internet room type details for one venue and product type pair.
        /// </summary>
        [HttpGet]
        public InternetRoomTypeDetails GetInternetRoomTypeDetails(int pVenueID, int pProductTypeID)
        {
            try
            {
                return ChannelManagementRooms.GetInternetRoomTypeDetails(pVenueID, pProductTypeID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// From here the channel management actions catch every Exception type, so all of their
        /// failures are rewrapped rather than only ApplicationExceptions.
        /// </summary>
        [HttpGet]
        public List<ChannelManagementRates.UploadedRateRule> GetUploadedRateRules(int pProductTypeID, int pPublicRateID, int pCompanyRateID, int pVenueID, int pChannelID)
        {
            try
            {
                return ChannelManagementRates.GetUploadedRateRules(pProductTypeID, pPublicRateID, pCompanyRateID, pVenueID, pChannelID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the active Lordalia specials for one venue.
        /// </summary>
        [HttpGet]
        public List<ChannelManagementLordalia.LordaliaActiveSpecial> GetLordaliaChannelActiveSpecials(int pVenueID)
        {
            try
            {
                return ChannelManagementLordalia.GetActiveSpecials(pVenueID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns all Lordalia specials for the venue, not only active ones; the list type differs
        /// from GetLordaliaChannelActiveSpecials.
        /// </summary>
        [HttpGet]
        public List<LordaliaSpecial> GetAllLordaliaChannelSpecials(int pVenueID)
        {
            try
            {
                return ChannelManagementLordalia.GetAllSpecials(pVenueID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the Lordalia image set for one venue as a single object.
        /// </summary>
        [HttpGet]
        public ChannelManagementLordalia.LordaliaChannelImages GetLordaliaChannelImages(int pVenueID)
        {
            try
            {
                return ChannelManagementLordalia.GetImages(pVenueID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the Lordalia extra product details for one venue.
        /// </summary>
        [HttpGet]
        public List<ChannelManagementLordalia.ExtraProductDetails> GetLordaliaChannelExtraProducts(int pVenueID)
        {
            try
            {
                return ChannelManagementLordalia.GetExtraProducts(pVenueID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the Lordalia room type details for one venue.
        /// </summary>
        [HttpGet]
        public List<ChannelManagementLordalia.RoomTypeDetails> GetLordaliaChannelRoomTypes(int pVenueID)
        {
            try
            {
                return ChannelManagementLordalia.GetRoomTypes(pVenueID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the contract URL string that ChannelManagement holds for one channel id.
        /// </summary>
        [HttpGet]
        public string GetChannelContractURL(int pChannelID)
        {
            try
            {
                return BelraBex.ChannelManagement.GetChannelContractURL(pChannelID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the rate setup list for one venue and channel pair.
        /// </summary>
        [HttpGet]
        public List<RatesSetup> GetVenueChannelRates(int pVenueID, int pChannelID)
        {
            try
            {
                return BelraBex.ChannelManagement.GetVenueChannelRates(pVenueID, pChannelID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns ComboStruct items for the rate selection of one venue and channel.
        /// </summary>
        [HttpGet]
        public List<ComboStruct> GetChannelRateSelection(int pVenueID, int pChannelID)
        {
            try
            {
                return BelraBex.ChannelManagement.GetChannelRateSelection(pVenueID, pChannelID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the room setup list for one venue and channel pair.
        /// </summary>
        [HttpGet]
        public List<RoomsSetup> GetVenueChannelRooms(int pVenueID, int pChannelID)
        {
            try
            {
                return BelraBex.ChannelManagement.GetVenueChannelRooms(pVenueID, pChannelID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the venue and acting user ids and returns ChannelManagement's ResponseStruct
        /// unchanged.
        /// </summary>
        [HttpGet]
        public ResponseStruct DeleteVenueInfoFromInternet(int pVenueID, int pActiveUserID)
        {
            try
            {
                return BelraBex.ChannelManagement.DeleteVenueInfoFromInternet(pVenueID, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the ResponseStruct from ChannelManagement.UploadReservations. Any outcome it
        /// reports must be read from that struct.
        /// </summary>
        [HttpGet]
        public ResponseStruct UploadReservations(int pVenueID, int pActiveUserID)
        {
            try
            {
                return BelraBex.ChannelManagement.UploadReservations(pVenueID, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the rate name, channel, own-website flag and acting user id, and returns the
        /// bool result.
        /// </summary>
        [HttpGet]
        public bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID)
        {
            try
            {
                return BelraBex.ChannelManagement.UploadRateInfo(pRateNameID, pChannelID, pOwnWebsiteChannel, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Asks SdlCache.PMS2WEB for the venue's rate channels through an out parameter. Channel
        /// rates are loaded only when that call returns true; otherwise the result is an empty list
        /// rather than null, so the client can always iterate it.
        /// </summary>
        [HttpGet]
        public List<BelraBex.ChannelManagement.Rates> GetVenueChannelsRates(int pVenueID)
        {
            try
            {
                string[] channels;

                if (BelraBex.SdlCache.PMS2WEB.GetVenueRateChannels(pVenueID, out channels))
                {
                    return BelraBex.ChannelManagement.GetVenueChannelsRates(channels);
                }
                // This is reached when GetVenueRateChannels returns false. The channels value it
                // set is not used in that case.
                return new List<BelraBex.ChannelManagement.Rates>();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Identical to LoadImage: it constructs an SdlImage from the id.
        /// </summary>
        [HttpGet]
        public SdlImage GetImage(int pImgID)
        {
            try
            {
                return new SdlImage(pImgID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the reservation list from SdhGroupReservation for a group reservation id, with
        /// pGroupOnly passed through.
        /// </summary>
        [HttpGet]
        public List<ResInfo> GetOtherReservations(int pGroupResID, bool pGroupOnly)
        {
            try
            {
                return SdhGroupReservation.GetOtherReservations(pGroupResID, pGroupOnly);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Declared as object, so whatever runtime type SdhReservation.CalculateDepositAmount
        /// returns is serialized as-is. The response shape depends entirely on that method.
        /// </summary>
        [HttpGet]
        public object CalculateDepositAmount(int pReservationID, bool pAccomOnly, bool pIncludeCommission)
        {
            try
            {
                return SdhReservation.CalculateDepositAmount(pReservationID, pAccomOnly, pIncludeCommission);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the deposit percentage from SdlCache as a float, using the other account id and
        /// the conference flag.
        /// </summary>
        [HttpGet]
        public float GetDepositPerc(int pOtherAccID, bool pIsConference)
        {
            try
            {
                return SdlCache.GetDepositPerc(pOtherAccID, pIsConference);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the transaction history list for one reservation id.
        /// </summary>
        [HttpGet]
        public List<HistoryTransaction> GetTransactionHistory(int pReservationID)
        {
            try
            {
                return SdhTransaction.GetTransactionHistory(pReservationID);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the rate name, product type and date range to SdhMonthRates. The dates are
        /// bound from the query string like the other DateTime parameters here.
        /// </summary>
        [HttpGet]
        public List<RateDisplayDetails> GetRateDisplayDetails(int pRateNameID, int pProductTypeID, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return SdhMonthRates.GetRateDisplayDetails(pRateNameID, pProductTypeID, pStartDate, pEndDate);
            }
            catch (System.ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

    }
}
