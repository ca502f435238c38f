namespace progSuporteTorvaDex.Views
{
    partial class FrmEnvioGradeReaderWeb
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEnvioGradeReaderWeb));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lstMensagem = new System.Windows.Forms.ListBox();
            this.lblversaoapi = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::progSuporteTorvaDex.Properties.Resources.ZenreRia_prog3;
            this.pictureBox1.Location = new System.Drawing.Point(1, 216);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(601, 67);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(1, 273);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(484, 10);
            this.progressBar1.TabIndex = 2;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lstMensagem
            // 
            this.lstMensagem.BackColor = System.Drawing.Color.Black;
            this.lstMensagem.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstMensagem.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.lstMensagem.FormattingEnabled = true;
            this.lstMensagem.ItemHeight = 15;
            this.lstMensagem.Location = new System.Drawing.Point(1, 32);
            this.lstMensagem.Name = "lstMensagem";
            this.lstMensagem.Size = new System.Drawing.Size(601, 184);
            this.lstMensagem.TabIndex = 3;
            // 
            // lblversaoapi
            // 
            this.lblversaoapi.AutoSize = true;
            this.lblversaoapi.Location = new System.Drawing.Point(230, 9);
            this.lblversaoapi.Name = "lblversaoapi";
            this.lblversaoapi.Size = new System.Drawing.Size(60, 13);
            this.lblversaoapi.TabIndex = 4;
            this.lblversaoapi.Text = "Versão API";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "7.0.8 #2305";
            // 
            // FrmEnvioGradeReaderWeb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 286);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblversaoapi);
            this.Controls.Add(this.lstMensagem);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmEnvioGradeReaderWeb";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Envio/Recebimento de Grade de Leitura";
            this.Load += new System.EventHandler(this.FrmEnvioGradeReaderWeb_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Timer timer1;
        public System.Windows.Forms.ListBox lstMensagem;
        private System.Windows.Forms.Label lblversaoapi;
        private System.Windows.Forms.Label label1;
    }
}
