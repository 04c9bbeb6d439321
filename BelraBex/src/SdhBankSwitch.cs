/*
 * Drives a card payment exchange with a local service on TCP port 4243. Requests are
 * pipe-delimited ASCII, each prefixed with a 4-byte big-endian length, and replies are parsed as
 * pipe-delimited text. Callers step through the calls in order. Initialise opens the socket.
 * LoadMerchantDetails then fills the merchant and support details; it must come second because
 * Initialise blanks the merchant IDs. ConnectToMerchant signs on and stores the session ID. Then
 * come a send method and its matching response method, the confirmation, the sign-off and
 * Disconnect. Send methods leave the reply in mReceiveBuffer, and the response methods parse it
 * from there.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Diagnostics;

namespace BelraBex
{
    /// <summary>
    /// Holds one connection and one session at a time, and the fields below carry state from one
    /// step to the next, so a single instance runs the whole exchange in order.
    /// </summary>
    public class SdhBankSwitch
    {

        /// <summary>
        /// Status returned by most public methods; each clears it through messageInitialise before
        /// setting its own outcome, so it only describes the latest call.
        /// </summary>
        private Structs.ReturnMessage mMessage;
        private string mRefNum; //Random reference number generated for a single sale
        private string mAmount; //Amount sent and received from Trade merchant
        private string mResponseCode; //Transaction response code
        /// <summary>
        /// No method in this class sets it; it holds only what callers assign through
        /// SuccessfulTran.
        /// </summary>
        private bool mSuccess;
        private Structs.SupportContact mSupport; //support contact details
        private Structs.MerchantInfo mMerchantInfo; //merchant details from TERM.conf file
        /// <summary>
        /// Set by ConnectResponse from an approved sign-on reply and sent in every later request,
        /// including the sign-off.
        /// </summary>
        private string mSessID; //session id of merhant
        /// <summary>
        /// Shared hand-off between each send method, which fills it from one Read, and the response
        /// method that decodes it afterwards; it is allocated in Initialise.
        /// </summary>
        private byte[] mReceiveBuffer; //brt_receive_buffer length of 4096
        /// <summary>
        /// The reader and the writer below both wrap the same NetworkStream from mTcpClient, so
        /// both end when Disconnect closes the client.
        /// </summary>
        private BinaryReader mConnReceive; //connect to the port to receive
        private BinaryWriter mConnSend; //Connect to the port to send
        private TcpClient mTcpClient; //connect client to port of merchant

        public Structs.ReturnMessage Message
        {
            get { return mMessage; }
            set { mMessage = value; }
        }

        public bool SuccessfulTran
        {
            get { return mSuccess; }
            set { mSuccess = value; }
        }

        public SdhBankSwitch()
        {

        }

        /// <summary>
        /// Resets per-session state and opens the connection. Its result is createConn's own
        /// status, not mMessage, which stays cleared.
        /// </summary>
        public Structs.ReturnMessage Initialise()
        {

            messageInitialise();

            mAmount = "";
            // One reference number per Initialise, so every transaction sent in this session
            // carries the same one.
            mRefNum = randomRefNumber(); //give it a random reference number
            mMerchantInfo.mMerchantID = "";
            mMerchantInfo.mTerminalID = "";
            mSessID = "";
            mResponseCode = "";
            mReceiveBuffer = new byte[4096]; //Length of receive buffer

            // A failed connect does not throw; it comes back as an unsuccessful status naming the
            // port.
            return createConn(4243);
        }

        private void messageInitialise()
        {
            mMessage.mSuccessfull = false;
            mMessage.mMessage = "";
        }

        /// <summary>
        /// Builds and returns its own status while also clearing the shared mMessage. Any exception
        /// from connecting, such as a refused connection, is swallowed and reported as a failure.
        /// </summary>
        private Structs.ReturnMessage createConn(int pPort)
        {
            messageInitialise();

            Structs.ReturnMessage mRetVal = new Structs.ReturnMessage();
            int mPort = pPort;
            try
            {
                // The host is fixed to the local machine; only the port varies.
                mTcpClient = new TcpClient("localhost", mPort);
                NetworkStream ns;
                ns = mTcpClient.GetStream();
                mConnReceive = new BinaryReader(ns);
                mConnSend = new BinaryWriter(ns);

                mRetVal.mSuccessfull = true;
                mRetVal.mMessage = "Connected to the Trade Merchant on port " + mPort.ToString() + "\r\n\r\n";
            }
            catch
            {
                mRetVal.mSuccessfull = false;
                mRetVal.mMessage = "Could not connect to the Trade Merchant on port " + mPort.ToString() + "\r\n\r\n";
            }

            return mRetVal;
        }

        /// <summary>
        /// Reads C:\term.conf line by line. Every line overwrites the previous values and the
        /// status, so the last line decides the result. A last line with fewer than four fields
        /// throws index out of range, which is caught and reported as a failure, and it may leave a
        /// mix of values from that line and earlier ones. An empty file leaves the cleared status:
        /// unsuccessful with an empty message.
        /// </summary>
        public Structs.ReturnMessage LoadMerchantDetails()
        {
            string mPath = "C:\\term.conf";
            string mLine = "";

            messageInitialise();

            if (File.Exists(mPath))
            {
                using (StreamReader sr = new StreamReader(mPath))
                {
                    while ((mLine = sr.ReadLine()) != null)
                    {
                        mLine.Trim();
                        // Example: "Help:123:M01:T9" gives support name "Help", phone "123",
                        // merchant "M01" and terminal "T9"; a fifth field would be ignored.
                        string[] t = mLine.Split(':');
                        try
                        {
                            mSupport.mName = t[0].Trim().ToString();
                            mSupport.mTelNumber = t[1].Trim().ToString();
                            // The merchant ID is the only field not trimmed, so any spaces around
                            // it go into the sign-on and transaction messages.
                            mMerchantInfo.mMerchantID = t[2].ToString();
                            mMerchantInfo.mTerminalID = t[3].Trim().ToString();

                            mMessage.mSuccessfull = true;
                            mMessage.mMessage = "Merchant details loaded successfully...\r\n\r\n";
                        }
                        catch
                        {
                            mMessage.mSuccessfull = false;
                            mMessage.mMessage = "Could not load Merchant details...\r\n\r\n";
                        }

                    }
                }
            }
            else
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Could not load Merchant details. File is missing!\r\n\r\n";
            }
            return mMessage;

        }

        /// <summary>
        /// Builds "G0800|&lt;merchant ID padded&gt;|&lt;terminal ID&gt;|". Because the loop starts
        /// at length + 1, it pads to 15 characters, not 16; a 5-character ID gets 10 spaces. An ID
        /// of 15 or more characters is sent unchanged, never cut.
        /// </summary>
        private string SignOnMessage()
        {
            string mMessage = "G0800|";

            //append spaces according to field description
            int mLen = 16;
            string mString = "";
            mString = mMerchantInfo.mMerchantID.ToString();

            if (mLen > 0)
            {
                for (int i = mString.Length + 1; i < mLen; i++)
                {
                    mString += " ";
                }
            }

            mMessage += (mString.ToString() + "|" + mMerchantInfo.mTerminalID.ToString() + "|");

            return mMessage;
        }

        /// <summary>
        /// Sends the sign-on and parses the reply through ConnectResponse in the same call, so this
        /// step has no separate response method. It returns early and unsuccessful when Initialise
        /// opened no connection. Any exception is reported as a failed sign-on.
        /// </summary>
        public Structs.ReturnMessage ConnectToMerchant()
        {
            string mSignOn = SignOnMessage();
            byte[] mSendBuffer = new byte[mSignOn.Length];

            messageInitialise();

            mSendBuffer = EncodeText(mSignOn);
            // The length header uses the character count; ASCII gives one byte per character, so
            // it matches the encoded payload.
            byte[] m2send = copyToByteArray(mSignOn.Length, mSendBuffer);

            try
            {
                if (mConnSend != null)
                {
                    mConnSend.Write(m2send);
                }
                else
                {
                        mMessage.mSuccessfull = false;
                        mMessage.mMessage = "Could not connect to the bank\r\n\r\n";
                        return mMessage;
                }

                // One Read puts whatever has arrived into the buffer; the byte count is not used,
                // and ConnectResponse decodes the whole buffer.
                mConnReceive.Read(mReceiveBuffer, 0, mReceiveBuffer.Length);//Receive from Merchant
                messageInitialise();
                mMessage = ConnectResponse();
            }
            catch
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Could not sign on to Merchant\r\n\r\n";
                return mMessage;
            }

            return mMessage;
        }

        /// <summary>
        /// Parses the sign-on reply as "|"-separated fields. Field 1 is the response code, and on
        /// "00" field 2 is the session ID. A reply with no "|" gives "Nothing Returned".
        /// </summary>
        public Structs.ReturnMessage ConnectResponse()
        {
            // All 4096 bytes are decoded, so any bytes past the reply end up in the last split
            // field.
            string mResponse = EncodeBytes(mReceiveBuffer);
            messageInitialise();

            string[] retVal = mResponse.Split('|');
            Structs.ReturnMessage mRetVal = new Structs.ReturnMessage();

            if (retVal.Length > 1)
            {
                if (retVal[1].ToString() == "00")
                {
                    // Only the approved path stores a session ID; on any other code mSessID keeps
                    // its previous value.
                    mSessID = retVal[2].Trim().ToString();
                    mRetVal.mSuccessfull = true;
                    mRetVal.mMessage = "Connected successfully... Sending Transaction Details\r\n\r\n";
                    mRetVal.mMessage += "Please check the PIN Pad and swipe the card when prompted\r\n\r\n";
                }
                else
                {
                    mRetVal.mSuccessfull = false;
                    mRetVal.mMessage = errorCode(retVal[1].ToString());
                }
            }
            else
            {
                mRetVal.mSuccessfull = false;
                mRetVal.mMessage = "Nothing Returned!\r\n\r\n";
            }

            return mRetVal;
        }

        /// <summary>
        /// Sends an E0200 sale request and leaves the reply in mReceiveBuffer for
        /// TransactionResponse. It does not parse the reply, so success here only means some bytes
        /// came back.
        /// </summary>
        public Structs.ReturnMessage SendTransaction(int pTranType, decimal pAmount)
        {
            string mRequest = "E0200|";
            // The amount goes in as whole cents, truncated: 12.345 becomes "1234" and 10.5 becomes
            // "1050". A value beyond int range after scaling throws OverflowException before the
            // try block, so it reaches the caller.
            mAmount = ((int)(pAmount*100)).ToString();

            messageInitialise();
            // Field order is session ID, two empty fields, merchant ID, terminal ID, reference
            // number, transaction type and amount, followed by empty trailing fields.
            mRequest += (mSessID.ToString() + "|||" + mMerchantInfo.mMerchantID.ToString() + "|" + mMerchantInfo.mTerminalID.ToString() + "|" + mRefNum + "|" + pTranType.ToString() + "|" + mAmount + "|||||||||||||||");

            byte[] mSendBuffer = new byte[mRequest.Length];
            mSendBuffer = EncodeText(mRequest);
            byte[] m2send = copyToByteArray(mSendBuffer.Length, mSendBuffer);
            try
            {
                if (mConnSend != null)
                {
                    mConnSend.Write(m2send);
                }
                else
                {
                    mMessage.mSuccessfull = false;
                    mMessage.mMessage = "Could not connect";
                }

                // Zeroing first stops bytes from a longer earlier reply from showing through after
                // a shorter one, since the response methods decode the full buffer.
                resetBuffer(); //reset the receive buffer
                // A Read of 0 bytes, as when the other end has closed, leaves the status cleared:
                // unsuccessful with an empty message.
                if (mConnReceive.Read(mReceiveBuffer, 0, mReceiveBuffer.Length) > 0)//Receive from Merchant
                {
                    mMessage.mSuccessfull = true;
                    mMessage.mMessage = "Sent Transaction... Awaiting Approval\r\n\r\n";
                }
            }
            catch
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Could not send Transaction Details to Merchant\r\n\r\n";
            }

            return mMessage;
        }

        /// <summary>
        /// Works like SendTransaction but for keyed card details. The type field is always "30",
        /// and the card number, expiry and CVV follow the amount, each trimmed. A null card detail
        /// throws when trimmed, before the try block, so the caller gets the exception.
        /// </summary>
        public Structs.ReturnMessage SendManualTransaction(int pTranType, decimal pAmount, string pPanNum, string pExpDate, string pCVV)
        {
            string mRequest = "E0200|";
            mAmount = ((int)(pAmount * 100)).ToString();

            messageInitialise();
            mRequest += (mSessID.ToString() + "|||" + mMerchantInfo.mMerchantID.ToString() + "|" + mMerchantInfo.mTerminalID.ToString() + "|" + mRefNum + "|" + "30" + "|" + mAmount + "|" + pPanNum.Trim().ToString() + "|" + pExpDate.Trim().ToString() + "|" + pCVV.Trim().ToString() + "||||||||||||");

            byte[] mSendBuffer = new byte[mRequest.Length];
            mSendBuffer = EncodeText(mRequest);
            byte[] m2send = copyToByteArray(mSendBuffer.Length, mSendBuffer);
            try
            {
                if (mConnSend != null)
                {
                    mConnSend.Write(m2send);
                }
                else
                {
                    mMessage.mSuccessfull = false;
                    mMessage.mMessage = "Could not connect\r\n\r\n";
                }

                resetBuffer(); //reset the receive buffer
                if (mConnReceive.Read(mReceiveBuffer, 0, mReceiveBuffer.Length) > 0)//Receive from Merchant
                {
                    mMessage.mSuccessfull = true;
                    mMessage.mMessage = "Sent Transaction... Awaiting Approval\r\n\r\n";
                }
            }
            catch
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Could not send Transaction Details to Merchant\r\n\r\n";
            }

            return mMessage;
        }

        /// <summary>
        /// Parses the reply left by a send method, with field 1 as the response code. On "00",
        /// field 4 replaces mAmount, so SendConfirmation echoes the amount from the reply rather
        /// than the amount sent. Error text combines errorCode with the support contact from
        /// LoadMerchantDetails.
        /// </summary>
        public Structs.ReturnMessage TransactionResponse()
        {
            string mResponse = EncodeBytes(mReceiveBuffer);
            // mResponseCode is set to "00" whatever the reply holds, and SendConfirmation sends
            // it; until this runs it is the empty string from Initialise.
            mResponseCode = "00";
            messageInitialise();
            string[] retVal = mResponse.Split('|');

            if (retVal.Length < 2)
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Nothing Returned\r\n\r\n";
            }
            else if (retVal[1].ToString() == "00")
            {
                mMessage.mSuccessfull = true;
                mMessage.mMessage = "Transaction accepted... Sending confirmation\r\n\r\n";
                mAmount = retVal[4].ToString();
            }
            else if (retVal.Length < 7)
            {
                // The loop assigns rather than appends, so the message keeps only the last field
                // before the code text and contact are added.
                for (int i = 0; i < retVal.Length; i++)
                {
                    mMessage.mSuccessfull = false;
                    mMessage.mMessage = "ERROR: " + retVal[i].ToString() + "\r\n\r\n";
                }

                mMessage.mMessage += errorCode(retVal[1].ToString());
                // mSupport must have been filled by LoadMerchantDetails, because its name and
                // phone are read with ToString here.
                mMessage.mMessage += ("\r\n\r\nPlease contact " + mSupport.mName.ToString() + " on " + mSupport.mTelNumber.ToString() + "\r\n\r\n");
            }
            else
            {
                mMessage.mSuccessfull = false;
                // Replies with 7 or more fields carry extra detail in field 6, which is shown next
                // to the code.
                mMessage.mMessage = "ERROR: " + retVal[6].ToString() + " " + retVal[1].ToString() + "\r\n\r\nPlease contact " + mSupport.mName.ToString() + " on " + mSupport.mTelNumber.ToString() + "\r\n\r\n";
                mMessage.mMessage += errorCode(retVal[1].ToString());
            }

            return mMessage;
        }

        /// <summary>
        /// Sends "E0202|&lt;response code&gt;|&lt;session ID&gt;||&lt;amount&gt;||" after
        /// TransactionResponse, which supplies both the code and the amount, and leaves the reply
        /// for ConfirmationResponse.
        /// </summary>
        public Structs.ReturnMessage SendConfirmation()
        {
            string mRequest = "E0202|" + mResponseCode.Trim().ToString() + "|" + mSessID.ToString() + "|" + "" + "|" + mAmount.ToString() + "|" + "" + "|";

            messageInitialise();

            
            byte[] mSendBuffer = new byte[mRequest.Length];
            mSendBuffer = EncodeText(mRequest);
            byte[] m2send = copyToByteArray(mSendBuffer.Length, mSendBuffer);
            try
            {
                if (mConnSend != null)
                {
                    mConnSend.Write(m2send);
                }
                else
                {
                    mMessage.mSuccessfull = false;
                    mMessage.mMessage = "Could not connect\r\n\r\n";
                }

                resetBuffer(); //reset the receive buffer
                if (mConnReceive.Read(mReceiveBuffer, 0, mReceiveBuffer.Length) > 0)//Receive from Merchant
                {
                    mMessage.mSuccessfull = true;
                    mMessage.mMessage = "Confirmation Sent... Awaiting Response\r\n\r\n";

                }
            }
            catch
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Could not send Confirmation to Merchant\r\n\r\n";
            }

            return mMessage;
        }

        /// <summary>
        /// Parses like ConnectResponse but reports through mMessage and stores nothing. "00" in
        /// field 1 means confirmed, any other code goes to errorCode, and a reply without "|" gives
        /// "Nothing Returned".
        /// </summary>
        public Structs.ReturnMessage ConfirmationResponse()
        {
            string mResponse = EncodeBytes(mReceiveBuffer);
            messageInitialise();

            string[] retVal = mResponse.Split('|');

            if (retVal.Length > 1)
            {
                if (retVal[1].ToString() == "00")
                {
                    mMessage.mSuccessfull = true;
                    mMessage.mMessage = "Transaction confirmed... Signing Off\r\n\r\n";
                }
                else
                {
                    mMessage.mSuccessfull = false;
                    mMessage.mMessage = errorCode(retVal[1].ToString());
                }
            }
            else
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Nothing Returned\r\n\r\n";
            }

            return mMessage;
        }

        /// <summary>
        /// Sends "G0801|&lt;session ID&gt;|" and leaves the reply for SignOffResponse; the
        /// connection stays open until Disconnect.
        /// </summary>
        public Structs.ReturnMessage SignOff()
        {
            messageInitialise();
            string mRequest = "G0801|" + mSessID.ToString() + "|";

            byte[] mSendBuffer = new byte[mRequest.Length];
            mSendBuffer = EncodeText(mRequest);
            byte[] m2send = copyToByteArray(mSendBuffer.Length, mSendBuffer);
            try
            {
                if (mConnSend != null)
                {
                    mConnSend.Write(m2send);
                }
                else
                {
                    mMessage.mSuccessfull = false;
                    mMessage.mMessage = "Could not connect\r\n\r\n";
                }

                resetBuffer(); //reset the receive buffer
                if (mConnReceive.Read(mReceiveBuffer, 0, mReceiveBuffer.Length) > 0)//Receive from Merchant
                {
                    mMessage.mSuccessfull = true;
                    mMessage.mMessage = "Signing Off...\r\n\r\n";
                }
            }
            catch
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Could not send Sign Off Request to Merchant\r\n\r\n";
            }

            return mMessage;
        }

        /// <summary>
        /// Same parsing as ConfirmationResponse, applied to the sign-off reply.
        /// </summary>
        public Structs.ReturnMessage SignOffResponse()
        {
            string mResponse = EncodeBytes(mReceiveBuffer);
            messageInitialise();

            string[] retVal = mResponse.Split('|');
            if (retVal.Length > 1)
            {
                if (retVal[1].ToString() == "00")
                {
                    mMessage.mSuccessfull = true;
                    mMessage.mMessage = "Signed Off... Disconnecting\r\n\r\n";
                }
                else
                {
                    mMessage.mSuccessfull = false;
                    mMessage.mMessage = errorCode(retVal[1].ToString());
                }
            }
            else
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Nothing Returned";
            }

            return mMessage;
        }

        /// <summary>
        /// Closing the TcpClient also ends the reader and writer on its stream. Any exception,
        /// including a null client when Initialise never ran, is caught and reported as
        /// unsuccessful.
        /// </summary>
        public Structs.ReturnMessage Disconnect()
        {
            messageInitialise();
            try
            {
                mTcpClient.Close(); //release the port

                mMessage.mSuccessfull = true;
                mMessage.mMessage = "Disconnected from the Merchant";
            }
            catch
            {
                mMessage.mSuccessfull = false;
                mMessage.mMessage = "Could not disconnect from the Merchant";
            }

            return mMessage;
        }

        /// <summary>
        /// Prepends a 4-byte big-endian length header. Example: len 300 gives 00 00 01 2C.
        /// </summary>
        private byte[] copyToByteArray(int len, byte[] dtabuff)
        {
            // The header counts only the payload, not its own 4 bytes; len must not exceed
            // dtabuff's length or the copy throws.
            byte[] tmpLen = new byte[len + 4];
            tmpLen[0] = (byte)((len >> 24) & 0xff);
            tmpLen[1] = (byte)((len >> 16) & 0xff);
            tmpLen[2] = (byte)((len >> 8) & 0xff);
            tmpLen[3] = (byte)(len & 0xff);

            for (int i = 0; i < len; i++)
            {
                tmpLen[i + 4] = dtabuff[i];
            }

            return tmpLen;
        }

        private void resetBuffer()
        {
            for (int i = 0; i < mReceiveBuffer.Length; i++)
            {
                mReceiveBuffer[i] = 0;
            }
        }

        /// <summary>
        /// Characters outside ASCII are encoded as '?', so each character still maps to exactly one
        /// byte.
        /// </summary>
        private byte[] EncodeText(string txt)
        {
            return System.Text.Encoding.ASCII.GetBytes(txt);
        }

        /// <summary>
        /// Decodes the whole array whatever the last Read returned; zeroed bytes become NUL
        /// characters in the string.
        /// </summary>
        private string EncodeBytes(byte[] strm)
        {
            return System.Text.Encoding.ASCII.GetString(strm, 0, strm.Length);
        }

        /// <summary>
        /// Derived from the local clock, not from a random source. It joins year, month, day, hour,
        /// minute, second and millisecond, then drops the first three and last two characters. With
        /// a two-digit millisecond (16 characters in all), the result is 11 characters: last year
        /// digit through seconds. With a three-digit millisecond (17 characters), it is 12
        /// characters ending in the first millisecond digit. Two calls within the same second can
        /// return the same value.
        /// </summary>
        private string randomRefNumber()
        {
            string mRefNo = "";
            DateTime mNow = DateTime.Now;
            mRefNo = mNow.Year.ToString("0000");
            mRefNo += mNow.Month.ToString("00");
            mRefNo += mNow.Day.ToString("00");
            mRefNo += mNow.Hour.ToString("00");
            mRefNo += mNow.Minute.ToString("00");
            mRefNo += mNow.Second.ToString("00");
            mRefNo += mNow.Millisecond.ToString("00");
            return mRefNo.Trim().Substring(3, mRefNo.Length - 5);
        }

        /// <summary>
        /// Maps a two-character response code to display text that ends with the code. Any code not
        /// listed, including unexpected text from a reply, falls to default, which names the
        /// support contact from LoadMerchantDetails.
        /// </summary>
        private string errorCode(string code)
        {
            string mError = "";

            switch (code)
            {
                case "01":
                    mError = "Refer to card issuer: " + code + "\r\n";
                    break;
                case "02":
                    mError = "Refer to card issuer, special condition: " + code + "\r\n\r\n";
                    break;
                case "03":
                    mError = "Invalid Merchant: " + code + "\r\n\r\n";
                    break;
                case "04":
                    mError = "Pick-up card: " + code + "\r\n\r\n";
                    break;
                case "05":
                    mError = "Do not honor: " + code + "\r\n\r\n";
                    break;
                case "06":
                    mError = "ERROR: " + code + "\r\n\r\n";
                    break;
                case "07":
                    mError = "Pick-up card, special condition: " + code + "\r\n\r\n";
                    break;
                case "09":
                    mError = "Request in progress: " + code + "\r\n\r\n";
                    break;
                case "12":
                    mError = "Invalid transaction: " + code + "\r\n\r\n";
                    break;
                case "13":
                    mError = "Invalid amount: " + code + "\r\n\r\n";
                    break;
                case "14":
                    mError = "Invalid card number: " + code + "\r\n\r\n";
                    break;
                case "15":
                    mError = "No such issuer: " + code + "\r\n\r\n";
                    break;
                case "18":
                    mError = "Customer dispute: " + code + "\r\n\r\n";
                    break;
                case "19":
                    mError = "Re-enter transaction: " + code + "\r\n\r\n";
                    break;
                case "20":
                    mError = "Invalid response: " + code + "\r\n\r\n";
                    break;
                case "21":
                    mError = "No action taken: " + code + "\r\n\r\n";
                    break;
                case "22":
                    mError = "Suspected malfunction: " + code + "\r\n\r\n";
                    break;
                case "23":
                    mError = "Unacceptable transaction fee: " + code + "\r\n\r\n";
                    break;
                case "24":
                    mError = "File update not supported: " + code + "\r\n\r\n";
                    break;
                case "25":
                    mError = "Unable to locate record: " + code + "\r\n\r\n";
                    break;
                case "26":
                    mError = "Duplicate record: " + code + "\r\n\r\n";
                    break;
                case "27":
                    mError = "File update error: " + code + "\r\n\r\n";
                    break;
                case "28":
                    mError = "File update file locked: " + code + "\r\n\r\n";
                    break;
                case "30":
                    mError = "File update failed: " + code + "\r\n\r\n";
                    break;
                case "31":
                    mError = "Bank not supported: " + code + "\r\n\r\n";
                    break;
                case "32":
                    mError = "Completed partially: " + code + "\r\n\r\n";
                    break;
                case "33":
                    mError = "Expired card, pick-up: " + code + "\r\n\r\n";
                    break;
                case "34":
                    mError = "Suspected fraud, pick-up: " + code + "\r\n\r\n";
                    break;
                case "35":
                    mError = "Contact aquirer, pick-up: " + code + "\r\n\r\n";
                    break;
                case "36":
                    mError = "Restricted card, pick-up: " + code + "\r\n\r\n";
                    break;
                case "37":
                    mError = "Call aquirer security, pick-up: " + code + "\r\n\r\n";
                    break;
                case "38":
                    mError = "PIN tries exceeded, pick-up: " + code + "\r\n\r\n";
                    break;
                case "39":
                    mError = "No credit account: " + code + "\r\n\r\n";
                    break;
                case "40":
                    mError = "Function not supported: " + code + "\r\n\r\n";
                    break;
                case "41":
                    mError = "Lost card: " + code + "\r\n\r\n";
                    break;
                case "42":
                    mError = "No universal account: " + code + "\r\n\r\n";
                    break;
                case "43":
                    mError = "Stolen card: " + code + "\r\n\r\n";
                    break;
                case "44":
                    mError = "No investment account: " + code + "\r\n\r\n";
                    break;
                case "51":
                    mError = "Not sufficient funds: " + code + "\r\n\r\n";
                    break;
                case "52":
                    mError = "No check account: " + code + "\r\n\r\n";
                    break;
                case "53":
                    mError = "No savings account: " + code + "\r\n\r\n";
                    break;
                case "54":
                    mError = "Expired card: " + code + "\r\n\r\n";
                    break;
                case "55":
                    mError = "Incorrect PIN: " + code + "\r\n\r\n";
                    break;
                case "56":
                    mError = "No card record: " + code + "\r\n\r\n";
                    break;
                case "57":
                    mError = "Transaction not permitted to cardholder: " + code + "\r\n\r\n";
                    break;
                case "58":
                    mError = "Transaction not permitted on terminal: " + code + "\r\n\r\n";
                    break;
                case "59":
                    mError = "Suspected fraud: " + code + "\r\n\r\n";
                    break;
                case "60":
                    mError = "Contact aquirer: " + code + "\r\n\r\n";
                    break;
                case "61":
                    mError = "Exceeds withdrawal limit: " + code + "\r\n\r\n";
                    break;
                case "62":
                    mError = "Restricted card: " + code + "\r\n\r\n";
                    break;
                case "63":
                    mError = "Security violation: " + code + "\r\n\r\n";
                    break;
                case "64":
                    mError = "Original amount incorrect: " + code + "\r\n\r\n";
                    break;
                case "65":
                    mError = "Exceeds withdrawal frequency: " + code + "\r\n\r\n";
                    break;
                case "66":
                    mError = "Call acquirer security: " + code + "\r\n\r\n";
                    break;
                case "67":
                    mError = "Hard capture: " + code + "\r\n\r\n";
                    break;
                case "68":
                    mError = "Response received too late: " + code + "\r\n\r\n";
                    break;
                case "75":
                    mError = "PIN tries exceeded: " + code + "\r\n\r\n";
                    break;
                case "77":
                    mError = "Intervene, bank approval required: " + code + "\r\n\r\n";
                    break;
                case "78":
                    mError = "Intervene, bank approval required for partial amount: " + code + "\r\n\r\n";
                    break;
                case "90":
                    mError = "Cut-off in progress: " + code + "\r\n\r\n";
                    break;
                case "91":
                    mError = "Issuer or switch inoperative: " + code + "\r\n\r\n";
                    break;
                case "92":
                    mError = "Routing error: " + code + "\r\n\r\n";
                    break;
                case "93":
                    mError = "Violation of law: " + code + "\r\n\r\n";
                    break;
                case "94":
                    mError = "Duplicate transaction: " + code + "\r\n\r\n";
                    break;
                case "95":
                    mError = "Reconcile error: " + code + "\r\n\r\n";
                    break;
                case "96":
                    mError = "System malfunction: " + code + "\r\n\r\n";
                    break;
                case "97":
                    mError = "Cancelled by operator: " + code + "\r\n\r\n";
                    break;
                case "98":
                    mError = "Exceeds cash limit: " + code + "\r\n\r\n";
                    break;
                default:
                    mError = "ERROR, Please contact " + mSupport.mName.ToString() + " on " + mSupport.mTelNumber.ToString() + " : " + code + "\r\n\r\n";
                    break;
            }

            return mError;
        }

        /// <summary>
        /// Only checks that C:\term.conf exists, the file LoadMerchantDetails reads; it does not
        /// look at its contents or at the connection.
        /// </summary>
        public static bool bankSwitchPresent()
        {
            bool retval = false;

            if (File.Exists("C:\\term.conf"))
            {
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// True when any process named "java" is running; it does not tell which program that
        /// process is.
        /// </summary>
        public static bool getTradeRootStatus()
        {
            bool retVal = false;

            Process[] pr = Process.GetProcessesByName("java");
            if (pr.Length != 0)
            {
                retVal = true;
            }

            return retVal;
        }



    }
}
