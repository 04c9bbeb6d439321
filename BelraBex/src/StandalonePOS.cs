/*
 * Builds point-of-sale lists from master data already held in SdlCache. Each getter walks one
 * cached collection, sorted by a name field, keeps the records that pass its filters, and copies
 * selected fields into new instances of the field-only classes declared below. GetPOSCategories
 * also loads a terminal through SdhTerminals so it can pair product types with that terminal's
 * storage areas. GetPOSRates combines rate IDs from SdhRateNames with the cached rate names and
 * falls back to the venue default. None of the getters change the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public class StandalonePOS
    {
        /// <summary>
        /// Returns one entry per distinct pair of active product type and storage area configured
        /// for terminal pPOSTerminalID, ordered by product type name. The list is empty when the
        /// terminal's TermNo is empty, when there are no cached product types, or when
        /// terminal.ProductTypes is null.
        /// </summary>
        public static List<POSCategory> GetPOSCategories(int pPOSTerminalID)
        {
            var list = new List<POSCategory>();

            var terminal = SdhTerminals.Load(pPOSTerminalID);

            if (!string.IsNullOrEmpty(terminal.TermNo))
            {
                if (SdlCache.ProductTypes.Count > 0)
                {
                    foreach (var PT in SdlCache.ProductTypes.OrderBy(a => a.Name).ToList())
                    {
                        if (PT.IsActive)
                        {
                            // Entries in the terminal's CategoryStoragePrinterList are matched to
                            // the product type through CategoryID. A type with no matching entry
                            // yields no category.
                            var filterList = from A in terminal.CategoryStoragePrinterList where A.CategoryID == PT.ProductTypeID select A;

                            if (terminal.ProductTypes != null)
                            {
                                foreach (var cat in filterList.ToList())
                                {
                                    var pos = new POSCategory();

                                    pos.ProductTypeID = PT.ProductTypeID;
                                    pos.Name = PT.Name;

                                    // A storage area of zero or less leaves StorageAreaID at 0.
                                    if (cat.StorageAreaID > 0)
                                        pos.StorageAreaID = cat.StorageAreaID;

                                    // Deduplication compares field values, so for type 3 with
                                    // entries for storage areas 0, 5 and 5 the result is (3,0) and
                                    // (3,5).
                                    if (!list.Any(a => a.ProductTypeID == pos.ProductTypeID && a.StorageAreaID == pos.StorageAreaID))
                                        list.Add(pos);
                                }                            
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Copies each active cached subcategory in name order. StorageAreaID is not set and stays
        /// 0.
        /// </summary>
        public static List<POSSubCategory> GetPOSSubCategories()
        {
            var list = new List<POSSubCategory>();

            if (SdlCache.SubCategories.Count > 0)
            {
                foreach (var SC in SdlCache.SubCategories.OrderBy(a => a.Name).ToList())
                {
                    if (SC.IsActive)
                    {
                        var pos = new POSSubCategory();

                        pos.SubCategoryID = SC.SubCategoryID;
                        pos.ProductTypeID = SC.ProductTypeID;
                        pos.Name = SC.Name;

                        if (!list.Contains(pos))
                            list.Add(pos);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Copies each active cached product in name order, including all five subcategory links.
        /// StockOnHand is always 0 in this result.
        /// </summary>
        public static List<POSProduct> GetPOSProducts()
        {
            var list = new List<POSProduct>();

            if (SdlCache.Products.Count > 0)
            {
                foreach (var P in SdlCache.Products.OrderBy(a => a.Name).ToList())
                {
                    if (P.IsActive)
                    {
                        var pos = new POSProduct();

                        pos.ProductID = P.ProductID;
                        pos.SubCategoryID = P.SubCategoryID;
                        pos.SubCategoryID2 = P.SubCategoryID2;
                        pos.SubCategoryID3 = P.SubCategoryID3;
                        pos.SubCategoryID4 = P.SubCategoryID4;
                        pos.SubCategoryID5 = P.SubCategoryID5;
                        pos.ProductTypeID = P.ProductTypeID;
                        pos.IsStockItem = false;
                        pos.Name = P.Name;
                        pos.StockOnHand = 0;

                        // A product counts as a stock item when either IsStockItem or
                        // IsSmallProduct is set; this overrides the false assigned above.
                        pos.IsStockItem = P.IsStockItem || P.IsSmallProduct;

                        if (!list.Contains(pos))                        
                            list.Add(pos);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Copies each active selling option, ordered by its Comment text, together with its price,
        /// quantity, product and group.
        /// </summary>
        public static List<POSModifier> GetPOSModifiers()
        {
            var list = new List<POSModifier>();

            if (SdlCache.SellingOptions.Count > 0)
            {
                foreach (var SO in SdlCache.SellingOptions.OrderBy(a => a.Comment).ToList())
                {
                    if (SO.IsActive)
                    {
                        var pos = new POSModifier();

                        pos.CommentID = SO.CommentID;
                        pos.Comment = SO.Comment;
                        pos.Price = SO.Price;
                        pos.ProductID = SO.ProductID;
                        pos.Quantity = SO.Quantity;
                        pos.GroupID = SO.GroupID;

                        if (!list.Contains(pos))                        
                            list.Add(pos);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Builds the rate list in the order of the IDs from SdhRateNames, keeping only IDs present
        /// in SdlCache.RateNames and never rate 1. If that produces nothing, the venue's default
        /// rate is used. An empty rate-name cache returns an empty list.
        /// </summary>
        public static List<POSRate> GetPOSRates()
        {
            var list = new List<POSRate>();

            if (SdlCache.RateNames.Count > 0)
            {
                var pos = default(POSRate);

                var rates = SdhRateNames.GetRateNameIDs(-1, -1, Enums.RateConsts.rates, false, false, Enums.ShAppTypes.POS);
               
                // First attempt to get rates the default way
                if (rates != null)
                {
                    // For rates [1, 4, 9] with cached names for 1 and 4, the result is [4]: 1 is
                    // excluded and 9 has no cached name.
                    for (int i = 0; i < rates.Count; i++)
                    {
                        foreach (var R in SdlCache.RateNames)
                        {
                            if (rates[i] == R.RateNameID && R.RateNameID != 1)
                            {
                                pos = new POSRate();
                                pos.ID = R.RateNameID;
                                pos.Name = R.Name;

                                if (list.Contains(pos))
                                    break;

                                list.Add(pos);
                                break;
                            }
                        }
                    }
                }            
                
                // If no Allowed Rates, Fallback to Default Rate
                if (list.Count <= 0)
                {
                    foreach (var R in SdlCache.RateNames)
                    {
                        if (SdlCache.ActiveVenue.DefaultRateNameID == R.RateNameID)
                        {
                            pos = new POSRate();
                            pos.ID = R.RateNameID;
                            pos.Name = R.Name;

                            if (list.Contains(pos))
                                break;

                            list.Add(pos);
                            break;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Copies active terminals in TermName order, leaving out three reserved names.
        /// </summary>
        public static List<POSTerminal> GetPOSTerminals()
        {
            var list = new List<POSTerminal>();

            if (SdlCache.Terminals.Count > 0)
            {
                foreach (var T in SdlCache.Terminals.OrderBy(a => a.TermName).ToList())
                {
                    if (T.IsActive)
                    {
                        // Upper-casing makes the match case-insensitive: "Terminal 1" and
                        // "posadmin" are both excluded. The continue skips to the next terminal.
                        var filterName = T.TermName.ToUpper();

                        switch (filterName)
                        {
                            case "TERMINAL 1":
                            case "TERMINAL 2":
                            case "POSADMIN":
                                continue;
                        }

                        var pos = new POSTerminal();

                        pos.TermNo = T.TermNo;
                        pos.TermName = T.TermName;
                        pos.PosTerminalID = T.PosTerminalID;

                        if (!list.Contains(pos))
                            list.Add(pos);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Copies users in last-name order who are active, have the POS bit set in AuthApps, and
        /// whose LoginPassword is not "CRS". That comparison is case-sensitive, so "crs" is kept.
        /// The password is copied into the result.
        /// </summary>
        public static List<POSUser> GetPOSUsers()
        {
            var list = new List<POSUser>();

            if (SdlCache.Users.Count > 0)
            {
                foreach (var U in SdlCache.Users.OrderBy(a => a.Lastname).ToList())
                {
                    switch (U.IsActive && (U.AuthApps & Enums.ShAppTypes.POS) != 0 && string.Compare(U.LoginPassword, @"CRS", false) != 0)
                    {
                        case false:
                            continue;
                    }

                    var pos = new POSUser();

                    pos.UserID = U.UserID;
                    pos.Firstname = U.Firstname;
                    pos.Lastname = U.Lastname;
                    pos.Password = U.LoginPassword;

                    if (!list.Contains(pos))
                        list.Add(pos);
                }
            }

            return list;
        }

        /// <summary>
        /// Copies payment types in name order that are both active and flagged PosSelectable.
        /// </summary>
        public static List<POSPaymentType> GetPOSPaymentTypes()
        {
            var list = new List<POSPaymentType>();

            if (SdlCache.PaymentTypes.Count > 0)
            {
                foreach (var PT in SdlCache.PaymentTypes.OrderBy(a => a.Name).ToList())
                {
                    switch (PT.IsActive && PT.PosSelectable)
                    {
                        case false:
                            continue;
                    }

                    var pos = new POSPaymentType();

                    pos.PaymentTypeID = PT.PaymentTypeID;
                    pos.Name = PT.Name;
                    pos.Description = PT.Description;

                    if (!list.Contains(pos))
                        list.Add(pos);
                }
            }

            return list;
        }

        public static List<POSRateName> GetPOSRateNames()
        {
            var list = new List<POSRateName>();

            return list;
        }

        public static List<POSSetting> GetPOSSettings()
        {
            var list = new List<POSSetting>();

            return list;
        }

        public static List<POSSecurity> GetPOSSecurities()
        {
            var list = new List<POSSecurity>();

            return list;
        }

        public static List<POSAccount> GetPOSAccounts()
        {
            var list = new List<POSAccount>();

            return list;
        }

        public static List<POSReservation> GetPOSReservations()
        {
            var list = new List<POSReservation>();

            return list;
        }

        public static List<POSPayoutReason> GetPOSPayoutReasons()
        {
            var list = new List<POSPayoutReason>();

            return list;
        }

        public static List<POSDiscountReason> GetPOSDiscountReasons()
        {
            var list = new List<POSDiscountReason>();

            return list;
        }

        public static List<POSTax> GetPOSTaxes()
        {
            var list = new List<POSTax>();

            return list;
        }
    }

    public class POSRateName
    {
        public string Name;
        public int ID;
    }

    public class POSSetting
    {
        public string Name;
        public int ID;
    }

    public class POSSecurity
    {
        public string Name;
        public int ID;
    }

    public class POSAccount
    {
        public string Name;
        public int ID;
    }

    public class POSReservation
    {
        public string Name;
        public int ID;
    }

    public class POSPayoutReason
    {
        public string Name;
        public int ID;
    }

    public class POSDiscountReason
    {
        public string Name;
        public int ID;
    }

    public class POSTax
    {
        public string Name;
        public int ID;
    }

    public class POSRate
    {
        public string Name;
        public int ID;
    }

    public class POSTerminal
    {
        public string TermNo;
        public string TermName;
        public int PosTerminalID;
    }

    public class POSUser
    {
        public int UserID;
        public string Firstname;
        public string Lastname;
        public string Password;
    }

    public class POSPaymentType
    {
        public int PaymentTypeID;
        public string Name;
        public string Description;
    }

    /// <summary>
    /// StorageAreaID is 0 when the terminal entry has no positive storage area.
    /// </summary>
    public class POSCategory
    {
        public string Name;
        public int ProductTypeID;
        public int StorageAreaID;
    }

    public class POSSubCategory
    {
        public string Name;
        public int SubCategoryID;
        public int ProductTypeID;
        public int StorageAreaID;
    }

    /// <summary>
    /// SubCategoryID through SubCategoryID5 carry up to five subcategory links for one product.
    /// </summary>
    public class POSProduct
    {
        public string Name;
        public int ProductID;
        public int ProductTypeID;
        public int SubCategoryID;
        public int SubCategoryID2;
        public int SubCategoryID3;
        public int SubCategoryID4;
        public int SubCategoryID5;
        public bool IsStockItem;
        public decimal StockOnHand;
    }

    /// <summary>
    /// One selling option attached to ProductID, with its price and quantity; GroupID is copied
    /// unchanged from the cache.
    /// </summary>
    public class POSModifier
    {
        public int CommentID;
        public int ProductID;
        public int GroupID;
        public string Comment;
        public decimal Price;
        public decimal Quantity;
    }
}
