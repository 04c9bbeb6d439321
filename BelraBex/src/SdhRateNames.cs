/*
 * Loads the active venue's rate names from SQL Server into SdlCache.RateNames and answers most
 * name, description and package lookups by scanning that cached list, so Reload (or another write
 * to SdlCache.RateNames) has to run before those lookups return anything. GetRateNameIDs builds
 * one filtered query from the product, account, rate kind, application and month arguments, and
 * GetRateNames maps the IDs it returns back to cached names. The product helpers read
 * SdhMonthRates values and expand them against the cached product types and products. Validity
 * checks count SdMonthRates rows through Utils.CountRows on a fresh connection. SetIsActive and
 * UnLinkRate change rates and persist those changes.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SBase;
using static BelraBex.Structs;

namespace BelraBex
{
    /// <summary>
    /// Holds only static queries and cache lookups; the public constructor keeps no state.
    /// </summary>
    public class SdhRateNames
    {
        public SdhRateNames()
        { }

        /// <summary>
        /// Returns true whenever LoadAll returns, because LoadAll either returns a list (possibly
        /// empty) or throws.
        /// </summary>
        public static bool Reload()
        {
            // The cache is cleared before loading, so if LoadAll throws, the cache is left null
            // rather than holding the old list, and the cache lookups below then fall back to
            // their empty or false defaults.
            SdlCache.RateNames    = null;
            SdlCache.RateNames    = LoadAll();

            return (SdlCache.RateNames != null);
        }

        
        /// <summary>
        /// Returns only active rates that are not conference-only, read straight from the database;
        /// the cache is not touched.
        /// </summary>
        public static List<SdhRateName> LoadAllActive()
        {
            List<SdhRateName> RateNames = new List<SdhRateName>();

            RateNames = LoadAll(true);

            return RateNames;
        }
        

        /// <summary>
        /// Runs the FixRates procedure and then the SELECT on one connection, turning each row into
        /// an SdhRateName ordered by Name. With pIsActive false no activity filter is applied at
        /// all; it does not mean inactive only. Any failure closes the connection and is rethrown
        /// wrapped.
        /// </summary>
        public static List<SdhRateName> LoadAll(bool pIsActive = false)
        {
            Int32           Count;
            string          SQL;
            SqlDataReader   SQLReader;
            SqlConnection   SQLCon;
            SdhRateName RateName;
            List<SdhRateName>   RateNames;

            RateNames  = new List<SdhRateName>();
            SQLCon = Utils.newConnection();

            try
            {
                // Column 14 is the highest YearVal in SdMonthRates for the rate, and column 15 is
                // the highest MonthVal within that year, so together they give the latest month
                // that has month-rate rows; both are NULL when the rate has none. Rows are limited
                // to SdlCache.ActiveVenue.
                SQL = "SELECT RateNameID,VenueID,Name,IsActive,IsPackage,IsInternet,HasChanged,Description,PackageDetails,WebGUIDno,IsMonthRate,ConfOnlyRate,ProductIDs,ProductTypeIDs,(SELECT MAX(YearVal) FROM SdMonthRates with (nolock) WHERE SdMonthRates.RateNameID=SdlRateNames.RateNameID),(SELECT MAX(MonthVal) FROM SdMonthRates with (nolock) WHERE SdMonthRates.RateNameID=SdlRateNames.RateNameID AND YearVal=(SELECT MAX(YearVal) FROM SdMonthRates with (nolock) WHERE SdMonthRates.RateNameID=SdlRateNames.RateNameID)),LinkedRateID, LinkedWithRuleID FROM SdlRateNames with (nolock) WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString();

                if (pIsActive)
                {
                    // Both conditions are added together, so the active list also leaves out
                    // conference-only rates.
                    SQL += " AND IsActive = " + Utils.SQLBoolean(true) + " AND ConfOnlyRate = " + Utils.SQLBoolean(false);
                }

                SQL += " ORDER BY Name";


                SQLCon.Open();

                // FixRates runs with CommandTimeout 0, so the call waits without limit. It runs
                // before the SELECT on the same open connection, which means the read sees its
                // changes. If it fails, the load is aborted through the catch.
                new SqlCommand("FixRates", SQLCon)
                {
                    CommandType = CommandType.StoredProcedure,
                    CommandTimeout = 0 // No timeout
                }.ExecuteNonQuery();

                SqlCommand  SQLCMD = new SqlCommand(SQL, SQLCon);

                SQLReader = SQLCMD.ExecuteReader();

                while (SQLReader.Read())
                {
                    // Count holds the rate ID here, read through Utils.SQLGetId.
                    Count = Utils.SQLGetId(SQLReader, 0);

                    RateName = new SdhRateName();
                    
                    // Both ID lists are created for every row, so callers such as
                    // LoadRoomRatesList can read Count without a null check even when columns 12
                    // and 13 are NULL.
                    RateName.ProductIDs     = new List<int>();
                    RateName.ProductTypeIDs = new List<int>();

                    RateName.RateNameID     = Count;
                    RateName.VenueID        = Utils.SQLGetId(SQLReader, 1);
                    RateName.Name           = SQLReader.GetString(2);
                    RateName.IsActive       = SQLReader.GetBoolean(3);
                    RateName.IsPackage      = SQLReader.GetBoolean(4);
                    RateName.IsInternet     = SQLReader.GetBoolean(5);
                    RateName.HasChanged     = SQLReader.GetBoolean(6);
                    // NULL text columns become empty strings, and a NULL WebGUIDno becomes
                    // Guid.Empty.
                    RateName.Description    = SQLReader.IsDBNull(7) ? "" : SQLReader.GetString(7);
                    RateName.PackageDetails = SQLReader.IsDBNull(8) ? "" : SQLReader.GetString(8);
                    RateName.WebGUID        = SQLReader.IsDBNull(9) ? Guid.Empty : SQLReader.GetGuid(9);
                    
                    RateName.IsMonthRate    = SQLReader.GetBoolean(10);
                    RateName.ConfOnlyRate   = SQLReader.GetBoolean(11);

                    if (!SQLReader.IsDBNull(12))
                    {
                        // The column holds comma-separated IDs. Empty pieces from doubled or
                        // trailing commas are skipped, so "4,7," gives [4, 7]. A non-numeric piece
                        // makes Convert.ToInt32 throw, which aborts the whole load through the
                        // catch.
                        string[] IDs = SQLReader.GetString(12).Split(Convert.ToChar(","));

                        foreach (string ID in IDs)
                        {
                            if (!string.IsNullOrEmpty(ID))
                            {
                                RateName.ProductIDs.Add(Convert.ToInt32(ID));
                            }
                        }
                    }

                    if (!SQLReader.IsDBNull(13))
                    {
                        // Parsed the same way as the product IDs, so the same empty-piece and
                        // bad-number rules apply.
                        string[] IDs = SQLReader.GetString(13).Split(Convert.ToChar(","));

                        foreach (string ID in IDs)
                        {
                            if (!string.IsNullOrEmpty(ID))
                            {
                                RateName.ProductTypeIDs.Add(Convert.ToInt32(ID));
                            }
                        }
                    }

                    // The last date this rate is used
                    RateName.LastDate = DateTime.MinValue;
                    // GetInt16 and GetByte only succeed when the columns come back as smallint and
                    // tinyint. A NULL maps to -1, which the check below rejects.
                    int Year = (SQLReader.IsDBNull(14)) ? -1 : SQLReader.GetInt16(14);
                    int Month = (SQLReader.IsDBNull(15)) ? -1 : SQLReader.GetByte(15);
                    
                    // A date is built only when both values are positive. For example, year Y with
                    // month 3 gives the first day of March of Y; otherwise LastDate stays
                    // DateTime.MinValue.
                    if (Year > 0 && Month > 0)
                    {
                        RateName.LastDate = new DateTime(Year, Month, 1);
                    }

                    RateName.LinkedRateID = Utils.SQLGetId(SQLReader, 16);
                    RateName.LinkedWithRuleID = Utils.SQLGetId(SQLReader, 17);

                    RateNames.Add(RateName);
                }
                // The reader and connection are closed on the success path; the catch closes the
                // connection on failure.
                SQLReader.Close();
                SQLCon.Close();
            }
            catch(Exception e)
            {
                SQLCon.Close();
                // The original exception is kept as the inner exception, so the cause travels with
                // this message.
                throw new Exception("Could not load the Rate Names!", e);
            }
                        
            return RateNames;
        }

        
        private string getAccountString(bool isPackage, int accID)
        {
            return "INNER JOIN SdlAgentRates ON SdlRateNames.RateNameID=SdlAgentRates.RateNameID WHERE SdlAgentRates.AccountID=" + accID.ToString() + " AND SdlRateNames.IsActive=" + Utils.SQLBoolean(true) + " AND SdlRateNames.IsPackage=" + Utils.SQLBoolean(isPackage);
        }


        /// <summary>
        /// Linear scan of the cache in which the first match wins. Returns "" when the cache is
        /// null or empty or the ID is absent, so an empty string does not distinguish a missing
        /// rate from a blank name.
        /// </summary>
        public static string GetRateName(int pRateNameID)
        {

            if ((SdlCache.RateNames != null) && (SdlCache.RateNames.Count > 0))
            {
                for (int i = 0; i < SdlCache.RateNames.Count; i++)
                {
                    if (SdlCache.RateNames[i].RateNameID == pRateNameID)
                    {
                        return SdlCache.RateNames[i].Name;
                    }
                }
            }

            return "";
        }
            

        /// <summary>
        /// Returns the cached object itself, not a copy, so changes a caller makes show up in
        /// SdlCache.RateNames. Returns null when the cache is empty or the ID is absent.
        /// </summary>
        public static SdhRateName LoadRateName(Int32 pRateNameID)
        {
            if ((SdlCache.RateNames != null) && (SdlCache.RateNames.Count > 0))
            {
                for (int i = 0; i < SdlCache.RateNames.Count; i++)
                {
                    if (SdlCache.RateNames[i].RateNameID == pRateNameID)
                    {
                        return SdlCache.RateNames[i];
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Returns "" both for an unknown ID and for a rate whose description was NULL, because
        /// LoadAll stores NULL as "".
        /// </summary>
        public static string getRateDescription(int pRateNameID)
        {
            if ((SdlCache.RateNames != null) && (SdlCache.RateNames.Count > 0))
            {
                for (int i = 0; i < SdlCache.RateNames.Count; i++)
                {
                    if (SdlCache.RateNames[i].RateNameID == pRateNameID)
                    {
                        return SdlCache.RateNames[i].Description;
                    }
                }
            }

            return "";
        }


        /// <summary>
        /// Passing DateTime.MinValue for both dates means GetRateNameIDs adds no month filter.
        /// </summary>
        public static List<PosRateNames> GetRateNames(int pProductID, int pAccountID, Enums.RateConsts pRate, bool AccommodationOnly, bool pForConference, Enums.ShAppTypes pCurrentApp)
        {
            return GetRateNames(pProductID, pAccountID, pRate, AccommodationOnly, pForConference, pCurrentApp, DateTime.MinValue, DateTime.MinValue);
        }


        /// <summary>
        /// Takes the IDs from GetRateNameIDs in query order and matches each against the cache. IDs
        /// not present in the cache are dropped, as is ID 1. The lookup reads SdlCache.RateNames
        /// without a null check, so the cache must be loaded whenever IDs come back.
        /// </summary>
        public static List<PosRateNames> GetRateNames(int pProductID, int pAccountID, Enums.RateConsts pRate, bool AccommodationOnly, bool pForConference, Enums.ShAppTypes pCurrentApp, DateTime pStartDate, DateTime pEndDate)
        {
            List<PosRateNames> posRateNames = new List<PosRateNames>();
            List<int> rateIDs = GetRateNameIDs(pProductID, pAccountID, pRate, AccommodationOnly, pForConference, pCurrentApp, pStartDate, pEndDate);

            // rateIDs is null when a non-accommodation product is asked for with AccommodationOnly
            // set, or when pRate is 0 and the venue has no default; the result is then an empty
            // list.
            if ((rateIDs != null))
            {
                for (int x = 0; x < rateIDs.Count; x++)
                {
                    for (int i = 0; i < SdlCache.RateNames.Count; i++)
                    {
                        if ((rateIDs[x] == SdlCache.RateNames[i].RateNameID) && (SdlCache.RateNames[i].RateNameID != 1))
                        {
                            posRateNames.Add(new PosRateNames() { RateName = SdlCache.RateNames[i].Name, RateNameID = SdlCache.RateNames[i].RateNameID });
                            // Stops at the first cache match, so each returned ID adds at most one
                            // entry.
                            break;
                        }
                    }
                }
            }

            // Get the default rates option for that account
            if (pAccountID > 0)
            {
                int defaultRateNameID = SdlAccount.GetDefaultReservationRateNameID(pAccountID);
                if (defaultRateNameID > 0)
                {
                    posRateNames.OrderBy(R => (R.RateNameID == defaultRateNameID)).ToList();
                }
            }

            return posRateNames;
        }


        public static List<int> GetRateNameIDs(int pProductID, int pAccountID, Enums.RateConsts pRate, bool AccommodationOnly, bool pForConference, Enums.ShAppTypes pCurrentApp)
        {
            return GetRateNameIDs(pProductID, pAccountID, pRate, AccommodationOnly, pForConference, pCurrentApp, DateTime.MinValue, DateTime.MinValue);
        }


        /// <summary>
        /// Builds a SELECT over SdlRateNames whose WHERE clause depends on which of product and
        /// account are positive, then adds filters for rate kind, application, ID 1 and, when
        /// AccommodationOnly is set, product-type type and month. It returns null on the early
        /// exits, an empty list when the query matches nothing, and throws when the query fails.
        /// </summary>
        public static List<int> GetRateNameIDs(int pProductID, int pAccountID, Enums.RateConsts pRate, bool AccommodationOnly, bool pForConference, Enums.ShAppTypes pCurrentApp, DateTime pStartDate, DateTime pEndDate)
        {
            Int32           Count, RateNameID = -1;
            // With no product given, the flag stays true, so the AccommodationOnly early exit
            // below cannot fire.
            Boolean         IsProductAccommodation = true; // Assume true just in case the product is nothing
            List<int>       RateNameIDs        = null;
            string          SQL                = "";
            SqlDataReader   SQLReader;
            SqlConnection   SQLCon             = Utils.newConnection();

            if (pProductID > 0)
            {
                IsProductAccommodation = !(SdhProducts.IsNonAccommodation(pProductID));
            }

            // This exit returns null rather than an empty list, so callers must check for null.
            if (IsProductAccommodation == false && AccommodationOnly == true)
                return RateNameIDs;

            // For the zero value of RateConsts, only the venue's DefaultRateNameID is returned,
            // without a query and regardless of product, account or dates; the result is null when
            // the venue has no default.
            if (pRate == 0)
            {
                if (SdlCache.ActiveVenue.DefaultRateNameID > 0)
                {
                    RateNameIDs = new List<int>();
                    RateNameIDs.Add(SdlCache.ActiveVenue.DefaultRateNameID);
                }
                return RateNameIDs;
            }


            if ((pProductID > 0) && (pAccountID > 0))
            {
                // A rate qualifies when it is linked to the account and has a month-rate row for
                // the product's type (for accommodation) or for the product itself (otherwise), or
                // when it is the venue default. Because these are inner joins, even the default
                // must have rows in both SdlAgentRates and SdMonthRates to appear.
                SQL = "INNER JOIN SdlAgentRates (NOLOCK) ON SdlRateNames.RateNameID=SdlAgentRates.RateNameID" + " " +
                      "INNER JOIN SdMonthRates (NOLOCK) ON SdlRateNames.RateNameID=SdMonthRates.RateNameID" + " " +
                      "WHERE SdlRateNames.IsActive=" + Utils.SQLBoolean(true) + " AND SdlRateNames.IsMonthRate=" + Utils.SQLBoolean(true);

                if (IsProductAccommodation) // We want the account rates for the product type
                {
                    SQL += " AND (" + "(SdlAgentRates.AccountID=" + pAccountID.ToString() + " AND SdMonthRates.ProductTypeID=" + SdhProducts.GetProductTypeID(pProductID).ToString() + ")" + " OR " + "SdlRateNames.RateNameID=" + SdlCache.ActiveVenue.DefaultRateNameID.ToString() + ")";
                }
                else
                {
                    SQL += " AND (" + "(SdlAgentRates.AccountID=" + pAccountID.ToString() + " AND SdMonthRates.ProductID=" + pProductID.ToString() + ")" + " OR " + "SdlRateNames.RateNameID=" + SdlCache.ActiveVenue.DefaultRateNameID.ToString() + ")";
                }
            }
            else if (pProductID > 0)
            {
                // Without an account, only the SdMonthRates join applies: the rate must have rows
                // for the product type or product, or be the venue default, which still needs at
                // least one SdMonthRates row.
                SQL = "INNER JOIN SdMonthRates (NOLOCK) ON SdlRateNames.RateNameID=SdMonthRates.RateNameID" + " " +
                      "WHERE SdlRateNames.IsActive=" + Utils.SQLBoolean(true) + " AND SdlRateNames.IsMonthRate=" + Utils.SQLBoolean(true);

                if (IsProductAccommodation) // We want the account rates for the product type
                {
                    SQL += " AND " + "(SdMonthRates.ProductTypeID=" + SdhProducts.GetProductTypeID(pProductID).ToString() + " OR " + "SdlRateNames.RateNameID=" + SdlCache.ActiveVenue.DefaultRateNameID.ToString() + ")";
                }
                else
                {
                    SQL += " AND " + "(SdMonthRates.ProductID=" + pProductID.ToString() + " OR " + "SdlRateNames.RateNameID=" + SdlCache.ActiveVenue.DefaultRateNameID.ToString() + ")";
                }
            }
            else if (pAccountID > 0)
            {
                // Without a product, only the account link is checked and SdMonthRates is not
                // joined.
                SQL = "INNER JOIN SdlAgentRates (NOLOCK) ON SdlRateNames.RateNameID=SdlAgentRates.RateNameID"  + " " +
                      "WHERE " + "(SdlAgentRates.AccountID=" + pAccountID.ToString() + " OR " + "SdlRateNames.RateNameID=" + SdlCache.ActiveVenue.DefaultRateNameID.ToString() + ")" 
                        + " AND " + "SdlRateNames.IsActive=" + Utils.SQLBoolean(true) + " AND SdlRateNames.IsMonthRate=" + Utils.SQLBoolean(true);
            }
            else
            {
                // With neither a product nor an account, every active month rate of any venue
                // qualifies before the filters below.
                SQL = "WHERE SdlRateNames.IsActive=" + Utils.SQLBoolean(true) + " AND SdlRateNames.IsMonthRate=" + Utils.SQLBoolean(true);
            }

            // rates keeps non-package rates; packages keeps package rates that are not internet
            // rates; internet keeps any internet rate whether or not it is a package. Any other
            // enum value adds no kind filter.
            if (pRate == Enums.RateConsts.rates)
            {
                SQL += " AND SdlRateNames.IsPackage=" + Utils.SQLBoolean(false);
            }
            else if (pRate == Enums.RateConsts.packages)
            {
                SQL += " AND SdlRateNames.IsPackage=" + Utils.SQLBoolean(true) + " AND SdlRateNames.IsInternet=" + Utils.SQLBoolean(false);
            }
            else if (pRate == Enums.RateConsts.internet)
            {
                SQL += " AND SdlRateNames.IsInternet=" + Utils.SQLBoolean(true);
            }

            // If its not a confirm app, dont show conf only rates
            if (pCurrentApp != Enums.ShAppTypes.CMS)
            {
                // Only the CMS application sees conference-only rates; every other ShAppTypes
                // value filters them out.
                SQL += " AND SdlRateNames.ConfOnlyRate=" + Utils.SQLBoolean(false);
            }

            // ID 1 is always excluded from the query, matching the exclusions in GetRateNames and
            // LoadRoomRatesList.
            SQL += " AND SdlRateNames.RateNameID <> " + 1.ToString();

            if (AccommodationOnly)
            {
                // The rate must have an active SdMonthRates row whose product type is active and
                // of the conference type when pForConference is set, or of the accommodation type
                // otherwise. The month conditions below are added inside this subquery.
                SQL += " AND SdlRateNames.RateNameID IN (" + "SELECT RateNameID FROM SdMonthRates (NOLOCK) " + 
                        "WHERE " + "ProductTypeID IS NOT NULL " + 
                        "AND IsActive=" + Utils.SQLBoolean(true) +
                        " AND " + "ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes (NOLOCK) WHERE ProductTypeType = " + (pForConference ? ((int)Enums.ProductTypeTypes.IsConference).ToString() : ((int)Enums.ProductTypeTypes.IsAccommodation).ToString()) + " AND IsActive=" + Utils.SQLBoolean(true) + ")";

                // Only the start and end months are matched. With a start in March and an end in
                // May, a rate qualifies if it has rows for March or for May. When both dates fall
                // in the same month and year, the single condition is used.
                if ((pStartDate != DateTime.MinValue) && (pEndDate != DateTime.MinValue))
                {
                    if ((pStartDate.Month == pEndDate.Month) && (pStartDate.Year == pEndDate.Year))
                    {
                        SQL += " AND " + "(SdMonthRates.MonthVal = " + pStartDate.Month.ToString() + " " +
                                "AND SdMonthRates.YearVal = " + pStartDate.Year.ToString() + ")";
                    }
                    else
                    {
                        SQL += " AND " + "((SdMonthRates.MonthVal = " + pStartDate.Month.ToString() + " " +
                                "AND SdMonthRates.YearVal = " + pStartDate.Year.ToString() + ") OR " +
                                "(SdMonthRates.MonthVal = " + pEndDate.Month.ToString() + " " +
                                "AND SdMonthRates.YearVal = " + pEndDate.Year.ToString() + "))";
                    }
                }
                else if (pStartDate != DateTime.MinValue)
                {
                    SQL += " AND " + "(SdMonthRates.MonthVal = " + pStartDate.Month.ToString() + " " +
                            "AND SdMonthRates.YearVal = " + pStartDate.Year.ToString() + ")";
                }
                else if (pEndDate != DateTime.MinValue)
                {
                    SQL += " AND " + "(SdMonthRates.MonthVal = " + pEndDate.Month.ToString() + " " +
                            "AND SdMonthRates.YearVal = " + pEndDate.Year.ToString() + ")";
                }

                // Closes the IN ( opened for the AccommodationOnly subquery.
                SQL += ")";
            }

            // DISTINCT is needed because the joins yield one row per matching SdlAgentRates or
            // SdMonthRates row. No ORDER BY is given, so the order of the returned IDs is not
            // fixed.
            SQL = "SELECT DISTINCT(SdlRateNames.RateNameID) FROM SdlRateNames (NOLOCK) " + SQL;

            try
            {
                SqlCommand  SQLCMD = new SqlCommand(SQL, SQLCon);

                // The list is created before the query runs, so a query that matches nothing
                // returns an empty list rather than null.
                RateNameIDs = new List<int>();
                SQLCon.Open();
                SQLReader  = SQLCMD.ExecuteReader();
                Count = 0;

                while (SQLReader.Read())
                {
                    RateNameID = SQLReader.GetInt32(0);
                    RateNameIDs.Add(RateNameID);
                    Count++;
                }

                SQLReader.Close();
                SQLCon.Close();
            }
            catch (Exception e)
            {
                SQLCon.Close();
                throw new Exception("Could not load the Linked RateNames", e);
            }

            return RateNameIDs;
        }


        /// <summary>
        /// Reads SdhMonthRates for the rate and date range. For each value that has a product type,
        /// it finds the cached type with that ID and, when that type is accommodation, adds every
        /// active cached product of that type once. Returns null instead of an empty list when
        /// nothing is found.
        /// </summary>
        public static List<int> GetAccommodationProducts(int pRateNameID, DateTime pStartDate, DateTime pEndDate)
        {
            int x; 
            
            List<int> prodIDs = new List<int>();
            SdhMonthRates monthRates = new SdhMonthRates(pStartDate, pEndDate, pRateNameID);

            if ((monthRates != null) && (monthRates.mRateVals != null))
            {
                for (x = 0; x < monthRates.mRateVals.Count; x++)
                {
                    if ((monthRates.mRateVals[x].mProductTypeID > 0) && (SdlCache.ProductTypes != null))
                    {
                        foreach (SdhProductType ProductType in SdlCache.ProductTypes)
                        {
                            if ((ProductType.ProductTypeID == monthRates.mRateVals[x].mProductTypeID) && (ProductType.IsAccommodation != false))
                            {
                                if ((SdlCache.Products != null))
                                {
                                    foreach (SdhProduct Product in SdlCache.Products)
                                    {
                                        if ((Product.ProductTypeID == ProductType.ProductTypeID) && (Product.IsActive) && (!prodIDs.Contains(Product.ProductID)))
                                        {
                                            prodIDs.Add(Product.ProductID);
                                        }
                                    }
                                }
                            
                                // Scanning of product types stops at the first cached type with
                                // the matching ID and the accommodation flag.
                                break;
                            }
                        }
                    }
                }
            }

            // Callers receive null, not an empty list, when no product qualified.
            if (prodIDs.Count > 0)
                return prodIDs;

            return null;
        }


        /// <summary>
        /// Same walk as GetAccommodationProducts, but it keeps product types flagged IsConference,
        /// and it also returns null when nothing is found.
        /// </summary>
        public static List<int> GetConferenceProducts(int pRateNameID, DateTime pStartDate, DateTime pEndDate)
        {
            int x;

            List<int> prodIDs = new List<int>();
            SdhMonthRates monthRates = new SdhMonthRates(pStartDate, pEndDate, pRateNameID);

            if ((monthRates != null) && (monthRates.mRateVals != null))
            {
                for (x = 0; x < monthRates.mRateVals.Count; x++)
                {
                    if ((monthRates.mRateVals[x].mProductTypeID > 0) && (SdlCache.ProductTypes != null))
                    {
                        foreach (SdhProductType ProductType in SdlCache.ProductTypes)
                        {
                            if ((ProductType.ProductTypeID == monthRates.mRateVals[x].mProductTypeID) && (ProductType.IsConference != false))
                            {
                                if ((SdlCache.Products != null))
                                {
                                    foreach (SdhProduct Product in SdlCache.Products)
                                    {
                                        if ((Product.ProductTypeID == ProductType.ProductTypeID) && (Product.IsActive) && (!prodIDs.Contains(Product.ProductID)))
                                        {
                                            prodIDs.Add(Product.ProductID);
                                        }
                                    }
                                }

                                break;
                            }
                        }
                    }
                }
            }

            if (prodIDs.Count > 0)
                return prodIDs;

            return null;
        }


        /// <summary>
        /// Uses the current month's month rates for the rate. Values tied directly to a product ID
        /// are kept when SdhProducts reports that product as non-accommodation, with no expansion
        /// through product types. Duplicates are skipped, and the method returns null when nothing
        /// is found.
        /// </summary>
        public static List<int> GetNonAccommodationProducts(int rateNameID)
        {
            int x;

            List<int> prodIDs = new List<int>();
            SdhMonthRates monthRates = new SdhMonthRates(System.DateTime.Now.Month, System.DateTime.Now.Year, rateNameID);

            if ((monthRates != null) && (monthRates.mRateVals != null))
            {
                for (x = 0; x < monthRates.mRateVals.Count; x++)
                {
                    if ((monthRates.mRateVals[x].mProductID > 0) && (SdhProducts.IsAccommodation(monthRates.mRateVals[x].mProductID) == false))
                    {
                        if (!prodIDs.Contains(monthRates.mRateVals[x].mProductID))
                        {
                            prodIDs.Add(monthRates.mRateVals[x].mProductID);
                        }
                    }
                }
            }

            if (prodIDs.Count > 0)
                return prodIDs;

            return null;
        }


        /// <summary>
        /// ID 1 is resolved through SdhCustomRate using the second ID; other positive IDs go to the
        /// cache lookup.
        /// </summary>
        public static Boolean IsPackage(int pRateNameID, int pCustom_RateNameID)
        {
            if (pRateNameID <= 0)
                return false;

            if (pRateNameID == 1)
                return SdhCustomRate.IsCustomPackage(pCustom_RateNameID);

            return IsPackage(pRateNameID);
        }


        /// <summary>
        /// ID 1 always counts as a package here. Other IDs are looked up in the cache, and an ID
        /// that is missing from the cache counts as not a package.
        /// </summary>
        public static Boolean IsPackage(int pRateNameID)
        { 
            if (pRateNameID == 1)
                return true;

            if (pRateNameID <= 0)
                return false;

            if (SdlCache.RateNames == null)
                return false;

            if(SdlCache.RateNames.Count <= 0)
                return false;

            if (SdlCache.RateNames != null)
            {
                foreach (SdhRateName RateName in SdlCache.RateNames)
                {
                    if (pRateNameID == RateName.RateNameID)
                    {
                        return RateName.IsPackage;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns the rate's Description, not its Name. ID 1 delegates to SdhCustomRate with
        /// pCustomRateID; missing rates give "".
        /// </summary>
        public static string PackageName(int pRateNameID, int pCustomRateID)
        {
            if (pRateNameID == 1)
                return SdhCustomRate.GetPackageName(pCustomRateID);

            if (pRateNameID <= 0)
                return "";

            if (SdlCache.RateNames == null)
                return "";

            if (SdlCache.RateNames.Count <= 0)
                return "";

            if (SdlCache.RateNames != null)
            {
                foreach (SdhRateName RateName in SdlCache.RateNames)
                {
                    if (pRateNameID == RateName.RateNameID)
                    {
                        return RateName.Description;
                    }
                }
            }
            return "";
        }


        /// <summary>
        /// Counts package SdMonthRates rows for this rate, from the current month onward, that meet
        /// the disqualifying conditions below. The package is valid only when that count is zero,
        /// which also makes a rate with no such rows at all valid. Non-positive IDs are never
        /// valid.
        /// </summary>
        public static Boolean IsValidChannelPackage(int pRateNameID, bool pOwnWebsiteChannel)
        {
            if (pRateNameID <= 0)

                return false;

                    string sql = string.Empty;
                    // Keeps rows from the database server's current month onward: any later year,
                    // or the current year with MonthVal at or after the current month.
                    sql = "WHERE RateNameID = " + pRateNameID.ToString() + " AND IsPackage = " + Utils.SQLBoolean(true) + " AND (YearVal>DATEPART(YEAR, GETDATE()) OR (YearVal=DATEPART(YEAR, GETDATE()) AND MonthVal>= DATEPART(MONTH, GETDATE())))";

                    if (!pOwnWebsiteChannel)
                    {
                        // For channels other than the venue's own website, a row disqualifies when
                        // its RateType is RateType_NotSet, or when it has no product type and a
                        // Quantity other than the all-zero string, or when the mixed-tax condition
                        // below holds.
                        sql += " AND ((RateType = " + ((int)Enums.SxRateType.RateType_NotSet).ToString() + ") OR (ProductTypeID IS NULL AND Quantity <> '";

                        // Produces 31 zeros separated by 30 commas; the d > 0 check puts a comma
                        // before every zero except the first.
                        for (int d = 0; d < 31;d++ )
                        {
                            if (d > 0)
                                sql += ",";
                            
                            sql += "0";
                        }

                        // The two counts are this rate's package month-rate rows whose product
                        // type is listed in SxProductTypeTax and those whose type is not. The
                        // condition holds only when both counts are non-zero. It does not depend
                        // on the outer row, so when it holds, every remaining row counts against
                        // the rate.
                        sql += "') OR (((SELECT COUNT(*) FROM SdlProducts P (NOLOCK) INNER JOIN SdMonthRates M (NOLOCK) ON P.ProductID = M.ProductID WHERE P.ProductTypeID IN (SELECT ProductTypeID FROM SxProductTypeTax (NOLOCK)) AND M.RateNameID = " + pRateNameID.ToString() + " and M.IsPackage = " + Utils.SQLBoolean(true) + ") <> 0) AND ((SELECT COUNT(*) FROM SdlProducts P (NOLOCK) INNER JOIN SdMonthRates M (NOLOCK) ON P.ProductID = M.ProductID WHERE P.ProductTypeID NOT IN (SELECT ProductTypeID FROM SxProductTypeTax (NOLOCK)) AND M.RateNameID = " + pRateNameID.ToString() + " and M.IsPackage = " + Utils.SQLBoolean(true) + ") <> 0)))";
                    }
                    else
                    {
                        // For the own-website channel, only the mixed-tax test applies; RateType
                        // and Quantity are not checked.
                        sql += " AND (((SELECT COUNT(*) FROM SdlProducts P (NOLOCK) INNER JOIN SdMonthRates M (NOLOCK) ON P.ProductID = M.ProductID WHERE P.ProductTypeID IN (SELECT ProductTypeID FROM SxProductTypeTax(NOLOCK)) AND M.RateNameID = " + pRateNameID.ToString() + " and M.IsPackage = " + Utils.SQLBoolean(true) + ") <> 0) AND ((SELECT COUNT(*) FROM SdlProducts P (NOLOCK) INNER JOIN SdMonthRates M (NOLOCK) ON P.ProductID = M.ProductID WHERE P.ProductTypeID NOT IN (SELECT ProductTypeID FROM SxProductTypeTax (NOLOCK)) AND M.RateNameID = " + pRateNameID.ToString() + " and M.IsPackage = " + Utils.SQLBoolean(true) + ") <> 0))";
                    }

                // A fresh connection is handed to CountRows, and a zero count means the package is
                // valid.
                return (Utils.CountRows("SdMonthRates", sql, Utils.newConnection()) > 0 ? false : true);
        }


        /// <summary>
        /// Returns true when no SdMonthRates row of the rate has a product type outside the
        /// conference types, including when the rate has no rows at all. In SQL, a row whose
        /// ProductTypeID is NULL fails NOT IN, so such rows are never counted. Non-positive IDs
        /// return false.
        /// </summary>
        public static bool IsConfOnlyRate(int pRateNameID)
        {
            if (pRateNameID > 0)
            {
                string sql = string.Empty;
                sql = "WHERE RateNameID = " + pRateNameID.ToString() + " AND ProductTypeID NOT IN (SELECT ProductTypeID FROM SdlProductTypes (NOLOCK) WHERE ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ")";

                return (Utils.CountRows("SdMonthRates", sql, Utils.newConnection()) > 0 ? false : true);
            }

            return false;
        }
        

        /// <summary>
        /// Builds display items from the cache for month rates other than ID 1 that are not
        /// conference-only. With pViewDeleted set, only inactive rates are listed; otherwise only
        /// active ones. Returns an empty list when the cache is null.
        /// </summary>
        public static List<RoomRatesListItemStruct> LoadRoomRatesList(bool pViewDeleted)
        {
            List<RoomRatesListItemStruct>   roomRatesList;
            RoomRatesListItemStruct         roomRateItem;

            roomRatesList = new List<RoomRatesListItemStruct>();

            if (SdlCache.RateNames != null)
            {
                List<string> channelRates = new List<string>();

                try
                {
                    string[] channels;
                    // Channel data is fetched once for all rates, and only when the call reports
                    // success. A failure is logged and the list is still built, with no channels.
                    if (SdlCache.PMS2WEB.GetVenueRateChannels(SdlCache.ActiveVenue.VenueID, out channels) == true)
                    {
                        channelRates = channels.ToList();
                    }
                }
                catch (Exception ex)
                {

                    Utils.WriteLog(ex, Utils.LogType.CRS2PMS);
                }

                foreach (SdhRateName RI in SdlCache.RateNames)
                {
                    roomRateItem = new RoomRatesListItemStruct();

                    if (RI.RateNameID != 1 && RI.IsMonthRate && !RI.ConfOnlyRate)
                    {
                        // In the deleted view, an active rate is skipped here, and the next check
                        // then admits every remaining (inactive) rate.
                        if (pViewDeleted && RI.IsActive)
                            continue;

                        if (pViewDeleted || RI.IsActive)
                        {
                            roomRateItem.RateNameID = RI.RateNameID;
                            // The default marker compares against DefaultReservationRateNameID,
                            // not DefaultRateNameID.
                            roomRateItem.IsDefault = RI.RateNameID == SdlCache.ActiveVenue.DefaultReservationRateNameID;
                            roomRateItem.Name = RI.Name;
                            roomRateItem.Description = RI.Description;
                            roomRateItem.ExpiryDate = RI.LastDate;

                            // Room types
                            roomRateItem.RoomTypes = new List<string>();
                            if (RI.ProductTypeIDs.Count > 0)
                            {
                                foreach (int ID in RI.ProductTypeIDs)
                                {
                                    // Room type names follow the stored order of ProductTypeIDs,
                                    // one name per ID.
                                    roomRateItem.RoomTypes.Add(SdhProductTypes.getName(ID));
                                }
                            }

                            // Extras
                            roomRateItem.Extras = new List<string>();
                            // Extras are listed only for package rates, even when a non-package
                            // rate has ProductIDs.
                            if (RI.IsPackage && RI.ProductIDs.Count > 0)
                            {
                                foreach (int prodID in RI.ProductIDs)
                                {
                                    roomRateItem.Extras.Add(SdhProducts.GetProductName(prodID));
                                }
                            }

                            // Channel names come from the venue channel list fetched above,
                            // matched on this rate's ID.
                            roomRateItem.Channels = getChannelsForRate(channelRates, RI);

                            roomRateItem.LinkedRateID = RI.LinkedRateID;
                            roomRateItem.LinkedRateName = "";
                            roomRateItem.RateRule = "";

                            // The rule text and linked name are filled in only when both link IDs
                            // are positive. The linked name stays "" when the linked rate is not
                            // in the cache.
                            if (roomRateItem.LinkedRateID > 0 && RI.LinkedWithRuleID > 0)
                            {                                
                                LinkedRateRule rule = new LinkedRateRule(RI.LinkedWithRuleID);
                                roomRateItem.RateRule = rule.GetRuleDisplayString();
                                roomRateItem.LinkedRateName = SdlCache.RateNames.FirstOrDefault(r => r.RateNameID == RI.LinkedRateID)?.Name ?? "";
                            }

                            roomRatesList.Add(roomRateItem);
                        }
                    }
                }
            }

            return roomRatesList;
        }


        /// <summary>
        /// Each entry is expected as "rateID-channels". The text before the first '-' is parsed as
        /// the rate ID, and the text after it is split on commas; text after a second '-' is
        /// ignored. For example, "12-A,B" gives ["A", "B"] for rate 12. A later entry for the same
        /// rate replaces an earlier one. On an exception, whatever was collected so far is
        /// returned.
        /// </summary>
        private static List<string> getChannelsForRate(List<string> pChannelRates, SdhRateName pRateName)
        {
            List<string> channelRateList = new List<string>();

            try
            {
                if (pChannelRates != null && pChannelRates.Count > 0)
                {
                    for (int x = 0; x < pChannelRates.Count; x++)
                    {
                        string[] data = pChannelRates[x].Split('-');

                        if (data != null && data.Length > 1)
                        {
                            int sdlRateID;
                            // Only the whole channel string is trimmed, so spaces after commas
                            // stay on the individual names.
                            string channelRate = data[1] == null ? "" : data[1].Trim();
                            // Get the rate name id
                            
                            if (!string.IsNullOrEmpty(channelRate) && Int32.TryParse(data[0], out sdlRateID))
                            {
                                // Check if its the current rate we are trying to load
                                if (sdlRateID > 0 && pRateName.RateNameID == sdlRateID)
                                {
                                    // If it is then we split the channel rate name to see if its multiple channel rates
                                    channelRateList = channelRate.Split(',').ToList();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.PMS2WEB);
            }          

            return channelRateList;
        }


        /// <summary>
        /// Validation runs in a fixed order. The ID must be positive. When online and deactivating,
        /// a rate linked to a channel is refused, and a failed link check also blocks the change.
        /// The venue's three default rates cannot be deactivated. The cached record is then changed
        /// and saved. An ID that is not in the cache returns Result true with nothing changed.
        /// </summary>
        public static ResponseStruct SetIsActive(Int32 pRateNameID, Boolean pIsActive)
        {
            ResponseStruct result = new ResponseStruct()
            {
                ID = pRateNameID,
                Result = true,
                CaptionText = String.Empty,
                MessageText = String.Empty
            };

            if (pRateNameID <= 0)
            {
                result.Result = false;
                result.CaptionText = SdlResources.getValue("strRate");
                result.MessageText = SdlResources.getValue("strHighRate");
                return result;
            }
            
            // The channel-link check runs only when an internet connection is reported; offline,
            // deactivation proceeds without it.
            if (SBase.Utils.IsConnectedToInternet())
            {
                // Check if linked rate to channel/s
                try
                {
                    if (!pIsActive)
                    {
                        if (SdlCache.PMS2WEB.IsRateLinkedToChannel(SdlCache.ActiveVenue.VenueID, -1, pRateNameID))
                        {
                            result.Result = false;
                            result.CaptionText = SdlResources.getValue("strRate");
                            result.MessageText = "This Rate has been uploaded, you cannot deactivate this rate.";
                            return result;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Log
                    Utils.WriteLog(ex, Utils.LogType.CRS2PMS);

                    result.Result = false;
                    result.CaptionText = SdlResources.getValue("strRate");
                    result.MessageText = "Could not check if rate is linked to channel, please try again later.";
                    return result;
                }
            }            

            if (SdlCache.RateNames != null)
            {
                for (int i = 0; i < SdlCache.RateNames.Count; i++)
                {
                    if (SdlCache.RateNames[i].RateNameID == pRateNameID)
                    {
                        // Deactivating any of the venue's default, reservation-default or
                        // conference-default rates is refused; activating them is allowed.
                        if ((SdlCache.ActiveVenue.DefaultRateNameID == pRateNameID) || (SdlCache.ActiveVenue.DefaultReservationRateNameID == pRateNameID) ||
                            (SdlCache.ActiveVenue.DefaultConferenceRateNameID == pRateNameID))
                        {
                            if (pIsActive == false)
                            {
                                result.Result = false;
                                result.CaptionText = SdlResources.getValue("strRate");
                                result.MessageText = SdlResources.getValue("strDADefRate");
                                return result;
                            }
                        }
                        SdlCache.RateNames[i].IsActive = pIsActive;

                        // If the rate is inactive, remove the link
                        if (!pIsActive)
                        {
                            // The link fields are cleared in the cached record before Save is
                            // called on it, so the saved record carries both the inactive flag and
                            // the removed link.
                            SdlCache.RateNames[i].LinkedRateID = -1;
                            SdlCache.RateNames[i].LinkedWithRuleID = -1;                            
                        }

                        // Save is called on the cached record after all its fields are set, and
                        // the record is then written back into the cache slot.
                        SdhRateName tRate = SdlCache.RateNames[i];
                        tRate.Save();
                        SdlCache.RateNames[i] = tRate;
                        break;
                    }
                }
            }

            return result; 
        }


        // Remove the rule and set the linked rate to -1
        public static bool UnLinkRate(int pRateNameID)
        {
            // Result stays false unless the rule delete succeeds and the UPDATE changes at least
            // one row.
            bool result = false;
            
            // Reads from the cache, so a rate that was never loaded cannot be unlinked and returns
            // false.
            SdhRateName rate = LoadRateName(pRateNameID);

            if (rate == null)
                return false;
            
            // The database row is updated only after LinkedRateRule.Delete reports success. When
            // the delete fails, nothing else changes and false is returned. The cached record's
            // link fields are not changed here.
            if (LinkedRateRule.Delete(rate.LinkedWithRuleID))
            {
                // Update the rate to point to the the rate and rule not existing
                try
                {
                    string updateSQL = "UPDATE SdlRateNames " +
                                          "SET " + 
                                          " LinkedRateID=" + Utils.SQLSetIdStr(-1) +
                                          ", LinkedWithRuleID=" + Utils.SQLSetIdStr(-1) + 
                                          " WHERE RateNameID=" + pRateNameID.ToString();

                    // The using blocks dispose the command and the connection even when
                    // ExecuteNonQuery throws.
                    using (SqlConnection SQLCon = SBase.Utils.newConnection())
                    {
                        using (SqlCommand cmd = new SqlCommand(updateSQL, SQLCon))
                        {
                            SQLCon.Open();
                            result = cmd.ExecuteNonQuery() > 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.PMS2WEB);
                    // The failure is logged and then rethrown with the original exception kept as
                    // the inner exception.
                    throw new Exception("Error UnLinking Rate. " + ex.Message, ex);
                }
            }            

            return result;
        }
    }
}
