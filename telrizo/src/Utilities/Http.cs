using System;
using System.Net.Http;

namespace telrizo.Utilities
{
	public static class Http
	{
		static private HttpClient _Client = new HttpClient();

		/// <summary>
		/// Blocking GET; false with a null body on any failure or non-success status.
		/// </summary>
		static public bool Get(string url, out string body)
		{
			body = null;
			try
			{
				using (var response = _Client.GetAsync(url).Result)
				{
					if (!response.IsSuccessStatusCode)
						return false;
					body = response.Content.ReadAsStringAsync().Result;
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
