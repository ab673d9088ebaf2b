namespace firmwareFlasher.Models
{
    /// <summary>
    /// Corpo do POST auth/login.
    /// </summary>
    public class mAuth
    {
        public string username { get; set; } = string.Empty;
        public string password { get; set; } = string.Empty;
    }
}
