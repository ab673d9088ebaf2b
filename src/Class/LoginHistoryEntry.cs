/*
 * Holds one remembered login (server, company, username) and when it was last used; server starts
 * as "prod".
 */
using System;

namespace firmwareFlasher.Class
{
    internal sealed class LoginHistoryEntry
    {
        public string Server { get; set; } = "prod";
        public string Company { get; set; } = string.Empty;
        public string Username { get; set; } = string.Empty;
        public DateTimeOffset LastUsedAt { get; set; }
    }
}
