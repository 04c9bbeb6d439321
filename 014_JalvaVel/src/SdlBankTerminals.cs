namespace JalvaVel
{
	/// <summary>
	/// The card terminals of this workstation, shared by all client forms; null while none is
	/// configured.
	/// </summary>
	public class SdlBankTerminals
	{
		public enum BankswitchType
		{
			Unknown = 0,
			VCS = 2,
			PayNow = 3,
			ePay,
			PayGate,
			PayFast
		}

		public struct BankTerminalInfo
		{
			public string mTermName;
			public string mTermID;
			public BankswitchType mTermType;
			public string mTermURL;
		}

		public static BankTerminalInfo[] mBankTerminals;
	}
}
