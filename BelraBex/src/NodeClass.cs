/*
 * Builds an in-memory tree of charge nodes (category, then subcategory, then product) from the
 * cached product types, subcategories and products in SdlCache. LoadChargeNodes picks the
 * categories, then calls the subcategory builder, which calls the subcategory product builder, and
 * afterwards adds the products that sit directly under the category. Mini-bar categories appear
 * only for a room whose mini-bar category matches. When the device flag is set, categories are
 * limited to those the terminal maps to a storage area, and mini-bar products are gated and
 * coloured by stock through mayShow. Node and NodeInfo are structs, so each builder fills a local
 * copy and adds the copy returned by checkNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SBase;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
namespace BelraBex{
    public class NodeClass{
        #region Structs
        /// <summary>
        /// Children is null for product leaves and a list, possibly empty, for category and
        /// subcategory nodes.
        /// </summary>
        public struct Node{
            public string Label;
            public NodeClass.NodeInfo Data;
            public List<Node> Children;
        }
        /// <summary>
        /// A value type: assigning it copies every field, so changes to a copy already added to a
        /// list do not reach the list.
        /// </summary>
        public struct NodeInfo{
            public int ProductID;
            public int StorageAreaID;
            public int ProductTypeID;
            public int PackageRateNameID;
            public int SubCategoryID;
            public string Name;
            public string Description;
            public Color ForeColor;
            public string HTMLForeColor;
            public Color BackColor;
            public string HTMLBackColor;
            public bool IsStockItem;
            public int ReOrderLevel;
            public int ImageIndex;
            public bool IsMiniBarProduct;
        }
        #endregion
        #region Static Methods
        #region Charge
        /// <summary>
        /// Returns one node per qualifying category. Each node lists its subcategory nodes first
        /// and then the products that belong to no subcategory of that category. Any exception is
        /// wrapped and rethrown.
        /// </summary>
        public static List<Node> LoadChargeNodes(int pRoomID, int ActiveTerminalID){
            List<Node> pRetVal = new List<Node>();
            try{
				SdhProduct pRoom = null;
                if (SdlCache.ProductTypes.Count > 0){
                    Node cNode;
                    // This flag turns on the terminal storage filtering here and the stock checks
                    // in mayShow through the builders' pStockEnabled parameter.
                    bool pOnlyIncludeCategoryStorages = Devices.MayExecuteApp(Devices.ExecutableApps.CaptainManager);
					SdhTerminal pTerminal = SdhTerminals.Load(ActiveTerminalID);
					if (pRoomID > 0) pRoom = SdlCache.Products.FirstOrDefault(P => P.ProductID == pRoomID);
					// A cached entry with a non-positive ID is treated as no room.
					if (pRoom != null && pRoom.ProductID <= 0) pRoom = null;
                    foreach (SdhProductType PT in SdlCache.ProductTypes){
                        if (PT.IsActive && PT.ProductTypeID != 2) {//not Prepaid product
                            if (pRoomID > 0 || !PT.IsMiniBar){
                                // A mini-bar category is kept only when its ID equals the room's
                                // MiniBarCategoryID.
                                if (!PT.IsMiniBar || pRoom.MiniBarCategoryID == PT.ProductTypeID){
                                    int ssaID = -1;
                                    // Type 1 and mini-bar categories bypass these checks, so their
                                    // storage area stays -1.
                                    if (!PT.IsMiniBar && PT.ProductTypeID != 2 && PT.ProductTypeID != 1){
                                        if (PT.IsConference || PT.IsAccommodation) continue;
                                        if (pOnlyIncludeCategoryStorages){
                                            if (pTerminal.CategoryStoragePrinterList == null || pTerminal.CategoryStoragePrinterList.Count <= 0) continue;
                                            // When several mappings match this category, the last
                                            // one's storage area wins. A category with no positive
                                            // storage area is skipped.
                                            foreach (Structs.CategoryStoragePrinter cp in pTerminal.CategoryStoragePrinterList.Where(p => p.CategoryID == PT.ProductTypeID)){
                                                ssaID = cp.StorageAreaID;
                                            }
                                            if (ssaID <= 0) continue;
                                        }
                                    }
                                    cNode = new Node();
                                    cNode.Label = PT.Name;
                                    cNode.Data = new NodeInfo();
                                    cNode.Data.ProductTypeID = PT.ProductTypeID;
                                    cNode.Data.Name        = PT.Name;
                                    cNode.Data.Description = PT.Description;
                                    cNode.Data.ImageIndex  = PT.ImageIndex;
                                    cNode.Data.StorageAreaID = ssaID;
                                    cNode.Children         = loadChargeSubcategoryNodes(cNode, PT, pOnlyIncludeCategoryStorages, pRoom);
                                    cNode.Children.AddRange(loadChargeCategoryProductNodes(cNode, PT, pOnlyIncludeCategoryStorages, pRoom));
                                    pRetVal.Add(checkNode(cNode));
                                }
                            }
                        }
                    }
                }
            } catch (Exception err){
                throw new Exception("Could not get Calendar Rooms", err);
            }
            return pRetVal;
        }
        /// <summary>
        /// Returns the category's products that sit in none of that category's subcategories, so
        /// they do not appear twice.
        /// </summary>
        private static List<Node> loadChargeCategoryProductNodes(Node pCategoryNode, SdhProductType pProductType, bool pStockEnabled, SdhProduct pRoom){
            List<Node> pRetVal = new List<Node>();
            if (SdlCache.Products.Count > 0){
                decimal availQty = 0;
                foreach (SdhProduct P in SdlCache.Products){
                    if (P.IsActive){
                        if (!P.IsSmallProduct || P.MasterProductID > 0){
                            // For category type 1, only product 3 is included.
                            if (!(pProductType.ProductTypeID == 1 && P.ProductID != 3)){
                                if (P.ProductTypeID == pCategoryNode.Data.ProductTypeID || P.CategoryID2 == pCategoryNode.Data.ProductTypeID || P.CategoryID3 == pCategoryNode.Data.ProductTypeID || P.CategoryID4 == pCategoryNode.Data.ProductTypeID || P.CategoryID5 == pCategoryNode.Data.ProductTypeID){
                                    // A product qualifies if it has no subcategory at all, or if
                                    // each subcategory it has belongs to some other category.
                                    if ((P.SubCategoryID <= 0 && P.SubCategoryID2 <= 0 && P.SubCategoryID3 <= 0 && P.SubCategoryID4 <= 0 && P.SubCategoryID5 <= 0) || (P.SubCategoryID <= 0 || SdlCache.SubCategories.FirstOrDefault(S => S.SubCategoryID == P.SubCategoryID).ProductTypeID != pCategoryNode.Data.ProductTypeID) && (P.SubCategoryID2 <= 0 || SdlCache.SubCategories.FirstOrDefault(S => S.SubCategoryID == P.SubCategoryID2).ProductTypeID != pCategoryNode.Data.ProductTypeID) && (P.SubCategoryID3 <= 0 || SdlCache.SubCategories.FirstOrDefault(S => S.SubCategoryID == P.SubCategoryID3).ProductTypeID != pCategoryNode.Data.ProductTypeID) && (P.SubCategoryID4 <= 0 || SdlCache.SubCategories.FirstOrDefault(S => S.SubCategoryID == P.SubCategoryID4).ProductTypeID != pCategoryNode.Data.ProductTypeID) && (P.SubCategoryID5 <= 0 || SdlCache.SubCategories.FirstOrDefault(S => S.SubCategoryID == P.SubCategoryID5).ProductTypeID != pCategoryNode.Data.ProductTypeID) ){
                                        availQty = 0;
                                        // For mini-bar categories, stock is read from the room's
                                        // mini-bar storage when the room's mini-bar category is
                                        // this one and has a positive storage area; otherwise the
                                        // product's own mini-bar storage is used. availQty is
                                        // reset first because it receives the out value.
                                        if ((!pProductType.IsMiniBar) || mayShow(P, ((pRoom != null && pRoom.MiniBarCategoryID > 0 && pProductType.ProductTypeID == pRoom.MiniBarCategoryID && pRoom.MiniBarStorageAreaID > 0) ? pRoom.MiniBarStorageAreaID : P.MiniBarStorageAreaID), out availQty, pStockEnabled)){
                                            Node cNode = new Node();
                                            cNode.Label = P.Name + " - " + P.Description;
                                            cNode.Data.ProductID = P.ProductID;
                                            cNode.Data.SubCategoryID = pCategoryNode.Data.SubCategoryID;
                                            cNode.Data.ProductTypeID = pCategoryNode.Data.ProductTypeID;
                                            cNode.Data.IsMiniBarProduct = pProductType.IsMiniBar;
                                            cNode.Data.IsMiniBarProduct = pProductType.IsMiniBar;
                                            // Non-mini-bar products inherit the storage area
                                            // chosen for the category.
                                            cNode.Data.StorageAreaID = (pProductType.IsMiniBar ? P.MiniBarStorageAreaID : pCategoryNode.Data.StorageAreaID);
											if (pRoom != null && pRoom.MiniBarCategoryID > 0 && pProductType.ProductTypeID == pRoom.MiniBarCategoryID && pRoom.MiniBarStorageAreaID > 0) cNode.Data.StorageAreaID = pRoom.MiniBarStorageAreaID;
                                            cNode.Data.IsStockItem = false;
                                            cNode.Data.ReOrderLevel = P.ReOrderLevel;
                                            cNode.Data.Name = P.Name;
                                            cNode.Data.Description = P.Description;
                                            cNode.Data.ImageIndex = P.ImageIndex;
                                            // Example with SalesQuantity 1 and ReOrderLevel 5: a
                                            // stock item with 0 available turns red, one with 3
                                            // turns orange, and one with 6 keeps the default
                                            // colours. Here the IsStockItem test comes before the
                                            // IsSmallProduct test.
                                            if (pProductType.IsMiniBar){
                                                if (P.IsRecipe){
                                                    cNode.Data.Name += "\n(R)";
                                                    cNode.Data.Description = (cNode.Data.Description ?? "");
                                                    if (availQty <= 0){
                                                        cNode.Data.ForeColor = Color.White;
                                                        cNode.Data.BackColor = Color.Red;
                                                    }
                                                }else if (P.IsStockItem){
                                                    cNode.Data.IsStockItem = true;
                                                    if (availQty < P.SalesQuantity){
                                                        cNode.Data.ForeColor = Color.White;
                                                        cNode.Data.BackColor = Color.Red;
                                                    }else if (availQty <= P.ReOrderLevel){
                                                        cNode.Data.ForeColor = Color.Black;
                                                        cNode.Data.BackColor = Color.Orange;
                                                    }
                                                }else if (P.IsSmallProduct && availQty < P.SalesQuantity){
                                                    cNode.Data.ForeColor = Color.White;
                                                    cNode.Data.BackColor = Color.Red;
                                                }
                                            }
                                            // A null Children list marks the node as a leaf.
                                            cNode.Children = null;
                                            pRetVal.Add(checkNode(cNode));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return pRetVal;
        }
        /// <summary>
        /// Creates a folder node for each active subcategory of the category and fills it with its
        /// products. Each folder inherits the category's storage area.
        /// </summary>
        private static List<Node> loadChargeSubcategoryNodes(Node pCategoryNode, SdhProductType pProductType, bool pStockEnabled, SdhProduct pRoom){
            List<Node> pRetVal = new List<Node>();
            if (SdlCache.SubCategories.Count > 0){
                foreach (SubCategory SC in SdlCache.SubCategories){
                    if (SC.IsActive && SC.ProductTypeID == pCategoryNode.Data.ProductTypeID){
                        Node cNode = new Node();
                        cNode.Label = SC.Name;
                        cNode.Data = new NodeInfo();
                        // The category node carries no product, so this copies its default
                        // ProductID.
                        cNode.Data.ProductID = pCategoryNode.Data.ProductID;
                        cNode.Data.SubCategoryID = SC.SubCategoryID;
                        cNode.Data.ProductTypeID = pCategoryNode.Data.ProductTypeID;
                        cNode.Data.StorageAreaID = pCategoryNode.Data.StorageAreaID;
                        cNode.Data.Name = SC.Name;
                        cNode.Data.Description = SC.Description;
                        cNode.Data.ImageIndex = (int)Enums.ImageIndex.Folder;
                        cNode.Children = loadChargeSubCategoryProductNodes(pCategoryNode, cNode, pProductType, pStockEnabled, pRoom);
                        pRetVal.Add(checkNode(cNode));
                    }
                }
            }
            return pRetVal;
        }
        /// <summary>
        /// Returns the active products that list this subcategory in any of their five subcategory
        /// slots. A product with several subcategories can appear under each of them.
        /// </summary>
        private static List<Node> loadChargeSubCategoryProductNodes(Node pCategoryNode, Node pSubCategoryNode, SdhProductType pProductType, bool pStockEnabled, SdhProduct pRoom){
            List<Node> pRetVal = new List<Node>();
            if (SdlCache.Products.Count > 0){
                decimal availQty = 0;
                foreach (SdhProduct P in SdlCache.Products){
                    if (P.IsActive){
                        if (!P.IsSmallProduct || P.MasterProductID > 0){
                            if (P.SubCategoryID > 0 || P.SubCategoryID2 > 0 || P.SubCategoryID3 > 0 || P.SubCategoryID4 > 0 || P.SubCategoryID5 > 0){
                                if (P.SubCategoryID == pSubCategoryNode.Data.SubCategoryID || P.SubCategoryID2 == pSubCategoryNode.Data.SubCategoryID || P.SubCategoryID3 == pSubCategoryNode.Data.SubCategoryID || P.SubCategoryID4 == pSubCategoryNode.Data.SubCategoryID || P.SubCategoryID5 == pSubCategoryNode.Data.SubCategoryID){
                                    availQty = 0;
                                    // The room's mini-bar storage is chosen by comparing the
                                    // parent category's type with the room's mini-bar category, in
                                    // the same way as the direct-product builder.
                                    if ((!pProductType.IsMiniBar) || mayShow(P, ((pRoom != null && pRoom.MiniBarCategoryID > 0 && pCategoryNode.Data.ProductTypeID == pRoom.MiniBarCategoryID && pRoom.MiniBarStorageAreaID > 0) ? pRoom.MiniBarStorageAreaID : P.MiniBarStorageAreaID), out availQty, pStockEnabled)){
                                        Node cNode = new Node();
                                        cNode.Label = P.Name + " - " + P.Description;
                                        cNode.Data = new NodeInfo();
                                        cNode.Data.ProductID = P.ProductID;
                                        cNode.Data.SubCategoryID = pSubCategoryNode.Data.SubCategoryID;
                                        cNode.Data.ProductTypeID = pSubCategoryNode.Data.ProductTypeID;
                                        cNode.Data.IsMiniBarProduct = pProductType.IsMiniBar;
                                        cNode.Data.StorageAreaID = (pProductType.IsMiniBar ? P.MiniBarStorageAreaID : pCategoryNode.Data.StorageAreaID);
										if (pRoom != null && pRoom.MiniBarCategoryID > 0 && pCategoryNode.Data.ProductTypeID == pRoom.MiniBarCategoryID && pRoom.MiniBarStorageAreaID > 0) cNode.Data.StorageAreaID = pRoom.MiniBarStorageAreaID;
                                        cNode.Data.IsStockItem = false;
                                        cNode.Data.ReOrderLevel = P.ReOrderLevel;
                                        cNode.Data.Name = P.Name;
                                        cNode.Data.Description = P.Description;
                                        cNode.Data.ImageIndex = P.ImageIndex;
                                        if (pProductType.IsMiniBar){
                                            if (P.IsRecipe){
                                                cNode.Data.Name += "\n(R)";
                                                cNode.Data.Description = (cNode.Data.Description ?? "");
                                                if (availQty <= 0){
                                                    cNode.Data.ForeColor = Color.White;
                                                    cNode.Data.BackColor = Color.Red;
                                                }
                                            }else if (P.IsSmallProduct && availQty < P.SalesQuantity){
                                                cNode.Data.ForeColor = Color.White;
                                                cNode.Data.BackColor = Color.Red;
                                            }else if (P.IsStockItem){
                                                cNode.Data.IsStockItem = true;
                                                if (availQty < P.SalesQuantity){
                                                    cNode.Data.ForeColor = Color.White;
                                                    cNode.Data.BackColor = Color.Red;
                                                }else if (availQty <= P.ReOrderLevel){
                                                    cNode.Data.ForeColor = Color.Black;
                                                    cNode.Data.BackColor = Color.Orange;
                                                }
                                            }
                                        }
                                        cNode.Children = null;
                                        pRetVal.Add(checkNode(cNode));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return pRetVal;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Returns a copy of the node with its image index normalised; callers must add the
        /// returned copy.
        /// </summary>
        private static Node checkNode(Node pNode){
            pNode.Data = checkNodeInfo(pNode.Data);
            return pNode;
        }
        private static NodeInfo checkNodeInfo(NodeInfo pNodeInfo){
            // Index 0 is replaced by the standard product image and 2 by the beverage image; all
            // other values are kept.
            if (pNodeInfo.ImageIndex == 0) pNodeInfo.ImageIndex = (int)Enums.ImageIndex.StandardProduct;
            if (pNodeInfo.ImageIndex == 2) pNodeInfo.ImageIndex = (int)Enums.ImageIndex.Beverage;
            return pNodeInfo;
        }
        /// <summary>
        /// Decides whether a mini-bar product is shown, and returns in pAvail the quantity used for
        /// colouring. pAvail stays 0 whenever no balance is read.
        /// </summary>
        private static bool mayShow(SdhProduct pProduct, int pStorageAreaID, out decimal pAvail, bool pStockEnabled){
            pAvail = 0;
            if (!pStockEnabled) return true;
            // Without stock checks or a storage area, the product is always shown.
            if (pStorageAreaID <= 0) return true;  //mimibar category without storage area
            if (pProduct.NeverSold) return false;      //product is inactive
            if (pProduct.OnlySoldSmallerUnits) return false;
            SdhProduct LP;
            if (pProduct.IsRecipe){
                // Recipe ingredients are those valid at the current time, and their balances are
                // read without a storage area.
                List<int> recipeProductIDs = Recipes.GetRecipeProductIDs(pProduct.ProductID, DateTime.Now);
                for (int rp = 0; rp < recipeProductIDs.Count; rp++){
                    LP = SdlCache.Products.FirstOrDefault(P => P.ProductID == recipeProductIDs[rp]);
                    if (LP != null && LP.ProductID <= 0) LP = null;
                    // For a small-unit ingredient, the balance of its master product is used. A
                    // balance below the ingredient's SalesQuantity reports 0 and shows the product
                    // at once.
                    if (LP != null && LP.IsSmallProduct){
                        pAvail = SdhProducts.GetCurrentBalance(LP.MasterProductID);
                        if (pAvail < LP.SalesQuantity){
                            pAvail = 0;
                            return true;
                        }
                    }else{
                        pAvail = SdhProducts.GetCurrentBalance(recipeProductIDs[rp]);
                    }
                    // A zero balance for any ingredient stops the scan. Example: balances 4 then 0
                    // end with pAvail 0, which makes the caller colour the node red.
                    if (pAvail == 0) return true;
                }
                // A recipe is always shown, and pAvail holds the last ingredient balance read.
                return true;
            }
            LP = SdlCache.Products.FirstOrDefault(P => P.ProductID == pProduct.MasterProductID);
            if (LP != null && LP.ProductID <= 0) LP = null;
            // A product with a master product is hidden unless the master names it as its
            // small-units product.
            if (pProduct.MasterProductID > 0 && LP != null && LP.SmallUnitsProductID != pProduct.ProductID){
                return false;
            }
            // Stock items read their own balance in the storage area. Small products read their
            // master's balance there. Any other product keeps pAvail 0 and is shown.
            if (pProduct.IsStockItem){
                pAvail = SdhProducts.GetCurrentBalanceInStorageArea(pProduct.ProductID, pStorageAreaID);
            }else if (pProduct.IsSmallProduct && pProduct.MasterProductID > 0){
                pAvail = SdhProducts.GetCurrentBalanceInStorageArea(pProduct.MasterProductID, pStorageAreaID);
            }
            return true;
        }
        #endregion
        #endregion
    }
}
