/*
 * User of the auth answer; tests check its DisplayName.
 */
namespace firmwareFlasher.Models
{
    public class mUser
    {
        public string DisplayName { get; set; } = string.Empty;
    }
}
