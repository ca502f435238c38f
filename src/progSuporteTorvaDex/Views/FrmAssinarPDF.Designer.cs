namespace progSuporteTorvaDex.Views
{
    partial class FrmAssinarPDF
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.lblArquivoPdf = new System.Windows.Forms.Label();
            this.txtArquivoPdf = new System.Windows.Forms.TextBox();
            this.btnProcurarPdf = new System.Windows.Forms.Button();
            this.lblCertificado = new System.Windows.Forms.Label();
            this.txtCertificado = new System.Windows.Forms.TextBox();
            this.btnProcurarCertificado = new System.Windows.Forms.Button();
            this.lblSenha = new System.Windows.Forms.Label();
            this.txtSenha = new System.Windows.Forms.TextBox();
            this.btnAssinar = new System.Windows.Forms.Button();
            this.tx_visor = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::progSuporteTorvaDex.Properties.Resources.Sis_Gestao_v6b;
            this.pictureBox1.Location = new System.Drawing.Point(12, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(40, 25);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitulo.Location = new System.Drawing.Point(58, 7);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(100, 20);
            this.lblTitulo.TabIndex = 1;
            this.lblTitulo.Text = "Assinar PDF";
            // 
            // lblArquivoPdf
            // 
            this.lblArquivoPdf.AutoSize = true;
            this.lblArquivoPdf.Location = new System.Drawing.Point(12, 42);
            this.lblArquivoPdf.Name = "lblArquivoPdf";
            this.lblArquivoPdf.Size = new System.Drawing.Size(70, 13);
            this.lblArquivoPdf.TabIndex = 2;
            this.lblArquivoPdf.Text = "Arquivo PDF:";
            // 
            // txtArquivoPdf
            // 
            this.txtArquivoPdf.Location = new System.Drawing.Point(120, 39);
            this.txtArquivoPdf.Name = "txtArquivoPdf";
            this.txtArquivoPdf.Size = new System.Drawing.Size(410, 20);
            this.txtArquivoPdf.TabIndex = 3;
            // 
            // btnProcurarPdf
            // 
            this.btnProcurarPdf.Location = new System.Drawing.Point(536, 37);
            this.btnProcurarPdf.Name = "btnProcurarPdf";
            this.btnProcurarPdf.Size = new System.Drawing.Size(36, 23);
            this.btnProcurarPdf.TabIndex = 4;
            this.btnProcurarPdf.Text = "...";
            this.btnProcurarPdf.Click += new System.EventHandler(this.btnProcurarPdf_Click);
            // 
            // lblCertificado
            // 
            this.lblCertificado.AutoSize = true;
            this.lblCertificado.Location = new System.Drawing.Point(12, 71);
            this.lblCertificado.Name = "lblCertificado";
            this.lblCertificado.Size = new System.Drawing.Size(97, 13);
            this.lblCertificado.TabIndex = 5;
            this.lblCertificado.Text = "Certificado (.pfx):";
            // 
            // txtCertificado
            // 
            this.txtCertificado.Location = new System.Drawing.Point(120, 68);
            this.txtCertificado.Name = "txtCertificado";
            this.txtCertificado.Size = new System.Drawing.Size(410, 20);
            this.txtCertificado.TabIndex = 6;
            // 
            // btnProcurarCertificado
            // 
            this.btnProcurarCertificado.Location = new System.Drawing.Point(536, 66);
            this.btnProcurarCertificado.Name = "btnProcurarCertificado";
            this.btnProcurarCertificado.Size = new System.Drawing.Size(36, 23);
            this.btnProcurarCertificado.TabIndex = 7;
            this.btnProcurarCertificado.Text = "...";
            this.btnProcurarCertificado.Click += new System.EventHandler(this.btnProcurarCertificado_Click);
            // 
            // lblSenha
            // 
            this.lblSenha.AutoSize = true;
            this.lblSenha.Location = new System.Drawing.Point(12, 100);
            this.lblSenha.Name = "lblSenha";
            this.lblSenha.Size = new System.Drawing.Size(41, 13);
            this.lblSenha.TabIndex = 8;
            this.lblSenha.Text = "Senha:";
            // 
            // txtSenha
            // 
            this.txtSenha.Location = new System.Drawing.Point(120, 97);
            this.txtSenha.Name = "txtSenha";
            this.txtSenha.PasswordChar = '*';
            this.txtSenha.Size = new System.Drawing.Size(200, 20);
            this.txtSenha.TabIndex = 9;
            // 
            // btnAssinar
            // 
            this.btnAssinar.Location = new System.Drawing.Point(452, 95);
            this.btnAssinar.Name = "btnAssinar";
            this.btnAssinar.Size = new System.Drawing.Size(120, 23);
            this.btnAssinar.TabIndex = 10;
            this.btnAssinar.Text = "Assinar";
            this.btnAssinar.Click += new System.EventHandler(this.btnAssinar_Click);
            // 
            // tx_visor
            // 
            this.tx_visor.BackColor = System.Drawing.Color.Black;
            this.tx_visor.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tx_visor.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.tx_visor.Location = new System.Drawing.Point(12, 130);
            this.tx_visor.Multiline = true;
            this.tx_visor.Name = "tx_visor";
            this.tx_visor.ReadOnly = true;
            this.tx_visor.Size = new System.Drawing.Size(560, 120);
            this.tx_visor.TabIndex = 11;
            // 
            // FrmAssinarPDF
            // 
            this.AcceptButton = this.btnAssinar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 262);
            this.Controls.Add(this.tx_visor);
            this.Controls.Add(this.btnAssinar);
            this.Controls.Add(this.txtSenha);
            this.Controls.Add(this.lblSenha);
            this.Controls.Add(this.btnProcurarCertificado);
            this.Controls.Add(this.txtCertificado);
            this.Controls.Add(this.lblCertificado);
            this.Controls.Add(this.btnProcurarPdf);
            this.Controls.Add(this.txtArquivoPdf);
            this.Controls.Add(this.lblArquivoPdf);
            this.Controls.Add(this.lblTitulo);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmAssinarPDF";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Assinar PDF (teste)";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.Label lblArquivoPdf;
        private System.Windows.Forms.TextBox txtArquivoPdf;
        private System.Windows.Forms.Button btnProcurarPdf;
        private System.Windows.Forms.Label lblCertificado;
        private System.Windows.Forms.TextBox txtCertificado;
        private System.Windows.Forms.Button btnProcurarCertificado;
        private System.Windows.Forms.Label lblSenha;
        private System.Windows.Forms.TextBox txtSenha;
        private System.Windows.Forms.Button btnAssinar;
        private System.Windows.Forms.TextBox tx_visor;
    }
}
