/*
 * Shows a progress window for a batch of records with a counter label, a bar and a running text
 * log. Each call to progresso moves the bar, rewrites the "Registro: x de y" label and appends one
 * log line. The form keeps no other state and is TopMost, so it stays above other windows during
 * the batch.
 */
using System;
using System.Windows.Forms;

namespace progSuporteTorvaDex.Views
{
    /// <summary>
    /// Progress window of the action 10 batch (the tbEnviaOS rows of one session). Program.cs shows
    /// it with Show() and no message loop, so progresso repaints it itself.
    /// </summary>
    public class FrmEnvioDeOS_iService_Progresso : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblProgresso;
        private System.Windows.Forms.ProgressBar progressProgresso;
        private System.Windows.Forms.TextBox tx_visor;

        public FrmEnvioDeOS_iService_Progresso()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the bar at atual of total and adds texto (already time-stamped by the caller) to
        /// the list shown.
        /// </summary>
        public void progresso(int total, int atual, string texto)
        {
            // Maximum is set before Value so that atual is checked against the new total, and
            // atual below 0 or above total throws ArgumentOutOfRangeException. For example, total
            // 20 and atual 5 show "Registro: 5 de 20" and a quarter-full bar.
            this.progressProgresso.Maximum = total;
            this.progressProgresso.Value = atual;
            this.lblProgresso.Text = "Registro: " + atual.ToString() + " de " + total.ToString();
            // AppendText adds at the end and scrolls there, so the latest line stays visible.
            this.tx_visor.AppendText(texto + "\r\n");
            // Nada mais processa as mensagens desta janela: redesenha aqui
            this.Refresh();
            Application.DoEvents();
        }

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
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblProgresso = new System.Windows.Forms.Label();
            this.progressProgresso = new System.Windows.Forms.ProgressBar();
            this.tx_visor = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::progSuporteTorvaDex.Properties.Resources.carregando;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblProgresso
            // 
            this.lblProgresso.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProgresso.Location = new System.Drawing.Point(88, 12);
            this.lblProgresso.Name = "lblProgresso";
            this.lblProgresso.Size = new System.Drawing.Size(520, 24);
            this.lblProgresso.TabIndex = 1;
            this.lblProgresso.Text = "Envio de Ordens de Serviço";
            // 
            // progressProgresso
            // 
            this.progressProgresso.Location = new System.Drawing.Point(88, 44);
            this.progressProgresso.Name = "progressProgresso";
            this.progressProgresso.Size = new System.Drawing.Size(520, 23);
            this.progressProgresso.TabIndex = 2;
            // 
            // tx_visor
            // 
            this.tx_visor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.tx_visor.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tx_visor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tx_visor.ForeColor = System.Drawing.Color.MidnightBlue;
            this.tx_visor.Location = new System.Drawing.Point(12, 88);
            this.tx_visor.Multiline = true;
            this.tx_visor.Name = "tx_visor";
            this.tx_visor.ReadOnly = true;
            this.tx_visor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tx_visor.Size = new System.Drawing.Size(596, 200);
            this.tx_visor.TabIndex = 3;
            // 
            // FrmEnvioDeOS_iService_Progresso
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 300);
            this.Controls.Add(this.tx_visor);
            this.Controls.Add(this.progressProgresso);
            this.Controls.Add(this.lblProgresso);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FrmEnvioDeOS_iService_Progresso";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = "Envio de Ordens de Serviço";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
