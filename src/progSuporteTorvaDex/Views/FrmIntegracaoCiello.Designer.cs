namespace progSuporteTorvaDex.Views
{
    partial class FrmIntegracaoCiello
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tx_visor = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tx_envio = new System.Windows.Forms.TextBox();
            this.tx_erro = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tx_visor
            // 
            this.tx_visor.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tx_visor.ForeColor = System.Drawing.Color.MidnightBlue;
            this.tx_visor.Location = new System.Drawing.Point(13, 248);
            this.tx_visor.Multiline = true;
            this.tx_visor.Name = "tx_visor";
            this.tx_visor.ReadOnly = true;
            this.tx_visor.Size = new System.Drawing.Size(386, 93);
            this.tx_visor.TabIndex = 3;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::progSuporteTorvaDex.Properties.Resources.carregando;
            this.pictureBox1.Location = new System.Drawing.Point(1, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(410, 350);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 15000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 529);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Envio_probl";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 447);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Baixa_probl";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 365);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(119, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Guias Pagas (Baixadas)";
            // 
            // tx_envio
            // 
            this.tx_envio.Location = new System.Drawing.Point(1, 545);
            this.tx_envio.Multiline = true;
            this.tx_envio.Name = "tx_envio";
            this.tx_envio.Size = new System.Drawing.Size(410, 54);
            this.tx_envio.TabIndex = 11;
            // 
            // tx_erro
            // 
            this.tx_erro.Location = new System.Drawing.Point(1, 463);
            this.tx_erro.Multiline = true;
            this.tx_erro.Name = "tx_erro";
            this.tx_erro.Size = new System.Drawing.Size(410, 54);
            this.tx_erro.TabIndex = 10;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(1, 381);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(410, 54);
            this.textBox1.TabIndex = 9;
            // 
            // FrmIntegracaoCiello
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 612);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tx_envio);
            this.Controls.Add(this.tx_erro);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.tx_visor);
            this.Controls.Add(this.pictureBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmIntegracaoCiello";
            this.Text = "Integração Ciello";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox tx_visor;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tx_envio;
        private System.Windows.Forms.TextBox tx_erro;
        private System.Windows.Forms.TextBox textBox1;
    }
}
