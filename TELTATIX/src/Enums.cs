namespace TELTATIX
{
	/// <summary>
	/// Test results
	/// </summary>
	public enum TestResult
	{
		Pass,									// <condition passed>
		Fail,									// <condition not passed>
		/// <summary>
		/// The filter text itself is invalid for that indicator; syntax checking relies on this
		/// value.
		/// </summary>
		FilterSyntaxError,						// <syntax error in separated filter>
		/// <summary>
		/// Evaluation turns this, and any result other than Pass or Fail, into an unknown result.
		/// </summary>
		DataNotAvailable,						// <data not available>
	}

	public enum ErrorType
	{
		MissingOperator,
		MissingRightOperand,
		MissingLeftOperand,
		MissingCloseBracket,
		MissingOpenBracket,
		SyntaxError,
		MissingTimeFrame,
		NestedTimeFrame,
		InvalidTimeFrame,
		NotSupportedTimeFrame,
		MissingIndicator,
		NestedIndicator,
		InvalidIndicator,
		NotSupportedIndicator,
		EmptyExpression,
	}
}
