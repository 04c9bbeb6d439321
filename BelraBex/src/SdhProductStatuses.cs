/*
 * Keeps the product statuses in GarletorCache.ProductStatuses and builds room status views of the
 * cached accommodation products. LoadAll reads the statuses ordered by Code, and Reload replaces
 * the cache with its full result. The room status methods combine cached products, statuses and
 * product types into Structs.RoomStatusStruct values with names, descriptions and colours. The
 * check-in and check-out methods find the flagged status in the cache and save it onto a product,
 * so both caches must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// SdhProductStatuses holds currently loaded ProductStatuses as well as utilities for ProductStatuses 
    /// </summary>
    public class SdhProductStatuses
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public SdhProductStatuses()
        {
        }
        /// <summary>
        /// Reload existing statuses from database
        /// </summary>
        /// <returns>bool successful</returns>
        public static bool Reload()
        {
            // The cache is cleared before loading. If LoadAll throws, the exception propagates and
            // the cache stays null instead of holding the old list. LoadAll otherwise returns a
            // list, possibly empty, so Reload then returns true.
            GarletorCache.ProductStatuses = null;
            GarletorCache.ProductStatuses = SdhProductStatuses.LoadAll(false);
            return (GarletorCache.ProductStatuses != null);
        }
        /// <summary>
        /// Assigns to the ProductID the product status configured in product status Edit by a click on the CheckedIn column
        /// </summary>
        /// <param name="pProductID"></param>
        /// <returns></returns>
        public static bool ActivateCheckInStatusOnProduct(int pProductID)
        {
            // Returns false when either cache is null, when the product ID is not cached, or when
            // no cached status has OnCheckIn set.
            return activateStatusOnProduct(pProductID, true);
        }
        /// <summary>
        /// Assigns to the ProductID the product status configured in product status Edit by a click on the CheckedOut column
        /// </summary>
        /// <param name="pProductID"></param>
        /// <returns></returns>
        public static bool ActivateCheckOutStatusOnProduct(int pProductID)
        {
            return activateStatusOnProduct(pProductID, false);
        }
        /// <summary>
        /// Returns all accommodation products roomstatuses
        /// </summary>
        /// <returns></returns>
        public static List<Structs.RoomStatusStruct> LoadRoomStatuses()
        {
            // Collects one entry per active accommodation product, in cache order. An unloaded
            // product cache gives an empty list, not null.
            List<Structs.RoomStatusStruct> lRoomStatuses = new List<Structs.RoomStatusStruct>();
            if (GarletorCache.Products != null)
            {
                foreach (SdhProduct lProduct in GarletorCache.Products)
                {
                    if (lProduct.IsActive && GarletorCache.IsAccommodation(lProduct.ProductID))
                    {
                        lRoomStatuses.Add(SdhProductStatuses.LoadRoomStatus(lProduct));
                    }
                }
            }
            return lRoomStatuses;
        }
        /// <summary>
        /// Returns the ProductStatus struct of pProductID
        /// </summary>
        /// <param name="pProductID"></param>
        /// <returns>RoomStatusStruct</returns>
        public static Structs.RoomStatusStruct LoadRoomStatus(int pProductID)
        {
            if (GarletorCache.Products != null)
            {
                foreach (SdhProduct lProduct in GarletorCache.Products)
                {
                    if (lProduct.IsActive && pProductID == lProduct.ProductID && GarletorCache.IsAccommodation(lProduct.ProductID))
                    {
                        return LoadRoomStatus(lProduct);
                    }
                }
            }
            // When the product cache is null, or no active accommodation product has this ID, the
            // result is a default struct with no fields set.
            return new Structs.RoomStatusStruct();
        }
        /// <summary>
        /// Load ProductStatus of pProduct 
        /// </summary>
        /// <param name="pProduct"></param>
        /// <returns>RoomStatusStruct</returns>
        public static Structs.RoomStatusStruct LoadRoomStatus(SdhProduct pProduct)
        {
            Structs.RoomStatusStruct lRoomStatus = new Structs.RoomStatusStruct();
            // Products whose type is not an accommodation type get the struct back with default
            // fields.
            if (GarletorCache.IsTypeAccommodation(pProduct.ProductTypeID))
            {
                // A product with status -1 keeps this fresh status, so its room status shows ID
                // -1, an empty name, a black background and a white foreground.
                SdhProductStatus lProductStatus = new SdhProductStatus();
                if (pProduct.ProductStatusID > -1)
                {
                    // First throws InvalidOperationException when no cached status has this ID, so
                    // every status a product references must be in the cache. Inactive statuses
                    // count too, because Reload loads them all.
                    lProductStatus = GarletorCache.ProductStatuses.First(S => S.ProductStatusID == pProduct.ProductStatusID);
                }
                lRoomStatus.ProductStatusID = lProductStatus.ProductStatusID;
                lRoomStatus.ProductStatusName = lProductStatus.Name;
                lRoomStatus.ProductStatusBackColor = System.Drawing.Color.FromArgb(lProductStatus.BackColorR, lProductStatus.BackColorG, lProductStatus.BackColorB);
                lRoomStatus.ProductStatusForeColor = System.Drawing.Color.FromArgb(lProductStatus.ForeColorR, lProductStatus.ForeColorG, lProductStatus.ForeColorB);
                lRoomStatus.ProductID = pProduct.ProductID;
                lRoomStatus.ProductName = pProduct.Name;
                lRoomStatus.ProductDescription = pProduct.Description;
                // The product's type must be present in GarletorCache.ProductTypes, because Name
                // and Description are read from the match.
                SdhProductType lProductType = GarletorCache.ProductTypes.FirstOrDefault(P => P.ProductTypeID == pProduct.ProductTypeID);
                lRoomStatus.ProductTypeName = lProductType.Name;
                lRoomStatus.ProductTypeDescription = lProductType.Description;
            }
            return lRoomStatus;
        }
        /// <summary>
        /// Works on the first product with the ID, and within it on the first cached status with
        /// the requested flag. Because the cache is in Code order, the status whose Code sorts
        /// first wins when several are flagged. The result is whatever lProduct.Save returns.
        /// </summary>
        private static bool activateStatusOnProduct(int pProductID, bool pCheckIn)
        {
            bool lSuccessful = false;
            if (GarletorCache.ProductStatuses == null)
            {
                return lSuccessful;
            }
            if (GarletorCache.Products == null)
            {
                return lSuccessful;
            }
            foreach (SdhProduct lProduct in GarletorCache.Products)
            {
                if (lProduct.ProductID == pProductID)
                {
                    foreach (SdhProductStatus lProductStatus in GarletorCache.ProductStatuses)
                    {
                        // With pCheckIn false, statuses are matched on OnCheckOut instead. A
                        // status with neither flag is skipped in both branches.
                        if (pCheckIn)
                        {
                            if (!lProductStatus.OnCheckIn)
                            {
                                continue;
                            }
                            lProduct.ProductStatusID = lProductStatus.ProductStatusID;
                            lSuccessful = lProduct.Save();
                            break;
                        }
                        else if (lProductStatus.OnCheckOut)
                        {
                            lProduct.ProductStatusID = lProductStatus.ProductStatusID;
                            lSuccessful = lProduct.Save();
                            break;
                        }
                    }
                    // Leaves the product loop after the matching product even when no status
                    // matched, so lSuccessful stays false.
                    break;
                }
            }
            return lSuccessful;
        }
        /// <summary>
        /// Load all available product statuses
        /// </summary>
        /// <param name="pOnlyActive"></param>
        /// <returns></returns>
        public static List<SdhProductStatus> LoadAll(bool pOnlyActive = false)
        {
            System.Data.SqlClient.SqlDataReader lDataReader;
            System.Data.SqlClient.SqlConnection lCon = SBase.Utils.newConnection();
            List<SdhProductStatus> lProductStatusList = new List<SdhProductStatus>();
            try
            {
                // With pOnlyActive true, only rows with IsActive true are read. With false there
                // is no WHERE clause, so inactive statuses are included. The column order here
                // fixes the ordinals read below, for example ordinal 2 is Code, which is loaded
                // into Name.
                System.Data.SqlClient.SqlCommand lMyCommand = new System.Data.SqlClient.SqlCommand("SELECT ProductStatusID,IsActive,Code,Description,ColForeR,ColForeG,ColForeB,ColBackR,ColBackG,ColBackB,OnCheckIn,OnCheckOut FROM GarletorProductStatuses" + (pOnlyActive ? " WHERE IsActive=" + SBase.Utils.SQLBoolean(pOnlyActive) : "") + " ORDER BY Code", lCon);
                lCon.Open();
                lDataReader = lMyCommand.ExecuteReader();
                while (lDataReader.Read())
                {
                    SdhProductStatus lProductStatus = new SdhProductStatus();
                    lProductStatus.ProductStatusID = SBase.Utils.SQLGetId(lDataReader, 0);
                    lProductStatus.IsActive = lDataReader.GetBoolean(1);
                    // A null Code or Description becomes an empty string, and values are trimmed,
                    // so a Code of "  Clean " loads as "Clean".
                    lProductStatus.Name = lDataReader.IsDBNull(2) ? "" : lDataReader.GetString(2).Trim();
                    lProductStatus.Description = lDataReader.IsDBNull(3) ? "" : lDataReader.GetString(3).Trim();
                    lProductStatus.ForeColorR = lDataReader.GetByte(4);
                    lProductStatus.ForeColorG = lDataReader.GetByte(5);
                    lProductStatus.ForeColorB = lDataReader.GetByte(6);
                    lProductStatus.BackColorR = lDataReader.GetByte(7);
                    lProductStatus.BackColorG = lDataReader.GetByte(8);
                    lProductStatus.BackColorB = lDataReader.GetByte(9);
                    lProductStatus.OnCheckIn = lDataReader.GetBoolean(10);
                    lProductStatus.OnCheckOut = lDataReader.GetBoolean(11);
                    lProductStatusList.Add(lProductStatus);
                }
                lDataReader.Close();
                lCon.Close();
            }
            catch (Exception ex)
            {
                lCon.Close();
                // The rethrown exception keeps the original message and carries the original as
                // its inner exception.
                Exception exc = new Exception(ex.Message, ex);
                throw exc;
            }

            return lProductStatusList;
        }
    }
}
