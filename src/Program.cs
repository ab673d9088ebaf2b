using firmwareFlasher.Class;
using firmwareFlasher.Forms;

namespace firmwareFlasher
{
    internal static class Program
    {
        /// <summary>
        /// "adm" como argumento abre o login com a escolha do servidor; sem ele, o login de
        /// produção.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Directory.CreateDirectory(frmMain.pathUserData);
            Directory.CreateDirectory(frmMain.pathFirmware);
            Directory.CreateDirectory(frmMain.pathSPIFFS);

            bool adm = args.Length > 0 && args[0] == "adm";
            // Quando a renovação do token falha, o mesmo login é mostrado de novo.
            myTools.ReauthenticateAsync = () => Task.FromResult(Login(adm));

            if (Login(adm))
            {
                Application.Run(new frmMain());
            }
        }

        static bool Login(bool adm)
        {
            using Form login = adm ? new frmLoginAdm() : new frmLogin();
            return login.ShowDialog() == DialogResult.OK;
        }
    }
}
