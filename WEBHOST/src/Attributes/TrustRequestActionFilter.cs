/*
 * Blocks Web API requests whose Origin header host is not on a fixed list.
 * TrustRequestActionFilter calls TrustRequestActionFilterEvents.TrustedUserRequest before the
 * action runs. If that returns false, the filter sets a 401 response so the action method is
 * skipped. The check returns true only when an Origin header is present, its first value is
 * non-empty, and its host matches an entry on the list. A missing header, a parse failure, or a
 * development PC other than the named machine all give false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web;

using BelraBex;

using SBase;
using System;
namespace WEBHOST.Attributes
{
    public class TrustRequestActionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(System.Web.Http.Controllers.HttpActionContext pActionContext)
        {
            if (!TrustRequestActionFilterEvents.TrustedUserRequest(pActionContext.Request))
            {
                // Assigning Response during OnActionExecuting short-circuits the pipeline, so the
                // action never executes.
                pActionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
            }

            
        }
    }

    public class TrustRequestActionFilterEvents
    {
        /// <summary>
        /// Checks if the request comes from a trusted endpoint
        /// </summary>
        /// <param name="pRequest"></param>
        /// <returns></returns>
        public static bool TrustedUserRequest(HttpRequestMessage pRequest)
        {
            try
            {
                //Cannot test this on local pc because Origin will be null
                if (!SdlCache.IsLordaliaDevelopmentPC() || Environment.MachineName.ToUpper() == "WORKSTATION-01")
                {

                    if (pRequest.Headers.Contains("Origin"))
                    {
                        // Every Origin value is logged, but only the first one is used for the
                        // decision.
                        foreach (string lOrigin in pRequest.Headers.GetValues("Origin"))
                        {
                            Utils.WriteLog("PATH - " + lOrigin, Utils.LogType.ConsoleLog);
                        }


                        string lOrigin0 = pRequest.Headers.GetValues("Origin").FirstOrDefault();

                        // An empty first value is rejected before any Uri parsing is attempted.
                        if(string.IsNullOrEmpty(lOrigin0))
                        {
                            return false;
                        }

                        string[] lTrustedEndpoints = new string[] { "services.example/LordaliaWEB/", "192.168.0.227/LordaliaWEBDebug/", "192.168.0.227/LordaliaWEBDemo/", "remote-host.example/LordaliaWEBDebug/", "remote-host.example/LordaliaWEBDemo/" };

                        

                        List<string> lTrustedHosts = new List<string>();
                        foreach(string lTrusted in lTrustedEndpoints)
                        {
                            // Each entry keeps only the text before its first '/'. An entry
                            // written as host/Path/ therefore contributes just host, and the path
                            // part of the entry is never compared.
                            lTrustedHosts.Add(lTrusted.Split('/')[0].ToLower());
                        }

                        // Uri.Authority includes a non-default port. So an Origin with an explicit
                        // port such as :8080 does not match a bare host entry. A malformed Origin
                        // makes the Uri constructor throw, which lands in the catch and ends in
                        // false.
                        return lTrustedHosts.Contains(new Uri(lOrigin0).Authority.ToLower());
                    }
                    else
                    {
                        Utils.WriteLog("No Origin", Utils.LogType.ConsoleLog);
                    }
                }
                
            }
            catch(Exception ex)
            {
                Utils.WriteLog("Failed to Check Trusted URL", Utils.LogType.ConsoleLog);
                Utils.WriteLog(ex, Utils.LogType.ConsoleLog);
            }
            // Reached on a development PC other than the named machine, when there is no Origin
            // header, or after an exception.
            return false;
        }

    }
}
