/*
 * Checks how the login forms fill their company and user lists from the login history. Also checks
 * how the admin form's server choice switches the history shown, the background colour and the
 * base URL.
 */
using firmwareFlasher.Class;
using firmwareFlasher.Forms;

namespace firmwareFlasher.Tests
{
    public class HistoricoTests : TesteBase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from this history: three
        /// production logins over two companies and one development login.
        /// </summary>
        public HistoricoTests()
        {
            File.Delete(Path.Combine(frmMain.pathUserData, "historicoLogin.json"));
            UserStateStore.RecordSuccessfulLogin("prod", "acme", "ana");
            UserStateStore.RecordSuccessfulLogin("prod", "beta", "carlos");
            UserStateStore.RecordSuccessfulLogin("prod", "acme", "bruno");
            UserStateStore.RecordSuccessfulLogin("dev", "devco", "dave");
        }

        private static string[] Itens(ComboBox combo)
        {
            return combo.Items.Cast<string>().ToArray();
        }

        [Fact]
        public void Login_MostraUltimoLoginDeProducaoEUsuariosDaEmpresa()
        {
            // Same company and user in a different case: the stored entry is updated and made
            // newest, so the lists keep the lower-case spelling.
            UserStateStore.RecordSuccessfulLogin("prod", "ACME", "Ana");
            using var login = new frmLogin();
            login.Show();
            var empresa = Controle<ComboBox>(login, "txtEmpresa");
            var usuario = Controle<ComboBox>(login, "txtUsuario");

            Assert.Equal("acme", empresa.Text);
            Assert.Equal("ana", usuario.Text);
            Assert.Equal(["acme", "beta"], Itens(empresa));
            Assert.Equal(["ana", "bruno"], Itens(usuario));

            // Choosing the second company reloads the user list with that company's users.
            empresa.SelectedIndex = 1;

            Assert.Equal(["carlos"], Itens(usuario));
            Assert.Equal("carlos", usuario.Text);
        }

        [Fact]
        public void Login_EntradaGravadaSemServidorContaComoProducao()
        {
            // Replaces the whole history with one entry that has no Server field; the form still
            // shows it on the production login.
            File.WriteAllText(Path.Combine(frmMain.pathUserData, "historicoLogin.json"),
                "[{\"Company\":\"antiga\",\"Username\":\"ze\",\"LastUsedAt\":\"2030-01-01T00:00:00+00:00\"}]");
            using var login = new frmLogin();
            login.Show();

            Assert.Equal("antiga", Controle<ComboBox>(login, "txtEmpresa").Text);
            Assert.Equal("ze", Controle<ComboBox>(login, "txtUsuario").Text);
        }

        [Fact]
        public void LoginAdm_ServidorTrocaCorUrlEHistorico()
        {
            Properties.Settings.Default.ServidorNome = "Desenvolvimento - Verde";
            using var login = new frmLoginAdm();
            login.Show();
            var servidor = Controle<ComboBox>(login, "cboServidor");
            var empresa = Controle<ComboBox>(login, "cboEmpresa");

            Assert.Equal(["devco"], Itens(empresa));
            Assert.Equal("dave", Controle<ComboBox>(login, "cboUsuario").Text);
            Assert.Equal(frmMain.verde, login.BackColor);
            Assert.Equal(".gtiiot-dev.example/api/v1/", frmMain.baseUrl);

            // Index 0 is the production server, whose history, background colour and base URL
            // replace the development ones.
            servidor.SelectedIndex = 0;

            Assert.Equal(["acme", "beta"], Itens(empresa));
            Assert.Equal("acme", empresa.Text);
            Assert.Equal(SystemColors.ControlLight, login.BackColor);
            Assert.Equal(".gtiiot.example/api/v1/", frmMain.baseUrl);
        }
    }
}
