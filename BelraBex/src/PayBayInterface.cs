/*
 * Sends card sales as JSON over HTTP POST to a payment service on the local machine and reads back
 * its transaction key. StartTransaction builds the request body and hands it to getWebResponse.
 * getWebResponse posts to the fixed base URL plus the action name, writes the request and response
 * to the audit log, and returns either the body or an error text. GetPaymentDeviceType separately
 * looks up a device's model in the cached device list.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using Newtonsoft.Json.Linq;

using SBase;

namespace BelraBex
{
    public class PayBayInterface
    {
        private static string mBaseUrl = "http://localhost:9991/api/";

        #region Public Subroutines

        /// <summary>
        /// Returns the service's tranKey when it answers with rspCode 0, and an empty string
        /// otherwise, including when the request fails.
        /// </summary>
        public static string StartTransaction(Int32 pPaymentDeviceID, Enums.PayBayTransactionType pTransactionType, Decimal pAmount, Int32 pActiveUserID)
        {
            String resultStr = String.Empty;

            // The sign is forced negative and then flipped again, so the body always carries the
            // absolute value in cents. Both 12.50 and -12.50 become "1250", rounded to whole cents
            // by the format string.
            if (pAmount > 0)
            {
                pAmount = -pAmount;
            }
            JObject lData = new JObject();
            lData["amount"] = (-pAmount * 100).ToString("0");

            lData["tellerId"] = pActiveUserID;
            // The key joins the device ID and the UTC time as text, so two calls from one device
            // within the same second produce the same key.
            lData["tranKey"] = pPaymentDeviceID.ToString() + "-" + DateTime.UtcNow.ToString();
      
            string lResponse = "";
            if (getWebResponse("sale", lData, ref lResponse))
            {
                // A failed request returns false, so the error text in lResponse is never parsed.
                // A body that is not JSON, or that lacks rspCode, throws from here.
                lData = JObject.Parse(lResponse);

                if ((int)lData["rspCode"] == 0)
                {
                    pAmount = (decimal)lData["amount"];
                    pAmount = -(pAmount / 100);
                    resultStr = lData["tranKey"].ToString();
                }
            }

            return resultStr;
        }

        /// <summary>
        /// Returns true only when a non-empty body was read: lSuccess is true for an empty body and
        /// !lSuccess inverts it. On a WebException lSuccess keeps its initial true, so the method
        /// returns false and pResponse holds the status description, the status code or the
        /// exception message.
        /// </summary>
        private static bool getWebResponse(string pRequestUrl, JObject pData, ref string pResponse)
        {
            bool lSuccess = true;
            pResponse = "";
            try
            {
                try
                {
                    if(pData != null)
                        Utils.WriteLog("RequestData: " + pData, Utils.LogType.Audit);
                }
                catch { }

                WebRequest lRequest = WebRequest.Create(mBaseUrl + pRequestUrl);
                lRequest.Method = "POST";

                if (pData != null)
                {
                    // Remove double whitespaces
                    string lDataString = pData.ToString();
                    // Each pair of spaces becomes one in a single pass, so four spaces of
                    // indentation shrink to two rather than one.
                    lDataString = lDataString.Replace("  ", " ");
                    
                    byte[] lPostBytes = new System.Text.UTF8Encoding().GetBytes(lDataString);
                    lRequest.ContentType = "application/json";
                    lRequest.ContentLength = lPostBytes.Length;
                    Stream lReqStream = lRequest.GetRequestStream();
                    lReqStream.Write(lPostBytes, 0, lPostBytes.Length);
                    lReqStream.Close();
                  
                }

                WebResponse lResponse = lRequest.GetResponse();
                if (lResponse != null)
                {
                    Stream lStream = lResponse.GetResponseStream();
                    if (lStream != null)
                    {
                        StreamReader lReader = new StreamReader(lStream);
                        pResponse = lReader.ReadToEnd();
                    }
                }

                try
                {
                    if (!String.IsNullOrEmpty(pResponse))
                        Utils.WriteLog("ResponseData: " + pResponse, Utils.LogType.Audit);
                }
                catch { }

                lSuccess = String.IsNullOrEmpty(pResponse);
            }
            catch (WebException ex)
            {
                String ltResponse = "";
                Utils.WriteLog("RequestUrl: " + pRequestUrl, Utils.LogType.Audit);
                if (ex.Response != null)
                {
                    HttpWebResponse lResponse = (HttpWebResponse)ex.Response;
                    if (lResponse != null)
                    {
                        if (String.IsNullOrEmpty(lResponse.StatusDescription))
                        {
                            ltResponse = lResponse.StatusCode.ToString();
                            Utils.WriteLog("StatusCode: " + lResponse.StatusCode.ToString(), Utils.LogType.Audit);
                        }
                        else
                        {
                            ltResponse = lResponse.StatusDescription;
                            Utils.WriteLog("StatusDescription: " + lResponse.StatusDescription, Utils.LogType.Audit);
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(ex.Message))
                        {
                            ltResponse = ex.Message;
                            Utils.WriteLog("ExceptionMessage: " + ex.Message, Utils.LogType.Audit);
                        }
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(ex.Message))
                    {
                        ltResponse = ex.Message;
                        Utils.WriteLog("ExceptionMessage: " + ex.Message, Utils.LogType.Audit);
                    }
                }
                if (pData != null)
                    Utils.WriteLog("Data:\n" + pData, Utils.LogType.Audit);
                if (!String.IsNullOrEmpty(pResponse))
                    Utils.WriteLog("Response:\n" + pResponse, Utils.LogType.Audit);
                pResponse = ltResponse;
            }
            return !lSuccess;
        }

        #endregion

        /// <summary>
        /// Returns the ModelID of the first cached device with this ID, or 1 when the cache is null
        /// or has no match.
        /// </summary>
        public static Int32 GetPaymentDeviceType(Int32 pPaymentDeviceID)
        {
            if (SdlCache.PaymentDevices != null)
            {
                foreach (var lPaymentDevice in SdlCache.PaymentDevices)
                {
                    if (lPaymentDevice.PaymentDeviceID == pPaymentDeviceID)
                    {
                        return lPaymentDevice.ModelID;
                    }
                }
            }
            return 1;
        }

    }
}
