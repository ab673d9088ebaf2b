/*
 * Keeps a per-server history of successful logins, and the last session, in JSON files under
 * frmMain.pathUserData. RecordSuccessfulLogin reads the whole history file, updates or adds one
 * entry and rewrites the file. The readers reload the file on every call, keep the given server's
 * entries and sort them newest first, so nothing is cached between calls. SaveSession writes one
 * file per server name.
 */
using firmwareFlasher.Models;
using System.Text.Json;

namespace firmwareFlasher.Class
{
    /// <summary>
    /// Histórico dos logins bem-sucedidos e última sessão de cada servidor, gravados em JSON sob
    /// frmMain.pathUserData. Sem arquivo, não há histórico.
    /// </summary>
    internal static class UserStateStore
    {
        /// <summary>
        /// Built on each access, so a changed frmMain.pathUserData takes effect at once.
        /// </summary>
        private static string ArquivoHistorico => Path.Combine(frmMain.pathUserData, "historicoLogin.json");

        /// <summary>
        /// Uma entrada por servidor, empresa e usuário, comparados sem diferenciar maiúsculas; a
        /// primeira grafia gravada fica.
        /// </summary>
        public static void RecordSuccessfulLogin(string server, string company, string username)
        {
            var historico = CarregarHistorico();
            // Matching ignores case, so recording ACME after acme for the same server and user
            // updates the existing entry instead of adding a second one.
            var entrada = historico.FirstOrDefault(h =>
                Igual(h.Server, server) && Igual(h.Company, company) && Igual(h.Username, username));
            if (entrada is null)
            {
                entrada = new LoginHistoryEntry { Server = server, Company = company, Username = username };
                historico.Add(entrada);
            }

            // Set on new and existing entries alike; this is what makes the entry the newest one
            // for GetMostRecentLogin.
            entrada.LastUsedAt = DateTimeOffset.UtcNow;
            Gravar(ArquivoHistorico, historico);
        }

        public static void SaveSession(string server, mAuthRetorno auth)
        {
            // The server name becomes part of the file name, and the tokens are written along with
            // the rest of the answer.
            Gravar(Path.Combine(frmMain.pathUserData, $"sessao-{server}.json"), auth);
        }

        public static LoginHistoryEntry? GetMostRecentLogin(string server)
        {
            // Null when the server has no entries.
            return DoServidor(server).FirstOrDefault();
        }

        public static string[] GetCompanies(string server)
        {
            return DoServidor(server)
                .Select(h => h.Company)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        public static string[] GetUsers(string server, string company)
        {
            return DoServidor(server)
                .Where(h => Igual(h.Company, company))
                .Select(h => h.Username)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// As entradas do servidor, da mais recente para a mais antiga.
        /// </summary>
        private static IEnumerable<LoginHistoryEntry> DoServidor(string server)
        {
            return CarregarHistorico()
                .Where(h => Igual(h.Server, server))
                .OrderByDescending(h => h.LastUsedAt);
        }

        private static List<LoginHistoryEntry> CarregarHistorico()
        {
            // A missing file gives an empty history, and so does a file holding JSON null;
            // malformed JSON throws.
            if (!File.Exists(ArquivoHistorico))
            {
                return [];
            }

            return JsonSerializer.Deserialize<List<LoginHistoryEntry>>(File.ReadAllText(ArquivoHistorico)) ?? [];
        }

        private static void Gravar<T>(string arquivo, T dados)
        {
            // Recreated before every write, so writing still works if the folder was removed after
            // startup.
            Directory.CreateDirectory(frmMain.pathUserData);
            File.WriteAllText(arquivo, JsonSerializer.Serialize(dados, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static bool Igual(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
