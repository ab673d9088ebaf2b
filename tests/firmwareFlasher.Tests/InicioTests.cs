/*
 * Tests startup and the settings that depend on the chosen server. Program.Main is run through
 * TesteBase, and each login form it opens is answered by clicking its exit button, which lets the
 * modal call return. Other tests set the static frmMain fields servidorIdx and dadosAuth directly
 * before they build a form or call myTools. They rely on the TesteBase constructor resetting those
 * fields, and on test parallelization being off, since that state is shared.
 */
using firmwareFlasher.Class;
using firmwareFlasher.Forms;
using firmwareFlasher.Models;

namespace firmwareFlasher.Tests
{
    public class InicioTests : TesteBase
    {
        [Fact]
        public void Inicio_AbreLoginDeProducaoESairEncerra()
        {
            // Captured inside the callback, because the login form has already closed by the time
            // the asserts run.
            string titulo = "";
            Color fundo = Color.Empty;
            // Registered before RodarPrograma, which blocks in the login's modal loop; the timer
            // fires inside that loop.
            AoAbrir(f => f is frmLogin, f =>
            {
                titulo = f.Text;
                fundo = f.BackColor;
                Controle<Button>(f, "btnSair").PerformClick();
            });

            RodarPrograma();

            Assert.Equal("GALVONIX Firmware Flasher  - Login", titulo);
            Assert.Equal(SystemColors.ControlLight, fundo);
            Assert.Equal(".gtiiot.example/api/v1/", frmMain.baseUrl);
            // Exiting from the login must not leave a main form open behind it.
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is frmMain);
        }

        [Fact]
        public void InicioAdm_AbreLoginComServidor()
        {
            bool abriuAdm = false;
            // Both login types are matched so the test still ends if the plain login opens. In
            // that case abriuAdm is false and the assert fails instead of hanging.
            AoAbrir(f => f is frmLoginAdm || f is frmLogin, f =>
            {
                abriuAdm = f is frmLoginAdm;
                Controle<Button>(f, "btnSair").PerformClick();
            });

            RodarPrograma("adm");

            Assert.True(abriuAdm);
        }

        [Fact]
        public void Principal_TituloComUsuarioEVersaoECorDoServidor()
        {
            // The nested initializer assigns into the existing User object, so mAuthRetorno must
            // construct User itself.
            frmMain.dadosAuth = new mAuthRetorno { User = { DisplayName = "Ana Souza" } };
            frmMain.servidorIdx = 2;

            using var principal = new frmMain();

            Assert.StartsWith("GALVONIX Firmware Flasher - Usuário: Ana Souza - Versão: ", principal.Text);
            Assert.EndsWith(" - Principal", principal.Text);
            Assert.Equal(frmMain.azul, principal.BackColor);
            Assert.NotNull(principal.Icon);
        }

        [Theory]
        [InlineData(0, ".gtiiot.example/api/v1/", "nao")]
        [InlineData(1, ".gtiiot-dev.example/api/v1/", "sim")]
        [InlineData(2, ".gtiiot-test.example/api/v1/", "sim")]
        public void SetBaseUrl_ServidorDefineUrlDebugECor(int idx, string baseUrl, string debug)
        {
            frmMain.servidorIdx = idx;
            frmMain.dadosAuth = new mAuthRetorno { Tenant = { Subdomain = "acme" } };
            using var form = new Form();

            myTools.SetBaseUrl();
            myTools.setCorFundoForm(form);

            Assert.Equal(baseUrl, frmMain.baseUrl);
            Assert.Equal(debug, frmMain.debug);
            Assert.Equal("https://acme" + baseUrl + "sensor/firmware/", frmMain.urlDownload);
            // The array maps servidorIdx 0, 1 and 2 to the background color expected for each
            // server.
            Assert.Equal(new[] { SystemColors.ControlLight, frmMain.verde, frmMain.azul }[idx], form.BackColor);
        }

        [Fact]
        public void SetBaseUrl_SemLoginLimpaDownloadEServidorDesconhecidoMantemTipo()
        {
            frmMain.servidorIdx = 1;
            myTools.SetBaseUrl();
            // An unknown index must keep baseUrl and debug from the earlier call with index 1.
            // Because dadosAuth is null, urlDownload is expected to be empty.
            frmMain.servidorIdx = -1;

            myTools.SetBaseUrl();

            Assert.Equal(".gtiiot-dev.example/api/v1/", frmMain.baseUrl);
            Assert.Equal("sim", frmMain.debug);
            Assert.Equal("", frmMain.urlDownload);
        }

        [Fact]
        public void DefaultGrid_SomenteLeituraLinhaInteira()
        {
            using var grid = new DataGridView();

            myTools.defaultGrid(grid);

            Assert.True(grid.ReadOnly);
            Assert.False(grid.AllowUserToAddRows);
            Assert.False(grid.MultiSelect);
            Assert.False(grid.RowHeadersVisible);
            Assert.Equal(DataGridViewSelectionMode.FullRowSelect, grid.SelectionMode);
        }
    }
}
