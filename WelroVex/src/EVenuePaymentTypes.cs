namespace WelroVex
{
	/// <summary>
	/// Online payment services a venue can take payments through, by their payment type ID
	/// (the PaymentTypeConsts values of the server).
	/// </summary>
	public enum EVenuePaymentTypes
	{
		VCS = 11,
		VPC = 12,
		ePay = 18,
		PayNow = 19,
		PayGate = 21
	}
}
