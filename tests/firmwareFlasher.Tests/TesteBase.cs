using firmwareFlasher;
using firmwareFlasher.Class;
using firmwareFlasher.Forms;
using System.Reflection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace firmwareFlasher.Tests
{
    /// <summary>
    /// Cada execução usa uma pasta temporária no lugar dos dados e das configurações do usuário
    /// (o Mono lê XDG_DATA_HOME a cada chamada; XDG_CONFIG_HOME fica, pois nele está o
    /// certificado confiável da API substituta), e o ícone que titForm carrega é posto ao lado do
    /// host de testes, que roda de dentro do SDK.
    /// </summary>
    public abstract class TesteBase
    {
        protected static readonly string pastaTeste =
            Path.Combine(Path.GetTempPath(), "firmwareFlasher.Tests-" + Guid.NewGuid().ToString("N"));

        static TesteBase()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", pastaTeste);

            var icone = Path.Combine(Application.StartupPath, "Icons", "firmware_flasher_usb.ico");
            if (!File.Exists(icone))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(icone)!);
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Icons", "firmware_flasher_usb.ico"), icone);
            }

            frmMain.pathUserData = Path.Combine(pastaTeste, "UserData");
            frmMain.pathFirmware = Path.Combine(pastaTeste, "Firmware") + Path.DirectorySeparatorChar;
            frmMain.pathSPIFFS = Path.Combine(pastaTeste, "SPIFFS");
            Directory.CreateDirectory(frmMain.pathUserData);
            Directory.CreateDirectory(frmMain.pathFirmware);
            Directory.CreateDirectory(frmMain.pathSPIFFS);
        }

        protected TesteBase()
        {
            frmMain.dadosAuth = null;
            frmMain.servidorIdx = 0;
            myTools.ReauthenticateAsync = null;
        }

        /// <summary>
        /// Roda acao no primeiro form visível que satisfaz alvo assim que ele abrir, dentro do laço
        /// modal que o mostrou. Se nenhum aparecer em 15 s, fecha os forms abertos, do último para
        /// o primeiro, para que o teste falhe em vez de travar.
        /// </summary>
        protected static void AoAbrir(Func<Form, bool> alvo, Action<Form> acao)
        {
            var limite = DateTime.Now.AddSeconds(15);
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                var abertos = Application.OpenForms.Cast<Form>().ToList();
                var form = abertos.FirstOrDefault(f => f.Visible && alvo(f));
                if (form is not null)
                {
                    timer.Dispose();
                    acao(form);
                }
                else if (DateTime.Now > limite)
                {
                    abertos.LastOrDefault()?.Close();
                    if (abertos.Count <= 1)
                    {
                        timer.Dispose();
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Fecha a próxima MessageBox e passa o texto dela a texto.
        /// </summary>
        protected static void FecharMensagem(Action<string> texto)
        {
            AoAbrir(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                texto((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(f));
                f.Close();
            });
        }

        protected static T Controle<T>(Control pai, string nome) where T : Control
        {
            return (T)pai.Controls.Find(nome, true).Single();
        }

        protected static void Esperar(Func<bool> condicao)
        {
            var limite = DateTime.Now.AddSeconds(30);
            while (!condicao() && DateTime.Now < limite)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Roda a tarefa com o contexto de sincronização das telas e processa as mensagens até ela
        /// terminar, como o laço de mensagens do programa faria.
        /// </summary>
        protected static T Aguardar<T>(Func<Task<T>> acao)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var tarefa = acao();
            Esperar(() => tarefa.IsCompleted);
            return tarefa.GetAwaiter().GetResult();
        }

        protected static void Preencher(Form login, string empresa, string usuario, string senha)
        {
            var combos = login.Controls.OfType<ComboBox>().Where(c => c.Name != "cboServidor").OrderBy(c => c.Top).ToArray();
            combos[0].Text = empresa;
            combos[1].Text = usuario;
            Controle<TextBox>(login, "txtSenha").Text = senha;
        }

        /// <summary>
        /// Clica em Entrar num form de login aberto e espera a resposta: OK, ou os botões de volta.
        /// </summary>
        protected static DialogResult Entrar(Form login)
        {
            var entrar = Controle<Button>(login, "btnEntrar");
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            entrar.PerformClick();
            Esperar(() => login.DialogResult == DialogResult.OK || entrar.Enabled);
            return login.DialogResult;
        }

        /// <summary>
        /// Entra pelo frmLogin com um usuário do arquivo de dados da API substituta.
        /// </summary>
        protected static void EntrarComoTecnico()
        {
            using var login = new frmLogin();
            login.Show();
            Preencher(login, "acme", "tecnico", "senha123");
            Assert.Equal(DialogResult.OK, Entrar(login));
        }

        /// <summary>
        /// Program.Main, como o executável o chama.
        /// </summary>
        protected static void RodarPrograma(params string[] args)
        {
            typeof(frmMain).Assembly.GetType("firmwareFlasher.Program")!
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, [args]);
        }
    }
}
