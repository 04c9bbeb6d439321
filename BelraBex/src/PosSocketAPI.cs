/*
 * Talks to a remote reservation server over a TCP socket using a plain-text protocol of tagged,
 * comma-separated records. Requests are written as "<TAG>...<EOF>" strings and sent through
 * TCPClient.Client; the text between the first '>' and the last '<' of each reply is parsed into
 * guest, account or version values. A table's transactions go out as one BATCH message, built by
 * postTable and sent by sendBatch. Only after the server answers TRUE are the transactions flagged
 * in SdTransactions and the account number stored on the table. The constructor opens the client
 * and checks the server version; that result gates every later post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBase;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using BelraBex;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Globalization;

namespace BelraBex
{
    /// <summary>
    /// One instance holds one socket client for the active venue, and its CanBeUsed flag is fixed
    /// when it is constructed.
    /// </summary>
    public class PosSocketAPI
    {
        /// <summary>
        /// Request kinds that sendRequest can turn into a wire message; GuestProducts has no
        /// request text there, so asking for it ends in the default branch.
        /// </summary>
        public enum GetRequests
        {
            ServerVerision,
            PaymentTypes,
            Guests,
            Accounts,
            ReverseBatch,
            GuestProducts
        }

        /// <summary>
        /// Posting prefixes chosen from the reservation or account given; each line tag adds a
        /// suffix such as PAY, TIP, EXP or SALE (for example GSTSALE or CASPAY).
        /// </summary>
        private enum PostTag
        {
            GST,
            ACC,
            CAS
        }

        /// <summary>
        /// Stays null when the venue has no remote IP address, because the constructor returns
        /// before creating it.
        /// </summary>
        private TCPClient.Client mSocketClient;
        /// <summary>
        /// On a development PC the connection goes to the local machine name, and a mismatched
        /// server version is accepted.
        /// </summary>
        private bool mIsDevPC;

        /// <summary>
        /// Set only from CheckServerVersion in the constructor; PostTable refuses to post while it
        /// is false.
        /// </summary>
        public bool CanBeUsed { get; set; }
        /// <summary>
        /// Returns early, with no client and CanBeUsed left false, when the venue has no remote IP;
        /// otherwise it connects on port 1600 and does one version round trip.
        /// </summary>
        public PosSocketAPI()
        {
            if (SdlCache.ActiveVenue.POSRemoteRes.IPAddress == null)
                return;

            // Initialize Socket Client
            string address = SdlCache.ActiveVenue.POSRemoteRes.IPAddress.ToString();
            // Chosen before the client is built because it decides both the target address and
            // whether version mismatches are ignored later.
            mIsDevPC = SdlCache.IsLordaliaDevelopmentPC();
            if (mIsDevPC)
                address = System.Environment.MachineName.ToUpper();
            // The last two arguments are passed straight to TCPClient.Client; every WriteLog call
            // in this class goes through this one client.
            mSocketClient = new TCPClient.Client(address, 1600, "log", "POSAPI");
            if (mIsDevPC)
                mSocketClient.WriteLog("Development PC - Local Connection will be used : " + address);
            // Check server version matches current version
            this.CanBeUsed = CheckServerVersion();
        }

        public bool CheckServerVersion()
        {
            Version myVersion = AssemblyName.GetAssemblyName(Application.ExecutablePath).Version;
            // sendRequest returns null on any send, format or parse failure, and that is what the
            // null check below catches.
            Version remoteVersion = sendRequest<Version>(GetRequests.ServerVerision);
            if (remoteVersion == null)
            {
                mSocketClient.WriteLog("Could not get remote Server Version !");
                return false;
            }
            else
                if (!remoteVersion.ToString(3).Equals(myVersion.ToString(3)) && !mIsDevPC)
                {
                    mSocketClient.WriteLog("The remote machine has a Lordalia version of " + remoteVersion.ToString(3) + " and does not match your current Lordalia version of " + myVersion.ToString(3));
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Tries ToString(4) down to ToString(1) and returns the first that works, because
        /// Version.ToString(n) throws when n is more than the number of components defined. For
        /// example, 3.1 gives "3.1" after the 4 and 3 attempts fail.
        /// </summary>
        private string getVersionStr(Version pVersion)
        {
            string retVal = string.Empty;

            for (int x = 4; x > 0; x--)
            {
                try
                {
                    retVal = pVersion.ToString(x);
                    return retVal;
                }
                catch
                {
                    continue;
                }
            }

            // Reached only if all four attempts throw.
            throw new ArgumentException();
        }

        /// <summary>
        /// Greedy lookarounds take everything from just after the first '&gt;' to just before the
        /// last '&lt;' on one line, so "&lt;VERSION&gt;1.2.3&lt;EOF&gt;" yields "1.2.3", and inner
        /// tags such as &lt;G&gt; in a guest reply are kept for later parsing.
        /// </summary>
        private static Match GetTagRegex(string response)
        {
            return Regex.Match(response, @"(?<=>)(.*)(?=<)");
        }

        /// <summary>
        /// Builds the request text, sends it, strips the outer tags and converts the payload to T.
        /// Every failure path, including the exceptions thrown inside the try, falls through to
        /// ChangeType(null), which gives null for the reference types used here; callers test for
        /// null.
        /// </summary>
        private T sendRequest<T>(GetRequests pRequestEnum, string pReceiptStr = "")
        {
            string data = string.Empty;
            string response = string.Empty;

            try
            {
                switch (pRequestEnum)
                {
                    case GetRequests.ServerVerision:
                        data = "<VERSION><EOF>";
                        break;
                    case GetRequests.PaymentTypes:
                        data = "<PAYMENTS><EOF>";
                        break;
                    case GetRequests.Guests:
                        data = "<GSTP><EOF>";
                        break; 
                    case GetRequests.Accounts:
                        data = "<ACC><EOF>";
                        break;
                    case GetRequests.ReverseBatch:
                        // A reverse-batch request needs the receipt text, which is placed between
                        // the tag and <EOF>.
                        if (string.IsNullOrEmpty(pReceiptStr))
                            throw new Exception("Invalid POS Receipt for REVERSEBATCH !");
                        data = "<REVERSEBATCH>" + pReceiptStr + "<EOF>";
                        break; 
                    default:
                        // Request kinds with no wire text, such as GuestProducts, land here and
                        // come back as null after being logged.
                        throw new Exception("Invalid Request !");
                }

                // A single blocking round trip; an empty reply is treated like a failed request.
                response = mSocketClient.SendData(data);
                if (string.IsNullOrEmpty(response))
                    return (T)Convert.ChangeType(null, typeof(T));

                Match matches = GetTagRegex(response);
                if (matches.Success == true)
                    response = matches.Value.Trim();
                else
                {
                    mSocketClient.WriteLog("The Server responded with a invalid format. Could not find character '>' or '<', Data: " + response);
                    return (T)Convert.ChangeType(null, typeof(T));
                }

                // The second switch converts the payload. PaymentTypes and ReverseBatch are sent,
                // but their replies throw NotSupportedException, which the catch below logs before
                // returning null.
                switch (pRequestEnum)
                {
                    case GetRequests.ServerVerision:
                        // Version is not IConvertible, but because the value already has type T,
                        // ChangeType hands the same object back.
                        return (T)Convert.ChangeType(new Version(response), typeof(T));
                    case GetRequests.PaymentTypes:
                        throw new NotSupportedException();
                    case GetRequests.Guests:
                        return (T)Convert.ChangeType(SocketDataConverter.FormatStringToGuests(response), typeof(T));
                    case GetRequests.Accounts:
                        return (T)Convert.ChangeType(SocketDataConverter.FormatStringToAccounts(response), typeof(T));
                    case GetRequests.ReverseBatch:
                        throw new NotSupportedException();

                }
            }
            catch (Exception ex)
            {
                // Guards the log call only; the method still returns null below.
                if (mSocketClient != null)
                    mSocketClient.WriteLog("Send Request Error.", ex);
            }
            return (T)Convert.ChangeType(null, typeof(T));
        }

        /// <summary>
        /// Turns the server's comma-separated text into structs and packs outgoing transactions
        /// into tagged lines.
        /// </summary>
        public static class SocketDataConverter
        {
            /// <summary>
            /// One in-house guest as sent by the server: eight leading fields, followed by that
            /// guest's products.
            /// </summary>
            public struct SocketGuestDetails
            {
                public string Room;
                public int Folio;
                public int GroupFolio;
                public string Lastname;
                public double POSLimit;
                public string ReservationStatus;
                public DateTime DateArrival;
                public DateTime DateDepart;
                public List<Structs.ReservationProductDetails> Products;
            }

            /// <summary>
            /// Each record between &lt;G&gt; and &lt;GEOF&gt; holds eight guest fields before an
            /// optional "&lt;GSTP&gt;" product block. Fields are trimmed and read in fixed
            /// positions, with numbers parsed in the current culture, so a record with fewer than
            /// eight fields or a bad number throws. That exception is caught by sendRequest, and
            /// the whole list is discarded.
            /// </summary>
            public static List<SocketGuestDetails> FormatStringToGuests(string pString)
            {
                List<SocketGuestDetails> retVal = new List<SocketGuestDetails>();
                string guestSingleStr = string.Empty;
                string[] guestData;

                foreach (string guestSingleRecord in splitByGuest(pString))
                {           
                    // splitByGuest trims each match, so a blank record comes through as an empty
                    // string and is skipped here.
                    if (guestSingleRecord != string.Empty)
                    {
                        // removing unwanted data from guest reading
                        if (guestSingleRecord.Contains("<GSTP>"))
                            guestSingleStr = guestSingleRecord.Substring(0, guestSingleRecord.IndexOf("<GSTP>"));
                        else
                            guestSingleStr = guestSingleRecord;

                        // Only the text before "<GSTP>" is split here; the product parser below is
                        // given the full record instead.
                        guestData = guestSingleStr.Split(',').Select(s => s.Trim()).ToArray();
                        SocketGuestDetails guest = new SocketGuestDetails
                        {
                            Room = guestData[0],
                            Folio = Convert.ToInt32(guestData[1]),
                            GroupFolio = Convert.ToInt32(guestData[2]),
                            Lastname = guestData[3],
                            POSLimit = Convert.ToDouble(guestData[4]),
                            ReservationStatus = guestData[5],
                            DateArrival = DateTime.ParseExact(guestData[6].Substring(0, 10), "dd/MM/yyyy", null),
                            DateDepart = DateTime.ParseExact(guestData[7].Substring(0, 10), "dd/MM/yyyy", null),
                            Products = formatStringToGuestsProducts(guestSingleRecord)
                        };
                        retVal.Add(guest);
                    }              
                }
                return retVal;
            }

            /// <summary>
            /// Products are a flat run of comma-separated fields, twelve per product, which splitBy
            /// cuts into one string per product.
            /// </summary>
            private static List<Structs.ReservationProductDetails> formatStringToGuestsProducts(string pString)
            {

                List<Structs.ReservationProductDetails> retVal = new List<Structs.ReservationProductDetails>();

                // Greedy, so with several product blocks in one record the match runs from the
                // first "<GSTP>" to the last "<GSTPEOF>". With no match, the record has no
                // products and an empty list is returned.
                Regex rx = new Regex(@"<GSTP>(.*)<GSTPEOF>");
                Match productsMatch = rx.Match(pString);
                if (productsMatch.Success)
                    pString = productsMatch.Groups[1].Value;
                else
                    return retVal;
                if (string.IsNullOrEmpty(pString))
                    return retVal;

                // With twelve fields per product, the twelfth comma ends one product and starts
                // the next.
                foreach (string productData in splitBy(pString, ',', 12))
                {
                    if (productData != string.Empty)
                    {
                        string[] Detail;
                        Detail = productData.Split(',').Select(s => s.Trim()).ToArray();
                        // Fields are read by position: transaction, date, product, names,
                        // quantity, prices, reservation, room, account and contact. The four flags
                        // are not sent by the server and are set to fixed values here.
                        Structs.ReservationProductDetails ProdDetails = new Structs.ReservationProductDetails
                        {
                            TransactionID = Convert.ToInt32(Detail[0]),
                            EffectiveDate = Convert.ToDateTime(Detail[1]),
                            ProductID = Convert.ToInt32(Detail[2]),
                            ProductName = Detail[3],
                            ProductTypeName = Detail[4],
                            Quantity = Convert.ToInt32(Detail[5]),
                            UnitPrice = Convert.ToDecimal(Detail[6]),
                            TotalPrice = Convert.ToDecimal(Detail[7]),
                            ReservationID = Convert.ToInt32(Detail[8]),
                            RoomName = Detail[9],
                            AccountID = Convert.ToInt32(Detail[10]),
                            ContactID = Convert.ToInt32(Detail[11]),
                            BlockPOS = false,
                            AlreadyConsumed = false,
                            IsPOSPrinted = false,
                            MaySwopInPos = true
                        };
                        retVal.Add(ProdDetails);
                    }
                }
                return retVal;
            }

            /// <summary>
            /// One account as sent by the server: five fields in the order they are read below.
            /// </summary>
            public struct SocketAccountDetails
            {
                public string AccountName;
                public string Address;
                public string AccountNumber;
                public double POSLimit;
                public double DebtorBalance;
            }

            /// <summary>
            /// The reply is a flat list of comma-separated fields, five per account. An empty
            /// string yields an empty list, but a last group with fewer than five fields throws on
            /// indexing.
            /// </summary>
            public static List<SocketAccountDetails> FormatStringToAccounts(string pString)
            {
                List<SocketAccountDetails> retVal = new List<SocketAccountDetails>();

                foreach (string accSingleData in splitBy(pString, ',', 5))
                {

                    string[] AccDatas = accSingleData.Split(',').Select(s => s.Trim()).ToArray();
                    SocketAccountDetails account = new SocketAccountDetails
                    {
                        AccountName = AccDatas[0],
                        Address = AccDatas[1],
                        AccountNumber = AccDatas[2],
                        POSLimit = Convert.ToDouble(AccDatas[3]),
                        DebtorBalance = Convert.ToDouble(AccDatas[4])
                    };
                    retVal.Add(account);
                }
                return retVal;
            }

            /// <summary>
            /// Lazily cuts the input after every nth separator and drops that closing separator.
            /// For "a,b,c,d" with nth 2, the first pass stops after the second comma at index 4 and
            /// yields "a,b"; the second pass reaches the end and yields "c,d" unchanged.
            /// </summary>
            private static IEnumerable<String> splitBy(String pInput, char pSeparator, int nth)
            {
                int index = 0, currentIndex = 0;

                while (currentIndex < pInput.Length)
                {
                    int charCount = 0;
                    while (currentIndex < pInput.Length && charCount < nth)
                        if (pInput[currentIndex++] == pSeparator)
                            charCount++;

                    // The separator is removed only when the loop stopped before the end of the
                    // input; at the end nothing is removed, so a trailing separator stays in the
                    // last piece.
                    yield return pInput.Substring(index, currentIndex - index - (currentIndex < pInput.Length ? 1 : 0));
                    index = currentIndex;
                }
            }

            /// <summary>
            /// Lazy matching pairs each &lt;G&gt; with the nearest following &lt;GEOF&gt;, so
            /// several guests on one line come out as separate records; text outside any pair is
            /// ignored.
            /// </summary>
            private static IEnumerable<string> splitByGuest(string pString)
            {
                Regex rx = new Regex(@"(?<=<G>)(.*?)(?=<GEOF>)");

                MatchCollection mcol = rx.Matches(pString);
                foreach (Match guestMatch in mcol)
                    yield return guestMatch.ToString().Trim();
            }

            /// <summary>
            /// One sale, tip or expense line as it is posted; ToString writes the fields in a fixed
            /// order that the server reads by position.
            /// </summary>
            public struct SocketTranDetails
            {

                public string Reference;
                public string Date;
                public string Time;
                public string Receipt;

                public decimal ExclAmt;
                public decimal VATAmt;
                public string TermNo;
                public int Split;
                public string WaiterName;
                /// <summary>
                /// Always empty: the getter returns a constant, and the private setter only
                /// overwrites its own parameter, so the serialized field is blank.
                /// </summary>
                public string TransactionPeriod
                {
                    get { return string.Empty; }
                    private set { value = string.Empty; }
                }
                public string Category;
                public int SwoppedTransactionID;

                /// <summary>
                /// Writes twelve comma-separated fields and wraps them in the given tag. Amounts
                /// use the invariant culture, so 12.5 is always written with a point whatever the
                /// machine's locale; text fields are written as they stand.
                /// </summary>
                internal static string ToString(string pTag, SocketTranDetails T)
                {
                    string retVal = string.Empty;
                    retVal += T.Reference + ",";
                    retVal += T.Date + ",";
                    retVal += T.Time + ",";
                    retVal += T.Receipt + ",";
                    retVal += T.ExclAmt.ToString(CultureInfo.InvariantCulture) + ",";
                    retVal += T.VATAmt.ToString(CultureInfo.InvariantCulture) + ",";
                    retVal += T.TermNo + ",";
                    retVal += T.Split.ToString() + ",";
                    retVal += T.WaiterName + ",";
                    retVal += T.TransactionPeriod + ",";
                    retVal += T.Category + ",";
                    retVal += T.SwoppedTransactionID.ToString();

                    return addTags(pTag, retVal);
                }


            }

            /// <summary>
            /// One payment line; its field order differs from SocketTranDetails, and Reference is
            /// written last and only for some tags.
            /// </summary>
            public struct SocketPayTranDetails
            {
                public int PaymentTypeID;
                public string Reference;
                public string Date;
                public string Time;
                public string Receipt;
                public string TermNo;
                public decimal Ammount;
                public string WaiterName;

                /// <summary>
                /// Writes seven fields. For tags containing GST or ACC, such as GSTPAY, the
                /// reservation ID or account number follows as an eighth field, so a CASPAY line
                /// has seven fields.
                /// </summary>
                internal static string ToString(string pTag, SocketPayTranDetails T)
                {
                    string retVal = string.Empty;
                    retVal += T.PaymentTypeID.ToString() + ",";
                    retVal += T.Date + ",";
                    retVal += T.Time + ",";
                    retVal += T.Receipt + ",";
                    retVal += T.TermNo + ",";
                    retVal += T.Ammount.ToString(CultureInfo.InvariantCulture) + ",";
                    retVal += T.WaiterName;
                    
                    if (pTag.Contains("GST") || pTag.Contains("ACC"))
                        retVal += "," + T.Reference;
                    return addTags(pTag, retVal);
                }
            }

            /// <summary>
            /// "gstsale " becomes "&lt;GSTSALE&gt;data&lt;GSTSALEEOF&gt;", since the tag is
            /// upper-cased and trimmed before being used for both markers.
            /// </summary>
            private static string addTags(string pOpenTag, string pData)
            {
                pOpenTag = pOpenTag.ToUpper().Trim();
                return "<" + pOpenTag + ">" + pData + "<" + pOpenTag + "EOF>";
            }

            /// <summary>
            /// Joins the lines with no separator and wraps them as
            /// &lt;BATCH&gt;...&lt;BATCHEOF&gt;; an empty list gives an empty batch.
            /// </summary>
            public static string Batch(List<string> transactions)
            {
                string sendThis = string.Join("", transactions.ToArray());
                return addTags("BATCH", sendThis);
            }
        }

        /// <summary>
        /// Returns a list of In House Guests. The list is empty if there are no Guests
        /// </summary>
        public List<Structs.POSRemoteResInHouseGuests> GetInHouseGuests()
        {
            // Null here means the request failed or could not be parsed, and that case gives an
            // empty list, the same as when there are no guests.
            List<SocketDataConverter.SocketGuestDetails> RemoteResInHouseGuests = sendRequest<List<SocketDataConverter.SocketGuestDetails>>(GetRequests.Guests);
            List<Structs.POSRemoteResInHouseGuests> retVal = new List<Structs.POSRemoteResInHouseGuests>();

            if (RemoteResInHouseGuests != null)
            {
                foreach (var guest in RemoteResInHouseGuests)
                {
                    // Folio maps to ReservationID and GroupFolio to GroupReservationID; the
                    // guest's POSLimit is not carried into the result.
                    retVal.Add(new Structs.POSRemoteResInHouseGuests
                    {
                        ReservationID = guest.Folio,
                        GroupReservationID = guest.GroupFolio,
                        RoomName = guest.Room,
                        ReservationStatus = guest.ReservationStatus,
                        LastName = guest.Lastname,
                        DateArrival = guest.DateArrival,
                        DateDepart = guest.DateDepart,
                        Products = guest.Products
                    });

                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns a list of Accounts. The list is empty if there are no results.
        /// </summary>
        public List<Structs.POSRemoteResAccount> GetAccounts()
        {
            // As with guests, a failed request and an empty reply both give an empty list.
            List<SocketDataConverter.SocketAccountDetails> RemoteResAccounts = sendRequest<List<SocketDataConverter.SocketAccountDetails>>(GetRequests.Accounts);
            List<Structs.POSRemoteResAccount> retVal = new List<Structs.POSRemoteResAccount>();

            if (RemoteResAccounts != null)
            {
                foreach (var guest in RemoteResAccounts)
                {
                    retVal.Add(new Structs.POSRemoteResAccount
                    {
                        AccountNumber = guest.AccountNumber,
                        AccountName = guest.AccountName,
                        Address = guest.Address,
                        POSLimit = guest.POSLimit,
                        DebtorBalance = guest.DebtorBalance
                    });
                }
            }
            return retVal;
        }

        /// <summary>
        /// Will Post the transactions for the pPosTab provided.
        /// Note: This function might still fail if the transactions are already in the given POSRemoteRes installation.
        /// 
        /// pSwappedTransactions is a Key/Value pair indicating what transactionID Has Been Swapped, 
        /// it's expected to contain the Old TransID as the Key and the New TransID as the Value 
        /// 
        /// </summary>
        /// <returns>Indicates whether the table was posted successfull or not. If unsuccessfull, check pErrMessage for the detailed message</returns>  
        
        public bool PostTable(SdhPosTab pPosTab, int pResID, string pAccNumber, out string pErrMessage, Dictionary<int, int> pSwappedTransactions = null)
        {
            // Every return path leaves pErrMessage set, empty on success, because it is an out
            // parameter.
            pErrMessage = String.Empty;
            bool bRetVal = false;

            // These venue checks are repeated on every call, because the settings may differ from
            // the time the constructor ran.
            if (SdlCache.ActiveVenue.POSRemoteRes.IPAddress == null || String.IsNullOrEmpty(SdlCache.ActiveVenue.POSRemoteRes.IPAddress.ToString()))
            {
                pErrMessage = "The remote servers IP address is not set.";
                return bRetVal;
            }
            else if (!SdlCache.ActiveVenue.POSRemoteRes.PostCasualSales && pResID <= 0 && String.IsNullOrEmpty(pAccNumber))
            {
                pErrMessage = "Casual Sale postings not activated";
                return bRetVal;
            }

            // CanBeUsed is not re-evaluated here, so a server that became reachable or upgraded
            // after construction needs a new instance.
            if (this.CanBeUsed)
                bRetVal = postTable(pPosTab, pResID, pAccNumber, out pErrMessage, pSwappedTransactions);
            else
                pErrMessage = "Could not connect to the remote server for PostTable.";

            return bRetVal;
        }

        /// <summary>
        /// Strips question marks and turns straight and curly apostrophes into backticks, so the
        /// posted text carries neither.
        /// </summary>
        private string fixChars(string pValue)
        {
            pValue = pValue.Replace("?", "");
            pValue = pValue.Replace("'", "`");
            pValue = pValue.Replace("’", "`");
            return pValue.Trim();
        }

        /// <summary>
        /// Chooses a posting tag, packs each of the table's transactions into a tagged line, sends
        /// all of them as one batch and, only on success, marks the packed transactions as posted.
        /// Any exception while packing stops the post before anything is sent.
        /// </summary>
        private bool postTable(SdhPosTab pPosTab, int pResID, string pAccNumber, out string pErrMessage, Dictionary<int, int> pSwappedTransactions = null)
        {
             pErrMessage = string.Empty;

            if (pPosTab.Closed || pPosTab.IsDeleted)
            {
                pErrMessage = "Table is already Closed";
                return false;
            }

            string tag = string.Empty;
            List<string> transactions = new List<string>();
            List<int> postedTranIDs = new List<int>();
            // The receipt sent with every line is "<PosTabID>_<trimmed name>", for example 57_Bar
            // 3, and it also prefixes log messages for this table.
            string tableIDName = string.Format("{0}_{1}", pPosTab.PosTabID, pPosTab.Name.Trim());

            try
            {
                // Get transactions to be posted
                List<SdhTransaction> TransLst = SdhTransaction.LoadPosTableTransactions(pPosTab.PosTabID);
                // A reservation takes precedence over an account: with pResID 42 and account "A1"
                // the lines are tagged GST and referenced by 42.
                if (pResID > 0)
                    tag = PostTag.GST.ToString();
                else if (!string.IsNullOrEmpty(pAccNumber))
                    tag = PostTag.ACC.ToString();
                else
                {
                    // No Reservation/Account, might need to be CAS for casual sales. 
                    // First check if they are allowed, and if so, check if they are Zero balance
                    // All post table only posts transactions if there is no reservstaion/account connected to the sale
                    // This is a final check.
                    tag = PostTag.CAS.ToString();
                    if (!SdlCache.ActiveVenue.POSRemoteRes.PostCasualSales)
                    {
                        pErrMessage = "Cannot Post Casual Sales";
                        return false;
                    }
                    else
                    {
                        decimal pBalance = 0;
                        // Sums every transaction, payments included, so a casual table posts only
                        // when sales and payments cancel out, as in 50 of sales against a payment
                        // of -50.
                        TransLst.ForEach(t => pBalance += t.Amount);
                        if (!SdlCache.IsZero(pBalance))
                        {
                            pErrMessage = tableIDName + " - Casual Sale Balances must be Zero!";
                            mSocketClient.WriteLog(pErrMessage);
                            return false;
                        }
                    }
                }

                if (String.IsNullOrEmpty(tag))
                {
                    pErrMessage = "<tag> may not be empty";
                    mSocketClient.WriteLog(pErrMessage);
                    return false;
                }

                foreach (SdhTransaction T in TransLst)
                {
                    // First throws when the user is missing from the cache; the catch below then
                    // fails the whole table with nothing sent.
                    SdlUser RecBy = SdlCache.Users.First( u => u.UserID == T.UserID);
                    if (T.PaymentTypeID > 0)
                    {
                        // Payment
                        SocketDataConverter.SocketPayTranDetails pay = new SocketDataConverter.SocketPayTranDetails()
                        {
                            Reference = getReference(tag, pResID, pAccNumber),
                            Receipt = tableIDName,
                            PaymentTypeID = T.PaymentTypeID,
                            Date = (T.DateEffective).ToString("dd/MM/yyyy"),
                            Time = (T.DateEffective).ToString("H:mm:ss"),
                            TermNo = T.POSTerminalID,
                            Ammount = T.Amount,
                            WaiterName = (RecBy.Firstname + " " + RecBy.Lastname).Trim()
                        };

                        // A payment is packed with a tag such as GSTPAY, using the same reference
                        // the sale lines get for this tag.
                        transactions.Add(SocketDataConverter.SocketPayTranDetails.ToString(tag + "PAY", pay));
                    }
                    else if (T.ExpenseTypeID > 0)
                    {
                        // Expense 
                        bool isTip = T.ExpenseTypeID == (int)Enums.ExpenseTypes.Tips;
                        string expName = SdlCache.ExpenseTypes.First(e => e.ExpenseTypeID == T.ExpenseTypeID).Name;

                        var e = new SocketDataConverter.SocketTranDetails()
                        {
                            Receipt = tableIDName,
                            Reference = getReference(tag, pResID, pAccNumber),
                            Date = T.DateEffective.ToString("dd/MM/yyyy"),
                            Time = (T.DateEffective).ToString("H:mm:ss"),
                            ExclAmt = T.Amount - T.Tax1,
                            VATAmt = T.Tax1,
                            TermNo = T.POSTerminalID,
                            Split = 0,
                            WaiterName = (RecBy.Firstname + " " + RecBy.Lastname).Trim(),
                            Category = expName
                        };

                        if (isTip)
                            transactions.Add(SocketDataConverter.SocketTranDetails.ToString(tag + "TIP", e));
                        else
                            transactions.Add(SocketDataConverter.SocketTranDetails.ToString(tag + "EXP", e));
                    }
                    else if (T.LevyID > 0)
                    {
                        // Levy
                        continue;
                    }
                    else if (T.ProductID > 0)
                    {
                        // Product
                        string CatName = string.Empty;
                        // The category sent is the cached product's name; First throws if the
                        // product is not cached.
                        CatName = SdlCache.Products.First(pr => pr.ProductID == T.ProductID).Name;

                        var s = new SocketDataConverter.SocketTranDetails()
                        {
                            Receipt = tableIDName,
                            Reference = getReference(tag, pResID, pAccNumber),
                            Date = T.DateEffective.ToString("dd/MM/yyyy"),
                            Time = (T.DateEffective).ToString("H:mm:ss"),
                            ExclAmt = (T.AmountInclLevies > 0 ? T.AmountInclLevies : T.Amount) - T.Tax1,
                            VATAmt = T.Tax1,
                            TermNo = T.POSTerminalID,
                            Split = 0,
                            WaiterName = (RecBy.Firstname + " " + RecBy.Lastname).Trim(),
                            Category = CatName.Trim(),
                            SwoppedTransactionID = getSwoppedTransactionID(tag, T.TransactionID, pSwappedTransactions)
                        };

                        // Clear Bad Characters
                        if (!string.IsNullOrEmpty(s.Category))
                            s.Category = fixChars(s.Category);
                        // Only the category and waiter name are cleaned, and only on product
                        // lines; payment and expense lines send these fields unchanged.
                        if (!string.IsNullOrEmpty(s.WaiterName))
                            s.WaiterName = fixChars(s.WaiterName);

                        // A transaction that is none of payment, expense, levy or product adds no
                        // line, but its ID is still recorded as posted below.
                        transactions.Add(SocketDataConverter.SocketTranDetails.ToString(tag + "SALE", s));
                    }

                    // Add to Posted list
                    postedTranIDs.Add(T.TransactionID);
                }
            }
            catch (Exception ex)
            {
                // A packing failure returns before any data is sent, so no transaction is marked.
                pErrMessage = "Transaction packing Failed";
                mSocketClient.WriteLog(pErrMessage, ex);
                return false;
            }

            // Send batch
            bool SendResult = sendBatch(SocketDataConverter.Batch(transactions), out pErrMessage);
            // sendBatch sets a message on every failure path and leaves it empty on success.
            if (!string.IsNullOrEmpty(pErrMessage))
                mSocketClient.WriteLog(tableIDName + " - " + pErrMessage);

            // Mark as posted to the socket
            if (SendResult == true)
            {
                // Marks only the IDs that were packed for this batch; a failure here is logged by
                // the callee and does not change the result returned.
                markPosTabTransAsPosted(postedTranIDs);

                // update external acc number in posTabs
                if (!string.IsNullOrEmpty(pAccNumber))
                    setPosTabExternalAccID(pPosTab.PosTabID, pAccNumber);
            }

            return SendResult;
        }

        /// <summary>
        /// Stores the account number on the table after a successful account post. The number is
        /// bound as a parameter, and the ID is an int built into the text; errors are logged, not
        /// rethrown.
        /// </summary>
        private void setPosTabExternalAccID(int posTabID, string pAccNumber)
        {
            try
            {
                if (string.IsNullOrEmpty(pAccNumber))
                    return;

                // set postab account id
                string pExternalAccSQL = "UPDATE SdPosTabs " + "SET ExternalAccountID = @AccNumber" + " WHERE PosTabID =" + posTabID.ToString();

                using (SqlConnection cn = SBase.Utils.newConnection())
                using (SqlCommand cmd = new SqlCommand(pExternalAccSQL, cn))
                {
                    cmd.Parameters.AddWithValue("@AccNumber", pAccNumber);
                    cn.Open();
                    if (cmd.ExecuteNonQuery() <= 0)
                        mSocketClient.WriteLog(string.Format("ExternalAccountID not set for Account ({0})", posTabID));
                }
            }
            catch (Exception ex)
            {
                mSocketClient.WriteLog(string.Format("ExternalAccountID not set for Account ({0})", posTabID), ex);
            }
        }

        /// <summary>
        /// Only reservation posts carry a swap: the old transaction ID is looked up as the key, and
        /// the new ID is sent. If the ID is absent, the tag is not GST or no map is given, 0 is
        /// sent.
        /// </summary>
        private int getSwoppedTransactionID(string pTag, int pPosTranID, Dictionary<int, int> pSwappedTransactions)
        {
            // If the transaction is going to posted on a reservation, check if the sent transaction is already posted on the a POSRemoteRes
            if (pTag == PostTag.GST.ToString() && pPosTranID > 0 && pSwappedTransactions != null)
            {
                int newTransID = 0;
                if (pSwappedTransactions.TryGetValue(pPosTranID, out newTransID))
                    return newTransID;
            }

            return 0;
        }

        /// <summary>
        /// Builds an IN list from the positive IDs only, so [12, 0, 15] becomes "12,15"; a null,
        /// empty or all-zero list returns without touching the database.
        /// </summary>
        private void markPosTabTransAsPosted(List<int> postedTranIDs)
        {
            string transactionIDs = string.Empty;
            try
            {
                // Mark transactions as Posted
                if (postedTranIDs != null && postedTranIDs.Count > 0)
                    transactionIDs = string.Join(",", postedTranIDs.Where(n => n > 0).Select(n => n.ToString()).ToArray());

                if (String.IsNullOrEmpty(transactionIDs))
                    return;

                // The IN list is built from ints, so only digits and commas reach the SQL text.
                string tranSQL = "UPDATE SdTransactions " +
                    "SET IsPostedToSocket=" + SBase.Utils.SQLBoolean(true) +
                    " WHERE TransactionID IN(" + transactionIDs + ")";

                // A database failure is logged and swallowed; the batch is already accepted by the
                // server at this point.
                using (SqlConnection cn = SBase.Utils.newConnection())
                using (SqlCommand cmd = new SqlCommand(tranSQL, cn))
                {
                    cn.Open();
                    if (cmd.ExecuteNonQuery() <= 0)
                        mSocketClient.WriteLog("Transactions not marked as Posted (" + transactionIDs + ")");
                }
            }
            catch (Exception ex)
            {
                mSocketClient.WriteLog("Transactions not marked as Posted (" + transactionIDs + ")", ex);
            }
        }

        /// <summary>
        /// The reference field for each line: the reservation ID for GST, the account number for
        /// ACC, and "0" for casual sales.
        /// </summary>
        private string getReference(string pTag, int pResID, string pAccNumber)
        {
            if (pTag == PostTag.GST.ToString())
                return pResID.ToString();
            else if (pTag == PostTag.ACC.ToString())
                return pAccNumber;
            return "0";
        }

        /// <summary>
        /// Success depends only on the inner text of the reply containing "TRUE". Any other inner
        /// text is a failure, with "FALSE," removed to leave the reason: "FALSE,no folio" gives
        /// "Send Failed - no folio", and "FALSE," alone gives "Send Failed - Server gave no
        /// reason".
        /// </summary>
        private bool sendBatch(string batch, out string pErrMessage)
        {

            bool sendToSocketResult = false;
            pErrMessage = string.Empty;

            // send
            string batchResponse = mSocketClient.SendData(batch);
            // An empty reply and a reply without a '>'...'<' pair both fail, each with its own
            // message.
            if (!string.IsNullOrEmpty(batchResponse))
            {
                Match matches = GetTagRegex(batchResponse);
                if (matches.Success == true)
                {
                    batchResponse = matches.Value.Trim();
                    if (batchResponse.Contains("TRUE"))
                        sendToSocketResult = true;
                    else
                    {
                        sendToSocketResult = false;
                        pErrMessage = batchResponse.Replace("FALSE,", "").Trim();
                        if (string.IsNullOrEmpty(pErrMessage))
                            pErrMessage = "Server gave no reason";
                        pErrMessage = "Send Failed - " + pErrMessage;
                    }
                }
                else
                    pErrMessage = "Server did not respond with valid data";
            }
            else
                pErrMessage = "Server did not send any data";

            return sendToSocketResult;
        }
    }
}
