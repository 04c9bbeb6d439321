/*
 * Loads product types from the GarletorProductTypes table into the shared
 * GarletorCache.ProductTypes list and answers lookups against that list. LoadAll builds the list,
 * and both Reload and SdhProductType.Save replace the cache with its result. The getters then scan
 * the list for a single ID. GetPOSProductType finds or creates the point-of-sale type, and
 * LoadPosProductTypes builds per-terminal copies from a category and storage area mapping.
 * GetCategories and GetSubCategories produce combo lists for NonAccommodation types. Several
 * methods iterate the cache without a null check, so it must be loaded before they are called.
 */
using SBase;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using static BelraBex.Structs;

namespace BelraBex
{
    /// <summary>
    /// Static helpers over the shared product type list in GarletorCache. Most lookups scan that
    /// list linearly and fall back to a default (empty string, -1, 2 or null) when the list is null
    /// or the ID is not found.
    /// </summary>
    public class SdhProductTypes
    {
        #region Public Methods

        public SdhProductTypes()
        {
        }

        /// <summary>
        /// Returns the ID of the first cached type named exactly "Point of Sale", in any venue. If
        /// there is none, it creates one for the active venue, saves it, links it to the default
        /// tax and appends it to the cache. A null cache gives -1 without creating anything, and a
        /// failed save also gives -1.
        /// </summary>
        public static int GetPOSProductType()
        {
            //Look for a product type for POS

            if (GarletorCache.ProductTypes == null)
            {
                return -1;
            }

            foreach (SdhProductType vProductType in GarletorCache.ProductTypes)
            {
                // The string comparison is exact and case-sensitive, so a type named with
                // different capitalisation does not match.
                if (vProductType.Name == "Point of Sale")
                {
                    return vProductType.ProductTypeID;
                }
            }

            SdhProductType newvProductType = new SdhProductType();

            newvProductType.Name = "Point of Sale";
            newvProductType.Description = "Point of Sale";
            // Save returns false while VenueID is -1, so the active venue's ID decides whether the
            // new type can be written.
            newvProductType.VenueID = GarletorCache.ActiveVenue.VenueID;

            // Save reloads GarletorCache.ProductTypes from the database when it succeeds, so the
            // list read below is already the reloaded one.
            if (newvProductType.Save())
            {
                // Set it up for the default Tax

                List<int> vTaxIDs = new List<int>();

                vTaxIDs.Add(SdhTaxes.GetDefaultTaxID());

                // The tax link needs the ID that Save assigned, so this has to run after a
                // successful Save.
                SdhTaxes.PutTaxes(newvProductType.ProductTypeID, vTaxIDs);

                //Add the Product Type to the collection in Cache
                SdhProductType[] vProductTypes = new SdhProductType[GarletorCache.ProductTypes.Count + 1];

                // Builds a list one entry longer than the cache with the new object last; for
                // example, 4 cached types become a 5-entry list.
                Array.Copy(GarletorCache.ProductTypes.ToArray(), vProductTypes, GarletorCache.ProductTypes.Count);

                vProductTypes[GarletorCache.ProductTypes.Count] = newvProductType;

                GarletorCache.ProductTypes = vProductTypes.ToList();

                return newvProductType.ProductTypeID;
            }

            return -1;
        }

        /// <summary>
        /// Returns one copy of a product type for each SxCategoryStorageArea row of the terminal
        /// whose category is an active cached type not blocked for POS. Rows whose category is not
        /// in the cache are skipped.
        /// </summary>
        public static List<SdhProductType> LoadPosProductTypes(int ternimalId)
        {
            List<SdhProductType> vList = new List<SdhProductType>();
            SqlConnection vConnection = Utils.newConnection();
            var vQuery = "SELECT CategoryID,StorageAreaID,Printer FROM SxCategoryStorageArea WHERE TerminalID=" + Utils.SQLSetIdStr(ternimalId);
            try
            {
                vConnection.Open();
                SqlCommand vCommand = new SqlCommand(vQuery, vConnection);
                SqlDataReader vReader = vCommand.ExecuteReader();

                while (vReader.Read())
                {
                    // Column 0 holds the CategoryID, which is matched against ProductTypeID.
                    int vId = Utils.SQLGetId(vReader, 0);
                    // This throws if GarletorCache.ProductTypes is null, and the catch below wraps
                    // that as a load failure.
                    var vProductType = GarletorCache.ProductTypes.FirstOrDefault(a => a.ProductTypeID == Convert.ToInt32(vId));
                    if (vProductType != null && vProductType.IsActive && !vProductType.BlockPOS)
                    {
                        // A copy of the cached object is used. Its StorageAreas is the single
                        // area for this row, and its Printer the terminal's printer.
                        var vPosProductType = CopyProductType(vProductType);
                        vPosProductType.StorageAreas = new List<int> { Utils.SQLGetId(vReader, 1) };
                        vPosProductType.Printer = Utils.SQLGetString(vReader, 2);
                        // If a category appears on several rows, a copy is added for each row,
                        // holding that row's storage area and printer.
                        vList.Add(vPosProductType);
                    }
                }

                vReader.Close();
                vConnection.Close();
            }
            catch (Exception e)
            {
                // The Close calls after the loop are skipped on an exception, so the connection is
                // closed here before the wrapped exception is thrown.
                vConnection.Close();
                throw new Exception("Could not load terminal product types", e);
            }
            return vList;
        }

        /// <summary>
        /// Copies the fields loaded by LoadAll, except Printer and StorageAreas, which the caller sets.
        /// </summary>
        private static SdhProductType CopyProductType(SdhProductType pSource)
        {
            SdhProductType vCopy = new SdhProductType();
            vCopy.ProductTypeID = pSource.ProductTypeID;
            vCopy.VenueID = pSource.VenueID;
            vCopy.Is24Hours = pSource.Is24Hours;
            vCopy.IsActive = pSource.IsActive;
            vCopy.ProductTypeType = pSource.ProductTypeType;
            vCopy.Name = pSource.Name;
            vCopy.Description = pSource.Description;
            vCopy.ImageIndex = pSource.ImageIndex;
            vCopy.DateCreated = pSource.DateCreated;
            vCopy.IsInternetBlocked = pSource.IsInternetBlocked;
            vCopy.InternetDescription = pSource.InternetDescription;
            vCopy.BlockPOS = pSource.BlockPOS;
            vCopy.WebGUID = pSource.WebGUID;
            vCopy.MaxPax = pSource.MaxPax;
            vCopy.Grading = pSource.Grading;
            vCopy.eResRoomCode = pSource.eResRoomCode;
            vCopy.In1RoomCode = pSource.In1RoomCode;
            vCopy.UseCustomReport = pSource.UseCustomReport;
            vCopy.CustomReportPath = pSource.CustomReportPath;
            vCopy.Image1ID = pSource.Image1ID;
            vCopy.Image2ID = pSource.Image2ID;
            vCopy.Image3ID = pSource.Image3ID;
            vCopy.Image4ID = pSource.Image4ID;
            vCopy.VideoLink = pSource.VideoLink;
            vCopy.AlwaysVisible = pSource.AlwaysVisible;
            vCopy.DisplayDateTime = pSource.DisplayDateTime;
            // SalesDepartments is assigned by reference, so the copy and the cached object share
            // one list.
            vCopy.SalesDepartments = pSource.SalesDepartments;
            vCopy.IsMiniBar = pSource.IsMiniBar;
            vCopy.PlateControl = pSource.PlateControl;
            return vCopy;
        }

        /// <summary>
        /// Appends pProductType by replacing the cache with a new list that holds the old entries
        /// plus this one. It returns false and adds nothing when the cache is null. No duplicate
        /// check is made, so for a repeated ID the lookups below return the earlier entry.
        /// </summary>
        public static bool addProductType(SdhProductType pProductType)
        {
            if (GarletorCache.ProductTypes == null)
            {
                return false;
            }

            //Add the Product Type to the collection in Cache
            SdhProductType[] vProductTypes = new SdhProductType[GarletorCache.ProductTypes.Count + 1];

            Array.Copy(GarletorCache.ProductTypes.ToArray(), vProductTypes, GarletorCache.ProductTypes.Count);

            vProductTypes[GarletorCache.ProductTypes.Count] = pProductType;

            GarletorCache.ProductTypes = vProductTypes.ToList();

            return true;
        }

        /// <summary>
        /// Returns the Description of the first cached type with this ID. It returns "" when the
        /// cache is null, the ID is 0 or below, or no type matches; the ID-based getters below
        /// follow the same pattern with their own fallback.
        /// </summary>
        public static string getDescription(int prodTypeID)
        {
            if (GarletorCache.ProductTypes != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (prodTypeID == pt.ProductTypeID)
                        {
                            return pt.Description;
                        }
                    }
                }
            }
            return "";
        }

        public static string geteResRoomCode(int prodTypeID)
        {
            if (GarletorCache.ProductTypes != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (prodTypeID == pt.ProductTypeID)
                        {
                            return pt.eResRoomCode;
                        }
                    }
                }
            }
            return "";
        }

        public static string getIn1RoomCode(int prodTypeID)
        {
            if (GarletorCache.ProductTypes != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (prodTypeID == pt.ProductTypeID)
                        {
                            return pt.In1RoomCode;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Unknown, non-positive or uncached IDs give 2, the same default LoadAll applies to a null
        /// MaxPax column.
        /// </summary>
        public static int getMaxPax(int prodTypeID)
        {
            if (GarletorCache.ProductTypes != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (prodTypeID == pt.ProductTypeID)
                        {
                            return pt.MaxPax;
                        }
                    }
                }
            }
            return 2;
        }

        /// <summary>
        /// Produces one entry per cached type in cache order, inactive types included; a null cache
        /// gives an empty list.
        /// </summary>
        public static List<Structs.RoomTypeMaxPax> GetMaxPaxPerProductType()
        {
            var vList = new List<RoomTypeMaxPax>();

            if (GarletorCache.ProductTypes != null)
            {
                RoomTypeMaxPax vInfo;

                foreach (SdhProductType vProductType in GarletorCache.ProductTypes)
                {

                    vInfo = new RoomTypeMaxPax();

                    vInfo.RoomTypeID = vProductType.ProductTypeID;
                    vInfo.MaxPax = vProductType.MaxPax;

                    vList.Add(vInfo);

                }
            }
            return vList;
        }

        public static string getName(int prodTypeID)
        {
            if (GarletorCache.ProductTypes != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (prodTypeID == pt.ProductTypeID)
                        {
                            return pt.Name;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Builds one line per distinct product type among the reservations, in order of first
        /// appearance, as the count, " x " and the type name. For example, products mapping to
        /// types 5, 8 and 5 give "2 x " plus the name of 5, a newline, then "1 x " plus the name of
        /// 8. A null or empty list returns "".
        /// </summary>
        public static string GetGroupProductTypes(List<SdhReservation> pResers)
        {
            int vCounter = 0;
            int vProdID = -1;
            string vList = "";
            List<int> vIDs = new List<int>();

            if (pResers != null && pResers.Count > 0)
            {
                foreach (SdhReservation res in pResers)
                {
                    vProdID = SdhProducts.GetProductTypeID(res.ProductID);

                    if (!vIDs.Contains(vProdID))
                    {
                        vCounter = 0;
                        vIDs.Add(vProdID);

                        // Each new type triggers a rescan of the whole list, so GetProductTypeID
                        // is called on the order of n squared times for n reservations.
                        foreach (SdhReservation res2 in pResers)
                        {
                            if (vProdID == SdhProducts.GetProductTypeID(res2.ProductID))
                                vCounter++;
                        }

                        // Each line starts with "\n", and the Substring(1) after the loop removes
                        // the first one. A type ID with no cached entry still gets a line, with an
                        // empty name.
                        vList += "\n" + vCounter.ToString() + " x " + getName(vProdID);
                    }

                }

                vList = vList.Substring(1);
            }

            return vList;
        }

        public static string getPrinter(int prodTypeID)
        {
            if (GarletorCache.ProductTypes != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (prodTypeID == pt.ProductTypeID)
                        {
                            return pt.Printer;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the cached instance itself rather than a copy, so changes to it are seen by
        /// every user of the cache; returns null when nothing matches.
        /// </summary>
        public static SdhProductType getProductType(int prodTypeID)
        {
            if (GarletorCache.ProductTypes != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (prodTypeID == pt.ProductTypeID)
                        {
                            return pt;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Passes -1 as the product ID, so the path depends on what SdhProducts.GetProductTypeID
        /// returns for -1.
        /// </summary>
        public static string GetReportPath()
        {
            return GetReportPath(-1);
        }

        /// <summary>
        /// Maps the product to its type and starts from Utils.DefaultReportsPath. A type with
        /// UseCustomReport set and a non-empty CustomReportPath uses that path instead. "Custom\"
        /// is appended in every case, so a base of "Reports\" yields "Reports\Custom\", and each
        /// base path needs its own trailing separator.
        /// </summary>
        public static string GetReportPath(int prodID)
        {
            int vProdTypeID = SdhProducts.GetProductTypeID(prodID);
            string vPath = Utils.DefaultReportsPath;

            if (GarletorCache.ProductTypes != null)
            {
                if (vProdTypeID > 0)
                {
                    foreach (SdhProductType pt in GarletorCache.ProductTypes)
                    {
                        if (vProdTypeID == pt.ProductTypeID)
                        {
                            // The loop stops at the first matching ID whether or not that type
                            // uses a custom report.
                            if (pt.UseCustomReport)
                            {
                                vPath = string.IsNullOrEmpty(pt.CustomReportPath) ? Utils.DefaultReportsPath : pt.CustomReportPath; break;
                            }

                            else
                                break;
                        }
                    }
                }
            }

            vPath += "Custom\\";

            return vPath;
        }

        /// <summary>
        /// Always returns true; a LoadAll failure throws instead and leaves the cache unchanged.
        /// </summary>
        public static bool Reload()
        {
            GarletorCache.ProductTypes = LoadAll();

            return true;
        }

        /// <summary>
        /// Reads every row of GarletorProductTypes for all venues, ordered by VenueID,
        /// ProductTypeID and Name, into new SdhProductType objects. Nullable columns get defaults:
        /// "" for text, Guid.Empty, 2 for MaxPax, 0 for Grading, false for flags and 06:00 today
        /// for DisplayDateTime. Any read or conversion error closes the connection and is rethrown
        /// wrapped.
        /// </summary>
        public static List<SdhProductType> LoadAll()
        {
            SqlConnection vConnection = Utils.newConnection();
            List<SdhProductType> vItemList = new List<SdhProductType>();

            try
            {
                SqlCommand vCommand = new SqlCommand("SELECT  ProductTypeID,VenueID,Is24Hours,IsActive,ProductTypeType,Printer,Name,Description,ImageIndex,DateCreated,IntBlocked,IntDesc,BlockPOS,WebGUIDno,MaxPax,Grading,eResRoomCode,In1RoomCode,UseCustomReport,CustomReportPath,Image1ID,Image2ID,Image3ID,Image4ID,VideoLink,AlwaysVisible,DisplayDateTime,SalesDepartments,StorageAreas,IsMiniBar,PlateControl" +
                " FROM GarletorProductTypes ORDER BY VenueID,ProductTypeID,Name", vConnection);

                vConnection.Open();

                SqlDataReader vReader = vCommand.ExecuteReader();
                while (vReader.Read())
                {
                    SdhProductType newvProductType = new SdhProductType();
                    newvProductType.ProductTypeID = vReader.GetInt32(0);
                    newvProductType.VenueID = Utils.SQLGetId(vReader, 1);
                    newvProductType.Is24Hours = vReader.GetBoolean(2);
                    newvProductType.IsActive = vReader.GetBoolean(3);
                    // The column is read as a byte and cast to the enum. Because it is assigned
                    // after Is24Hours, every type other than NonAccommodation ends up with
                    // Is24Hours false, whatever the column holds.
                    var vProdID = vReader.GetByte(4);
                    newvProductType.ProductTypeType = (Enums.ProductTypeTypes)vProdID;
                    newvProductType.Printer = vReader.IsDBNull(5) ? "" : vReader.GetString(5).Trim();
                    // Name is read without a null check, so a null Name throws and aborts the
                    // whole load.
                    newvProductType.Name = vReader.GetString(6).Trim();
                    newvProductType.Description = vReader.IsDBNull(7) ? "" : vReader.GetString(7).Trim();
                    newvProductType.ImageIndex = vReader.GetInt32(8);
                    newvProductType.DateCreated = vReader.GetDateTime(9);
                    newvProductType.IsInternetBlocked = vReader.GetBoolean(10);
                    newvProductType.InternetDescription = vReader.IsDBNull(11) ? "" : vReader.GetString(11).Trim();
                    newvProductType.BlockPOS = vReader.GetBoolean(12);
                    newvProductType.WebGUID = vReader.IsDBNull(13) ? Guid.Empty : vReader.GetGuid(13);
                    // MaxPax and Grading are read with GetInt16, which succeeds only when those
                    // columns hold 16-bit integers.
                    newvProductType.MaxPax = vReader.IsDBNull(14) ? 2 : vReader.GetInt16(14);
                    newvProductType.Grading = vReader.IsDBNull(15) ? 0 : vReader.GetInt16(15); ;
                    newvProductType.eResRoomCode = vReader.IsDBNull(16) ? "" : vReader.GetString(16).Trim();
                    newvProductType.In1RoomCode = vReader.IsDBNull(17) ? "" : vReader.GetString(17).Trim();
                    newvProductType.UseCustomReport = vReader.GetBoolean(18);
                    newvProductType.CustomReportPath = vReader.IsDBNull(19) ? "" : vReader.GetString(19).Trim();
                    newvProductType.Image1ID = Utils.SQLGetId(vReader, 20);
                    newvProductType.Image2ID = Utils.SQLGetId(vReader, 21);
                    newvProductType.Image3ID = Utils.SQLGetId(vReader, 22);
                    newvProductType.Image4ID = Utils.SQLGetId(vReader, 23);
                    // Unlike the other text columns, VideoLink keeps any surrounding whitespace
                    // because it is not trimmed.
                    newvProductType.VideoLink = vReader.IsDBNull(24) ? "" : vReader.GetString(24);
                    newvProductType.AlwaysVisible = vReader.IsDBNull(25) ? false : vReader.GetBoolean(25);
                    newvProductType.DisplayDateTime = vReader.IsDBNull(26) ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 6, 0, 0) : vReader.GetDateTime(26);


                    // Bring it back as a comma sep list and split it!
                    string[] vDistDeps = Utils.SQLGetString(vReader, 27).Split(',');
                    // Empty pieces are skipped, so "3,,7" gives [3, 7] and "" gives an empty list.
                    // A non-numeric piece makes Convert.ToInt32 throw, which fails the whole load.
                    List<int> vSaleDepsPA = new List<int>();
                    if (vDistDeps != null)
                    {
                        foreach (string dep in vDistDeps)
                        {
                            if (!string.IsNullOrEmpty(dep))
                            {
                                vSaleDepsPA.Add(Convert.ToInt32(dep));
                            }
                        }
                    }
                    newvProductType.SalesDepartments = vSaleDepsPA;

                    // Bring it back as a comma sep list and split it!
                    string[] vStorageAreas = Utils.SQLGetString(vReader, 28).Split(',');
                    // Parsed the same way as the sales departments, with the same skipping of
                    // empty pieces and failure on non-numeric text.
                    List<int> vStoragePA = new List<int>();
                    if (vStorageAreas != null)
                    {
                        foreach (string dep in vStorageAreas)
                        {
                            if (!string.IsNullOrEmpty(dep))
                            {
                                vStoragePA.Add(Convert.ToInt32(dep));
                            }
                        }
                    }

                    newvProductType.StorageAreas = vStoragePA;

                    newvProductType.IsMiniBar = vReader.IsDBNull(29) ? false : vReader.GetBoolean(29);
                    newvProductType.PlateControl = vReader.IsDBNull(30) ? false : vReader.GetBoolean(30);

                    vItemList.Add(newvProductType);
                }

                vReader.Close();
                vConnection.Close();
            }
            catch (Exception e)
            {
                vConnection.Close();
                throw new Exception("Could not load all the Product Types", e);
            }

            return vItemList;
        }

        /// <summary>
        /// With pAccomOnly true, returns the ID, name and description of active types that are
        /// IsAccommodation and not IsConference. The cache is iterated without a null check.
        /// </summary>
        public static List<Structs.ProductTypeInfo> GetProductTypesInfo(bool pAccomOnly)
        {
            var vList = new List<ProductTypeInfo>();

            foreach (SdhProductType vProductType in GarletorCache.ProductTypes)
            {
                if (vProductType.IsActive)
                {
                    if (pAccomOnly ? (vProductType.IsAccommodation && !vProductType.IsConference) : (vProductType.IsAccommodation && vProductType.IsConference))
                    {
                        ProductTypeInfo vInfo = new ProductTypeInfo()
                        {
                            ProductTypeID = vProductType.ProductTypeID,
                            Name = vProductType.Name,
                            Description = vProductType.Description

                        };

                        vList.Add(vInfo);
                    }
                }
            }

            return vList;
        }

        /// <summary>
        /// Returns a new list holding the same objects, so adding or removing entries leaves the
        /// cache alone, but changing an object changes the cached one.
        /// </summary>
        public static List<SdhProductType> GetProductTypes()
        {
            var vList = new List<SdhProductType>();

            foreach (SdhProductType vProductType in GarletorCache.ProductTypes)
            {
                vList.Add(vProductType);
            }

            return vList;
        }

        #endregion Public Methods

        #region Categories and SubCategories

        /// <summary>
        /// Lists active NonAccommodation types with an ID of 1000 or above as ID and name pairs,
        /// sorted by name. A positive pForStorageAreaID keeps only the types GarletorCache reports
        /// as linked to that storage area, while 0 or below keeps them all.
        /// </summary>
        public static List<ComboStruct> GetCategories(int pForStorageAreaID)
        {
            List<ComboStruct> vList = new List<ComboStruct>();
            ComboStruct vStruct = new ComboStruct();

            // Get everything for Products
            foreach (SdhProductType p in GarletorCache.ProductTypes)
            {
                if (p.IsActive)
                {
                    if (p.ProductTypeType == Enums.ProductTypeTypes.NonAccommodation && p.ProductTypeID >= 1000)
                    {
                        if (pForStorageAreaID > 0)
                        {
                            if (GarletorCache.IsCategoryAndStorageLinkedToTerminal(p.ProductTypeID, pForStorageAreaID))
                            {
                                vStruct = new ComboStruct
                                {
                                    Text = p.Name,
                                    ID = p.ProductTypeID
                                };

                                vList.Add(vStruct);
                            }
                        }
                        else
                        {
                            vStruct = new ComboStruct
                            {
                                Text = p.Name,
                                ID = p.ProductTypeID
                            };

                            vList.Add(vStruct);
                        }
                    }
                }
            }

            // OrderBy is a stable sort, so types with equal names keep their cache order.
            vList = vList.OrderBy(i => i.Text).ToList();

            return vList;
        }

        /// <summary>
        /// Returns active subcategories of pCategoryID whose category is NonAccommodation. A
        /// pCategoryID of 0 or below reaches the break on the first item and gives an empty list.
        /// </summary>
        public static List<ComboStruct> GetSubCategories(int pCategoryID)
        {
            List<ComboStruct> vList = new List<ComboStruct>();
            ComboStruct vStruct = new ComboStruct();

            // The Where filter is evaluated lazily, so GetProductTypesType runs once for each
            // subcategory the loop reaches.
            foreach (SubCategory p in GarletorCache.SubCategories.Where(a => a.IsActive && SdhProducts.GetProductTypesType(a.ProductTypeID) == Enums.ProductTypeTypes.NonAccommodation))
            {
                if (pCategoryID <= 0) break;

                if (pCategoryID == p.ProductTypeID)
                {
                    vStruct = new ComboStruct
                    {
                        Text = p.Description,
                        ID = p.SubCategoryID
                    };

                    vList.Add(vStruct);
                }
            }


            return vList;
        }
        #endregion

    }
}
