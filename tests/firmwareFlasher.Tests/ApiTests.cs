/*
 * Drives the login forms, token renewal and firmware calls of myTools against the local API
 * server, then checks the shared frmMain state, the login history and the saved settings. The
 * server accepts a user or token only on the host of that user's own tenant and server, so each
 * URL must carry the logged-in tenant.
 */
using firmwareFlasher.Class;
using firmwareFlasher.Forms;
using firmwareFlasher.Models;
using System.Text.Json;

namespace firmwareFlasher.Tests
{
    /// <summary>
    /// Contra a API substituta de stubs/ApiServer, que stubs/with-server.sh põe no ar.
    /// </summary>
    public class ApiTests : TesteBase
    {
        /// <summary>
        /// baseUrl begins with a dot and ends with the API root, so prefixing the tenant gives the
        /// full host for the current server.
        /// </summary>
        private static string UrlVersoes(string sensor)
        {
            return $"https://acme{frmMain.baseUrl}firmware-flasher/firmware-versions?sensor_type={sensor}";
        }

        [Fact]
        public void Programa_EntraAbrePrincipalEPedeLoginQuandoRenovacaoFalha()
        {
            string titulo = "";
            bool? reautenticou = null;
            AoAbrir(f => f is frmLogin, f =>
            {
                Preencher(f, "acme", "tecnico", "senha123");
                Entrar(f);
            });
            AoAbrir(f => f is frmMain, f =>
            {
                titulo = f.Text;
                // The server never issued this refresh token, so the forced renewal gets a 401 and
                // falls back to ReauthenticateAsync, which Program wires to show the same login
                // form again.
                frmMain.dadosAuth!.RefreshToken = "revogado";
                // Registered from inside the main-window handler, so it answers the login that
                // reauthentication opens.
                AoAbrir(l => l is frmLogin, l =>
                {
                    Preencher(l, "acme", "supervisor", "super456");
                    Entrar(l);
                });
                // The continuation runs on the UI thread, where the main window can be closed to
                // end the program's message loop.
                myTools.EnsureAccessTokenAsync(forceRefresh: true).ContinueWith(t =>
                {
                    reautenticou = t.Result;
                    f.Close();
                }, TaskScheduler.FromCurrentSynchronizationContext());
            });

            RodarPrograma();

            Assert.Contains("- Usuário: Técnico Acme - Versão: ", titulo);
            Assert.True(reautenticou);
            Assert.Equal("Supervisora Acme", frmMain.dadosAuth!.User.DisplayName);
            // The second login is now the newest production entry, and the session file and saved
            // user name exist.
            var ultimo = UserStateStore.GetMostRecentLogin("prod")!;
            Assert.Equal(("acme", "supervisor"), (ultimo.Company, ultimo.Username));
            Assert.True(File.Exists(Path.Combine(frmMain.pathUserData, "sessao-prod.json")));
            Assert.Equal("supervisor", Properties.Settings.Default.username);
        }

        [Fact]
        public void LoginAdm_EntraNoServidorDeDesenvolvimento()
        {
            // Set before the form is built, so the admin login starts on the development server.
            Properties.Settings.Default.ServidorNome = "Desenvolvimento - Verde";
            using var login = new frmLoginAdm();
            login.Show();
            Preencher(login, "acme", "desenvolvedor", "dev789");

            Assert.Equal(DialogResult.OK, Entrar(login));
            Assert.Equal("Desenvolvedor Acme", frmMain.dadosAuth!.User.DisplayName);
            Assert.Equal("https://acme.gtiiot-dev.example/api/v1/sensor/firmware/", frmMain.urlDownload);
            Assert.Equal("acme", UserStateStore.GetMostRecentLogin("dev")!.Company);
        }

        [Fact]
        public void Login_CampoVazioESenhaErradaNaoCriamSessao()
        {
            // Removed first so that a session file left by an earlier test cannot satisfy the
            // final assertion; File.Delete ignores a missing file.
            File.Delete(Path.Combine(frmMain.pathUserData, "sessao-prod.json"));
            var mensagens = new List<string>();
            using var login = new frmLogin();
            login.Show();

            Preencher(login, "", "tecnico", "senha123");
            FecharMensagem(mensagens.Add);
            Entrar(login);
            Preencher(login, "acme", "tecnico", "errada");
            FecharMensagem(mensagens.Add);
            Entrar(login);

            Assert.Equal(["Informe o nome da Empresa!!!", "Autenticação inválida!!!"], mensagens);
            Assert.Null(frmMain.dadosAuth);
            Assert.False(File.Exists(Path.Combine(frmMain.pathUserData, "sessao-prod.json")));
        }

        [Fact]
        public void LoginAdm_UsuarioDeOutroServidorMostraFalha()
        {
            // The development user is tried on production. The server matches users by server and
            // tenant host, so it answers 401 with {"Ok":false}, which the form shows after its own
            // heading.
            Properties.Settings.Default.ServidorNome = "Produção - Laranja";
            string mensagem = "";
            using var login = new frmLoginAdm();
            login.Show();
            Preencher(login, "acme", "desenvolvedor", "dev789");
            FecharMensagem(t => mensagem = t);

            Assert.NotEqual(DialogResult.OK, Entrar(login));
            Assert.Equal("Falha na autenticação:" + Environment.NewLine + "Erro 401 (Unauthorized): {\"Ok\":false}", mensagem);
            Assert.Null(frmMain.dadosAuth);
        }

        [Fact]
        public void GetAsync_TokenPertoDeVencerERenovadoAntes()
        {
            EntrarComoTecnico();
            var auth = frmMain.dadosAuth!;
            var tokenAntigo = auth.AccessToken;
            // One minute from expiry is close enough that GetAsync renews before sending the
            // request.
            auth.ExpiresAt = DateTimeOffset.UtcNow.AddMinutes(1);
            int renovacoes = 0;
            Action contar = () => renovacoes++;
            // TokenUpdated is static, so the handler is removed in finally to keep it from
            // counting in other tests.
            myTools.TokenUpdated += contar;
            try
            {
                var json = Aguardar(() => myTools.GetAsync(UrlVersoes("vibracao")));

                Assert.Contains("vibracao_2.0.0.bin", json);
                Assert.Equal(1, renovacoes);
                Assert.NotEqual(tokenAntigo, auth.AccessToken);
                Assert.True(auth.ExpiresAt > DateTimeOffset.UtcNow.AddMinutes(2));
            }
            finally
            {
                myTools.TokenUpdated -= contar;
            }
        }

        [Fact]
        public void GetAsync_401RenovaUmaVezERepeteEFalhaSemNovoLogin()
        {
            EntrarComoTecnico();
            var auth = frmMain.dadosAuth!;
            // The server never issued this access token. The request gets a 401, GetAsync renews
            // once with the still valid refresh token, and then repeats the request.
            auth.AccessToken = "recusado";

            var json = Aguardar(() => myTools.GetAsync(UrlVersoes("vibracao")));

            Assert.Contains("vibracao_2.0.0.bin", json);
            Assert.NotEqual("recusado", auth.AccessToken);

            auth.AccessToken = "recusado";
            auth.RefreshToken = "revogado";
            int pedidosDeLogin = 0;
            // Counts reauthentication requests and always declines: ++pedidosDeLogin gives 1, and
            // 1 < 0 is false, so GetAsync has no new token and throws the 401.
            myTools.ReauthenticateAsync = () => Task.FromResult(++pedidosDeLogin < 0);

            var erro = Assert.Throws<HttpRequestException>(() => Aguardar(() => myTools.GetAsync(UrlVersoes("vibracao"))));

            Assert.StartsWith("Erro 401 (Unauthorized)", erro.Message);
            Assert.Equal(1, pedidosDeLogin);
        }

        [Fact]
        public void GetAllFirmware_ListaVersoesEBaixaArquivo()
        {
            EntrarComoTecnico();
            var pasta = Path.Combine(pastaTeste, "baixados");

            // The server lists the files named sensor_version.bin in sorted order and cuts the
            // version out of the name, so temperatura_1.1.0.bin yields 1.1.0 at index 1.
            var versoes = Aguardar(() => myTools.GetAllFirmware("temperatura"));
            var resultado = Aguardar(() => myTools.BaixarArquivoAsync(frmMain.urlDownload + versoes[1].FileName, pasta));

            Assert.Equal(["1.0.0", "1.1.0"], versoes.Select(v => v.Version));
            Assert.Equal("Ok", resultado);
            var servido = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "..", "..", "stubs", "ApiServer", "dados", "firmware", "temperatura_1.1.0.bin");
            Assert.Equal(File.ReadAllBytes(servido), File.ReadAllBytes(Path.Combine(pasta, "temperatura_1.1.0.bin")));

            // A missing file gives a 404 result string, and the check below shows that no partial
            // file is left in the folder.
            resultado = Aguardar(() => myTools.BaixarArquivoAsync(frmMain.urlDownload + "nao_existe.bin", pasta));

            Assert.Equal("HTTP 404 (NotFound)", resultado);
            Assert.Equal(["temperatura_1.1.0.bin"], Directory.GetFiles(pasta).Select(Path.GetFileName));
        }

        [Fact]
        public void GetAllFirmware_SemLoginVazioEErroMostraDialogo()
        {
            Assert.Empty(Aguardar(() => myTools.GetAllFirmware("temperatura")));

            frmMain.servidorIdx = 0;
            myTools.SetBaseUrl();
            // An access token the server rejects, with an expiry that never looks near, so the
            // request goes out with it and is refused.
            frmMain.dadosAuth = new mAuthRetorno { AccessToken = "recusado", ExpiresAt = DateTimeOffset.MaxValue, Tenant = { Subdomain = "acme" } };
            string mensagem = "";
            FecharMensagem(t => mensagem = t);

            Assert.Empty(Aguardar(() => myTools.GetAllFirmware("temperatura")));
            Assert.StartsWith("Não foi possível carregar as versões de firmware disponíveis.", mensagem);
            Assert.Contains("Operação: Consulta de versões de firmware", mensagem);
        }
    }
}
