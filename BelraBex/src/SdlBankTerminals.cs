/*
 * Loads the bank card terminals listed in the Lordalia.config file beside the application into a
 * shared static array. Each read rebuilds the list from scratch: every config entry becomes a
 * terminal record and is appended through addBankTerminal, which grows the array by one element
 * each time.
 */
using System;
using System.Web;
using SBase;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using Zapper.Common;
using System.Windows.Forms;

namespace BelraBex
{
    public class SdlBankTerminals
    {
        /// <summary>
        /// Shared by all callers; null when nothing has been loaded or the config lists no
        /// terminals.
        /// </summary>
        public static Structs.BankTerminalInfo[] mBankTerminals;


        /// <summary>
        /// Returns null rather than an empty array when the config has no terminal section or no
        /// entries. On any failure it writes a blank default config named Lordalia.default,
        /// relative to the current working directory rather than the base directory, then throws a
        /// wrapped exception. Terminals appended before the failure stay in the static array.
        /// </summary>
        public static Structs.BankTerminalInfo[] readConfiguration()
        {
            try
            {
                SBase.Config oCfg = new SBase.Config();
                oCfg.ReadXml(System.AppDomain.CurrentDomain.BaseDirectory + "\\Lordalia.config");

                // Cleared first, so a reload replaces the previous list instead of adding to it.
                mBankTerminals = null;

                if (oCfg.TerminalSettings != null)
                {
                    // A struct local reused for every entry; passing it to addBankTerminal copies
                    // it, so later entries do not overwrite earlier ones.
                    Structs.BankTerminalInfo termInfo;

                    for (int ii = 0; ii < oCfg.TerminalSettings.Count; ii++)
                    {
                        termInfo.mTermName = oCfg.TerminalSettings[ii].TerminalName.Trim();
                        termInfo.mTermID = oCfg.TerminalSettings[ii].TerminalID.Trim();
                        
                        termInfo.mTermType = Enums.BankswitchType.Unknown;
                        termInfo.mPort = oCfg.TerminalSettings[ii].PortNumber;

                        // Only the exact text VCS, after trimming, maps to VCS; any other value,
                        // including lower case, stays Unknown.
                        if (oCfg.TerminalSettings[ii].TerminalType.Trim() == "VCS")
                        {
                            termInfo.mTermType = Enums.BankswitchType.VCS;
                        }

                        if (oCfg.TerminalSettings[ii].IsTerminalURLNull())
                        {
                            termInfo.mTermURL = string.Empty;
                        }
                        else
                        {
                            termInfo.mTermURL = oCfg.TerminalSettings[ii].TerminalURL;
                        }

                        mBankTerminals = addBankTerminal(termInfo);
                    }
                }

             }
             catch (Exception ex)
             {
                 SBase.Config oCfg = new SBase.Config();
                 oCfg.WriteXml("Lordalia.default");

                 throw new Exception("No Connection could be made...\n" + ex.Message, ex);
             }

            return mBankTerminals;
        }

        /// <summary>
        /// Appends a copy of the terminal by allocating an array one element longer and copying the
        /// old entries across; for example, 2 existing terminals give a 3-element array with the
        /// new one at index 2. It replaces the static field and returns the new array.
        /// </summary>
        public static Structs.BankTerminalInfo[] addBankTerminal(Structs.BankTerminalInfo term)
        {
            if (mBankTerminals == null)
            {
                mBankTerminals = new Structs.BankTerminalInfo[1];
                mBankTerminals[0] = term;
            }
            else
            {
                Structs.BankTerminalInfo[] TermList = new Structs.BankTerminalInfo[mBankTerminals.Length + 1];

                for (int ii = 0; ii < mBankTerminals.Length; ii++)
                {
                    TermList[ii] = mBankTerminals[ii];
                }

                TermList[mBankTerminals.Length] = term;
                mBankTerminals = TermList;
            }

            return mBankTerminals;
        }
    }
}
