/*
 * Holds an OAuth user's email, device and push identifiers, platform, language and AuthId, with no
 * constructor logic.
 */
namespace Central_API.DTO
{
    public class OAuthUserData
    {
        public string          Email { get; set; }
        public string          DeviceId { get; set; }
        public string          PushId { get; set; }
        public ClientPlatforms Platform { get; set; }
        public Languages       Language { get; set; }

        public string          AuthId { get; set; }
    }
}
