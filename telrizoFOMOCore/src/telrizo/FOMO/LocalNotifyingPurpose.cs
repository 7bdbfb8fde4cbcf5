namespace telrizo.FOMO
{
	/// <summary>
	/// Passed to ILocalNotifying.Show so the platform can treat each kind of notice differently.
	/// </summary>
	public enum LocalNotifyingPurpose
	{
		None,
		Indicators,
		Debug,
		ServerMsg,
		Alert,
		// Names the Android layer uses for the same purposes.
		ProcessingIndicator_Technical = Indicators,
		MessageRerceived = Indicators,
		Default = Debug,
		ForEvenInViewNoti = Alert,
	}
}
