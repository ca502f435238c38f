namespace progSuporteTorvaDex.Views
{
    partial class FrmBuscaDados_WebAPi_Inovacao
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmBuscaDados_WebAPi_Inovacao));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tx_visor = new System.Windows.Forms.TextBox();
            this.timer_finaliza = new System.Windows.Forms.Timer(this.components);
            this.progressProgresso = new System.Windows.Forms.ProgressBar();
            this.lblProgresso = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Image = global::progSuporteTorvaDex.Properties.Resources.carregando;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(411, 416);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick_1);
            // 
            // tx_visor
            // 
            this.tx_visor.BackColor = System.Drawing.Color.Black;
            this.tx_visor.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tx_visor.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.tx_visor.Location = new System.Drawing.Point(12, 241);
            this.tx_visor.Multiline = true;
            this.tx_visor.Name = "tx_visor";
            this.tx_visor.ReadOnly = true;
            this.tx_visor.Size = new System.Drawing.Size(386, 134);
            this.tx_visor.TabIndex = 1;
            // 
            // timer_finaliza
            // 
            this.timer_finaliza.Interval = 45000;
            this.timer_finaliza.Tick += new System.EventHandler(this.timer_finaliza_Tick);
            // 
            // progressProgresso
            // 
            this.progressProgresso.Location = new System.Drawing.Point(12, 394);
            this.progressProgresso.Name = "progressProgresso";
            this.progressProgresso.Size = new System.Drawing.Size(386, 13);
            this.progressProgresso.TabIndex = 2;
            this.progressProgresso.Visible = false;
            // 
            // lblProgresso
            // 
            this.lblProgresso.AutoSize = true;
            this.lblProgresso.Location = new System.Drawing.Point(9, 378);
            this.lblProgresso.Name = "lblProgresso";
            this.lblProgresso.Size = new System.Drawing.Size(103, 13);
            this.lblProgresso.TabIndex = 3;
            this.lblProgresso.Text = "Status de Execução";
            // 
            // FrmBuscaDados_WebAPi_Inovacao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 416);
            this.Controls.Add(this.lblProgresso);
            this.Controls.Add(this.progressProgresso);
            this.Controls.Add(this.tx_visor);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmBuscaDados_WebAPi_Inovacao";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscando Dados Online ... [ 7.0.1 #2005 ]";
            this.Load += new System.EventHandler(this.FrmBuscaDados_WebAPi_Inovacao_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer timer1;
        protected System.Windows.Forms.TextBox tx_visor;
        private System.Windows.Forms.Timer timer_finaliza;
        private System.Windows.Forms.ProgressBar progressProgresso;
        private System.Windows.Forms.Label lblProgresso;
    }
}
