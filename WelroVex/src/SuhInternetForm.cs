/*
 * Uploads the active venue's channel rates, and the package extras those rates need, from two
 * grids on this form to the web service. The click handler first checks the internet connection
 * and that the venue is CRS active. It then disables the form, shows a wait dialog and deletes the
 * venue's rates on the server. Each standard channel row uploads its rate and then updates that
 * channel's rate info. The own website grid is checked for package rules, its extras are uploaded,
 * and its rates and settings go up last. Serialization uses the shared memStream and binFormatter
 * fields, and every failure reaches killSplash or an equivalent branch.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using LANREVO;
using SdlDB = JalvaVel.SdlDB;


namespace WelroVex
{
    public partial class SuhInternetForm : JalvaVel.FormTemplate
    {
        #region UPLOAD

        /// <summary>
        /// Rate upload handler. After the guard checks it works as a sequence of gated steps, and
        /// any failed step ends the method with a warning. A failed standard channel skips the
        /// whole own website section. A failed own website rate upload skips the final channel
        /// settings upload.
        /// </summary>
        private void buttonRate_Click(object sender, EventArgs e)
        {
            // Both guards run before doEnable(false) and before the wait dialog exists, so
            // returning here leaves the form enabled and there is no dialog to close.
            if (!SdlDB.IsConnectedToInternet())
            {
                MessageBox.Show(this, SdlResources.getValue("strConnectInt"), SdlResources.getValue("strResult"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!(mActiveVenue.CRSActive))
            {
                MessageBox.Show(this, SdlResources.getValue("strRegVenue"), SdlResources.getValue("strResult"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The form stays disabled for the whole upload. Every failure path calls
            // doEnable(true) again, either directly or through killSplash, and so does the success
            // path.
            doEnable(false);

            // The dialog is created outside the try so the catch block can still close it. Its
            // label is updated before each step and read back as PromptLabelText in failure
            // messages, which lets the user see which step was running.
            FennolioWaitDiag waitD = new FennolioWaitDiag("Uploading Channel Rates", "Uploading Status");
            try
            {
                // This is called once, before any rate, product or channel upload below, so every
                // upload in this run follows it.
                SdlDB.PMS2WEB.DeleteVenueRates(SdlCache.ActiveVenueID); //delete all the current rates associated with this venue

                int lrChannelID;
                int lrRateID;
                string lrRateName;
                string lrRateDescription;
                bool lrRateIsPackage;
                // Becomes false when a standard channel or the own website section fails. It gates
                // the own website section and decides whether the final message reports success or
                // failure.
                bool lvMustContinue = true;

                string lrCompRateName;
                int lrDefaultCompRateID;
                string lrDefaultCompRateName;
                string lrCurrencySymbol;

                // Holds the outcome of the latest rate step. It is set per standard channel row
                // and is then reused to gate the own website company rates and settings upload.
                bool lvCompRateSuccess = false;
                // Shared by the standard loop and both own website rate loops, so uploadRate sends
                // each rate ID at most once per click. For example, if channels A and B both
                // select rate 7, A uploads it and B finds 7 in the list and counts as a success.
                List<int> lvRateIDUploadedList = new List<int>();

                //standard web channels and rates upload
                for (int i = 0; i < dataGridViewSetupChannels.RowCount; i++) //channels
                {
                    // Convert.ToInt32 on an object cell returns 0 for a null value, so an empty
                    // ChannelID or SelectRate cell is sent as ID 0 rather than throwing.
                    lrChannelID = Convert.ToInt32(dataGridViewSetupChannels.Rows[i].Cells["ChannelID"].Value);
                    lrRateID = Convert.ToInt32(dataGridViewSetupChannels.Rows[i].Cells["SelectRate"].Value);

                    lrRateName = SdlCache.GetRateName(lrRateID);
                    lrRateDescription = SdlCache.GetRateDescription(lrRateID);
                    lrRateIsPackage = SdlCache.GetRateIsPackage(lrRateID);
                    // Every standard channel gets the venue's default rate as its company rate ID
                    // and name, and lrCompRateName is always sent as an empty string.
                    lrDefaultCompRateID = SdlCache.ActiveVenueDefaultRateNameID;
                    lrDefaultCompRateName = SdlCache.GetRateName(lrDefaultCompRateID);
                    SdlCache.GetRateIsPackage(lrDefaultCompRateID);

                    lrCompRateName = "";
                    // ToString() on a null CurrencySymbol cell throws. That exception ends in the
                    // outer catch, which shows whatever label was set at the time.
                    lrCurrencySymbol = dataGridViewSetupChannels.Rows[i].Cells["CurrencySymbol"].Value.ToString();

                    lvCompRateSuccess = false;

                    // The label is set before the upload so that a failure message names this
                    // channel.
                    waitD.changeLabel("Uploading Public Rate for " + dataGridViewSetupChannels.Rows[i].Cells["ChannelName"].Value.ToString());
                    // Only the first channel that uses a rate uploads it. Later channels with the
                    // same rate skip straight to the channel update as if the upload had
                    // succeeded.
                    if (!lvRateIDUploadedList.Contains(lrRateID))
                    {
                        lvRateIDUploadedList.Add(lrRateID);
                        lvCompRateSuccess = uploadRate(lrRateID, lrChannelID);
                    }
                    else
                    {
                        lvCompRateSuccess = true;
                    }


                    // A failed rate upload stops the loop at this channel, and no later channel in
                    // the grid is processed.
                    if (lvCompRateSuccess)
                    {
                        waitD.changeLabel("Uploading Channel " + dataGridViewSetupChannels.Rows[i].Cells["ChannelName"].Value.ToString());
                        // The venue ID, an empty third argument and the rate details are sent for
                        // this channel. A false return stops the loop and sets lvMustContinue so
                        // the failure message is shown.
                        if (!SdlDB.PMS2WEB.UpdateChannelVenueRateInfoNew(lrChannelID, SdlCache.ActiveVenueID, "", lrRateName, lrRateID, lrCompRateName, lrDefaultCompRateName, lrDefaultCompRateID, lrRateDescription, lrRateIsPackage, lrCurrencySymbol))
                        {
                            lvMustContinue = false;
                            break;
                        }
                    }
                    else
                    {
                        lvMustContinue = false;
                        break;
                    }
                }


                // This section runs only when every standard channel succeeded and the own website
                // grid has rows. Rows 0 to 3 are read directly here and below, so it relies on the
                // grid holding at least four rows. With fewer rows the indexer throws and the
                // catch reports the failure.
                if (lvMustContinue && (dataGridViewOwnWebsiteChannel.RowCount > 0)) //ow channel upload
                {
                    // Collects four public and company rate pairs plus their included price texts.
                    // It is serialized and sent in one call at the end.
                    SdlVenueChannel lrVenueChannel = new SdlVenueChannel();

                    lrVenueChannel.CurrencySymbol = dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwCurrencySymbol"].Value.ToString();
                    // lrChannelID is reassigned to the own website channel. Every category lookup,
                    // product upload and rate upload below uses this ID.
                    lrChannelID = lrVenueChannel.ChannelID = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwChannelID"].Value);

                    //first row rate and company rate
                    lrVenueChannel.RateNameID = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwSelectRate"].Value);
                    lrVenueChannel.RateName = SdlCache.GetRateName(lrVenueChannel.RateNameID);
                    lrRateDescription = SdlCache.GetRateDescription(lrVenueChannel.RateNameID);
                    lrVenueChannel.CompanyRateNameID = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwCompanyRate"].Value);
                    lrVenueChannel.CompanyRateName = SdlCache.GetRateName(lrVenueChannel.CompanyRateNameID);

                    //second row rate and company rate
                    lrVenueChannel.RateNameID2 = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[1].Cells["OwSelectRate"].Value);
                    lrVenueChannel.RateName2 = SdlCache.GetRateName(lrVenueChannel.RateNameID2);
                    lrVenueChannel.CompanyRateNameID2 = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[1].Cells["OwCompanyRate"].Value);
                    lrVenueChannel.CompanyRateName2 = SdlCache.GetRateName(lrVenueChannel.CompanyRateNameID2);

                    //third row rate and company rate
                    lrVenueChannel.RateNameID3 = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[2].Cells["OwSelectRate"].Value);
                    lrVenueChannel.RateName3 = SdlCache.GetRateName(lrVenueChannel.RateNameID3);
                    lrVenueChannel.CompanyRateNameID3 = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[2].Cells["OwCompanyRate"].Value);
                    lrVenueChannel.CompanyRateName3 = SdlCache.GetRateName(lrVenueChannel.CompanyRateNameID3);

                    lrVenueChannel.RateNameID4 = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[3].Cells["OwSelectRate"].Value);
                    lrVenueChannel.RateName4 = SdlCache.GetRateName(lrVenueChannel.RateNameID4);
                    lrVenueChannel.CompanyRateNameID4 = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[3].Cells["OwCompanyRate"].Value);
                    lrVenueChannel.CompanyRateName4 = SdlCache.GetRateName(lrVenueChannel.CompanyRateNameID4);
                    
                    //runners
                    int lvRateID = -1;
                    SdhMonthRates lvMonthRates;
                    List<int> lvProductIDsList;
                    bool lvExistsInWeb = false;
                    int lvProdType;
                    SdhProduct lvProd;

                    // First pass over the public rate column. For each package rate it checks the
                    // included text, validates that month's extras, makes sure the extras category
                    // exists and uploads missing extras. Non-package rows only refresh the web
                    // product list.
                    for (int j = 0; j < dataGridViewOwnWebsiteChannel.RowCount; j++) //iterate through the ow rates
                    {
                        lvRateID = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwSelectRate"].Value);
                        lrRateIsPackage = SdlCache.GetRateIsPackage(lvRateID);

                        if (lrRateIsPackage) //check that the inculded? text is there
                        {
                            // A null or empty included text on a package rate stops the entire
                            // upload, including all rates not yet sent.
                            if (dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwIncludedPriceText"].Value == null || (string)dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwIncludedPriceText"].Value == "")
                            {//no package description included
                                string lvRateDescription2 = SdlCache.GetRateName(lvRateID);

                                // killSplash re-enables the form and closes the dialog first. Then
                                // the tab is switched and the offending cell opens for editing, so
                                // the user lands on the field to fill in.
                                killSplash(waitD, "Please Include a Description for 'Included in public rate' when a Package Rate is Selected, " + lvRateDescription2 + " !");
                                tabControlInternet.SelectedTab = tabPageChannels;
                                dataGridViewOwnWebsiteChannel.CurrentCell = dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwIncludedPriceText"];
                                dataGridViewOwnWebsiteChannel.BeginEdit(true);
                                return;
                            }

                            //get the month rates for the selected package rate
                            lvMonthRates = new SdhMonthRates();
                            // Only the rates for the current month and year (DateTime.Now) are
                            // loaded, so the extras checked are those configured for the month in
                            // which the upload runs.
                            SdlDB.DBServer.LoadMonthRates(ref lvMonthRates, lvRateID, DateTime.Now.Month, DateTime.Now.Year);

                            lvProductIDsList = new List<int>();

                            // When no rate values are loaded, the package has nothing to validate
                            // and the row goes straight on to the web product refresh.
                            if (lvMonthRates.mRateVals != null)
                            {
                                //iterate through 
                                foreach (SdhMonthRates.kRateVals item in lvMonthRates.mRateVals)
                                {
                                    if (item.mProductID >= 0)// dont count the nett amount row
                                    {
                                        // Any extra with rate type 2 aborts the whole upload and
                                        // highlights the grid row. No extras from this or later
                                        // rows are uploaded.
                                        if (item.mRateType == 2)//check rate type is only per unit since no adults arent used at all
                                        {
                                            killSplash(waitD, "Public Package rate selected has an invalid rate for the Extra product, " + SdlCache.GetProductDescription(item.mProductID) + ".\nRates for the extras must be a Per Person or Per Unit rate");
                                            tabControlInternet.SelectedTab = tabPageChannels;
                                            dataGridViewOwnWebsiteChannel.ClearSelection();
                                            dataGridViewOwnWebsiteChannel.Rows[j].Selected = true;
                                            return;
                                        }

                                        // The list is not de-duplicated, so each qualifying rate
                                        // value counts toward the limit of four.
                                        lvProductIDsList.Add(item.mProductID);
                                    }
                                }

                                // For example, five extra rate values give a count of 5 and the
                                // upload aborts, while four values pass.
                                if (lvProductIDsList.Count > 4)
                                {
                                    killSplash(waitD, "Maximum 4 extra products per package permitted.\nPlease correct.");
                                    tabControlInternet.SelectedTab = tabPageChannels;
                                    dataGridViewOwnWebsiteChannel.ClearSelection();
                                    dataGridViewOwnWebsiteChannel.Rows[j].Selected = true;
                                    return;
                                }

                                if (lvProductIDsList.Count > 0)
                                {
                                    //first upload the product types
                                    //upload the product types with 'Own Website Package Extras' type and use that to filter the products to upload and display to customer as extras
                                    int lvIndex = 0;
                                    // lvProdType is reset to -1 before the lookup.
                                    // ProductTypeExists fills it by ref when the category already
                                    // exists, and createOwCRSProdPackageCategory supplies it
                                    // otherwise.
                                    lvProdType = -1;

                                    if (lvIndex == 0)
                                    {

                                        // The lookup uses the own website channel, the active
                                        // venue, the fixed category name and -1. The same category
                                        // name is set in createOwCRSProdPackageCategory and
                                        // uploadProductToOwCRSPackageCatrgory, so what is created
                                        // here is what the lookup finds on later rows.
                                        if (!SdlDB.PMS2WEB.ProductTypeExists(lrChannelID, SdlCache.ActiveVenueID, "Own Website Package Extras", -1, ref lvProdType))
                                        {
                                            waitD.changeLabel("Uploading Own Website Package Products Category");

                                            lvProdType = createOwCRSProdPackageCategory(lrChannelID);

                                            // The helper returns -1 when the service does not
                                            // write back an ID, so any value of -1 or less is
                                            // treated as a failed upload. The explicit kill,
                                            // doEnable and MessageBox calls do the same work as
                                            // killSplash.
                                            if (lvProdType <= -1) //upload failed
                                            {
                                                waitD.kill();
                                                doEnable(true);
                                                MessageBox.Show(this, "Could not upload Own Website Package Products Category, please try again !", "Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                return;
                                            }
                                        }
                                    }

                                    //then upload the product new

                                    foreach (int item in lvProductIDsList)
                                    {
                                        // A product is uploaded only when it is non-accommodation
                                        // and active and its ProductID equals the requested ID.
                                        // Other products are passed over without stopping the
                                        // upload.
                                        lvProd = SdlCache.GetProduct(item);
                                        if (SdlCache.IsNonAccommodation(lvProd.ProductID) && lvProd.IsActive && (lvProd.ProductID == item))
                                        {

                                            lvExistsInWeb = false;

                                            // A web product counts as already uploaded when it is
                                            // in the same category and its Code and Description
                                            // equal the PMS product's Name and Description. A
                                            // match means the product is not sent again.
                                            if (mWebProducts != null)
                                            {
                                                foreach (SdlProduct itemWebProd in mWebProducts)
                                                {
                                                    if (itemWebProd.ProductTypeID == lvProdType && //same product type as the collected one
                                                    itemWebProd.Code == lvProd.Name && itemWebProd.Description == lvProd.Description)
                                                    {
                                                        //already uploaded
                                                        lvExistsInWeb = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (!lvExistsInWeb)
                                            {
                                                waitD.changeLabel("Uploading Package Product, " + lvProd.Name);

                                                // A failed product upload aborts the whole rate
                                                // upload, and the message names the product and its
                                                // ID.
                                                if (!uploadProductToOwCRSPackageCatrgory(lvProd, lrChannelID, lvProdType))
                                                {
                                                    waitD.kill();
                                                    doEnable(true);
                                                    MessageBox.Show(this, "Could not upload Own Website Package Product, " + lvProd.Name + " - " + lvProd.ProductID + ", please try again !", "Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                    return;
                                                }
                                            }
                                        }
                                    }



                                }
                            }
                        }

                        // Runs after every row, package or not. This way mWebProducts includes
                        // products uploaded for earlier rows, and two rows that share an extra
                        // upload it only once.
                        loadProductsFromWeb(); //get the web products for package checking
                    }

                    // A null cell becomes an empty string here. Unlike the validation above, an
                    // empty text is accepted for rows whose rate is not a package.
                    if (dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.IncludedPriceText = dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.IncludedPriceText = "";
                    }
                    if (dataGridViewOwnWebsiteChannel.Rows[1].Cells["OwIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.IncludedPriceText2 = dataGridViewOwnWebsiteChannel.Rows[1].Cells["OwIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.IncludedPriceText2 = "";
                    }
                    if (dataGridViewOwnWebsiteChannel.Rows[2].Cells["OwIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.IncludedPriceText3 = dataGridViewOwnWebsiteChannel.Rows[2].Cells["OwIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.IncludedPriceText3 = "";
                    }
                    if (dataGridViewOwnWebsiteChannel.Rows[3].Cells["OwIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.IncludedPriceText4 = dataGridViewOwnWebsiteChannel.Rows[3].Cells["OwIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.IncludedPriceText4 = "";
                    }

                    //same for the comapny package rates
                    for (int j = 0; j < dataGridViewOwnWebsiteChannel.RowCount; j++) //iterate through the ow rates
                    {
                        lvRateID = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwCompanyRate"].Value);
                        lrRateIsPackage = SdlCache.GetRateIsPackage(lvRateID);

                        if (lrRateIsPackage) //check that the inculded? text is there
                        {
                            if (dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwCompanyIncludedPriceText"].Value == null || (string)dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwCompanyIncludedPriceText"].Value == "")
                            {//no package description included
                                string lvRateDescription2 = SdlCache.GetRateName(lvRateID);

                                killSplash(waitD, "Please Include a Description for 'Included in company rate' when a Package Rate is Selected, " + lvRateDescription2 + " !");
                                tabControlInternet.SelectedTab = tabPageChannels;
                                dataGridViewOwnWebsiteChannel.CurrentCell = dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwCompanyIncludedPriceText"];
                                dataGridViewOwnWebsiteChannel.BeginEdit(true);
                                return;
                            }

                            //get the month rates for the selected package rate
                            lvMonthRates = new SdhMonthRates();
                            // Same current month and year as the public pass, so both passes
                            // validate against the same period.
                            SdlDB.DBServer.LoadMonthRates(ref lvMonthRates, lvRateID, DateTime.Now.Month, DateTime.Now.Year);

                            lvProductIDsList = new List<int>();

                            if (lvMonthRates.mRateVals != null)
                            {
                                //iterate through 
                                foreach (SdhMonthRates.kRateVals item in lvMonthRates.mRateVals)
                                {
                                    if (item.mProductID >= 0)// dont count the nett amount row
                                    {
                                        if (item.mRateType == 2)//check rate type is only per unit since no adults arent used at all
                                        {
                                            killSplash(waitD, "Company Package rate selected has an invalid rate for the Extra product " + SdlCache.GetProductDescription(item.mProductID) + ".\nRates for the extras must be a Per Person or Per Unit rate");
                                            tabControlInternet.SelectedTab = tabPageChannels;
                                            dataGridViewOwnWebsiteChannel.ClearSelection();
                                            dataGridViewOwnWebsiteChannel.Rows[j].Selected = true;
                                            return;
                                        }

                                        lvProductIDsList.Add(item.mProductID);
                                    }
                                }

                                // The limit of four is applied to each company package row on its
                                // own, counting every qualifying rate value as in the public pass.
                                if (lvProductIDsList.Count > 4)
                                {
                                    killSplash(waitD, "Maximum 4 extra products per package permitted.\nPlease correct.");
                                    tabControlInternet.SelectedTab = tabPageChannels;
                                    dataGridViewOwnWebsiteChannel.ClearSelection();
                                    dataGridViewOwnWebsiteChannel.Rows[j].Selected = true;
                                    return;
                                }

                                if (lvProductIDsList.Count > 0)
                                {
                                    //first upload the product types
                                    //upload the product types with 'Own Website Package Extras' type and use that to filter the products to upload and display to customer as extras
                                    int lvIndex = 0;
                                    lvProdType = -1;

                                    if (lvIndex == 0)
                                    {

                                        // A category created during the first pass is found here
                                        // by the same lookup, so it is not created a second time.
                                        if (!SdlDB.PMS2WEB.ProductTypeExists(lrChannelID, SdlCache.ActiveVenueID, "Own Website Package Extras", -1, ref lvProdType))
                                        {
                                            waitD.changeLabel("Uploading Own Website Package Products Category");

                                            lvProdType = createOwCRSProdPackageCategory(lrChannelID);

                                            if (lvProdType <= -1) //upload failed
                                            {
                                                waitD.kill();
                                                doEnable(true);
                                                MessageBox.Show(this, "Could not upload Own Website Package Products Category, please try again !", "Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                return;
                                            }
                                        }
                                    }

                                    //then upload the product new

                                    foreach (int item in lvProductIDsList)
                                    {
                                        lvProd = SdlCache.GetProduct(item);
                                        if (SdlCache.IsNonAccommodation(lvProd.ProductID) && lvProd.IsActive && (lvProd.ProductID == item))
                                        {
                                            lvExistsInWeb = false;

                                            // This pass reads mWebProducts as loaded by the
                                            // loadProductsFromWeb calls after each earlier row.
                                            foreach (SdlProduct itemWebProd in mWebProducts)
                                            {
                                                if (itemWebProd.ProductTypeID == lvProdType && //same product type as the collected one
                                                itemWebProd.Code == lvProd.Name && itemWebProd.Description == lvProd.Description)
                                                {
                                                    //already uploaded
                                                    lvExistsInWeb = true;
                                                    break;
                                                }
                                            }

                                            if (!lvExistsInWeb)
                                            {
                                                waitD.changeLabel("Uploading Package Product, " + lvProd.Name);

                                                if (!uploadProductToOwCRSPackageCatrgory(lvProd, lrChannelID, lvProdType))
                                                {
                                                    waitD.kill();
                                                    doEnable(true);
                                                    MessageBox.Show(this, "Could not upload Own Website Package Product, " + lvProd.Name + " - " + lvProd.ProductID + ", please try again !", "Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                    return;
                                                }
                                            }
                                        }
                                    }



                                }
                            }
                        }
                        // Refreshes the web products after each company row, for the same reason
                        // as in the first pass.
                        loadProductsFromWeb(); //get the web products for package checking
                    }

                    //set these values and then serialize the object
                    if (dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwCompanyIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.CompanyIncludedPriceText = dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwCompanyIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.CompanyIncludedPriceText = "";
                    }
                    if (dataGridViewOwnWebsiteChannel.Rows[1].Cells["OwCompanyIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.CompanyIncludedPriceText2 = dataGridViewOwnWebsiteChannel.Rows[1].Cells["OwCompanyIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.CompanyIncludedPriceText2 = "";
                    }

                    if (dataGridViewOwnWebsiteChannel.Rows[2].Cells["OwCompanyIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.CompanyIncludedPriceText3 = dataGridViewOwnWebsiteChannel.Rows[2].Cells["OwCompanyIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.CompanyIncludedPriceText3 = "";
                    }

                    if (dataGridViewOwnWebsiteChannel.Rows[3].Cells["OwCompanyIncludedPriceText"].Value != null)
                    {
                        lrVenueChannel.CompanyIncludedPriceText4 = dataGridViewOwnWebsiteChannel.Rows[3].Cells["OwCompanyIncludedPriceText"].Value.ToString();
                    }
                    else
                    {
                        lrVenueChannel.CompanyIncludedPriceText4 = "";
                    }

                    //now upload the public and company rates
                    lvCompRateSuccess = false;
                    for (int j = 0; j < dataGridViewOwnWebsiteChannel.RowCount; j++) //public rates iteration
                    {
                        lvRateID = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwSelectRate"].Value);

                        waitD.changeLabel("Uploading Public Rate for " + dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwChannelName"].Value.ToString());
                        // Rates already sent for a standard channel or an earlier row are skipped
                        // and count as a success.
                        if (!lvRateIDUploadedList.Contains(lvRateID))
                        {
                            lvRateIDUploadedList.Add(lvRateID);
                            lvCompRateSuccess = uploadRate(lvRateID, lrChannelID);
                            // The first failed public rate stops the loop. lvCompRateSuccess then
                            // stays false, which skips the company rates and the settings upload.
                            if (!lvCompRateSuccess)
                            {
                                break;
                            }
                        }
                        else
                        {
                            lvCompRateSuccess = true;
                        }
                    }

                    
                    // Company rates are uploaded only after the public rates. The first failed upload
                    // stops the loop, and a rate already sent as a public rate is skipped.
                    if (lvCompRateSuccess)
                    {
                        for (int j = 0; j < dataGridViewOwnWebsiteChannel.RowCount; j++) //comp rates iteration
                        {
                            lvRateID = Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwCompanyRate"].Value);
                            waitD.changeLabel("Uploading Company Rate for " + dataGridViewOwnWebsiteChannel.Rows[j].Cells["OwChannelName"].Value.ToString());
                            // The list also holds the standard channel rates, so a company rate
                            // used by a standard channel is not sent again.
                            if (!lvRateIDUploadedList.Contains(lvRateID))
                            {
                                lvRateIDUploadedList.Add(lvRateID);
                                if (!uploadRate(lvRateID, lrChannelID))
                                {
                                    lvCompRateSuccess = false;
                                    break;
                                }
                            }
                        }
                    }

                    //lastly upload the rate and settings( package checks, psuedo currency) details
                    if (lvCompRateSuccess) //rates have been uploaded successfully
                    {
                        // The descriptions and package flags of the four public rates are sent as
                        // separate arguments next to the serialized channel object.
                        lrRateDescription = SdlCache.GetRateDescription(lrVenueChannel.RateNameID); //get descirption for package checked rate
                        string lrRateDescription2 = SdlCache.GetRateDescription(lrVenueChannel.RateNameID2);
                        string lrRateDescription3 = SdlCache.GetRateDescription(lrVenueChannel.RateNameID3);
                        string lrRateDescription4 = SdlCache.GetRateDescription(lrVenueChannel.RateNameID4);

                        //get booleans for packages
                        lrRateIsPackage = SdlCache.GetRateIsPackage(lrVenueChannel.RateNameID); //first 4
                        bool lrRateIsPackage2 = SdlCache.GetRateIsPackage(lrVenueChannel.RateNameID2);
                        bool lrRateIsPackage3 = SdlCache.GetRateIsPackage(lrVenueChannel.RateNameID3);
                        bool lrRateIsPackage4 = SdlCache.GetRateIsPackage(lrVenueChannel.RateNameID4);

                        // memStream and binFormatter are form fields that this method and both
                        // helpers overwrite. MemoryStream.ToArray still returns the written bytes
                        // after Close, so closing before the upload call is allowed.
                        memStream = new MemoryStream();
                        binFormatter = new BinaryFormatter();
                        binFormatter.Serialize(memStream, lrVenueChannel);
                        memStream.Close();

                        waitD.changeLabel("Uploading Channel " + dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwChannelName"].Value.ToString());
                        // A false return from the settings upload sets lvMustContinue, which leads
                        // to the failure message below.
                        if (!SdlDB.PMS2WEB.UpdateChannelVenueRateInfoOwnWebsite(memStream.ToArray(), lrChannelID, SdlCache.ActiveVenueID, lrRateDescription, lrRateDescription2, lrRateDescription3, lrRateDescription4, lrRateIsPackage, lrRateIsPackage2, lrRateIsPackage3, lrRateIsPackage4))
                        {
                            lvMustContinue = false;
                        }
                        
                    }
                    else
                    {
                        lvMustContinue = false;
                    }

                }

                // Re-enables the form before either message. killSplash in the failure branch
                // calls doEnable(true) again, and this has no further effect.
                doEnable(true);

                if (lvMustContinue)
                {
                    waitD.kill();
                    // The activity is logged only on full success, for the active user, with -1
                    // passed as the third argument.
                    SdlDB.DBServer.AddActivity("User successfully uploaded channel rates", JalvaVel.LordaliaWCF.Enums.ActivityCategory.Maintenance, -1, SdlCache.ActiveUserID);
                    MessageBox.Show(this, "Channel Rates uploaded successfully !", "Result", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // PromptLabelText holds the last label set, so the message names the step that
                    // failed. For example, a failed channel update reports "Uploading Channel"
                    // followed by the channel name.
                    this.killSplash(waitD, "Could not upload channel rates, Failed while " + waitD.PromptLabelText + ", please try again !");
                }

            }
            catch (Exception ex)
            {
                // Catches any exception from grid conversions, the cache or the service calls. It
                // reports the last label plus the exception message and re-enables the form
                // through killSplash.
                this.killSplash(waitD, "Could not upload channel rates, Failed while " + waitD.PromptLabelText + ", please try again !\n\nMessage : " + ex.Message);
            }

        }

        /// <summary>
        /// Creates the package extras category for the given channel and the active venue, with
        /// both levies off and no tax. The object is serialized into the shared stream and sent.
        /// The method returns the ID the service writes back by ref, or -1 if the service leaves it
        /// unchanged, and the callers treat -1 as failure.
        /// </summary>
        private int createOwCRSProdPackageCategory(int pChannelID)
        {
            int rProdType = -1;

            //first upload the product types
            //upload the product types with 'Own Website Package Extras'
            SdlProductType lvPT = new SdlProductType();
            lvPT.ChannelID = pChannelID;
            lvPT.VenueID = SdlCache.ActiveVenueID;
            lvPT.Type = "Own Website Package Extras";
            lvPT.Levy1Applied = false;
            lvPT.Levy2Applied = false;
            lvPT.Taxed = false;

            memStream = new MemoryStream();
            binFormatter = new BinaryFormatter();
            binFormatter.Serialize(memStream, lvPT);
            memStream.Close();

            // Only rProdType is used to report the outcome of this upload.
            SdlDB.PMS2WEB.UploadProductTypeInfo(memStream.ToArray(), ref rProdType);

            return rProdType;
        }

        /// <summary>
        /// Copies a PMS product into a web product in the package extras category. The product ID
        /// is -1, the code comes from the product name, the product is not displayed on the web and
        /// its maximum quantity is 1. The method returns the service call's result, and both
        /// callers treat false as a reason to abort.
        /// </summary>
        private bool uploadProductToOwCRSPackageCatrgory(SdhProduct pPMSProd, int pChannelID, int pCRSProductTypeID)
        {

            SdlProduct lvProd = new SdlProduct();
            lvProd.ProductID = -1;
            lvProd.VenueID = SdlCache.ActiveVenueID;
            lvProd.ChannelID = pChannelID;
            lvProd.Code = pPMSProd.Name;
            lvProd.Description = pPMSProd.Description;
            lvProd.DisplayOnWeb = false; //packages
            lvProd.MaxQuantity = 1;
            lvProd.Type = "Own Website Package Extras";
            // Convert.ToDecimal converts the PMS product's price for the web product's decimal
            // Price.
            lvProd.Price = Convert.ToDecimal(pPMSProd.Price);
            int lrProdID = -1;
            lvProd.ProductTypeID = pCRSProductTypeID;
            // Keeps the PMS product ID on the web product, alongside the category ID, so the
            // uploaded extra stays linked to its PMS product.
            lvProd.PMSProductID = pPMSProd.ProductID;

            //serialize
            memStream = new MemoryStream();
            binFormatter = new BinaryFormatter();
            binFormatter.Serialize(memStream, lvProd);
            memStream.Close();

            if (!SdlDB.PMS2WEB.UploadProductInfo(memStream.ToArray(), ref lrProdID))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shared failure exit. It re-enables the form and closes the wait dialog before the modal
        /// warning, so the warning appears after the dialog is gone and the form can be used again
        /// once it is dismissed.
        /// </summary>
        private void killSplash(FennolioWaitDiag pSplash, string message)
        {
            doEnable(true);
            pSplash.kill();
            MessageBox.Show(this, message, "Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion UPLOAD
    }
}
