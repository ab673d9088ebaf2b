/*
 * Shows a message in a borderless, always-on-top window with an OK button and a link. OK closes it
 * with DialogResult.OK, while the link closes it and hands the stored link to the shell. The
 * target comes from the constructor and stays in a field until clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using firmwareFlasher.Class;
using System.Diagnostics;



namespace firmwareFlasher.Forms
{
    /// <summary>
    /// Message box personalizado
    /// </summary>

    public class MyMessageBox : Form
    {
            private IContainer components;
            private Button btnOk;
            private Label label1;
            private LinkLabel linkSite;
            private string link = "";

            public MyMessageBox(string msg, string link)
            {
                InitializeComponent();
                this.link = link;

                // Configurar como message box flutuante
                this.TopMost = true;               // Sempre por cima das outras telas
                TopLevel = true;                   // Comporta-se como janela flutuante
                ShowIcon = false;                  // Remove o ícone
                MaximizeBox = false;               // Remove botão maximizar
                MinimizeBox = false;               // Remove botão minimizar
                ControlBox = false;               // Remove botão de fechar

                // Both click handlers are attached here rather than in InitializeComponent, so
                // each event gets exactly one subscriber.
                btnOk.Click += btnOk_Click;

            linkSite.LinkClicked += LinkSite_LinkClicked;
            label1.Text = msg;


        }

            private void LinkSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
            {
                // Only a null link skips the launch. The form is closed before the shell is asked
                // to open the link.
                if (link is not null)
                {
                    this.Close();

                    // Abrir a URL no navegador padrão
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = link,
                        UseShellExecute = true
                    });
                }
            }

            private void btnOk_Click(object? sender, EventArgs e)
        {
            // Setting DialogResult lets a ShowDialog caller read OK even though Close follows at
            // once.
            DialogResult = DialogResult.OK;
            this.Close();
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
            btnOk = new Button();
            label1 = new Label();
            linkSite = new LinkLabel();
            SuspendLayout();
            // 
            // btnOk
            // 
            btnOk.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            btnOk.Location = new Point(551, 205);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(94, 45);
            btnOk.TabIndex = 0;
            btnOk.Text = "Ok";
            btnOk.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.Font = new Font("Segoe UI", 10F);
            label1.Location = new Point(40, 99);
            label1.Name = "label1";
            label1.Size = new Size(605, 24);
            label1.TabIndex = 1;
            label1.Text = "Mensagem";
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // linkSite
            // 
            linkSite.AutoSize = true;
            linkSite.Location = new Point(43, 153);
            linkSite.Name = "linkSite";
            linkSite.Size = new Size(129, 20);
            linkSite.TabIndex = 3;
            linkSite.TabStop = true;
            linkSite.Text = "Configurar no Site";
            // 
            // MyMessageBox
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.GradientActiveCaption;
            ClientSize = new Size(685, 271);
            Controls.Add(linkSite);
            Controls.Add(label1);
            Controls.Add(btnOk);
            FormBorderStyle = FormBorderStyle.None;
            Name = "MyMessageBox";
            StartPosition = FormStartPosition.CenterParent;
            Text = "MyMessageBox";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
