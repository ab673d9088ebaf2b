/*
 * Holds the login or refresh answer, which frmMain.dadosAuth keeps and SaveSession writes per
 * server.
 */
namespace firmwareFlasher.Models
{
    /// <summary>
    /// Resposta de auth/login e auth/refresh.
    /// </summary>
    public class mAuthRetorno
    {
        public bool Ok { get; set; }
        public string AccessToken { get; set; } = string.Empty;
        public string RefreshToken { get; set; } = string.Empty;
        /// <summary>
        /// The tests move this close to now to force a renewal before the next request.
        /// </summary>
        public DateTimeOffset ExpiresAt { get; set; }
        public int AccessTtlSeconds { get; set; }
        public int RefreshTtlSeconds { get; set; }
        public mTenant Tenant { get; set; } = new();
        public mUser User { get; set; } = new();
    }
}
