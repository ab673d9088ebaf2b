/*
 * Reads a saved WiFi settings JSON file, re-serializes it with indentation and shows it in a
 * read-only text box under a label holding the sensor name; the close button just closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;

namespace firmwareFlasher.Forms
{
    public class frmVerWiFi : Form
    {
        private IContainer components;
        private RichTextBox richTextBox1;
        private Button btnFechar;
        private Label lblSensor;

        public frmVerWiFi(string fileWiFiCfg, string sensor_name)
        {
            InitializeComponent();
            Class.myTools.titForm(this, "Ver Wifi", "");

            lblSensor.Text = sensor_name;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(fileWiFiCfg));
            var options = new JsonSerializerOptions { WriteIndented = true };
            string jsonFormatado = JsonSerializer.Serialize(doc.RootElement, options);
            richTextBox1.Clear();
            // The leading newline leaves one blank line above the JSON.
            richTextBox1.AppendText("\n" + jsonFormatado);
            
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            richTextBox1 = new RichTextBox();
            btnFechar = new Button();
            lblSensor = new Label();
            SuspendLayout();
            // 
            // richTextBox1
            // 
            richTextBox1.Location = new Point(31, 43);
            richTextBox1.Name = "richTextBox1";
            richTextBox1.ReadOnly = true;
            richTextBox1.Size = new Size(738, 370);
            richTextBox1.TabIndex = 0;
            richTextBox1.Text = "";
            // 
            // btnFechar
            // 
            btnFechar.Location = new Point(353, 426);
            btnFechar.Name = "btnFechar";
            btnFechar.Size = new Size(94, 29);
            btnFechar.TabIndex = 1;
            btnFechar.Text = "Fechar";
            btnFechar.UseVisualStyleBackColor = true;
            btnFechar.Click += btnFechar_Click;
            // 
            // lblSensor
            // 
            lblSensor.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            lblSensor.ForeColor = Color.DodgerBlue;
            lblSensor.Location = new Point(139, 7);
            lblSensor.Name = "lblSensor";
            lblSensor.Size = new Size(522, 29);
            lblSensor.TabIndex = 15;
            lblSensor.Text = "Empresa";
            lblSensor.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // frmVerWiFi
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 465);
            Controls.Add(lblSensor);
            Controls.Add(btnFechar);
            Controls.Add(richTextBox1);
            Name = "frmVerWiFi";
            StartPosition = FormStartPosition.CenterParent;
            Text = "frmVerWiFi";
            ResumeLayout(false);
        }
    }
}
