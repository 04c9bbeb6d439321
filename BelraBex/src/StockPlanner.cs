using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// Stock planning for the POS: the stock products a terminal sells, with what each of the
    /// terminal's storage areas holds and how much must be ordered to reach the reorder level.
    /// </summary>
    public class StockPlanner
    {
        /// <summary>
        /// One entry per stock product whose category the terminal routes to a storage area. An
        /// unknown terminal number gives an empty list.
        /// </summary>
        public static List<Structs.StockPlannerProduct> LoadStockPlannerProducts(string pTerminalNo)
        {
            List<Structs.StockPlannerProduct> retVal = new List<Structs.StockPlannerProduct>();
            SdhTerminal terminal = SdhTerminals.Load(pTerminalNo);
            if (terminal.CategoryStoragePrinterList == null)
                return retVal;

            foreach (SdhProduct product in SdlCache.Products)
            {
                if (!product.IsStockItem)
                    continue;

                List<Structs.StockPlannerStorageAreaInfo> areas = new List<Structs.StockPlannerStorageAreaInfo>();
                decimal onHand = 0;
                foreach (Structs.CategoryStoragePrinter link in terminal.CategoryStoragePrinterList)
                {
                    if (link.CategoryID != product.ProductTypeID || areas.Exists(a => a.StorageAreaID == link.StorageAreaID))
                        continue;
                    decimal balance = SdhProducts.GetCurrentBalanceInStorageArea(product.ProductID, link.StorageAreaID);
                    areas.Add(new Structs.StockPlannerStorageAreaInfo
                    {
                        StorageAreaID = link.StorageAreaID,
                        StorageAreaName = SdlCache.GetStorageAreaName(link.StorageAreaID),
                        StockOnHand = balance,
                        StockOnHandDB = balance
                    });
                    onHand += balance;
                }
                if (areas.Count == 0)
                    continue;

                SdhProductType productType = SdlCache.GetProductType(product.ProductTypeID);
                retVal.Add(new Structs.StockPlannerProduct
                {
                    ProductID = product.ProductID,
                    ProductName = product.Name,
                    ProductDescription = product.Description,
                    ProductTypeID = product.ProductTypeID,
                    ProductTypeName = productType == null ? "" : productType.Name,
                    ReOrderLevel = product.ReOrderLevel,
                    OrderQty = Math.Max(0, product.ReOrderLevel - onHand),
                    MeasurementString = SdlCache.GetProductMeasurementString(product),
                    StorageAreas = areas
                });
            }
            return retVal;
        }
    }
}
