/*
 * Sends one HTTP request described by a RequestStruct and returns the reply body as a string,
 * logging the URL, request data and response through SdlDB. Failures also come back as a string:
 * an HTTP error's body, an exception message, or a fixed text for a missing URL. Callers must
 * therefore judge the outcome by the content.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace JalvaVel
{
	public class WebRequests
	{
		/// <summary>
		/// Method and ContentType are passed straight to the request; Data, when set, becomes the
		/// UTF-8 body.
		/// </summary>
		public struct RequestStruct
		{
			public string UserName;
			public string Password;
			public string Data;
			public string URL;
			public bool AuthorizeHeader;
			public string Method;
			public string ContentType;
			public SdlDB.LogType LogType;
            public List<ExtraHeader> ExtraHeaders;
		}

        public struct ExtraHeader
        {
            public string Name;
            public string Value;

            public ExtraHeader(string pName, string pValue)
            {
                Name = pName;
                Value = pValue;
            }
        }

		public static string DoWebRequest(RequestStruct pRequestStruct)
		{
			string Output				= string.Empty;

			try
			{
				if (string.IsNullOrEmpty(pRequestStruct.URL))
				{
					return "URL not Specified";
				}

                // Re-applied on every call before the request is created, so these TLS settings
                // are in force for it.
                TLSValidator.OverrideValidation();
                
				HttpWebRequest request	= (HttpWebRequest) WebRequest.Create(pRequestStruct.URL);
				// Basic auth is added only when the user name, the password and the flag are all
				// set. Example: "u" and "p" encode "u:p" as "Basic dTpw".
				if (!string.IsNullOrEmpty(pRequestStruct.UserName) && !string.IsNullOrEmpty(pRequestStruct.Password) && pRequestStruct.AuthorizeHeader)
				{
					string AuthorizationHeader				= "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(pRequestStruct.UserName + ":" + pRequestStruct.Password));
					request.Headers.Add("Authorization", AuthorizationHeader);
				}
                if (pRequestStruct.ExtraHeaders != null)
                {
                    foreach (ExtraHeader lEh in pRequestStruct.ExtraHeaders)
                    {
                        request.Headers.Add(lEh.Name, lEh.Value);
                    }
                }
				// HTTP/1.0 without keep-alive opens a fresh connection for each call.
				request.KeepAlive			= false;
				request.ProtocolVersion		= HttpVersion.Version10;
				request.Method				= pRequestStruct.Method;
				// Stays zero unless a body is written below.
				request.ContentLength		= 0;
				request.ContentType			= pRequestStruct.ContentType;

				SdlDB.WriteLog("RequestUrl: " + pRequestStruct.URL, pRequestStruct.LogType);

				if (!string.IsNullOrEmpty(pRequestStruct.Data))
				{
					SdlDB.WriteLog("RequestData: " + pRequestStruct.Data, pRequestStruct.LogType);
					// Bodies are UTF-8-encoded, so characters outside ASCII are sent intact.
					// ContentLength must equal the byte count.
					byte[] lByteArray		= Encoding.UTF8.GetBytes(pRequestStruct.Data);
					// ContentLength has to be set before the request stream is opened.
					request.ContentLength	= lByteArray.Length;

					using (Stream dataStream = request.GetRequestStream())
					{
						if (dataStream != null) 
							dataStream.Write(lByteArray, 0, lByteArray.Length);
					}
				}

				using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
				{
					if (response != null)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							if (reader != null)
								Output		= reader.ReadToEnd();
						}
					}
				}

				SdlDB.WriteLog("ResponseData: " + Output, pRequestStruct.LogType);
			}
			catch (WebException webex)
			{
                // For an HTTP error status the server's error body is read and returned, so a
                // failure can look like ordinary text; with no response the result stays empty.
                SdlDB.WriteLog(webex, pRequestStruct.LogType);

				try
				{
                    if (webex.Response != null)
                    {
                        using (HttpWebResponse lErrorresponse = (HttpWebResponse)webex.Response)
                        {
                            using (StreamReader reader = new StreamReader(lErrorresponse.GetResponseStream()))
                            {
                                if (reader != null)
                                    Output		= reader.ReadToEnd();
                            }
                        }
                        webex.Response.Dispose();
                    }
				}
				catch
				{
				}
			}
			catch (Exception ex)
			{
				SdlDB.WriteLog(ex, pRequestStruct.LogType);
				// For any other exception the message text is returned in place of a body.
				return ex.Message;
			}

			return Output;
		}
	}
}
