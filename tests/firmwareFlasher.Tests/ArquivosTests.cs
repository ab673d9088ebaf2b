/*
 * Checks myTools' file handling: choosing the firmware map and writing buildConfig.json, emptying
 * a folder, the saved company and user lists, and converting a time string to local time. Each
 * test writes into the folders that frmMain points at.
 */
using firmwareFlasher.Class;
using System.Text.Json;

namespace firmwareFlasher.Tests
{
    public class ArquivosTests : TesteBase
    {
        /// <summary>
        /// Writes a map with the property names mFirmwareMapa uses. Only the main binary name
        /// varies, so each test can tell which map was read.
        /// </summary>
        private static void GravarMapa(string nome, string firmware)
        {
            File.WriteAllText(frmMain.pathFirmware + nome, JsonSerializer.Serialize(new
            {
                firmware,
                BoopApp = "boot_app0.bin",
                Partition = "partitions.bin",
                Bootloader = "bootloader.bin",
                spiffs = "spiffs.bin",
                size = "0x160000",
                address = "0x290000"
            }));
        }

        [Fact]
        public void SetFirmware_PrefereMapStruEGravaBuildConfig()
        {
            GravarMapa("mapStru.json", "sensor_v2.bin");
            // Both maps exist and differ only in the binary name, so the expected name shows that
            // mapStru.json won.
            GravarMapa("mapa.txt", "antigo.bin");
            frmMain.firmwareEnvironment = "prod";
            frmMain.debug = "nao";

            myTools.SetFirmware();

            Assert.Equal("sensor_v2.bin", frmMain.nomeBinario);
            Assert.Equal("boot_app0.bin", frmMain.nomeAppboot);
            Assert.Equal("partitions.bin", frmMain.nomePartition);
            Assert.Equal("bootloader.bin", frmMain.nomeBootLoader);
            Assert.Equal("spiffs.bin", frmMain.nomeSpiffs);
            Assert.Equal("0x160000", frmMain.fileSizeSPIFFS);
            Assert.Equal("0x290000", frmMain.addresSpiffs);
            // buildConfig takes app from firmwareEnvironment and debug from frmMain.debug.
            Assert.Equal("{\"app\":\"prod\",\"debug\":\"nao\"}",
                File.ReadAllText(Path.Combine(frmMain.pathSPIFFS, "buildConfig.json")));
        }

        [Fact]
        public void SetFirmware_SemMapStruUsaMapaTxt()
        {
            // Removed so that a mapStru.json left by the previous test cannot win.
            File.Delete(frmMain.pathFirmware + "mapStru.json");
            GravarMapa("mapa.txt", "sensor_v1.bin");
            frmMain.firmwareEnvironment = "dev";
            frmMain.debug = "sim";

            myTools.SetFirmware();

            Assert.Equal("sensor_v1.bin", frmMain.nomeBinario);
            Assert.Equal("{\"app\":\"dev\",\"debug\":\"sim\"}",
                File.ReadAllText(Path.Combine(frmMain.pathSPIFFS, "buildConfig.json")));
        }

        [Fact]
        public void LimparPasta_ApagaConteudoEMantemPasta()
        {
            var pasta = Path.Combine(pastaTeste, "limpar");
            Directory.CreateDirectory(Path.Combine(pasta, "sub", "sub2"));
            File.WriteAllText(Path.Combine(pasta, "a.bin"), "a");
            File.WriteAllText(Path.Combine(pasta, "sub", "sub2", "b.bin"), "b");

            // Files and nested subfolders are removed, and the folder itself stays.
            myTools.LimparPasta(pasta);

            Assert.True(Directory.Exists(pasta));
            Assert.Empty(Directory.GetFileSystemEntries(pasta));
        }

        [Fact]
        public void LimparPasta_PastaInexistenteAvisa()
        {
            string mensagem = "";
            FecharMensagem(t => mensagem = t);

            // A missing folder only raises a message.
            myTools.LimparPasta(Path.Combine(pastaTeste, "nao-existe"));

            Assert.Equal("Pasta não existe.", mensagem);
        }

        [Fact]
        public void ListasSalvas_SemRepetirMaiusculas()
        {
            myTools.SalvarUsuario("Ana");
            myTools.SalvarUsuario("ANA");
            myTools.SalvarUsuario("Bruno");
            myTools.SalvarEmpresa("acme");
            myTools.SalvarEmpresa("Acme");

            // Duplicates are dropped without regard to case, and the first spelling is kept.
            Assert.Equal(["Ana", "Bruno"], myTools.CarregarUsuario());
            Assert.Equal(["acme"], myTools.CarregarEmpresa());
        }

        [Fact]
        public void ConvertHoraLocalStr_UtcParaLocalEFormatoErradoFalha()
        {
            // Built from the same instant with ToLocalTime, so the assertion holds in any time
            // zone.
            var esperado = new DateTimeOffset(2024, 3, 5, 14, 0, 0, TimeSpan.Zero).ToLocalTime().ToString();

            Assert.Equal(esperado, myTools.ConvertHoraLocalStr("05/03/2024 14:00:00 +00:00"));
            // Text in ISO form is rejected with FormatException.
            Assert.Throws<FormatException>(() => myTools.ConvertHoraLocalStr("2024-03-05T14:00:00Z"));
        }
    }
}
