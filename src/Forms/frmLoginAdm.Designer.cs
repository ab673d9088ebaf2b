namespace firmwareFlasher.Forms
{
    partial class frmLoginAdm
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
            txtSenha = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            btnSair = new System.Windows.Forms.Button();
            btnEntrar = new System.Windows.Forms.Button();
            cboEmpresa = new System.Windows.Forms.ComboBox();
            cboServidor = new System.Windows.Forms.ComboBox();
            label4 = new System.Windows.Forms.Label();
            cboUsuario = new System.Windows.Forms.ComboBox();
            SuspendLayout();
            // 
            // txtSenha
            // 
            txtSenha.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            txtSenha.Location = new System.Drawing.Point(212, 437);
            txtSenha.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            txtSenha.Name = "txtSenha";
            txtSenha.PasswordChar = '*';
            txtSenha.Size = new System.Drawing.Size(314, 30);
            txtSenha.TabIndex = 15;
            txtSenha.UseSystemPasswordChar = true;
            txtSenha.KeyPress += txtSenha_KeyPress;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            label3.Location = new System.Drawing.Point(209, 410);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(164, 24);
            label3.TabIndex = 14;
            label3.Text = "Senha (Password)";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            label2.Location = new System.Drawing.Point(209, 292);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(178, 24);
            label2.TabIndex = 12;
            label2.Text = "Usuário (Username)";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            label1.Location = new System.Drawing.Point(209, 173);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(205, 24);
            label1.TabIndex = 10;
            label1.Text = "Empresa (Subdomínio)";
            // 
            // btnSair
            // 
            btnSair.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            btnSair.Location = new System.Drawing.Point(414, 525);
            btnSair.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            btnSair.Name = "btnSair";
            btnSair.Size = new System.Drawing.Size(86, 48);
            btnSair.TabIndex = 9;
            btnSair.Text = "Sair";
            btnSair.UseVisualStyleBackColor = true;
            btnSair.Click += btnSair_Click;
            // 
            // btnEntrar
            // 
            btnEntrar.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            btnEntrar.Location = new System.Drawing.Point(236, 525);
            btnEntrar.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            btnEntrar.Name = "btnEntrar";
            btnEntrar.Size = new System.Drawing.Size(86, 48);
            btnEntrar.TabIndex = 8;
            btnEntrar.Text = "Entrar";
            btnEntrar.UseVisualStyleBackColor = true;
            btnEntrar.Click += btnEntrar_Click;
            // 
            // cboEmpresa
            // 
            cboEmpresa.FormattingEnabled = true;
            cboEmpresa.Location = new System.Drawing.Point(212, 201);
            cboEmpresa.Name = "cboEmpresa";
            cboEmpresa.Size = new System.Drawing.Size(314, 28);
            cboEmpresa.TabIndex = 16;
            // 
            // cboServidor
            // 
            cboServidor.FormattingEnabled = true;
            cboServidor.Items.AddRange(new object[] { "Produção - Laranja", "Desenvolvimento - Verde", "Test - Azul" });
            cboServidor.Location = new System.Drawing.Point(212, 84);
            cboServidor.Name = "cboServidor";
            cboServidor.Size = new System.Drawing.Size(314, 28);
            cboServidor.TabIndex = 17;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            label4.Location = new System.Drawing.Point(209, 57);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(80, 24);
            label4.TabIndex = 18;
            label4.Text = "Servidor";
            // 
            // cboUsuario
            // 
            cboUsuario.FormattingEnabled = true;
            cboUsuario.Location = new System.Drawing.Point(212, 319);
            cboUsuario.Name = "cboUsuario";
            cboUsuario.Size = new System.Drawing.Size(314, 28);
            cboUsuario.TabIndex = 19;
            // 
            // frmLoginAdm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(734, 616);
            Controls.Add(cboUsuario);
            Controls.Add(label4);
            Controls.Add(cboServidor);
            Controls.Add(cboEmpresa);
            Controls.Add(txtSenha);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(btnSair);
            Controls.Add(btnEntrar);
            Name = "frmLoginAdm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "frmLoginAdm";
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.TextBox txtSenha;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSair;
        private System.Windows.Forms.Button btnEntrar;
        private System.Windows.Forms.ComboBox cboEmpresa;
        private System.Windows.Forms.ComboBox cboServidor;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cboUsuario;
    }
}
