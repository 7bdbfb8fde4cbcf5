/*
 * Defines request and response envelopes: UserCompletionData carries a user's account, device and
 * product details, RequestData<T> pairs a credential ID with a payload, and RequestDataBlank
 * carries the credential alone. ResultData<T> wraps a payload with an APIResults status.
 */
using PelneVan.Core;

namespace Central_API.DTO
{
    public class UserCompletionData
    {
        public UserCompletionData()
        {
             
        }

        public UserCompletionData(string username, string email, string credID, string deviceId, string pushId, string product, string notes)
        {
            this.Username = username;
            this.Email = email;
            this.CredentialID = credID;
            this.DeviceId = deviceId;
            this.PushId = pushId;
            this.Product = product;
            this.Notes = notes;
        }

        public string Username { get; set; }
        public string Email { get; set; }
        public string CredentialID { get; set; }
        public string DeviceId { get; set; }
        public string PushId { get; set; }
        public string Product { get; set; }
        public string Notes { get; set; }
    }

    public class RequestDataBlank
    {
        public string CredentialID { get; set; }

        public RequestDataBlank(string credentialID)
        {
            this.CredentialID = credentialID;
        }
    }

    public class RequestData<T>
    {
        public RequestData()
        {

        }

        public RequestData(string credential, T data)
        {
            this.CredentialID = credential;
            this.Data = data;

        }

        public string CredentialID { get; set; }

        public T Data { get; set; }
    }

    public class ResultData<T>
    {
        public APIResults Result { get; set; }
        public T Data { get; set; }

        /// <summary>
        /// Builds a new instance on every read, with Result set to Failed and Data left at
        /// default(T).
        /// </summary>
        public static ResultData<T> Fail
        {
            get
            {
                var result = new ResultData<T>();
                result.Result = APIResults.Failed;
                return result;
            }
        }

        /// <summary>
        /// Treats a null result, any status other than Succeed, or null Data as failure; for a
        /// non-nullable value type T, Data never equals null, so a Succeed result holding 0 passes.
        /// </summary>
        public static bool IsFail(ResultData<T> result)
        {
            return result == null 
                || result.Result != APIResults.Succeed 
                || result.Data == null;
        }

        /// <summary>
        /// Checks the status alone, so a Succeed result with null Data is both IsSuccess and
        /// IsFail.
        /// </summary>
        public bool IsSuccess
        {
            get { return this.Result == APIResults.Succeed; }
        }
    }
}
