namespace Elvetia.Selrivo
{
    public partial class frmFlussi : System.Windows.Forms.Form
    {
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFlussi));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.TBP0 = new System.Windows.Forms.TabPage();
            this.TBP1 = new System.Windows.Forms.TabPage();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlGrid = new System.Windows.Forms.Panel();
            this.mainSplitter = new System.Windows.Forms.SplitContainer();
            this.patientsGrid = new System.Windows.Forms.DataGridView();
            this.observationsGrid = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelFiltri = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.noFilterRadio = new System.Windows.Forms.RadioButton();
            this.radioSearchByCode = new System.Windows.Forms.RadioButton();
            this.allPatientsRadio = new System.Windows.Forms.RadioButton();
            this.filterTextBox = new System.Windows.Forms.TextBox();
            this.filterCaptionLabel = new System.Windows.Forms.Label();
            this.filterLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.monthPicker = new System.Windows.Forms.DateTimePicker();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mgiLink = new System.Windows.Forms.LinkLabel();
            this.label8 = new System.Windows.Forms.Label();
            this.practitionerLink = new System.Windows.Forms.LinkLabel();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.lblAppart = new System.Windows.Forms.Label();
            this.lblReparto = new System.Windows.Forms.Label();
            this.btnConferma = new System.Windows.Forms.Button();
            this.confirmCheck = new System.Windows.Forms.CheckBox();
            this.controlsPanel = new System.Windows.Forms.Panel();
            this.filterLabel2 = new System.Windows.Forms.Label();
            this.btnStampa = new System.Windows.Forms.Button();
            this.actionButton = new System.Windows.Forms.Button();
            this.statusStripTemplate = new System.Windows.Forms.StatusStrip();
            this.btnMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.selFlussoCorrente = new System.Windows.Forms.ToolStripMenuItem();
            this.segnaPazienteComeDaCancellare = new System.Windows.Forms.ToolStripMenuItem();
            this.EliminaFlussoCorrente = new System.Windows.Forms.ToolStripMenuItem();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._lblStato = new System.Windows.Forms.ToolStripStatusLabel();
            this._CuritextLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusIcons = new System.Windows.Forms.ImageList(this.components);
            this.rowContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.sceltaFlussi = new System.Windows.Forms.ToolStripMenuItem();
            this.progressGroup = new System.Windows.Forms.GroupBox();
            this.labelAvanzamento = new System.Windows.Forms.Label();
            this.Annulla = new System.Windows.Forms.LinkLabel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.tabControl.SuspendLayout();
            this.pnlGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitter)).BeginInit();
            this.mainSplitter.Panel1.SuspendLayout();
            this.mainSplitter.Panel2.SuspendLayout();
            this.mainSplitter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.patientsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.observationsGrid)).BeginInit();
            this.panelFiltri.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.controlsPanel.SuspendLayout();
            this.statusStripTemplate.SuspendLayout();
            this.rowContextMenu.SuspendLayout();
            this.progressGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.TBP0);
            this.tabControl.Controls.Add(this.TBP1);
            this.tabControl.Location = new System.Drawing.Point(3, 6);
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabFlussi";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(951, 27);
            this.tabControl.TabIndex = 1;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.OnTabSelectedIndexChanged);
            this.tabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.ConfirmTabChange);
            this.tabControl.TabIndexChanged += new System.EventHandler(this.OnTabIndexChanged);
            // 
            // TBP0
            // 
            this.TBP0.Location = new System.Drawing.Point(4, 22);
            this.TBP0.Name = "TBP0";
            this.TBP0.Padding = new System.Windows.Forms.Padding(3);
            this.TBP0.Size = new System.Drawing.Size(943, 1);
            this.TBP0.TabIndex = 8;
            this.TBP0.Text = "Tutti i flussi";
            this.TBP0.UseVisualStyleBackColor = true;
            // 
            // TBP1
            // 
            this.TBP1.Location = new System.Drawing.Point(4, 22);
            this.TBP1.Name = "TBP1";
            this.TBP1.Padding = new System.Windows.Forms.Padding(3);
            this.TBP1.Size = new System.Drawing.Size(943, 1);
            this.TBP1.TabIndex = 9;
            this.TBP1.Text = "Rettifiche";
            this.TBP1.UseVisualStyleBackColor = true;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.DataPropertyName = "Selezionati";
            this.dataGridViewCheckBoxColumn1.Frozen = true;
            this.dataGridViewCheckBoxColumn1.HeaderText = "";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.ReadOnly = true;
            this.dataGridViewCheckBoxColumn1.Width = 50;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "NumeroFlusso";
            this.dataGridViewTextBoxColumn1.Frozen = true;
            this.dataGridViewTextBoxColumn1.HeaderText = "Numero Flusso";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 200;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "Id";
            this.dataGridViewTextBoxColumn2.Frozen = true;
            this.dataGridViewTextBoxColumn2.HeaderText = "Id";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 180;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "AnnoMese";
            this.dataGridViewTextBoxColumn3.Frozen = true;
            this.dataGridViewTextBoxColumn3.HeaderText = "Mese/Anno";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Width = 120;
            // 
            // pnlGrid
            // 
            this.pnlGrid.Controls.Add(this.mainSplitter);
            this.pnlGrid.Controls.Add(this.tabControl);
            this.pnlGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGrid.Location = new System.Drawing.Point(0, 84);
            this.pnlGrid.Name = "pnlGrid";
            this.pnlGrid.Size = new System.Drawing.Size(957, 485);
            this.pnlGrid.TabIndex = 8;
            // 
            // mainSplitter
            // 
            this.mainSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainSplitter.Location = new System.Drawing.Point(3, 32);
            this.mainSplitter.Name = "splitContainerOdT";
            this.mainSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // mainSplitter.Panel1
            // 
            this.mainSplitter.Panel1.Controls.Add(this.patientsGrid);
            // 
            // mainSplitter.Panel2
            // 
            this.mainSplitter.Panel2.Controls.Add(this.observationsGrid);
            this.mainSplitter.Size = new System.Drawing.Size(951, 450);
            this.mainSplitter.SplitterDistance = 208;
            this.mainSplitter.TabIndex = 14;
            // 
            // patientsGrid
            // 
            this.patientsGrid.AllowUserToAddRows = false;
            this.patientsGrid.AllowUserToDeleteRows = false;
            this.patientsGrid.AllowUserToOrderColumns = true;
            this.patientsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.patientsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.patientsGrid.Location = new System.Drawing.Point(0, 0);
            this.patientsGrid.Name = "dgvPazienti";
            this.patientsGrid.RowHeadersVisible = false;
            this.patientsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.patientsGrid.Size = new System.Drawing.Size(951, 208);
            this.patientsGrid.TabIndex = 12;
            this.patientsGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnCellClick);
            this.patientsGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.ColorFlaggedCells);
            this.patientsGrid.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.SortGridByHeader);
            this.patientsGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.SuppressDataError);
            this.patientsGrid.RowContextMenuStripNeeded += new System.Windows.Forms.DataGridViewRowContextMenuStripNeededEventHandler(this.AssignRowContextMenu);
            this.patientsGrid.SelectionChanged += new System.EventHandler(this.LoadSelectedPatientPlan);
            // 
            // observationsGrid
            // 
            this.observationsGrid.AllowUserToAddRows = false;
            this.observationsGrid.AllowUserToDeleteRows = false;
            this.observationsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.observationsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.observationsGrid.Location = new System.Drawing.Point(0, 0);
            this.observationsGrid.Name = "dgvFlussi";
            this.observationsGrid.RowHeadersVisible = false;
            this.observationsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.observationsGrid.Size = new System.Drawing.Size(951, 238);
            this.observationsGrid.TabIndex = 13;
            this.observationsGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnObservationCellClick);
            this.observationsGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.OnObservationCellFormatting);
            this.observationsGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.OnGridDataError);
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.DataPropertyName = "Data";
            this.dataGridViewTextBoxColumn4.Frozen = true;
            this.dataGridViewTextBoxColumn4.HeaderText = "Data invio";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            this.dataGridViewTextBoxColumn4.Width = 150;
            // 
            // panelFiltri
            // 
            this.panelFiltri.Controls.Add(this.groupBox3);
            this.panelFiltri.Controls.Add(this.groupBox1);
            this.panelFiltri.Controls.Add(this.btnConferma);
            this.panelFiltri.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFiltri.Location = new System.Drawing.Point(0, 0);
            this.panelFiltri.Name = "panelFiltri";
            this.panelFiltri.Size = new System.Drawing.Size(957, 84);
            this.panelFiltri.TabIndex = 7;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.noFilterRadio);
            this.groupBox3.Controls.Add(this.radioSearchByCode);
            this.groupBox3.Controls.Add(this.allPatientsRadio);
            this.groupBox3.Controls.Add(this.filterTextBox);
            this.groupBox3.Controls.Add(this.filterCaptionLabel);
            this.groupBox3.Controls.Add(this.filterLabel);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.monthPicker);
            this.groupBox3.Location = new System.Drawing.Point(477, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(373, 75);
            this.groupBox3.TabIndex = 24;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Ricerca personalizzata";
            // 
            // noFilterRadio
            // 
            this.noFilterRadio.AutoSize = true;
            this.noFilterRadio.Location = new System.Drawing.Point(227, 14);
            this.noFilterRadio.Name = "radioFilterDate1";
            this.noFilterRadio.Size = new System.Drawing.Size(76, 17);
            this.noFilterRadio.TabIndex = 27;
            this.noFilterRadio.Text = "Data Rettifica";
            this.noFilterRadio.UseVisualStyleBackColor = true;
            this.noFilterRadio.Visible = false;
            this.noFilterRadio.CheckedChanged += new System.EventHandler(this.OnNoFilterChecked);
            // 
            // radioSearchByCode
            // 
            this.radioSearchByCode.AutoSize = true;
            this.radioSearchByCode.Location = new System.Drawing.Point(120, 14);
            this.radioSearchByCode.Name = "radioFilterDate";
            this.radioSearchByCode.Size = new System.Drawing.Size(101, 17);
            this.radioSearchByCode.TabIndex = 26;
            this.radioSearchByCode.Text = "Data Ricovero";
            this.radioSearchByCode.UseVisualStyleBackColor = true;
            this.radioSearchByCode.CheckedChanged += new System.EventHandler(this.SelectPatient);
            // 
            // allPatientsRadio
            // 
            this.allPatientsRadio.AutoSize = true;
            this.allPatientsRadio.Checked = true;
            this.allPatientsRadio.Location = new System.Drawing.Point(68, 14);
            this.allPatientsRadio.Name = "radioFilterDateInOut";
            this.allPatientsRadio.Size = new System.Drawing.Size(46, 17);
            this.allPatientsRadio.TabIndex = 25;
            this.allPatientsRadio.TabStop = true;
            this.allPatientsRadio.Text = "Dal";
            this.allPatientsRadio.UseVisualStyleBackColor = true;
            this.allPatientsRadio.CheckedChanged += new System.EventHandler(this.OnAllPatientsChecked);
            // 
            // filterTextBox
            // 
            this.filterTextBox.Location = new System.Drawing.Point(208, 37);
            this.filterTextBox.Name = "txtnosologico";
            this.filterTextBox.Size = new System.Drawing.Size(95, 20);
            this.filterTextBox.TabIndex = 24;
            this.filterTextBox.Visible = false;
            this.filterTextBox.TextChanged += new System.EventHandler(this.OnIdTextChanged);
            // 
            // filterCaptionLabel
            // 
            this.filterCaptionLabel.AutoSize = true;
            this.filterCaptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.filterCaptionLabel.Location = new System.Drawing.Point(182, 41);
            this.filterCaptionLabel.Name = "lblNosologico";
            this.filterCaptionLabel.Size = new System.Drawing.Size(20, 13);
            this.filterCaptionLabel.TabIndex = 23;
            this.filterCaptionLabel.Text = "Al";
            this.filterCaptionLabel.Visible = false;
            // 
            // filterLabel
            // 
            this.filterLabel.AutoSize = true;
            this.filterLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.filterLabel.Location = new System.Drawing.Point(6, 16);
            this.filterLabel.Name = "label5";
            this.filterLabel.Size = new System.Drawing.Size(56, 13);
            this.filterLabel.TabIndex = 20;
            this.filterLabel.Text = "Mostra:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(6, 41);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(37, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Data:";
            // 
            // monthPicker
            // 
            this.monthPicker.CustomFormat = "dd/MM/yyyy";
            this.monthPicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.monthPicker.Location = new System.Drawing.Point(66, 38);
            this.monthPicker.Name = "dtpDal";
            this.monthPicker.ShowUpDown = true;
            this.monthPicker.Size = new System.Drawing.Size(100, 20);
            this.monthPicker.TabIndex = 0;
            this.monthPicker.ValueChanged += new System.EventHandler(this.DisableActionButton);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.mgiLink);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.practitionerLink);
            this.groupBox1.Controls.Add(this.linkLabel2);
            this.groupBox1.Controls.Add(this.lblAppart);
            this.groupBox1.Controls.Add(this.lblReparto);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(468, 75);
            this.groupBox1.TabIndex = 23;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Filtro Predefinito";
            // 
            // mgiLink
            // 
            this.mgiLink.Location = new System.Drawing.Point(63, 53);
            this.mgiLink.Name = "linkLabel1";
            this.mgiLink.Size = new System.Drawing.Size(399, 15);
            this.mgiLink.TabIndex = 23;
            this.mgiLink.TabStop = true;
            this.mgiLink.Text = "...";
            this.mgiLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelMGI_LinkClicked);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(9, 53);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(30, 13);
            this.label8.TabIndex = 22;
            this.label8.Text = "Profilo:";
            // 
            // practitionerLink
            // 
            this.practitionerLink.AutoSize = true;
            this.practitionerLink.Location = new System.Drawing.Point(63, 16);
            this.practitionerLink.Name = "cmbReparto";
            this.practitionerLink.Size = new System.Drawing.Size(42, 13);
            this.practitionerLink.TabIndex = 21;
            this.practitionerLink.TabStop = true;
            this.practitionerLink.Text = "Reparto";
            this.practitionerLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnPractitionerLinkClicked);
            // 
            // linkLabel2
            // 
            this.linkLabel2.AutoSize = true;
            this.linkLabel2.Location = new System.Drawing.Point(63, 34);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(89, 13);
            this.linkLabel2.TabIndex = 20;
            this.linkLabel2.TabStop = true;
            this.linkLabel2.Text = "Altro complesso";
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ShowPdsSelectionToolTip);
            // 
            // lblAppart
            // 
            this.lblAppart.AutoSize = true;
            this.lblAppart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppart.Location = new System.Drawing.Point(9, 16);
            this.lblAppart.Name = "lblAppart";
            this.lblAppart.Size = new System.Drawing.Size(48, 13);
            this.lblAppart.TabIndex = 19;
            this.lblAppart.Text = "Struttura";
            // 
            // lblReparto
            // 
            this.lblReparto.AutoSize = true;
            this.lblReparto.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReparto.Location = new System.Drawing.Point(9, 34);
            this.lblReparto.Name = "lblReparto";
            this.lblReparto.Size = new System.Drawing.Size(55, 13);
            this.lblReparto.TabIndex = 18;
            this.lblReparto.Text = "Complesso";
            // 
            // btnConferma
            // 
            this.btnConferma.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConferma.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnConferma.Image = global::FlussiAcnSelrivo.Properties.Resources.gear_view;
            this.btnConferma.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConferma.Location = new System.Drawing.Point(856, 9);
            this.btnConferma.Name = "btnConferma";
            this.btnConferma.Size = new System.Drawing.Size(94, 69);
            this.btnConferma.TabIndex = 4;
            this.btnConferma.Text = "Ricerca";
            this.btnConferma.UseVisualStyleBackColor = true;
            this.btnConferma.Click += new System.EventHandler(this.btnConferma_Click);
            // 
            // confirmCheck
            // 
            this.confirmCheck.AutoSize = true;
            this.confirmCheck.Location = new System.Drawing.Point(12, 16);
            this.confirmCheck.Name = "chkLimit";
            this.confirmCheck.Size = new System.Drawing.Size(211, 17);
            this.confirmCheck.TabIndex = 25;
            this.confirmCheck.Text = "Mostra solo il numero massimo di record";
            this.confirmCheck.UseVisualStyleBackColor = true;
            this.confirmCheck.Visible = false;
            this.confirmCheck.CheckedChanged += new System.EventHandler(this.OnFilterCheckedChanged);
            // 
            // controlsPanel
            // 
            this.controlsPanel.Controls.Add(this.confirmCheck);
            this.controlsPanel.Controls.Add(this.filterLabel2);
            this.controlsPanel.Controls.Add(this.btnStampa);
            this.controlsPanel.Controls.Add(this.actionButton);
            this.controlsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.controlsPanel.Location = new System.Drawing.Point(0, 569);
            this.controlsPanel.Name = "panelInferiore";
            this.controlsPanel.Size = new System.Drawing.Size(957, 45);
            this.controlsPanel.TabIndex = 6;
            // 
            // filterLabel2
            // 
            this.filterLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.filterLabel2.AutoSize = true;
            this.filterLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.filterLabel2.Location = new System.Drawing.Point(385, 17);
            this.filterLabel2.Name = "labelDown";
            this.filterLabel2.Size = new System.Drawing.Size(360, 13);
            this.filterLabel2.TabIndex = 20;
            this.filterLabel2.Text = "L\'operazione potrebbe richiedere alcuni minuti, non chiudere il programma.";
            this.filterLabel2.Visible = false;
            // 
            // btnStampa
            // 
            this.btnStampa.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStampa.Enabled = true;
            this.btnStampa.Image = global::FlussiAcnSelrivo.Properties.Resources.printer3;
            this.btnStampa.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnStampa.Location = new System.Drawing.Point(765, 6);
            this.btnStampa.Name = "btnStampa";
            this.btnStampa.Size = new System.Drawing.Size(85, 29);
            this.btnStampa.TabIndex = 1;
            this.btnStampa.Text = "Esporta";
            this.btnStampa.UseVisualStyleBackColor = true;
            this.btnStampa.Click += new System.EventHandler(this.btnExportList_Click);
            // 
            // actionButton
            // 
            this.actionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.actionButton.Enabled = false;
            this.actionButton.Image = global::FlussiAcnSelrivo.Properties.Resources.document_out;
            this.actionButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.actionButton.Location = new System.Drawing.Point(866, 6);
            this.actionButton.Name = "btnInvio";
            this.actionButton.Size = new System.Drawing.Size(84, 29);
            this.actionButton.TabIndex = 0;
            this.actionButton.Text = "Invia";
            this.actionButton.UseVisualStyleBackColor = true;
            this.actionButton.Click += new System.EventHandler(this.btnInvio_Click);
            // 
            // statusStripTemplate
            // 
            this.statusStripTemplate.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnMenu,
            this.statusLabel,
            this._lblStato,
            this._CuritextLabel});
            this.statusStripTemplate.Location = new System.Drawing.Point(0, 614);
            this.statusStripTemplate.Name = "statusStripTemplate";
            this.statusStripTemplate.Size = new System.Drawing.Size(957, 22);
            this.statusStripTemplate.TabIndex = 5;
            this.statusStripTemplate.Text = "ProtocolloStatusStrip";
            // 
            // btnMenu
            // 
            this.btnMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selFlussoCorrente,
            this.segnaPazienteComeDaCancellare,
            this.EliminaFlussoCorrente});
            this.btnMenu.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu.Image")));
            this.btnMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.Size = new System.Drawing.Size(29, 20);
            this.btnMenu.Text = "Menu";
            this.btnMenu.Click += new System.EventHandler(this.OnMenuButtonClick);
            // 
            // selFlussoCorrente
            // 
            this.selFlussoCorrente.Name = "selFlussoCorrente";
            this.selFlussoCorrente.Size = new System.Drawing.Size(257, 22);
            this.selFlussoCorrente.Text = "Seleziona il flusso corrente";
            this.selFlussoCorrente.Click += new System.EventHandler(this.selFlussoCorrente_Click);
            // 
            // segnaPazienteComeDaCancellare
            // 
            this.segnaPazienteComeDaCancellare.Name = "segnaPazienteComeDaCancellare";
            this.segnaPazienteComeDaCancellare.Size = new System.Drawing.Size(257, 22);
            this.segnaPazienteComeDaCancellare.Text = "Segna i paziente come da eliminare";
            this.segnaPazienteComeDaCancellare.Click += new System.EventHandler(this.OnForceResendChecked);
            // 
            // EliminaFlussoCorrente
            // 
            this.EliminaFlussoCorrente.Name = "EliminaFlussoCorrente";
            this.EliminaFlussoCorrente.Size = new System.Drawing.Size(257, 22);
            this.EliminaFlussoCorrente.Text = "Elimina il flusso corrente";
            this.EliminaFlussoCorrente.Click += new System.EventHandler(this.OnUncheckResendAll);
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "_lblCntrlR";
            this.statusLabel.Size = new System.Drawing.Size(83, 17);
            this.statusLabel.Text = "Ctrl+R Aggiorna";
            // 
            // _lblStato
            // 
            this._lblStato.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this._lblStato.Name = "_lblStato";
            this._lblStato.Size = new System.Drawing.Size(94, 17);
            this._lblStato.Text = "Stato Corrente";
            // 
            // _CuritextLabel
            // 
            this._CuritextLabel.Name = "_CuritextLabel";
            this._CuritextLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // statusIcons
            // 
            this.statusIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.statusIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.statusIcons.Images.SetKeyName(0, "folderClosed.bmp");
            this.statusIcons.Images.SetKeyName(1, "folderOpen.bmp");
            this.statusIcons.Images.SetKeyName(2, "open_h.bmp");
            this.statusIcons.Images.SetKeyName(3, "pazient.bmp");
            this.statusIcons.Images.SetKeyName(4, "printer3.ico");
            this.statusIcons.Images.SetKeyName(5, "attach_h.bmp");
            this.statusIcons.Images.SetKeyName(6, "gear_view.bmp");
            this.statusIcons.Images.SetKeyName(7, "IMAGE02.BMP");
            this.statusIcons.Images.SetKeyName(8, "Rip_ver_modulo.bmp");
            this.statusIcons.Images.SetKeyName(9, "Spedizione.bmp");
            this.statusIcons.Images.SetKeyName(10, "StatoArea.bmp");
            this.statusIcons.Images.SetKeyName(11, "printTest.bmp");
            this.statusIcons.Images.SetKeyName(12, "TFNrisult.ico");
            this.statusIcons.Images.SetKeyName(13, "TFNalert.ico");
            this.statusIcons.Images.SetKeyName(14, "TFNwarning.ico");
            this.statusIcons.Images.SetKeyName(15, "disc_attach.ico");
            // 
            // rowContextMenu
            // 
            this.rowContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sceltaFlussi});
            this.rowContextMenu.Name = "ctxFlussi";
            this.rowContextMenu.Size = new System.Drawing.Size(209, 26);
            this.rowContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnRowContextMenuOpening);
            // 
            // sceltaFlussi
            // 
            this.sceltaFlussi.Name = "sceltaFlussi";
            this.sceltaFlussi.Size = new System.Drawing.Size(208, 22);
            this.sceltaFlussi.Text = "Tutti i pazienti del flusso";
            this.sceltaFlussi.Click += new System.EventHandler(this.sceltaFlussi_Click);
            // 
            // progressGroup
            // 
            this.progressGroup.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.progressGroup.Controls.Add(this.labelAvanzamento);
            this.progressGroup.Controls.Add(this.Annulla);
            this.progressGroup.Controls.Add(this.progressBar);
            this.progressGroup.Location = new System.Drawing.Point(290, 249);
            this.progressGroup.Name = "Avanzamento";
            this.progressGroup.Size = new System.Drawing.Size(353, 113);
            this.progressGroup.TabIndex = 14;
            this.progressGroup.TabStop = false;
            this.progressGroup.Visible = false;
            // 
            // labelAvanzamento
            // 
            this.labelAvanzamento.Location = new System.Drawing.Point(23, 12);
            this.labelAvanzamento.Name = "labelAvanzamento";
            this.labelAvanzamento.Size = new System.Drawing.Size(314, 32);
            this.labelAvanzamento.TabIndex = 2;
            this.labelAvanzamento.Text = "Avanzamento: ";
            this.labelAvanzamento.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Annulla
            // 
            this.Annulla.AutoSize = true;
            this.Annulla.Location = new System.Drawing.Point(80, 88);
            this.Annulla.Name = "Annulla";
            this.Annulla.Size = new System.Drawing.Size(185, 13);
            this.Annulla.TabIndex = 1;
            this.Annulla.TabStop = true;
            this.Annulla.Text = "Annulla creazione flussi in corso";
            this.Annulla.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnCancelLinkClicked);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(26, 47);
            this.progressBar.Name = "Progresso";
            this.progressBar.Size = new System.Drawing.Size(311, 38);
            this.progressBar.TabIndex = 0;
            // 
            // frmFlussi
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(957, 636);
            this.Controls.Add(this.progressGroup);
            this.Controls.Add(this.pnlGrid);
            this.Controls.Add(this.panelFiltri);
            this.Controls.Add(this.controlsPanel);
            this.Controls.Add(this.statusStripTemplate);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frmFlussi";
            this.Text = "Gestione Flussi Informativi";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosingWhileBusy);
            this.Load += new System.EventHandler(this.LoadPractitionerLabel);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ShowSettingsOnShiftF10);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnFormKeyUp);
            this.tabControl.ResumeLayout(false);
            this.pnlGrid.ResumeLayout(false);
            this.mainSplitter.Panel1.ResumeLayout(false);
            this.mainSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitter)).EndInit();
            this.mainSplitter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.patientsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.observationsGrid)).EndInit();
            this.panelFiltri.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.controlsPanel.ResumeLayout(false);
            this.controlsPanel.PerformLayout();
            this.statusStripTemplate.ResumeLayout(false);
            this.statusStripTemplate.PerformLayout();
            this.rowContextMenu.ResumeLayout(false);
            this.progressGroup.ResumeLayout(false);
            this.progressGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage TBP0;
        private System.Windows.Forms.TabPage TBP1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.Panel pnlGrid;
        private System.Windows.Forms.SplitContainer mainSplitter;
        private System.Windows.Forms.DataGridView patientsGrid;
        private System.Windows.Forms.DataGridView observationsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.Panel panelFiltri;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton noFilterRadio;
        private System.Windows.Forms.RadioButton radioSearchByCode;
        private System.Windows.Forms.RadioButton allPatientsRadio;
        private System.Windows.Forms.TextBox filterTextBox;
        private System.Windows.Forms.Label filterCaptionLabel;
        private System.Windows.Forms.Label filterLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.DateTimePicker monthPicker;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel mgiLink;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.LinkLabel practitionerLink;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.Label lblAppart;
        private System.Windows.Forms.Label lblReparto;
        private System.Windows.Forms.Button btnConferma;
        private System.Windows.Forms.CheckBox confirmCheck;
        private System.Windows.Forms.Panel controlsPanel;
        private System.Windows.Forms.Label filterLabel2;
        private System.Windows.Forms.Button btnStampa;
        private System.Windows.Forms.Button actionButton;
        private System.Windows.Forms.StatusStrip statusStripTemplate;
        private System.Windows.Forms.ToolStripDropDownButton btnMenu;
        private System.Windows.Forms.ToolStripMenuItem selFlussoCorrente;
        private System.Windows.Forms.ToolStripMenuItem segnaPazienteComeDaCancellare;
        private System.Windows.Forms.ToolStripMenuItem EliminaFlussoCorrente;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripStatusLabel _lblStato;
        private System.Windows.Forms.ToolStripStatusLabel _CuritextLabel;
        private System.Windows.Forms.ImageList statusIcons;
        private System.Windows.Forms.ContextMenuStrip rowContextMenu;
        private System.Windows.Forms.ToolStripMenuItem sceltaFlussi;
        private System.Windows.Forms.GroupBox progressGroup;
        private System.Windows.Forms.Label labelAvanzamento;
        private System.Windows.Forms.LinkLabel Annulla;
        private System.Windows.Forms.ProgressBar progressBar;
    }
}
