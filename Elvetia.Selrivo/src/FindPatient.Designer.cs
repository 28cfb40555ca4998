using System.ComponentModel;
using System.Windows.Forms;

namespace Elvetia.Selrivo {
    partial class FindPatient {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lblCogn = new System.Windows.Forms.Label();
            this.lblNome = new System.Windows.Forms.Label();
            this.tbCogn = new System.Windows.Forms.TextBox();
            this.tbNome = new System.Windows.Forms.TextBox();
            this.txtCF = new System.Windows.Forms.TextBox();
            this.lblCF = new System.Windows.Forms.Label();
            this.btnSearch = new System.Windows.Forms.Button();
            this.lvPazienti = new System.Windows.Forms.ListView();
            this.columnNome = new System.Windows.Forms.ColumnHeader();
            this.columnCog = new System.Windows.Forms.ColumnHeader();
            this.columnCF = new System.Windows.Forms.ColumnHeader();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblCogn
            // 
            this.lblCogn.AutoSize = true;
            this.lblCogn.Location = new System.Drawing.Point(24, 23);
            this.lblCogn.Name = "lblCogn";
            this.lblCogn.Size = new System.Drawing.Size(52, 13);
            this.lblCogn.TabIndex = 0;
            this.lblCogn.Text = "Cognome";
            // 
            // lblNome
            // 
            this.lblNome.AutoSize = true;
            this.lblNome.Location = new System.Drawing.Point(341, 23);
            this.lblNome.Name = "lblNome";
            this.lblNome.Size = new System.Drawing.Size(35, 13);
            this.lblNome.TabIndex = 1;
            this.lblNome.Text = "Nome";
            // 
            // tbCogn
            // 
            this.tbCogn.Location = new System.Drawing.Point(82, 20);
            this.tbCogn.Name = "tbCogn";
            this.tbCogn.Size = new System.Drawing.Size(219, 20);
            this.tbCogn.TabIndex = 2;
            this.tbCogn.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyDownSurnameHandler);
            // 
            // tbNome
            // 
            this.tbNome.Location = new System.Drawing.Point(382, 20);
            this.tbNome.Name = "tbNome";
            this.tbNome.Size = new System.Drawing.Size(219, 20);
            this.tbNome.TabIndex = 3;
            this.tbNome.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyDownNomeHandler);
            // 
            // txtCF
            // 
            this.txtCF.Location = new System.Drawing.Point(82, 56);
            this.txtCF.MaxLength = 16;
            this.txtCF.Name = "txtCF";
            this.txtCF.Size = new System.Drawing.Size(219, 20);
            this.txtCF.TabIndex = 5;
            this.txtCF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyDownCFHandler);
            // 
            // lblCF
            // 
            this.lblCF.AutoSize = true;
            this.lblCF.Location = new System.Drawing.Point(24, 59);
            this.lblCF.Name = "lblCF";
            this.lblCF.Size = new System.Drawing.Size(49, 13);
            this.lblCF.TabIndex = 4;
            this.lblCF.Text = "Cod. Fiscale";
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(493, 56);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(108, 23);
            this.btnSearch.TabIndex = 9;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // lvPazienti
            // 
            this.lvPazienti.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvPazienti.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnNome,
            this.columnCog,
            this.columnCF});
            this.lvPazienti.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lvPazienti.Font = new System.Drawing.Font(this.Font.FontFamily, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvPazienti.FullRowSelect = true;
            this.lvPazienti.GridLines = true;
            this.lvPazienti.Location = new System.Drawing.Point(0, 94);
            this.lvPazienti.MultiSelect = false;
            this.lvPazienti.Name = "lvPazienti";
            this.lvPazienti.ShowItemToolTips = true;
            this.lvPazienti.Size = new System.Drawing.Size(612, 198);
            this.lvPazienti.TabIndex = 10;
            this.lvPazienti.UseCompatibleStateImageBehavior = false;
            this.lvPazienti.View = System.Windows.Forms.View.Details;
            this.lvPazienti.SelectedIndexChanged += new System.EventHandler(this.lvPazienti_SelectedIndexChanged);
            this.lvPazienti.DoubleClick += new System.EventHandler(this.lvPazienti_DoubleClick);
            // 
            // columnNome
            // 
            this.columnNome.Text = "Nominativo";
            this.columnNome.Width = 210;
            // 
            // columnCog
            // 
            this.columnCog.Text = "Nome";
            this.columnCog.Width = 210;
            // 
            // columnCF
            // 
            this.columnCF.Text = "Codice Fiscale";
            this.columnCF.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnCF.Width = 160;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(382, 56);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(105, 23);
            this.btnClose.TabIndex = 11;
            this.btnClose.Text = "Operine";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FindPatient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(612, 292);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lvPazienti);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.txtCF);
            this.Controls.Add(this.lblCF);
            this.Controls.Add(this.tbNome);
            this.Controls.Add(this.tbCogn);
            this.Controls.Add(this.lblNome);
            this.Controls.Add(this.lblCogn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FindPatient";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ricerca Paziente";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FindPatient_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblCogn;
        private System.Windows.Forms.Label lblNome;
        private System.Windows.Forms.TextBox tbCogn;
        private System.Windows.Forms.TextBox tbNome;
        private System.Windows.Forms.TextBox txtCF;
        private System.Windows.Forms.Label lblCF;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.ListView lvPazienti;
        private System.Windows.Forms.ColumnHeader columnNome;
        private System.Windows.Forms.ColumnHeader columnCog;
        private System.Windows.Forms.ColumnHeader columnCF;
        private Button btnClose;
    }
}
