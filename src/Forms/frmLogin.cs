/*
 * Shows a login dialog for the production server. The company, user and password are posted as
 * JSON to the company's subdomain, and a successful reply is stored in frmMain.dadosAuth before
 * the dialog returns OK. The company and user lists come from UserStateStore history keyed by
 * frmMain.servidorNome, with the last successful login prefilled and Properties.Settings as the
 * fallback. LoadHistory fills the company list first and PopulateUsers then fills the users for
 * that company. Meanwhile the loadingHistory flag stops the company combo's change event from
 * refilling users part way through. Settings are saved on close unless the dialog was cancelled.
 */
using firmwareFlasher.Class;
using System.Text.Json;
using firmwareFlasher.Models;


namespace firmwareFlasher.Forms
{
    public partial class frmLogin : Form
    {
        /// <summary>
        /// True only while LoadHistory runs. The company SelectedIndexChanged handler checks it, so
        /// setting the company text during the prefill does not start a separate user refill.
        /// </summary>
        private bool loadingHistory;

        public frmLogin()
        {
            InitializeComponent();
            myTools.titForm(this, "Login", "");

            //*** REGISTRAR OS EVENTOS QUE SERÃO UTILIZADOS PARA ESTE FORM
            this.Load += new System.EventHandler(frmLogin_Load);
            this.FormClosing += new FormClosingEventHandler(frmLogin_FormClosing);

            this.Shown += frmLogin_Shown;
            // Choosing another company reloads that company's users and, with preserveCurrent
            // false, selects the first one.
            txtEmpresa.SelectedIndexChanged += delegate
            {
                if (!loadingHistory)
                {
                    PopulateUsers(false);
                }
            };
            txtEmpresa.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            txtEmpresa.AutoCompleteSource = AutoCompleteSource.ListItems;
            txtUsuario.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            txtUsuario.AutoCompleteSource = AutoCompleteSource.ListItems;
            // Index 0 fixes this form to the production server before the base URL is computed.
            frmMain.servidorIdx = 0;
            myTools.SetBaseUrl();
        }

        private void frmLogin_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Persists the typed company and user as fallbacks for the next prefill. The Sair button
        /// sets Cancel, so leaving that way saves nothing.
        /// </summary>
        private void frmLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.Cancel)
            {
                Properties.Settings.Default.empresa = txtEmpresa.Text;
                Properties.Settings.Default.username = txtUsuario.Text;
                Properties.Settings.Default.Save();
            }
        }

        private void frmLogin_Load(object sender, EventArgs e)
        {
            myTools.titForm(this, "Login", "");
            frmMain.servidorIdx = 0;
            // LoadHistory and the records written on success both use this name, so it must be set
            // before LoadHistory runs.
            frmMain.servidorNome = "prod";

            myTools.setCorFundoForm(this);
            LoadHistory();
        }

        private void btnSair_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Both buttons stay disabled while the request is awaited, so a second click or an exit
        /// cannot start another attempt. Every path that does not succeed jumps to Fim to re-enable
        /// them.
        /// </summary>
        private async void btnEntrar_Click(object sender, EventArgs e)
        {
            btnEntrar.Enabled = false;
            btnSair.Enabled = false;
            string empresa = txtEmpresa.Text;
            string usuario = txtUsuario.Text;
            string senha = txtSenha.Text;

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

            // The company text becomes the leading host label in front of frmMain.baseUrl. Any
            // exception from the request or from parsing ends in the same invalid-authentication
            // message as a reply whose Ok is false.
            try
            {
                // Monta a URL completa
                string url = $"https://{empresa}{frmMain.baseUrl}auth/login";

                string jsonPayload = System.Text.Json.JsonSerializer.Serialize(new mAuth { username = usuario, password = senha });

                // Envia a POST
                string responseBody = await myTools.PostAsync(url, jsonPayload);

                // Converte resposta
                mAuthRetorno? resposta = System.Text.Json.JsonSerializer.Deserialize<mAuthRetorno>(responseBody);

                // Only a parsed reply with Ok true counts. Setting DialogResult to OK closes the
                // modal dialog, and the buttons are still re-enabled at Fim afterwards.
                if (resposta != null && resposta.Ok)
                {
                    frmMain.dadosAuth = resposta;
                    myTools.SetBaseUrl();
                    // Recording the login and session lets the next LoadHistory prefill this
                    // company and user.
                    UserStateStore.RecordSuccessfulLogin(frmMain.servidorNome, empresa, usuario);
                    UserStateStore.SaveSession(frmMain.servidorNome, resposta);
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    MessageBox.Show("Autenticação inválida!!!");
                    goto Fim;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Autenticação inválida!!!");
                goto Fim;
            }
            Fim:
            btnEntrar.Enabled = true;
            btnSair.Enabled = true;
        }

        /// <summary>
        /// Enter in the password box submits only when a password has been typed.
        /// </summary>
        private void txtSenha_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter && txtSenha.Text.Length > 0)
            {
                this.btnEntrar.PerformClick();
            }
        }

        private void LoadHistory()
        {
            loadingHistory = true;
            try
            {
                var lastLogin = UserStateStore.GetMostRecentLogin(frmMain.servidorNome);
                // The last successful login takes precedence, and the saved settings are used only
                // when the store has no login for this server.
                var lastCompany = lastLogin?.Company ?? Properties.Settings.Default.empresa;

                txtEmpresa.Items.Clear();
                txtEmpresa.Items.AddRange(UserStateStore.GetCompanies(frmMain.servidorNome));
                txtEmpresa.Text = lastCompany;
                // Fills the users for the prefilled company. The next line then replaces the
                // first-user selection with the remembered username.
                PopulateUsers(false);
                txtUsuario.Text = lastLogin?.Username ?? Properties.Settings.Default.username;
                txtSenha.Clear();

                if (txtEmpresa.Text.Length > 0 && txtUsuario.Text.Length > 0)
                {
                    // With company and user already known, focus starts in the password box.
                    ActiveControl = txtSenha;
                }
            }
            finally
            {
                // Clearing the flag in finally means later company changes still refill users even
                // if the store throws.
                loadingHistory = false;
            }
        }

        /// <summary>
        /// With preserveCurrent true, the typed user text survives the list being replaced. With
        /// false, the text is dropped and the first listed user, if any, is selected.
        /// </summary>
        private void PopulateUsers(bool preserveCurrent)
        {
            string currentUser = preserveCurrent ? txtUsuario.Text : string.Empty;
            txtUsuario.Items.Clear();
            txtUsuario.Items.AddRange(UserStateStore.GetUsers(frmMain.servidorNome, txtEmpresa.Text));

            if (!string.IsNullOrWhiteSpace(currentUser))
            {
                txtUsuario.Text = currentUser;
            }
            else if (txtUsuario.Items.Count > 0)
            {
                txtUsuario.SelectedIndex = 0;
            }
        }
    }
}
