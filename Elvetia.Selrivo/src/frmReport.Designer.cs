namespace Elvetia.Selrivo
{
    public class frmReport : System.Windows.Forms.Form
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public bool adi;
        public bool adp;
        public bool ppip;
        public bool vaccini;
        public bool ricovero;
        public bool domiciliari;
        public bool accessi;
        public frmReport()
        {
            InitializeComponent();

            adi = true;
            adp = true;
            ppip = true;
            vaccini = true;
            ricovero = true;
            domiciliari = true;
            accessi = true;
        }

        void okButton_Click(object sender, System.EventArgs e)
        {
            adi = chk_adi.Checked;
            adp = chk_adp.Checked;
            ppip = chk_ppip.Checked;
            vaccini = chk_vaccini.Checked;
            ricovero = chk_ricovero.Checked;
            domiciliari = chk_domiciliari.Checked;
            accessi = chk_accessi.Checked;
            this.Close();
        }

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chk_accessi = new System.Windows.Forms.CheckBox();
            this.chk_domiciliari = new System.Windows.Forms.CheckBox();
            this.chk_ricovero = new System.Windows.Forms.CheckBox();
            this.chk_vaccini = new System.Windows.Forms.CheckBox();
            this.chk_ppip = new System.Windows.Forms.CheckBox();
            this.chk_adp = new System.Windows.Forms.CheckBox();
            this.chk_adi = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chk_accessi);
            this.groupBox1.Controls.Add(this.chk_domiciliari);
            this.groupBox1.Controls.Add(this.chk_ricovero);
            this.groupBox1.Controls.Add(this.chk_vaccini);
            this.groupBox1.Controls.Add(this.chk_ppip);
            this.groupBox1.Controls.Add(this.chk_adp);
            this.groupBox1.Controls.Add(this.chk_adi);
            this.groupBox1.Location = new System.Drawing.Point(3, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(337, 69);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Seleziona";
            // 
            // chk_accessi
            // 
            this.chk_accessi.AutoSize = true;
            this.chk_accessi.Checked = true;
            this.chk_accessi.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_accessi.Location = new System.Drawing.Point(187, 42);
            this.chk_accessi.Name = "chk_accessi";
            this.chk_accessi.Size = new System.Drawing.Size(63, 17);
            this.chk_accessi.TabIndex = 6;
            this.chk_accessi.Text = "Accessi";
            this.chk_accessi.UseVisualStyleBackColor = true;
            // 
            // chk_domiciliari
            // 
            this.chk_domiciliari.AutoSize = true;
            this.chk_domiciliari.Checked = true;
            this.chk_domiciliari.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_domiciliari.Location = new System.Drawing.Point(90, 42);
            this.chk_domiciliari.Name = "chk_domiciliari";
            this.chk_domiciliari.Size = new System.Drawing.Size(91, 17);
            this.chk_domiciliari.TabIndex = 5;
            this.chk_domiciliari.Text = "Domiciliari(2)";
            this.chk_domiciliari.UseVisualStyleBackColor = true;
            // 
            // chk_ricovero
            // 
            this.chk_ricovero.AutoSize = true;
            this.chk_ricovero.Checked = true;
            this.chk_ricovero.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_ricovero.Location = new System.Drawing.Point(19, 42);
            this.chk_ricovero.Name = "chk_ricovero";
            this.chk_ricovero.Size = new System.Drawing.Size(65, 17);
            this.chk_ricovero.TabIndex = 4;
            this.chk_ricovero.Text = "Ricovero";
            this.chk_ricovero.UseVisualStyleBackColor = true;
            // 
            // chk_vaccini
            // 
            this.chk_vaccini.AutoSize = true;
            this.chk_vaccini.Checked = true;
            this.chk_vaccini.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_vaccini.Location = new System.Drawing.Point(261, 19);
            this.chk_vaccini.Name = "chk_vaccini";
            this.chk_vaccini.Size = new System.Drawing.Size(61, 17);
            this.chk_vaccini.TabIndex = 3;
            this.chk_vaccini.Text = "Vaccini";
            this.chk_vaccini.UseVisualStyleBackColor = true;
            // 
            // chk_ppip
            // 
            this.chk_ppip.AutoSize = true;
            this.chk_ppip.Checked = true;
            this.chk_ppip.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_ppip.Location = new System.Drawing.Point(187, 19);
            this.chk_ppip.Name = "chk_ppip";
            this.chk_ppip.Size = new System.Drawing.Size(50, 17);
            this.chk_ppip.TabIndex = 2;
            this.chk_ppip.Text = "PPIP";
            this.chk_ppip.UseVisualStyleBackColor = true;
            // 
            // chk_adp
            // 
            this.chk_adp.AutoSize = true;
            this.chk_adp.Checked = true;
            this.chk_adp.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_adp.Location = new System.Drawing.Point(90, 19);
            this.chk_adp.Name = "chk_adp";
            this.chk_adp.Size = new System.Drawing.Size(48, 17);
            this.chk_adp.TabIndex = 1;
            this.chk_adp.Text = "ADP";
            this.chk_adp.UseVisualStyleBackColor = true;
            // 
            // chk_adi
            // 
            this.chk_adi.AutoSize = true;
            this.chk_adi.Checked = true;
            this.chk_adi.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chk_adi.Location = new System.Drawing.Point(19, 19);
            this.chk_adi.Name = "chk_adi";
            this.chk_adi.Size = new System.Drawing.Size(44, 17);
            this.chk_adi.TabIndex = 0;
            this.chk_adi.Text = "ADI";
            this.chk_adi.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(3, 78);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(337, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "Stampa";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // frmReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(343, 105);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmReport";
            this.Text = "Report";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chk_accessi;
        private System.Windows.Forms.CheckBox chk_domiciliari;
        private System.Windows.Forms.CheckBox chk_ricovero;
        private System.Windows.Forms.CheckBox chk_vaccini;
        private System.Windows.Forms.CheckBox chk_ppip;
        private System.Windows.Forms.CheckBox chk_adp;
        private System.Windows.Forms.CheckBox chk_adi;
        private System.Windows.Forms.Button okButton;
    }
}
