/*
 * Reports the outcome of a user access request as a LoginResult with optional text, credential ID
 * and UserData, created through static New helpers or constructors that each fill a different
 * subset of fields.
 */
namespace Central_API.DTO
{
    public class UserAccessResultData
    {
        public string CredentialID { get; set; }
        public UserData User { get; set; }

        public LoginResult Result { get; set; }
        public string ResultString { get; set; }

        /// <summary>
        /// Only Result is set; CredentialID, User and ResultString stay null.
        /// </summary>
        public static UserAccessResultData New(LoginResult res)
        {
            var result = new UserAccessResultData();
            result.Result = res;
            return result;
        }

        public static UserAccessResultData New(LoginResult res, string str)
        {
            var result = new UserAccessResultData();
            result.ResultString = str;
            result.Result = res;
            return result;
        }

        public UserAccessResultData()
        {

        }

        public UserAccessResultData(string credentialID, UserData user, LoginResult result, string resultString)
        {
            this.CredentialID = credentialID;
            this.User = user;
            this.Result = result;
            this.ResultString = resultString;
        }

        /// <summary>
        /// Takes the text before the result, the reverse of New(res, str); CredentialID and User
        /// stay null.
        /// </summary>
        public UserAccessResultData(string resultString, LoginResult result)
        {
            this.Result = result;
            this.ResultString = resultString;
        }

        /// <summary>
        /// Both fields read as unknown: the text "Unknown" and LoginResult.Unknown.
        /// </summary>
        public static UserAccessResultData blank()
        {
            return new UserAccessResultData("Unknown", LoginResult.Unknown);
        }
    }
}
