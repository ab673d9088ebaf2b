/*
 * Tenant of the auth answer, identified by its subdomain.
 */
namespace firmwareFlasher.Models
{
    public class mTenant
    {
        public string Subdomain { get; set; } = string.Empty;
    }
}
