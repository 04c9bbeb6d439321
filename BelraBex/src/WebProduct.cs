/*
 * Builds the web-facing product list for one venue and channel. GetWebProducts has a
 * ChannelManagementRates instance load SdlProduct records, then Map copies each record into a
 * WebProduct field by field. The result keeps the loaded order, one entry per record.
 */
using System;
using System.Collections.Generic;
using LANREVO;

namespace BelraBex
{
    public class WebProduct
    {
        public bool DisplayOnWeb { get; set; }

        public int ProductTypeID { get; set; }

        public List<int> ImagesLoaded { get; set; }

        public int MaxQuantity { get; set; }

        public int ProductID { get; set; }

        public int PMSProductID { get; set; }

        public string Type { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }

        public int ChannelID { get; set; }
        public int VenueID { get; set; }

        /// <summary>
        /// ImagesLoaded is assigned by reference, so the new WebProduct and the source SdlProduct
        /// share one list, and a change made through either shows in both. The other fields are
        /// copied as they stand, with no checks or defaults.
        /// </summary>
        public static WebProduct Map(SdlProduct pProduct)
        {
            return new WebProduct
            {
                ChannelID = pProduct.ChannelID,
                Code = pProduct.Code,
                Description = pProduct.Description,
                DisplayOnWeb = pProduct.DisplayOnWeb,
                ImagesLoaded = pProduct.ImagesLoaded,
                MaxQuantity = pProduct.MaxQuantity,
                PMSProductID = pProduct.PMSProductID,
                Price = pProduct.Price,
                ProductID = pProduct.ProductID,
                ProductTypeID = pProduct.ProductTypeID,
                Type = pProduct.Type,
                VenueID = pProduct.VenueID
            };
        }

        /// <summary>
        /// The venue and channel IDs are passed straight to the ChannelManagementRates constructor,
        /// so this method does no validation of its own.
        /// </summary>
        public static List<WebProduct> GetWebProducts(int pVenueID, int pChannelID)
        {
            ChannelManagement.ChannelManagementRates myChannel = new ChannelManagement.ChannelManagementRates(pVenueID, pChannelID, -1);

            SdlProduct[] products = myChannel.loadProductsFromWeb();
            
            var retVal = new List<WebProduct>();

            // A null array and an empty array both give an empty list, so callers get a list,
            // never null, and need no null check of their own.
            if (products != null && products.Length != 0)
            {
                for (int i = 0; i < products.Length; i++)
                {
                    retVal.Add(WebProduct.Map(products[i]));
                }
            }
            
            return retVal;

        }
    }
}
