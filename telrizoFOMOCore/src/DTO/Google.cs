/*
 * Shapes for a Google OAuth token and an email lookup result, where the address sits under Data.
 */
using Shark;

namespace telrizo.FOMO.Core.DTO
{ 
	public class GoogleOAuthToken
	{
		public string TokenType { get; set; }
		public string AccessToken { get; set; }
	}

	public class GoogleEmail
	{ 
		public GoogleEmailData Data{ get; set; }
	}

	public class GoogleEmailData
	{ 
		public string Email { get; set; }
	}
}
