using System.Runtime.Serialization;
using JalvaVel.LordaliaWCF;

namespace JalvaVel
{
	/// <summary>
	/// The card terminals of the server's settings (BelraBex.SdlBankTerminals), shared by all
	/// client forms; loaded from the server when first read, null while none is configured.
	/// </summary>
	public class SdlBankTerminals
	{
		/// <summary>
		/// The server's terminal kinds (Enums.BankswitchType) under the server's numbers, and the
		/// web payment kinds of the payment window, which no terminal has, numbered on from PayNow.
		/// </summary>
		[DataContract(Name = "Enums.BankswitchType", Namespace = "http://schemas.datacontract.org/2004/07/BelraBex")]
		public enum BankswitchType
		{
			[EnumMember] Unknown = (int)Enums.BankswitchType.Unknown,
			[EnumMember] VCS = (int)Enums.BankswitchType.VCS,
			[EnumMember] PayNow = (int)Enums.BankswitchType.PayNow,
			ePay,
			PayGate,
			PayFast
		}

		[DataContract(Name = "Structs.BankTerminalInfo", Namespace = "http://schemas.datacontract.org/2004/07/BelraBex")]
		public struct BankTerminalInfo
		{
			[DataMember] public string mTermName;
			[DataMember] public string mTermID;
			[DataMember] public BankswitchType mTermType;
			[DataMember] public string mTermURL;
		}

		private static BankTerminalInfo[] sBankTerminals;

		public static BankTerminalInfo[] mBankTerminals
		{
			get
			{
				if (sBankTerminals == null)
					sBankTerminals = SdlDB.DBServer.getBankTerminals();
				return sBankTerminals;
			}
			set { sBankTerminals = value; }
		}
	}
}
