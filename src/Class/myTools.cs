/*
 * Static helpers for a WinForms firmware tool: authenticated HTTP calls that renew the access
 * token, file download and folder cleanup, loading the firmware map, styling forms and grids,
 * error dialogs, and small JSON lists of remembered users and companies. GetAsync calls
 * EnsureAccessTokenAsync before sending and again after a 401. EnsureAccessTokenAsync tries
 * RefreshAccessTokenAsync, which posts through PostAsync, and then falls back to the
 * ReauthenticateAsync hook. Every method shares state through frmMain's static fields (dadosAuth,
 * baseUrl, servidorIdx and the paths). SetBaseUrl has to run before any URL is built, because
 * baseUrl and urlDownload come from it.
 */
using firmwareFlasher.Models;
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace firmwareFlasher.Class
{
    public class myTools
    {
        /// <summary>
        /// One client shared by every HTTP call in this class, with a 30-second timeout.
        /// </summary>
        private static readonly HttpClient httpClient = new()
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        private static readonly string arquivoUsuario = Path.Combine(frmMain.pathUserData, "usuarios.json");
        private static readonly string arquivoEmpresa = Path.Combine(frmMain.pathUserData, "empresas.json");
        /// <summary>
        /// Lets only one caller at a time try the refresh-token exchange.
        /// </summary>
        private static readonly SemaphoreSlim tokenRefreshLock = new(1, 1);
        /// <summary>
        /// Kept separate from the refresh lock so that only one credential prompt runs at a time,
        /// and the prompt never blocks the refresh lock.
        /// </summary>
        private static readonly SemaphoreSlim reauthenticationLock = new(1, 1);

        /// <summary>
        /// Hook that gets new credentials when the refresh fails; if it is null,
        /// EnsureAccessTokenAsync just reports failure.
        /// </summary>
        public static Func<Task<bool>>? ReauthenticateAsync { get; set; }
        /// <summary>
        /// Raised after RefreshAccessTokenAsync has written a new token into frmMain.dadosAuth.
        /// </summary>
        public static event Action? TokenUpdated;

        /// <summary>
        /// Throws HttpRequestException carrying the status code in its message on any non-success response. The
        /// message includes the response body.
        /// </summary>
        public static async Task<string> PostAsync(string rota, string json, string token = "")
        {
            // Never renews the token, which is why RefreshAccessTokenAsync can post through it
            // without going back into the refresh logic.
            using var request = new HttpRequestMessage(HttpMethod.Post, rota);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            using var response = await httpClient.SendAsync(request);
            var retorno = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Erro {(int)response.StatusCode} ({response.StatusCode}): {retorno}", null);
            }

            return retorno;
        }

        public static async Task<string> GetAsync(string rota, string token = "")
        {
            // A token the caller passes that differs from the current access token is sent as
            // given, with no proactive renewal.
            string tokenParaRequisicao = token;

            if (frmMain.dadosAuth is not null)
            {
                bool deveRenovarAoIniciar =
                    string.IsNullOrEmpty(token) ||
                    token.Equals(frmMain.dadosAuth.AccessToken, StringComparison.Ordinal);

                if (deveRenovarAoIniciar)
                {
                    // requestCredentials is false here, so a token close to expiry is refreshed
                    // silently before the first attempt and the user is never prompted at this
                    // point.
                    await EnsureAccessTokenAsync(forceRefresh: false, requestCredentials: false);
                    tokenParaRequisicao = frmMain.dadosAuth?.AccessToken ?? string.Empty;
                }
            }

            using var response = await SendGetAsync(rota, tokenParaRequisicao);
            var retorno = await response.Content.ReadAsStringAsync();

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A 401 forces a refresh even if ExpiresAt still looks valid, and this time
                // reauthentication is allowed.
                bool renovado = await EnsureAccessTokenAsync(forceRefresh: true);

                if (renovado)
                {
                    // Retries exactly once with the token now in dadosAuth; a second failure
                    // throws with the retry's status and body.
                    using var retryResponse = await SendGetAsync(rota, frmMain.dadosAuth?.AccessToken ?? string.Empty);
                    var retryRetorno = await retryResponse.Content.ReadAsStringAsync();

                    if (!retryResponse.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException(
                            $"Erro {(int)retryResponse.StatusCode} ({retryResponse.StatusCode}): {retryRetorno}",
                            null);
                    }

                    return retryRetorno;
                }
            }

            // Also reached after a 401 whose renewal failed, so the original 401 response is the
            // one thrown.
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(
                    $"Erro {(int)response.StatusCode} ({response.StatusCode}): {retorno}",
                    null);
            }

            return retorno;
        }

        public static async Task<bool> EnsureAccessTokenAsync(bool forceRefresh = false, bool requestCredentials = true)
        {
            // Fast path without the lock: the token counts as valid only with more than two
            // minutes left. For example, 90 seconds left means 90 < 120, so it is refreshed.
            var auth = frmMain.dadosAuth;
            if (auth is null)
            {
                return false;
            }

            if (!forceRefresh && auth.ExpiresAt > DateTimeOffset.UtcNow.AddMinutes(2))
            {
                return true;
            }

            // Captured before waiting on the lock, so that after the wait the code can tell
            // whether another caller has already replaced the token.
            string tokenObservado = auth.AccessToken;

            await tokenRefreshLock.WaitAsync();
            try
            {
                // Read again under the lock, because another caller may have refreshed or cleared
                // the session while this one was waiting.
                auth = frmMain.dadosAuth;
                if (auth is null)
                {
                    return false;
                }

                if (!forceRefresh && auth.ExpiresAt > DateTimeOffset.UtcNow.AddMinutes(2))
                {
                    return true;
                }

                // With a forced refresh, a token that differs from the one observed means a
                // concurrent caller already renewed it, so this caller does not renew it again.
                if (forceRefresh &&
                    !string.Equals(tokenObservado, auth.AccessToken, StringComparison.Ordinal))
                {
                    return true;
                }

                bool renovado = await RefreshAccessTokenAsync(auth);
                // Returns at once when the refresh worked, when prompting is disabled, or when
                // there is no hook; only a failed refresh with prompting allowed goes on.
                if (renovado || !requestCredentials || ReauthenticateAsync is null)
                {
                    return renovado;
                }
            }
            finally
            {
                // Released before reauthentication, so a slow interactive prompt does not stall
                // other callers' silent refreshes.
                tokenRefreshLock.Release();
            }

            await reauthenticationLock.WaitAsync();
            try
            {
                // Another caller may have reauthenticated while this one waited; a changed token
                // counts as success without a second prompt.
                if (frmMain.dadosAuth is not null &&
                    !string.Equals(tokenObservado, frmMain.dadosAuth.AccessToken, StringComparison.Ordinal))
                {
                    return true;
                }

                return await ReauthenticateAsync();
            }
            finally
            {
                reauthenticationLock.Release();
            }
        }

        private static async Task<bool> RefreshAccessTokenAsync(mAuthRetorno auth)
        {
            // Without a refresh token or a tenant subdomain there is no endpoint or credential to
            // call with, so it fails without a request.
            if (string.IsNullOrWhiteSpace(auth.RefreshToken) ||
                string.IsNullOrWhiteSpace(auth.Tenant.Subdomain))
            {
                return false;
            }

            // SetBaseUrl builds baseUrl to start with a dot and end with a slash, so the subdomain
            // becomes the first host label and the route follows the slash.
            var url = $"https://{auth.Tenant.Subdomain}{frmMain.baseUrl}auth/refresh";
            var bodyRequest = new mAuthRefresh
            {
                RefreshToken = auth.RefreshToken
            };
            var json = JsonSerializer.Serialize(bodyRequest);

            try
            {
                var retorno = await PostAsync(url, json);
                var novoAuth = JsonSerializer.Deserialize<mAuthRetorno>(retorno);
                if (novoAuth is null || !novoAuth.Ok || string.IsNullOrWhiteSpace(novoAuth.AccessToken))
                {
                    return false;
                }

                // Changes the passed object in place; EnsureAccessTokenAsync passes
                // frmMain.dadosAuth itself, so every reader sees the new token at once.
                auth.AccessToken = novoAuth.AccessToken;
                auth.ExpiresAt = novoAuth.ExpiresAt;
                auth.AccessTtlSeconds = novoAuth.AccessTtlSeconds;

                // Keeps the current refresh token when the response has none, and keeps the
                // refresh lifetime when the new one is zero or less.
                if (!string.IsNullOrWhiteSpace(novoAuth.RefreshToken))
                {
                    auth.RefreshToken = novoAuth.RefreshToken;
                }

                if (novoAuth.RefreshTtlSeconds > 0)
                {
                    auth.RefreshTtlSeconds = novoAuth.RefreshTtlSeconds;
                }

                TokenUpdated?.Invoke();

                return true;
            }
            catch (Exception)
            {
                // Any failure (HTTP error, timeout, bad JSON) becomes false so that the caller can
                // fall back to reauthentication.
                return false;
            }
        }

        private static async Task<HttpResponseMessage> SendGetAsync(string route, string token)
        {
            // Only the request is disposed here; the caller owns the returned response and
            // disposes it.
            using var request = new HttpRequestMessage(HttpMethod.Get, route);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            return await httpClient.SendAsync(request);
        }

        public static void titForm(Form _frm, string _tit, string _versao = "")
        {
            var versao = "";
            // The assembly version appears in the title only for the "Principal" form.
            if (_tit.Equals("Principal"))
            {
                versao = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
            }


            var _usuario = "";
            if (frmMain.dadosAuth is not null)
            {
                _usuario = "- Usuário: " + frmMain.dadosAuth.User.DisplayName;
            }

            if (versao == string.Empty)
            {
                // When the title has no version, the user part still appears whenever someone is
                // logged in.
                _frm.Text = "GALVONIX Firmware Flasher " + _usuario + " - " + _tit;
            }
            else
            {
                _frm.Text = $"GALVONIX Firmware Flasher {_usuario} - Versão: {versao} - {_tit}";
            }
            var iconPath = Path.Combine(Application.StartupPath, "Icons", "firmware_flasher_usb.ico");
            // Loads the icon from the Icons folder beside the executable; a missing file makes the
            // Icon constructor throw.
            _frm.Icon = new System.Drawing.Icon(iconPath);
        }
        public static void defaultGrid(DataGridView dataGridView1)
        {
            // Sets the grid to read-only, one full-row selection at a time, with no user editing,
            // reordering or resizing.
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.AllowDrop = false;
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToOrderColumns = false;
            dataGridView1.AllowUserToResizeColumns = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.MultiSelect = false;
            dataGridView1.ReadOnly = true;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.ScrollBars = ScrollBars.Vertical;
            dataGridView1.BorderStyle = BorderStyle.None;
            dataGridView1.RowHeadersBorderStyle =
            DataGridViewHeaderBorderStyle.Single;
            dataGridView1.ColumnHeadersBorderStyle =
            DataGridViewHeaderBorderStyle.Single;
        }
        public static void LimparPasta(string caminhoPasta)
        {
            // A missing folder is reported to the user, while an empty folder returns with no
            // message.
            if (!Directory.Exists(caminhoPasta))
            {
                MessageBox.Show("Pasta não existe.");
                return;
            }

            // Files are collected from every depth, but the directory list holds only direct
            // children.
            var arquivos = Directory.GetFiles(
                                caminhoPasta,
                                "*",
                                System.IO.SearchOption.AllDirectories);


            var pastas = Directory.GetDirectories(caminhoPasta);
            if (arquivos.Length == 0 && pastas.Length == 0)
            {
                return;
            }

            try
            {
                // Files are deleted first, then each top-level subfolder recursively; the folder
                // itself stays.
                foreach (var f in arquivos)
                    File.Delete(f);

                foreach (var p in pastas)
                    Directory.Delete(p, true);
            }
            catch (Exception ex)
            {
                // The first failure stops all remaining deletions and is shown in a dialog rather
                // than thrown.
                MessageBox.Show("Erro ao apagar: " + ex.Message);
            }
        }
        public static async Task<string> BaixarArquivoAsync(string url, string pastaDestino)
        {
            string caminhoTemporario = string.Empty;

            try
            {
                // The file name comes from the URL path with the query left out; for example,
                // .../fw/app.bin?x=1 is saved as app.bin.
                var nomeArquivo = Path.GetFileName(new Uri(url).LocalPath);
                var caminhoCompleto = Path.Combine(pastaDestino, nomeArquivo);
                // Writes to a ".download" sibling first so an interrupted transfer never
                // overwrites a good existing file.
                caminhoTemporario = caminhoCompleto + ".download";

                Directory.CreateDirectory(pastaDestino);

                using var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);

                if (!response.IsSuccessStatusCode)
                {
                    // Returns "Ok" on success and an error text otherwise; callers have to compare
                    // the string, because nothing here is thrown.
                    return $"HTTP {(int)response.StatusCode} ({response.StatusCode})";
                }

                using (var origem = await response.Content.ReadAsStreamAsync())
                {
                    using var destino = new FileStream(
                        caminhoTemporario,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.None,
                        81920,
                        useAsync: true);

                    await origem.CopyToAsync(destino);
                    await destino.FlushAsync();
                }

                // File.Delete does not throw when the file is missing, so this clears any previous
                // copy so that Move can succeed.
                File.Delete(caminhoCompleto);
                File.Move(caminhoTemporario, caminhoCompleto);

                return "Ok";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // Runs after success too, but by then Move has consumed the temp file; it only
                // removes leftovers from failed transfers.
                if (!string.IsNullOrEmpty(caminhoTemporario) && File.Exists(caminhoTemporario))
                {
                    File.Delete(caminhoTemporario);
                }
            }
        }
        public static void SetFirmware()
        {
            // pathFirmware is joined by plain concatenation and so must end with a separator.
            // mapStru.json is preferred and mapa.txt is the fallback, and both are read as JSON.
            var _path = frmMain.pathFirmware + "mapStru.json";
            if (!File.Exists(_path))
            {
                _path = frmMain.pathFirmware + "mapa.txt";
            }
            if (File.Exists(_path))
            {
                string texto = File.ReadAllText(_path);

                // Content that is not valid JSON throws here, and nothing in this method catches
                // it.
                using var doc = JsonDocument.Parse(texto);

                var map = JsonSerializer.Deserialize<mFirmwareMapa>(texto);
                if (map != null)
                {
                    // Copies the map's file names, SPIFFS size and address into frmMain's static
                    // fields for later flashing steps.
                    frmMain.nomeBinario = map.firmware;
                    frmMain.nomeAppboot = map.BoopApp;
                    frmMain.nomePartition = map.Partition;
                    frmMain.nomeBootLoader = map.Bootloader;
                    frmMain.nomeSpiffs = map.spiffs;
                    frmMain.fileSizeSPIFFS = map.size;
                    frmMain.addresSpiffs = map.address;

                    var buildConfig = new buildConfig
                    {
                        app = frmMain.firmwareEnvironment == "test"
                            ? "test"
                            : frmMain.firmwareEnvironment == "dev"
                                ? "dev"
                                : "prod",
                        debug = frmMain.debug
                    };

                    var conteudo = JsonSerializer.Serialize(buildConfig);
                    // buildConfig.json is written into the SPIFFS folder only when a map was read
                    // successfully.
                    File.WriteAllText(Path.Combine(frmMain.pathSPIFFS, "buildConfig.json"), conteudo);
                }
            }
        }



        /// <summary>
        /// Serialized with its property names as written, giving the keys "app" and "debug".
        /// </summary>
        public class buildConfig
        {
            public string app { get; set; } = string.Empty;
            public string debug { get; set; } = string.Empty;
        }


        public static async Task<List<mFirmware>> GetAllFirmware(string sensor_type)
        {
            // Returns an empty list when no one is logged in, when the request fails, or when the
            // response has Ok false.
            List<mFirmware> listTemp = [];
            if (frmMain.dadosAuth is not null)
            {
                string url = $"https://{frmMain.dadosAuth.Tenant.Subdomain}{frmMain.baseUrl}firmware-flasher/firmware-versions?sensor_type={sensor_type}";


                try
                {
                    var json = await myTools.GetAsync(url);
                    var retorno = JsonSerializer.Deserialize<mFirmwareList>(json);
                    if (retorno is not null && retorno.Ok)
                    {

                        foreach (var firmware in retorno.Results)
                        {
                            listTemp.Add(firmware);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Failures are shown to the user here and not thrown, so callers cannot tell
                    // an error apart from "no versions".
                    ShowError(
                    null,
                    "Não foi possível carregar as versões de firmware disponíveis.",
                    ex,
                    "Consulta de versões de firmware");
                }

            }
            return listTemp;



        }

        public static void ShowError(
            IWin32Window? owner,
            string userMessage,
            Exception exception,
            string operation)
        {
            // Builds the detail as the type name and message plus at most the first four non-blank
            // stack-trace lines; a ten-frame trace shows only its top four.
            string detail = exception.GetType().Name + ": " + exception.Message;

            if (!string.IsNullOrWhiteSpace(exception.StackTrace))
            {
                var firstLines = string.Join(
                    Environment.NewLine,
                    exception.StackTrace
                        .Split(["\r\n", "\n"], StringSplitOptions.RemoveEmptyEntries)
                        .Take(4));

                detail += Environment.NewLine + firstLines;
            }

            ShowError(owner, userMessage, detail, operation);
        }

        public static void ShowError(
            IWin32Window? owner,
            string userMessage,
            string technicalDetails,
            string operation)
        {
            // The layout is the user message, a blank line, a technical-details header, the
            // operation name, then the details.
            string text =
                userMessage +
                Environment.NewLine + Environment.NewLine +
                "Detalhes técnicos:" + Environment.NewLine +
                "Operação: " + operation + Environment.NewLine +
                technicalDetails;

            MessageBox.Show(
                owner,
                text,
                "GALVONIX Firmware Flasher",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        public static void setCorFundoForm(Form frm)
        {
            // Index 0, 1 or 2 picks the background color; any other index leaves the form's color
            // as it is.
            if (frmMain.servidorIdx == 0)
            {
                frm.BackColor = SystemColors.ControlLight;
            }
            else if (frmMain.servidorIdx == 1)
            {
                frm.BackColor = frmMain.verde;
            }
            else if (frmMain.servidorIdx == 2)
            {
                frm.BackColor = frmMain.azul;
            }
        }

        public static List<string> CarregarUsuario()
        {
            // A missing file, or one holding JSON null, yields an empty list; malformed JSON
            // throws.
            if (!File.Exists(arquivoUsuario))
            {
                return [];
            }

            var json = File.ReadAllText(arquivoUsuario);
            return JsonSerializer.Deserialize<List<string>>(json) ?? [];
        }
        public static void SalvarUsuario(string usuario)
        {
            Directory.CreateDirectory(frmMain.pathUserData);

            var usuarios = CarregarUsuario();
            // Names are compared ignoring case, and the file is rewritten only when a new name is
            // added.
            if (!usuarios.Contains(usuario, StringComparer.OrdinalIgnoreCase))
            {
                usuarios.Add(usuario);
                var json = JsonSerializer.Serialize(
                    usuarios,
                    new JsonSerializerOptions { WriteIndented = true });

                File.WriteAllText(arquivoUsuario, json);
            }
        }

        public static List<string> CarregarEmpresa()
        {
            // Same rules as CarregarUsuario: missing file or JSON null gives an empty list.
            if (!File.Exists(arquivoEmpresa))
            {
                return [];
            }

            var json = File.ReadAllText(arquivoEmpresa);
            return JsonSerializer.Deserialize<List<string>>(json) ?? [];
        }
        public static void SalvarEmpresa(string empresa)
        {
            Directory.CreateDirectory(frmMain.pathUserData);

            var empresas = CarregarEmpresa();
            // Same case-insensitive duplicate check as SalvarUsuario, so company names are stored
            // once.
            if (!empresas.Contains(empresa, StringComparer.OrdinalIgnoreCase))
            {
                empresas.Add(empresa);
                var json = JsonSerializer.Serialize(
                    empresas,
                    new JsonSerializerOptions { WriteIndented = true });

                File.WriteAllText(arquivoEmpresa, json);
            }
        }

        public static void SetBaseUrl()
        {
            // Sets the host suffix and debug flag from servidorIdx; an index outside 0–2 keeps the
            // previous values.
            if (frmMain.servidorIdx == 0)
            {
                frmMain.appTipo = "";
                frmMain.debug = "nao";
            }
            else if (frmMain.servidorIdx == 1)
            {
                frmMain.appTipo = "-dev";
                frmMain.debug = "sim";
            }
            else if (frmMain.servidorIdx == 2)
            {
                frmMain.appTipo = "-test";
                frmMain.debug = "sim";
            }

            // Rebuilt on each call, so it has to run again after servidorIdx changes.
            frmMain.baseUrl = ".gtiiot" + frmMain.appTipo + ".example/api/v1/";
            if (!string.IsNullOrWhiteSpace(frmMain.dadosAuth?.Tenant.Subdomain))
            {
                // urlDownload depends on the logged-in tenant, so calling this before login leaves
                // it empty.
                frmMain.urlDownload ="https://" + frmMain.dadosAuth.Tenant.Subdomain + frmMain.baseUrl + "sensor/firmware/";
            }
            else
            {
                frmMain.urlDownload = "";
            }

        }

        public static bool Message(string description, string link)
        {
            // Returns true only when the dialog closes with OK; the form is disposed either way.
            using (Forms.MyMessageBox msgbox = new Forms.MyMessageBox(description, link))
            {

                if (msgbox.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }

            }
            return false;
        }


        public static string ConvertHoraLocalStr(string expires)
        {
            // Accepts only the exact "dd/MM/yyyy HH:mm:ss zzz" pattern with an offset such as
            // +00:00, otherwise it throws FormatException; the value is converted to the machine's
            // zone and formatted with the current culture.
            DateTimeOffset utc = DateTimeOffset.ParseExact(expires, "dd/MM/yyyy HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture);
            var localTime = utc.ToLocalTime();

            Console.WriteLine(localTime);


            return localTime.ToString();
        }

    }

}
