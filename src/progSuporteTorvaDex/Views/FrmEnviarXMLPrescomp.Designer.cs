namespace progSuporteTorvaDex.Views
{
    partial class FrmEnviarXMLPrescomp
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txt_log;
        private System.Windows.Forms.TextBox txt_log2;
        private System.Windows.Forms.ProgressBar progressBar1;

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
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.txt_log = new System.Windows.Forms.TextBox();
            this.txt_log2 = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(227, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Envio do XML do PrescComp";
            // 
            // txt_log
            // 
            this.txt_log.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.txt_log.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_log.ForeColor = System.Drawing.Color.MidnightBlue;
            this.txt_log.Location = new System.Drawing.Point(12, 40);
            this.txt_log.Name = "txt_log";
            this.txt_log.ReadOnly = true;
            this.txt_log.Size = new System.Drawing.Size(460, 17);
            this.txt_log.TabIndex = 1;
            // 
            // txt_log2
            // 
            this.txt_log2.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.txt_log2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_log2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.txt_log2.Location = new System.Drawing.Point(12, 66);
            this.txt_log2.Name = "txt_log2";
            this.txt_log2.ReadOnly = true;
            this.txt_log2.Size = new System.Drawing.Size(460, 17);
            this.txt_log2.TabIndex = 2;
            this.txt_log2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 92);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(460, 23);
            this.progressBar1.TabIndex = 3;
            this.progressBar1.Visible = false;
            // 
            // FrmEnviarXMLPrescomp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 127);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.txt_log2);
            this.Controls.Add(this.txt_log);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FrmEnviarXMLPrescomp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Envio do XML do PrescComp";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
