/*
 * Callbacks for a Google sign-in attempt, which ends in a token, a failure with a message and
 * exception, or cancellation.
 */
using System;
using telrizo.FOMO.Core.DTO;

namespace telrizo.FOMO.Core
{
	public interface IGoogleAuthenticationDelegate
	{
		void OnAuthenticationCompleted(GoogleOAuthToken token);

		void OnAuthenticationFailed(string message, Exception exception);

		void OnAuthenticationCanceled();
	}
}
