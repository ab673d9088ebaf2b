/*
 * Builds single forms and controls directly and checks their named children. Controle searches the
 * child controls recursively and needs exactly one match for each name.
 */
using firmwareFlasher.Class;
using firmwareFlasher.Forms;

namespace firmwareFlasher.Tests
{
    public class TelasTests : TesteBase
    {
        [Fact]
        public void VerWiFi_MostraJsonIndentadoComNomeDoSensor()
        {
            // Written to pastaTeste, the temporary folder used for this run.
            var arquivo = Path.Combine(pastaTeste, "wifi.json");
            File.WriteAllText(arquivo, "{\"ssid\":\"Oficina\",\"senha\":\"12345678\"}");

            using var tela = new frmVerWiFi(arquivo, "Sensor Caldeira 3");

            Assert.Equal("Sensor Caldeira 3", Controle<Label>(tela, "lblSensor").Text);
            // Line endings are normalized first. The expected text starts with a newline and uses
            // two-space JSON indentation.
            Assert.Equal("\n{\n  \"ssid\": \"Oficina\",\n  \"senha\": \"12345678\"\n}",
                Controle<RichTextBox>(tela, "richTextBox1").Text.Replace("\r\n", "\n"));
        }

        [Fact]
        public void Message_OkDevolveVerdadeiro()
        {
            string texto = "";
            // Message shows MyMessageBox modally. Clicking OK inside that loop makes the call
            // return true.
            AoAbrir(f => f is MyMessageBox, f =>
            {
                texto = Controle<Label>(f, "label1").Text;
                Controle<Button>(f, "btnOk").PerformClick();
            });

            bool ok = myTools.Message("Configure o WiFi do sensor.", "https://acme.gtiiot.example/");

            Assert.True(ok);
            Assert.Equal("Configure o WiFi do sensor.", texto);
        }

        [Fact]
        public void MensagemControl_MostraAvisoEFecharEsconde()
        {
            using var form = new Form();
            var aviso = new MensagemControl
            {
                Mensagem = "Nova versão disponível",
                TextoLink = "Ver notas",
                Url = "https://acme.gtiiot.example/notas"
            };
            form.Controls.Add(aviso);
            // Show is required: a control reports Visible true only once its form is shown.
            form.Show();

            Assert.Equal("Nova versão disponível", Controle<Label>(aviso, "lblMensagem").Text);
            Assert.Equal("Ver notas", Controle<LinkLabel>(aviso, "lnkLink").Text);
            Assert.True(aviso.Visible);

            Controle<Button>(aviso, "btnFechar").PerformClick();

            Assert.False(aviso.Visible);
            // Closing only hides the notice; it stays in the form's Controls.
            Assert.Contains(aviso, form.Controls.Cast<Control>());
        }
    }
}
