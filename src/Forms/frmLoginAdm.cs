/*
 * Runs the same login flow as the regular dialog, but the user also picks the server (production,
 * development or test). That choice drives the background colour, the base URL and the history
 * bucket. ServerKey maps the server combo's index to "prod", "dev" or "test", and UserStateStore
 * uses that key, not the combo text, for history and session storage. Changing the server reloads
 * the company and user lists, and changing the company reloads users while keeping any typed user.
 * On a close that is not cancelled, the chosen server name is saved to settings along with the
 * company and user.
 */
using firmwareFlasher.Class;
using firmwareFlasher.Models;
using System;
using System.Text.Json;
using System.Windows.Forms;
using static firmwareFlasher.Properties.Settings;

namespace firmwareFlasher.Forms
{
    public partial class frmLoginAdm : Form
    {
        public frmLoginAdm()
        {
            InitializeComponent();
            myTools.titForm(this, "Login", "");
            this.Load += new System.EventHandler(frmLoginAdm_Load);
            this.FormClosing += new FormClosingEventHandler(frmLoginAdm_FormClosing);
            // This handler has no loading guard, so setting the company text in LoadHistory can
            // also refill users through it.
            cboEmpresa.SelectedIndexChanged += delegate { PopulateUsers(); };
        }
        /// <summary>
        /// These fields hold the values of the latest login attempt and are set at the start of
        /// btnEntrar_Click.
        /// </summary>
        private string usuario = "";
        private string empresa = "";

        private void frmLoginAdm_FormClosing(object? sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.Cancel)
            {
                Properties.Settings.Default.empresa = cboEmpresa.Text;
                Properties.Settings.Default.username = cboUsuario.Text;
                Properties.Settings.Default.ServidorNome = cboServidor.Text;
                Properties.Settings.Default.Save();
            }
        }

        private void frmLoginAdm_Load(object? sender, EventArgs e)
        {
            myTools.titForm(this, "Login", "");

            // Restores the saved server name. If it matches no item, SelectedIndex is -1 and
            // ServerKey falls back to "prod".
            cboServidor.Text = Properties.Settings.Default.ServidorNome;
            frmMain.servidorIdx = cboServidor.SelectedIndex;
            frmMain.servidorNome = cboServidor.Text;

            // The handler is subscribed only after the restore above, so the initial selection
            // does not trigger LoadHistory; Load calls it once explicitly below.
            cboServidor.SelectedIndexChanged += this.CboServidor_SelectedIndexChanged;
            myTools.setCorFundoForm(this);
            myTools.SetBaseUrl();

            LoadHistory();
        }

        /// <summary>
        /// servidorIdx must be updated before LoadHistory runs, because ServerKey, and so every
        /// history lookup, reads it.
        /// </summary>
        private void CboServidor_SelectedIndexChanged(object? sender, EventArgs e)
        {
            frmMain.servidorIdx = cboServidor.SelectedIndex;
            frmMain.servidorNome = cboServidor.Text;
            myTools.setCorFundoForm(this);
            myTools.SetBaseUrl();
            LoadHistory();
        }

     
        private void btnSair_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Buttons are disabled while the request is awaited, and each failure jumps to Fim to
        /// re-enable them. Unlike the regular dialog, a server must also be chosen, and an
        /// exception's message is shown to the user.
        /// </summary>
        private async void btnEntrar_Click(object sender, EventArgs e)
        {
            btnEntrar.Enabled = false;
            btnSair.Enabled = false;
            string servidor = cboServidor.Text;
            empresa = cboEmpresa.Text;
            usuario = cboUsuario.Text;
            string senha = txtSenha.Text;

            if (servidor.Length == 0)
            {
                MessageBox.Show("Informe o Servidor!!!");
                goto Fim;
            }
            if (empresa.Length == 0)
            {
                MessageBox.Show("Informe o nome da Empresa!!!");
                goto Fim;
            }
            if (usuario.Length == 0)
            {
                MessageBox.Show("Informe o nome do Usuário!!!");
                goto Fim;
            }
            if (senha.Length == 0)
            {
                MessageBox.Show("Informe uma Senha!!!");
                goto Fim;
            }

            try
            {
                // Monta a URL completa
                string url =$"https://{empresa}{frmMain.baseUrl}auth/login";

                string jsonPayload = System.Text.Json.JsonSerializer.Serialize(new mAuth { username = usuario, password = senha });
                // Envia a POST
                string responseBody = await myTools.PostAsync(url, jsonPayload) ;

                // Converte resposta
                mAuthRetorno resposta = JsonSerializer.Deserialize<mAuthRetorno>(responseBody);

                if (resposta != null && resposta.Ok)
                {
                    frmMain.dadosAuth = resposta;
                    myTools.SetBaseUrl();
                    // History and session are stored under ServerKey, so a login made on "dev" is
                    // offered again only when the development server is selected.
                    UserStateStore.RecordSuccessfulLogin(ServerKey, empresa, usuario);
                    UserStateStore.SaveSession(ServerKey, resposta);
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    btnEntrar.Enabled = true;
                    MessageBox.Show("Autenticação inválida!!!");
                    goto Fim;
                }
            }
            catch (Exception ex)
            {
                // Qualquer erro de rede ou parse
                MessageBox.Show("Falha na autenticação:" + Environment.NewLine + ex.Message);
                goto Fim;
            }
Fim:
            btnEntrar.Enabled = true;
            btnSair.Enabled = true;
        }

        private void txtSenha_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter && txtSenha.Text.Length > 0)
            {
                this.btnEntrar.PerformClick();
            }
        }

        /// <summary>
        /// For example, index 1 gives "dev" and index 2 gives "test", while 0, -1 or any other
        /// value gives "prod".
        /// </summary>
        private string ServerKey => frmMain.servidorIdx switch
        {
            1 => "dev",
            2 => "test",
            _ => "prod"
        };

        private void LoadHistory()
        {
            var lastLogin = UserStateStore.GetMostRecentLogin(ServerKey);
            cboEmpresa.Items.Clear();
            cboEmpresa.Items.AddRange(UserStateStore.GetCompanies(ServerKey));
            // The last successful login on this server wins. The saved settings, which hold only
            // one company and one user for all servers, fill in when the store has none.
            cboEmpresa.Text = lastLogin?.Company ?? Properties.Settings.Default.empresa;
            PopulateUsers();
            // Replaces whatever PopulateUsers kept or selected with the remembered user.
            cboUsuario.Text = lastLogin?.Username ?? Properties.Settings.Default.username;
            txtSenha.Clear();

            if (cboEmpresa.Text.Length > 0 && cboUsuario.Text.Length > 0)
            {
                // With company and user already filled in, focus starts in the password box.
                ActiveControl = txtSenha;
            }
        }

        /// <summary>
        /// Any non-blank user text is kept after the list is replaced. Only when the text is blank
        /// is the first listed user selected.
        /// </summary>
        private void PopulateUsers()
        {
            string currentUser = cboUsuario.Text;
            cboUsuario.Items.Clear();
            cboUsuario.Items.AddRange(UserStateStore.GetUsers(ServerKey, cboEmpresa.Text));
            if (!string.IsNullOrWhiteSpace(currentUser))
            {
                cboUsuario.Text = currentUser;
            }
            else if (cboUsuario.Items.Count > 0)
            {
                cboUsuario.SelectedIndex = 0;
            }
        }
    }
}
