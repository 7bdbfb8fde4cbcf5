/*
 * Carries one registration request as plain settable properties: product, credentials, contact
 * details, notes, device and push identifiers, client platform and language. The empty constructor
 * lets callers fill it through the setters. The full constructor copies each argument into its
 * property without any checks, so null strings stay null.
 */
namespace Central_API.DTO
{
    public class RegisterRequestData
    {
        public RegisterRequestData()
        {

        }

        public RegisterRequestData(string forProduct, string username, string password, string fullname, string email, string phone, string notes, string deviceId, string pushId, ClientPlatforms platform, Languages language)
        {
            ForProduct = forProduct;
            Username   = username;
            Password   = password;
            Fullname   = fullname;
            Email      = email;
            Phone      = phone;
            Notes      = notes;
            DeviceId   = deviceId;
            PushId     = pushId;
            Platform   = platform;
            Language   = language;
        }

        public string          ForProduct { get; set; }
        public string          Username { get; set; }
        public string          Password { get; set; }
        public string          Fullname { get; set; }
        public string          Email { get; set; }
        public string          Phone { get; set; }
        public string          Notes { get; set; }
        public string          DeviceId { get; set; }
        public string          PushId { get; set; }
        public ClientPlatforms Platform { get; set; }
        public Languages       Language { get; set; }
    }
}
