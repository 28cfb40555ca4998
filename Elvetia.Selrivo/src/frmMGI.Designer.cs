namespace Elvetia.Selrivo
{
    partial class frmMGI
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMGI));
            this.cboMedicineGruppo = new System.Windows.Forms.ComboBox();
            this.lblMedicinaGruppo = new System.Windows.Forms.Label();
            this.chkNuovoCodiceEsenzione = new System.Windows.Forms.CheckBox();
            this.txtCodiceEsenzione = new System.Windows.Forms.TextBox();
            this.btnSalva = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cboMedicineGruppo
            // 
            this.cboMedicineGruppo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMedicineGruppo.FormattingEnabled = true;
            this.cboMedicineGruppo.Location = new System.Drawing.Point(45, 12);
            this.cboMedicineGruppo.Name = "cboMedicineGruppo";
            this.cboMedicineGruppo.Size = new System.Drawing.Size(538, 21);
            this.cboMedicineGruppo.TabIndex = 0;
            // 
            // lblMedicinaGruppo
            // 
            this.lblMedicinaGruppo.AutoSize = true;
            this.lblMedicinaGruppo.Location = new System.Drawing.Point(12, 15);
            this.lblMedicinaGruppo.Name = "lblMedicinaGruppo";
            this.lblMedicinaGruppo.Size = new System.Drawing.Size(27, 13);
            this.lblMedicinaGruppo.TabIndex = 1;
            this.lblMedicinaGruppo.Text = "MGI";
            // 
            // chkNuovoCodiceEsenzione
            // 
            this.chkNuovoCodiceEsenzione.AutoSize = true;
            this.chkNuovoCodiceEsenzione.Location = new System.Drawing.Point(45, 45);
            this.chkNuovoCodiceEsenzione.Name = "chkNuovoCodiceEsenzione";
            this.chkNuovoCodiceEsenzione.Size = new System.Drawing.Size(221, 17);
            this.chkNuovoCodiceEsenzione.TabIndex = 2;
            this.chkNuovoCodiceEsenzione.Text = "Nuovo codice esenzione";
            this.chkNuovoCodiceEsenzione.UseVisualStyleBackColor = true;
            this.chkNuovoCodiceEsenzione.CheckedChanged += new System.EventHandler(this.chkNuovoCodiceEsenzione_CheckedChanged);
            // 
            // txtCodiceEsenzione
            // 
            this.txtCodiceEsenzione.Enabled = false;
            this.txtCodiceEsenzione.Location = new System.Drawing.Point(282, 43);
            this.txtCodiceEsenzione.Name = "txtCodiceEsenzione";
            this.txtCodiceEsenzione.Size = new System.Drawing.Size(130, 20);
            this.txtCodiceEsenzione.TabIndex = 3;
            // 
            // btnSalva
            // 
            this.btnSalva.Location = new System.Drawing.Point(445, 61);
            this.btnSalva.Name = "btnSalva";
            this.btnSalva.Size = new System.Drawing.Size(138, 23);
            this.btnSalva.TabIndex = 4;
            this.btnSalva.Text = "Salva";
            this.btnSalva.UseVisualStyleBackColor = true;
            this.btnSalva.Click += new System.EventHandler(this.btnSalva_Click);
            // 
            // frmMGI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(595, 87);
            this.Controls.Add(this.btnSalva);
            this.Controls.Add(this.txtCodiceEsenzione);
            this.Controls.Add(this.chkNuovoCodiceEsenzione);
            this.Controls.Add(this.lblMedicinaGruppo);
            this.Controls.Add(this.cboMedicineGruppo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMGI";
            this.Text = "Medicina di Gruppo Integrata";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox cboMedicineGruppo;
        private System.Windows.Forms.Label lblMedicinaGruppo;
        private System.Windows.Forms.CheckBox chkNuovoCodiceEsenzione;
        private System.Windows.Forms.TextBox txtCodiceEsenzione;
        private System.Windows.Forms.Button btnSalva;
    }
}
