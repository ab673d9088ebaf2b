namespace firmwareFlasher.Forms
{
    partial class frmLogin
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            btnEntrar = new Button();
            btnSair = new Button();
            label1 = new Label();
            txtEmpresa = new ComboBox();
            txtUsuario = new ComboBox();
            label2 = new Label();
            txtSenha = new TextBox();
            label3 = new Label();
            SuspendLayout();
            // 
            // btnEntrar
            // 
            btnEntrar.Font = new Font("Microsoft Sans Serif", 11F);
            btnEntrar.Location = new Point(232, 496);
            btnEntrar.Margin = new Padding(3, 4, 3, 4);
            btnEntrar.Name = "btnEntrar";
            btnEntrar.Size = new Size(86, 48);
            btnEntrar.TabIndex = 0;
            btnEntrar.Text = "Entrar";
            btnEntrar.UseVisualStyleBackColor = true;
            btnEntrar.Click += btnEntrar_Click;
            // 
            // btnSair
            // 
            btnSair.Font = new Font("Microsoft Sans Serif", 11F);
            btnSair.Location = new Point(410, 496);
            btnSair.Margin = new Padding(3, 4, 3, 4);
            btnSair.Name = "btnSair";
            btnSair.Size = new Size(86, 48);
            btnSair.TabIndex = 1;
            btnSair.Text = "Sair";
            btnSair.UseVisualStyleBackColor = true;
            btnSair.Click += btnSair_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 11F);
            label1.Location = new Point(205, 111);
            label1.Name = "label1";
            label1.Size = new Size(205, 24);
            label1.TabIndex = 2;
            label1.Text = "Empresa (Subdomínio)";
            // 
            // txtEmpresa
            // 
            txtEmpresa.Font = new Font("Microsoft Sans Serif", 12F);
            txtEmpresa.FormattingEnabled = true;
            txtEmpresa.Location = new Point(208, 147);
            txtEmpresa.Margin = new Padding(3, 4, 3, 4);
            txtEmpresa.Name = "txtEmpresa";
            txtEmpresa.Size = new Size(314, 30);
            txtEmpresa.TabIndex = 3;
            // 
            // txtUsuario
            // 
            txtUsuario.Font = new Font("Microsoft Sans Serif", 12F);
            txtUsuario.FormattingEnabled = true;
            txtUsuario.Location = new Point(208, 263);
            txtUsuario.Margin = new Padding(3, 4, 3, 4);
            txtUsuario.Name = "txtUsuario";
            txtUsuario.Size = new Size(314, 30);
            txtUsuario.TabIndex = 5;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 11F);
            label2.Location = new Point(205, 227);
            label2.Name = "label2";
            label2.Size = new Size(178, 24);
            label2.TabIndex = 4;
            label2.Text = "Usuário (Username)";
            // 
            // txtSenha
            // 
            txtSenha.Font = new Font("Microsoft Sans Serif", 12F);
            txtSenha.Location = new Point(208, 397);
            txtSenha.Margin = new Padding(3, 4, 3, 4);
            txtSenha.Name = "txtSenha";
            txtSenha.PasswordChar = '*';
            txtSenha.Size = new Size(314, 30);
            txtSenha.TabIndex = 7;
            txtSenha.UseSystemPasswordChar = true;
            txtSenha.KeyPress += txtSenha_KeyPress;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Microsoft Sans Serif", 11F);
            label3.Location = new Point(205, 361);
            label3.Name = "label3";
            label3.Size = new Size(164, 24);
            label3.TabIndex = 6;
            label3.Text = "Senha (Password)";
            // 
            // frmLogin
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Gainsboro;
            ClientSize = new Size(734, 616);
            Controls.Add(txtSenha);
            Controls.Add(label3);
            Controls.Add(txtUsuario);
            Controls.Add(label2);
            Controls.Add(txtEmpresa);
            Controls.Add(label1);
            Controls.Add(btnSair);
            Controls.Add(btnEntrar);
            Name = "frmLogin";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Login";
            ResumeLayout(false);
            PerformLayout();
        }

        private Button btnEntrar;
        private Button btnSair;
        private Label label1;
        private ComboBox txtEmpresa;
        private ComboBox txtUsuario;
        private Label label2;
        private TextBox txtSenha;
        private Label label3;
    }
}
