/*
 * Main window, and the holder of the program's shared static state: folder paths under the local
 * application-data folder, the current auth answer and server choice, and the firmware file names
 * and SPIFFS size and address that myTools.SetFirmware fills in.
 */
using firmwareFlasher.Class;
using firmwareFlasher.Models;

namespace firmwareFlasher
{
    /// <summary>
    /// Janela principal. Os campos estáticos são o estado do programa que myTools e os forms de
    /// login leem e gravam.
    /// </summary>
    public class frmMain : Form
    {
        private static readonly string pathApp = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "firmwareFlasher");

        public static string pathUserData = Path.Combine(pathApp, "UserData");
        /// <summary>
        /// Ends with a separator because callers append file names with +, as in pathFirmware +
        /// "mapa.txt".
        /// </summary>
        public static string pathFirmware = Path.Combine(pathApp, "Firmware") + Path.DirectorySeparatorChar;
        public static string pathSPIFFS = Path.Combine(pathApp, "SPIFFS");

        /// <summary>
        /// Null until a login succeeds; the tests check that it stays null after a failed login.
        /// </summary>
        public static mAuthRetorno? dadosAuth;
        public static string baseUrl = string.Empty;
        public static string appTipo = string.Empty;
        public static string debug = "nao";
        public static string urlDownload = string.Empty;
        public static int servidorIdx;
        public static string servidorNome = "prod";
        public static Color verde = Color.PaleGreen;
        public static Color azul = Color.LightSkyBlue;
        public static string firmwareEnvironment = "prod";

        public static string nomeBinario = string.Empty;
        public static string nomeAppboot = string.Empty;
        public static string nomePartition = string.Empty;
        public static string nomeBootLoader = string.Empty;
        public static string nomeSpiffs = string.Empty;
        public static string fileSizeSPIFFS = string.Empty;
        public static string addresSpiffs = string.Empty;

        /// <summary>
        /// Title and background are set after InitializeComponent, so they replace the designer's
        /// Text.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            myTools.titForm(this, "Principal");
            myTools.setCorFundoForm(this);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // frmMain
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1024, 700);
            Name = "frmMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "frmMain";
            ResumeLayout(false);
        }
    }
}
