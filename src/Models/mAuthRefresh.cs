namespace firmwareFlasher.Models
{
    /// <summary>
    /// Corpo do POST auth/refresh.
    /// </summary>
    public class mAuthRefresh
    {
        public string RefreshToken { get; set; } = string.Empty;
    }
}
