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
	}
}
