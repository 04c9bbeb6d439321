/*
 * Refreshes cached data before a Web API action runs. The attribute's OnActionExecuting passes the
 * request to ReloadCacheActionFilterEvents.ReloadCache. When the machine is not a development PC,
 * or is the one named machine, that method sets up SdlDB on first use. For POST, PUT and DELETE
 * requests whose path is not on an exclusion list, it also resets the database server cache.
 * BelraBex.SdlCache.ResetAll then runs on every call that gets past those steps without throwing.
 * Any exception is logged and swallowed, so a cache failure never blocks the action.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web;

using BelraBex;
using JalvaVel;

using SBase;
using System;
namespace WEBHOST.Attributes
{
    public class ReloadCacheActionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(System.Web.Http.Controllers.HttpActionContext pActionContext)
        {
            // The filter never sets a response, so the action goes ahead whatever ReloadCache does
            // inside.
            ReloadCacheActionFilterEvents.ReloadCache(pActionContext.Request);
        }
    }

    public class ReloadCacheActionFilterEvents
    {
        /// <summary>
        /// Resets the cache for data changing requests
        /// </summary>
        /// <param name="pRequest"></param>
        public static void ReloadCache(HttpRequestMessage pRequest)
        {
            try
            {
                // The whole block, including SdlDB setup, is skipped on a development PC unless
                // the machine name upper-cases to the listed name.
                if (!JalvaVel.SdlCache.IsLordaliaDevelopmentPC() || Environment.MachineName.ToUpper() == "WORKSTATION-01")
                {

                    string lURL = pRequest.RequestUri.AbsoluteUri;
                    string lMethod = pRequest.Method.Method.ToUpper();

                    // Debug logging applies only to URLs with one of these path segments or a
                    // localhost port, e.g. any URL containing "/localhost:".
                    bool lDebug = lURL.Contains("/LordaliaWEBDebug/") || lURL.Contains("/LordaliaWEBDemo/") || lURL.Contains("/localhost:");

                    if (lDebug)
                    {
                        Utils.WriteLog("Attempting Cache Reload", Utils.LogType.ConsoleLog);
                        Utils.WriteLog(lMethod + " - " + lURL, Utils.LogType.ConsoleLog);
                    }

                    // SdlDB.Active is a static flag shared across requests. The first request to
                    // reach this point constructs SdlDB for the PMS app type and sets the flag, so
                    // later requests skip it.
                    if (!SdlDB.Active)
                    {
                        SdlDB.WriteLog("Server Started", SdlDB.LogType.ConsoleLog);
                        new JalvaVel.SdlDB(JalvaVel.LordaliaWCF.Enums.ShAppTypes.PMS);
                        SdlDB.Active = true;
                    }

                    // GET and other methods never reset the database cache; only these three
                    // methods can.
                    if (lMethod == "POST" || lMethod == "PUT" || lMethod == "DELETE")
                    {
                        string[] lUrlExcludes = new string[] { "/SelreDor/web/SaveReservation", "/SelreDor/web/SaveReservationTransaction", "/SelreDor/web/RemoveReservation", "/SelreDor/web/SaveWizardReservation", "/SelreDor/web/ReservationExist", "/SelreDor/web/SaveInvoice", "/SelreDor/web/SaveHTMLDoc", "/SelreDor/web/LoadHTMLDocWithVariables", "/SelreDor/web/UserExist", "/SelreDor/web/SendEmail", "/SelreDor/web/SaveContact", "/SelreDor/web/SearchContact", "/SelreDor/web/ContactSearchSave" };

                        List <string> lConvertedUrlExcludes = new List<string>();

                        foreach (string lUrlExclude in lUrlExcludes)
                        {
                            lConvertedUrlExcludes.Add(lUrlExclude.ToLower());
                        }

                        // The match is a case-insensitive suffix test on the path alone, with no
                        // query string. For example, DELETE /x/SelreDor/web/RemoveReservation ends
                        // with an excluded entry, so the reset is skipped.
                        if (!lConvertedUrlExcludes.Exists(E => pRequest.RequestUri.AbsolutePath.ToLower().EndsWith(E)))
                        {
                            if (lDebug)
                            {
                                SdlDB.WriteLog("Cache Reloaded - " + lURL, SdlDB.LogType.ConsoleLog);
                            }
                            SdlDB.DBServer.ResetCache();
                        }
                    }
                }

                // This sits outside the outer if, so it runs for every HTTP method and on
                // development PCs too.
                BelraBex.SdlCache.ResetAll();
                
            }
            catch (Exception ex)
            {
                Utils.WriteLog("Failed to Reload Cache", Utils.LogType.ConsoleLog);
                Utils.WriteLog(ex, Utils.LogType.ConsoleLog);
            }
        }

    }
}
