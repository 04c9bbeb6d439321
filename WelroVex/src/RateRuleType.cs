namespace WelroVex
{
	/// <summary>
	/// The kinds of a channel rate rule (RateRule.Rule.RuleType), numbered as the uploaded rules
	/// list names them.
	/// </summary>
	public enum RateRuleType
	{
		Closed = 0,
		MaxLOS = 2,
		ClosedOnArrival = 3,
		ClosedOnDeparture = 4,
		MaxAdvance = 6
	}
}
