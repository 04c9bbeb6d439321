/*
 * Sends one HTTP request built from the fields of RequestStruct and returns its body as text,
 * logging the URL, the data and the reply through Utils.WriteLog under the request's LogType.
 * Failures inside the request are caught: an HTTP error status yields the server's error body, and
 * any other exception yields its message. The two XML helpers then read values out of such a
 * reply.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace SBase
{
    /// <summary>Plain HTTP requests of the server to outside services, and reading their XML replies.</summary>
    public class WebRequests
    {
        public struct RequestStruct
        {
            public string UserName;
            public string Password;
            public string Data;
            public string URL;
            public bool AuthorizeHeader;
            public string Method;
            public string ContentType;
            public string Accept;
            public Utils.LogType LogType;
        }

        /// <summary>
        /// Sends the request and returns the response body; on an HTTP error the error body, on
        /// any other failure the exception's message.
        /// </summary>
        public static string DoWebRequest(RequestStruct pRequestStruct)
        {
            string lOutput = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(pRequestStruct.URL))
                    return "URL not Specified";

                HttpWebRequest lRequest = (HttpWebRequest)WebRequest.Create(pRequestStruct.URL);
                // The Basic header is added only when AuthorizeHeader is set and both UserName and
                // Password are non-empty. It carries the UTF-8 bytes of UserName, a colon and
                // Password in Base64, so "ann" and "pw" are sent as the encoding of "ann:pw".
                if (pRequestStruct.AuthorizeHeader && !string.IsNullOrEmpty(pRequestStruct.UserName) && !string.IsNullOrEmpty(pRequestStruct.Password))
                    lRequest.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(pRequestStruct.UserName + ":" + pRequestStruct.Password)));
                lRequest.KeepAlive = false;
                lRequest.Method = pRequestStruct.Method;
                // The length starts at zero, so a request without Data still declares an empty
                // body. When Data is set, the length is replaced by its UTF-8 byte count rather
                // than its character count, so "é" counts as 2.
                lRequest.ContentLength = 0;
                lRequest.ContentType = pRequestStruct.ContentType;
                if (!string.IsNullOrEmpty(pRequestStruct.Accept))
                    lRequest.Accept = pRequestStruct.Accept;

                Utils.WriteLog("RequestUrl: " + pRequestStruct.URL, pRequestStruct.LogType);
                if (!string.IsNullOrEmpty(pRequestStruct.Data))
                {
                    Utils.WriteLog("RequestData: " + pRequestStruct.Data, pRequestStruct.LogType);
                    byte[] lBytes = Encoding.UTF8.GetBytes(pRequestStruct.Data);
                    lRequest.ContentLength = lBytes.Length;
                    using (Stream lStream = lRequest.GetRequestStream())
                        lStream.Write(lBytes, 0, lBytes.Length);
                }

                // GetResponse throws WebException for an error status, which moves control to the
                // first catch, where the error body is read.
                using (HttpWebResponse lResponse = (HttpWebResponse)lRequest.GetResponse())
                using (StreamReader lReader = new StreamReader(lResponse.GetResponseStream()))
                    lOutput = lReader.ReadToEnd();

                Utils.WriteLog("ResponseData: " + lOutput, pRequestStruct.LogType);
            }
            catch (WebException webex)
            {
                Utils.WriteLog(webex, pRequestStruct.LogType);
                // A WebException without a response, such as a failed connection, leaves lOutput
                // empty, so an empty string comes back.
                if (webex.Response != null)
                {
                    using (StreamReader lReader = new StreamReader(webex.Response.GetResponseStream()))
                        lOutput = lReader.ReadToEnd();
                    webex.Response.Close();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, pRequestStruct.LogType);
                return ex.Message;
            }
            return lOutput;
        }

        /// <summary>The elements of the given name anywhere in an XML text.</summary>
        public static XmlNodeList GetNodes(string pXml, string pNodeName)
        {
            XmlDocument lDoc = new XmlDocument();
            // LoadXml throws XmlException on text that is not well-formed, and nothing here
            // catches it.
            lDoc.LoadXml(pXml);
            return lDoc.GetElementsByTagName(pNodeName);
        }

        /// <summary>The text of the first child element of the given name, or an empty text.</summary>
        public static string GetSingleNode(XmlNode pNode, string pNodeName)
        {
            // The indexer looks only at direct children and takes the first element with that
            // name; a null node, or no match, gives an empty string.
            XmlNode lChild = pNode == null ? null : pNode[pNodeName];
            return lChild == null ? string.Empty : lChild.InnerText;
        }
    }
}
