/*
 * Carries one login attempt's inputs: the target product, credentials, device and push
 * identifiers, client platform and language, set through the one constructor or the public
 * setters.
 */
namespace Central_API.DTO
{
    public class LoginRequestData
    {
        /// <summary>
        /// ForProduct is a plain string; nothing here checks it against ProductsInfo.NameLookUp.
        /// </summary>
        public LoginRequestData(string forProduct, string username, string password, string deviceId, string pushId, ClientPlatforms platform, Languages language)
        {
            ForProduct = forProduct;
            Username   = username;
            Password   = password;
            DeviceId   = deviceId;
            PushId     = pushId;
            Platform   = platform;
            Language   = language;
        }

        public string          ForProduct { get; set; }
        public string          Username { get; set; }
        public string          Password { get; set; }
        public string          DeviceId { get; set; }
        public string          PushId { get; set; }
        public ClientPlatforms Platform { get; set; }
        public Languages       Language { get; set; }
    }
}
