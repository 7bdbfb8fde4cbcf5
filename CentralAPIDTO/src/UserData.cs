/*
 * Holds a user's numeric ID, username and email as settable properties.
 */
namespace Central_API.DTO
{
    public class UserData
    {
        public long   ID { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
    }
}
