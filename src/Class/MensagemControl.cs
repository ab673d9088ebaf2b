/*
 * Notice panel with a message label, a link label and a close button. Closing only hides the
 * panel, and the link opens Url through the shell when Url is set. Mensagem and TextoLink pass
 * straight through to the labels, while Url lives in its own field.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace firmwareFlasher.Class
{
    public class MensagemControl : UserControl
    {
        private IContainer components;
        private Label lblMensagem;
        private LinkLabel lnkLink;
        private Button btnFechar;

        [Category("Custom")]
        public string Mensagem
        {
            get { return lblMensagem.Text; }
            set { lblMensagem.Text = value; }
        }
        /// <summary>
        /// Returning false keeps the designer from writing this property into the host form's
        /// generated code, so it is set only at run time; the same holds for the two properties
        /// below.
        /// </summary>
        public bool ShouldSerializeMensagem() => false;

        [Category("Custom")]
        public string TextoLink
        {
            get { return lnkLink.Text; }
            set { lnkLink.Text = value; }
        }
        public bool ShouldSerializeTextoLink() => false;

        private string _url = string.Empty;

        [Category("Custom")]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
        public bool ShouldSerializeUrl() => false;

        public MensagemControl()
        {
                 
            InitializeComponent();

            this.BackColor = System.Drawing.Color.LightYellow;
            this.BorderStyle = BorderStyle.FixedSingle;

            // These lines replace the designer's "Ok" caption and default look with a flat,
            // borderless cross.
            btnFechar.Text = "✖";
            btnFechar.FlatStyle = FlatStyle.Flat;
            btnFechar.FlatAppearance.BorderSize = 0;
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            // Hiding keeps the control alive, so setting Visible back to true shows the same
            // notice again.
            this.Visible = false;
        }

        private void lnkLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A null or empty Url makes the click do nothing.
            if (!string.IsNullOrEmpty(Url))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Url,
                    UseShellExecute = true
                });
            }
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
            lblMensagem = new Label();
            lnkLink = new LinkLabel();
            btnFechar = new Button();
            SuspendLayout();
            // 
            // lblMensagem
            // 
            lblMensagem.AutoSize = true;
            lblMensagem.Location = new System.Drawing.Point(68, 75);
            lblMensagem.Name = "lblMensagem";
            lblMensagem.Size = new System.Drawing.Size(50, 20);
            lblMensagem.TabIndex = 0;
            lblMensagem.Text = "label1";
            // 
            // lnkLink
            // 
            lnkLink.AutoSize = true;
            lnkLink.Location = new System.Drawing.Point(68, 109);
            lnkLink.Name = "lnkLink";
            lnkLink.Size = new System.Drawing.Size(76, 20);
            lnkLink.TabIndex = 1;
            lnkLink.TabStop = true;
            lnkLink.Text = "linkLabel1";
            lnkLink.LinkClicked += lnkLink_LinkClicked;
            // 
            // btnFechar
            // 
            btnFechar.Location = new System.Drawing.Point(489, 173);
            btnFechar.Name = "btnFechar";
            btnFechar.Size = new System.Drawing.Size(100, 30);
            btnFechar.TabIndex = 2;
            btnFechar.Text = "Ok";
            btnFechar.UseVisualStyleBackColor = true;
            btnFechar.Click += btnFechar_Click;
            // 
            // MensagemControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnFechar);
            Controls.Add(lnkLink);
            Controls.Add(lblMensagem);
            Name = "MensagemControl";
            Size = new System.Drawing.Size(645, 220);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
