namespace LorvoRix
{
    partial class SetupHistoricData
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupHistoricData));
            this.label1 = new System.Windows.Forms.Label();
            this.cmbDataPeriod = new System.Windows.Forms.ComboBox();
            this.edtBarInervals = new System.Windows.Forms.NumericUpDown();
            this.lblBarInterval = new System.Windows.Forms.Label();
            this.lblBarIntervalMinutes = new System.Windows.Forms.Label();
            this.lstColumns = new System.Windows.Forms.CheckedListBox();
            this.Cancel = new System.Windows.Forms.Button();
            this.Ok = new System.Windows.Forms.Button();
            this.grpSymbols = new System.Windows.Forms.GroupBox();
            this.txtExtraSymbol = new System.Windows.Forms.TextBox();
            this.btnLoad = new System.Windows.Forms.Button();
            this.chkVertical = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnMoveDn = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnSymbolGuide = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lstSymbols = new System.Windows.Forms.ListBox();
            this.chkUpperCaseSymbol = new System.Windows.Forms.CheckBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.txtSymbol = new System.Windows.Forms.TextBox();
            this.grpDataProperties = new System.Windows.Forms.GroupBox();
            this.chkStartDate = new System.Windows.Forms.CheckBox();
            this.dtStartDay = new System.Windows.Forms.DateTimePicker();
            this.chkStartBarAtOpen = new System.Windows.Forms.CheckBox();
            this.chkExcludeNoVolBar = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dtEndDay = new System.Windows.Forms.DateTimePicker();
            this.dtStartTime = new System.Windows.Forms.DateTimePicker();
            this.edtDayBack = new System.Windows.Forms.NumericUpDown();
            this.edtRowsToShow = new System.Windows.Forms.NumericUpDown();
            this.lblRowsToShow = new System.Windows.Forms.Label();
            this.chkShowPrePostData = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblDaysBack = new System.Windows.Forms.Label();
            this.dtEndTime = new System.Windows.Forms.DateTimePicker();
            this.chkStartTime = new System.Windows.Forms.CheckBox();
            this.grpDataType = new System.Windows.Forms.GroupBox();
            this.chkUseCellReference = new System.Windows.Forms.CheckBox();
            this.MyToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkBarNumbers = new System.Windows.Forms.CheckBox();
            this.cmbDataKey = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbSortKey = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.edtBarInervals)).BeginInit();
            this.grpSymbols.SuspendLayout();
            this.grpDataProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtDayBack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtRowsToShow)).BeginInit();
            this.grpDataType.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Data Period";
            // 
            // cmbDataPeriod
            // 
            this.cmbDataPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDataPeriod.FormattingEnabled = true;
            this.cmbDataPeriod.Location = new System.Drawing.Point(80, 16);
            this.cmbDataPeriod.Name = "cmbDataPeriod";
            this.cmbDataPeriod.Size = new System.Drawing.Size(143, 21);
            this.cmbDataPeriod.TabIndex = 0;
            this.cmbDataPeriod.SelectedIndexChanged += new System.EventHandler(this.cmbDataPeriod_SelectedIndexChanged);
            // 
            // edtBarInervals
            // 
            this.edtBarInervals.Location = new System.Drawing.Point(80, 42);
            this.edtBarInervals.Maximum = new decimal(new int[] {
            720,
            0,
            0,
            0});
            this.edtBarInervals.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtBarInervals.Name = "edtBarInervals";
            this.edtBarInervals.Size = new System.Drawing.Size(57, 20);
            this.edtBarInervals.TabIndex = 2;
            this.edtBarInervals.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtBarInervals.ValueChanged += new System.EventHandler(this.edtBarInervals_ValueChanged);
            // 
            // lblBarInterval
            // 
            this.lblBarInterval.AutoSize = true;
            this.lblBarInterval.Location = new System.Drawing.Point(11, 45);
            this.lblBarInterval.Name = "lblBarInterval";
            this.lblBarInterval.Size = new System.Drawing.Size(61, 13);
            this.lblBarInterval.TabIndex = 3;
            this.lblBarInterval.Text = "Bar Interval";
            // 
            // lblBarIntervalMinutes
            // 
            this.lblBarIntervalMinutes.AutoSize = true;
            this.lblBarIntervalMinutes.Location = new System.Drawing.Point(135, 44);
            this.lblBarIntervalMinutes.Name = "lblBarIntervalMinutes";
            this.lblBarIntervalMinutes.Size = new System.Drawing.Size(50, 13);
            this.lblBarIntervalMinutes.TabIndex = 5;
            this.lblBarIntervalMinutes.Text = "(Minutes)";
            // 
            // lstColumns
            // 
            this.lstColumns.FormattingEnabled = true;
            this.lstColumns.IntegralHeight = false;
            this.lstColumns.Location = new System.Drawing.Point(14, 75);
            this.lstColumns.Name = "lstColumns";
            this.lstColumns.Size = new System.Drawing.Size(209, 137);
            this.lstColumns.TabIndex = 1;
            // 
            // Cancel
            // 
            this.Cancel.Location = new System.Drawing.Point(403, 435);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 30);
            this.Cancel.TabIndex = 6;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // Ok
            // 
            this.Ok.Location = new System.Drawing.Point(320, 435);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(75, 30);
            this.Ok.TabIndex = 5;
            this.Ok.Text = "OK";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // grpSymbols
            // 
            this.grpSymbols.Controls.Add(this.txtExtraSymbol);
            this.grpSymbols.Controls.Add(this.btnLoad);
            this.grpSymbols.Controls.Add(this.chkVertical);
            this.grpSymbols.Controls.Add(this.btnSave);
            this.grpSymbols.Controls.Add(this.btnMoveDn);
            this.grpSymbols.Controls.Add(this.btnMoveUp);
            this.grpSymbols.Controls.Add(this.btnClear);
            this.grpSymbols.Controls.Add(this.btnSymbolGuide);
            this.grpSymbols.Controls.Add(this.btnDelete);
            this.grpSymbols.Controls.Add(this.lstSymbols);
            this.grpSymbols.Controls.Add(this.chkUpperCaseSymbol);
            this.grpSymbols.Controls.Add(this.btnAdd);
            this.grpSymbols.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.grpSymbols.Location = new System.Drawing.Point(8, 8);
            this.grpSymbols.Name = "grpSymbols";
            this.grpSymbols.Size = new System.Drawing.Size(232, 249);
            this.grpSymbols.TabIndex = 0;
            this.grpSymbols.TabStop = false;
            this.grpSymbols.Text = "Select Symbols";
            // 
            // txtExtraSymbol
            // 
            this.txtExtraSymbol.Location = new System.Drawing.Point(9, 18);
            this.txtExtraSymbol.Name = "txtExtraSymbol";
            this.txtExtraSymbol.Size = new System.Drawing.Size(122, 20);
            this.txtExtraSymbol.TabIndex = 0;
            // 
            // btnLoad
            // 
            this.btnLoad.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnLoad.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnLoad.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnLoad.Image = global::LorvoRix.Resource.Basic_folder;
            this.btnLoad.Location = new System.Drawing.Point(169, 15);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(24, 24);
            this.btnLoad.TabIndex = 2;
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.Load_Click);
            // 
            // chkVertical
            // 
            this.chkVertical.AutoSize = true;
            this.chkVertical.Location = new System.Drawing.Point(100, 45);
            this.chkVertical.Name = "chkVertical";
            this.chkVertical.Size = new System.Drawing.Size(99, 17);
            this.chkVertical.TabIndex = 3;
            this.chkVertical.Text = "Stack Vertically";
            this.chkVertical.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnSave.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Orange;
            this.btnSave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.btnSave.Image = global::LorvoRix.Resource.save;
            this.btnSave.Location = new System.Drawing.Point(194, 218);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(24, 24);
            this.btnSave.TabIndex = 9;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.Save_Click);
            // 
            // btnMoveDn
            // 
            this.btnMoveDn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnMoveDn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnMoveDn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnMoveDn.Image = global::LorvoRix.Resource.Basic_down;
            this.btnMoveDn.Location = new System.Drawing.Point(169, 218);
            this.btnMoveDn.Name = "btnMoveDn";
            this.btnMoveDn.Size = new System.Drawing.Size(24, 24);
            this.btnMoveDn.TabIndex = 8;
            this.btnMoveDn.UseVisualStyleBackColor = true;
            this.btnMoveDn.Click += new System.EventHandler(this.btnMoveDn_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnMoveUp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnMoveUp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnMoveUp.Image = global::LorvoRix.Resource.Basic_Up;
            this.btnMoveUp.Location = new System.Drawing.Point(144, 218);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(24, 24);
            this.btnMoveUp.TabIndex = 7;
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnClear
            // 
            this.btnClear.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnClear.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnClear.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnClear.Image = global::LorvoRix.Resource.Basic_trash;
            this.btnClear.Location = new System.Drawing.Point(119, 218);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(24, 24);
            this.btnClear.TabIndex = 6;
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnSymbolGuide
            // 
            this.btnSymbolGuide.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnSymbolGuide.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnSymbolGuide.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnSymbolGuide.Image = global::LorvoRix.Resource.Search;
            this.btnSymbolGuide.Location = new System.Drawing.Point(194, 15);
            this.btnSymbolGuide.Name = "btnSymbolGuide";
            this.btnSymbolGuide.Size = new System.Drawing.Size(24, 24);
            this.btnSymbolGuide.TabIndex = 3;
            this.btnSymbolGuide.UseVisualStyleBackColor = true;
            this.btnSymbolGuide.Click += new System.EventHandler(this.btnSymbolGuide_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnDelete.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnDelete.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnDelete.Image = global::LorvoRix.Resource.Basic_delete;
            this.btnDelete.Location = new System.Drawing.Point(94, 218);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(24, 24);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lstSymbols
            // 
            this.lstSymbols.FormattingEnabled = true;
            this.lstSymbols.IntegralHeight = false;
            this.lstSymbols.Location = new System.Drawing.Point(9, 75);
            this.lstSymbols.Name = "lstSymbols";
            this.lstSymbols.Size = new System.Drawing.Size(209, 137);
            this.lstSymbols.TabIndex = 4;
            this.lstSymbols.DoubleClick += new System.EventHandler(this.lstSymbols_DoubleClick);
            this.lstSymbols.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstSymbols_KeyUp);
            // 
            // chkUpperCaseSymbol
            // 
            this.chkUpperCaseSymbol.AutoSize = true;
            this.chkUpperCaseSymbol.Location = new System.Drawing.Point(10, 45);
            this.chkUpperCaseSymbol.Name = "chkUpperCaseSymbol";
            this.chkUpperCaseSymbol.Size = new System.Drawing.Size(82, 17);
            this.chkUpperCaseSymbol.TabIndex = 10;
            this.chkUpperCaseSymbol.Text = "Upper Case";
            this.chkUpperCaseSymbol.UseVisualStyleBackColor = true;
            this.chkUpperCaseSymbol.CheckStateChanged += new System.EventHandler(this.OnUpperCaseStateChanged);
            // 
            // btnAdd
            // 
            this.btnAdd.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnAdd.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btnAdd.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnAdd.Image = global::LorvoRix.Resource.Basic_Plus;
            this.btnAdd.Location = new System.Drawing.Point(144, 15);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(24, 24);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // txtSymbol
            // 
            this.txtSymbol.Location = new System.Drawing.Point(1, 48);
            this.txtSymbol.Name = "txtSymbol";
            this.txtSymbol.Size = new System.Drawing.Size(10, 20);
            this.txtSymbol.TabIndex = 1;
            this.txtSymbol.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtSymbol_KeyUp);
            // 
            // grpDataProperties
            // 
            this.grpDataProperties.Controls.Add(this.chkStartDate);
            this.grpDataProperties.Controls.Add(this.dtStartDay);
            this.grpDataProperties.Controls.Add(this.chkStartBarAtOpen);
            this.grpDataProperties.Controls.Add(this.chkExcludeNoVolBar);
            this.grpDataProperties.Controls.Add(this.label2);
            this.grpDataProperties.Controls.Add(this.dtEndDay);
            this.grpDataProperties.Controls.Add(this.dtStartTime);
            this.grpDataProperties.Controls.Add(this.edtDayBack);
            this.grpDataProperties.Controls.Add(this.edtRowsToShow);
            this.grpDataProperties.Controls.Add(this.lblRowsToShow);
            this.grpDataProperties.Controls.Add(this.chkShowPrePostData);
            this.grpDataProperties.Controls.Add(this.label3);
            this.grpDataProperties.Controls.Add(this.lblDaysBack);
            this.grpDataProperties.Controls.Add(this.dtEndTime);
            this.grpDataProperties.Controls.Add(this.chkStartTime);
            this.grpDataProperties.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.grpDataProperties.Location = new System.Drawing.Point(8, 260);
            this.grpDataProperties.Name = "grpDataProperties";
            this.grpDataProperties.Size = new System.Drawing.Size(475, 132);
            this.grpDataProperties.TabIndex = 2;
            this.grpDataProperties.TabStop = false;
            this.grpDataProperties.Text = "Data Filters";
            // 
            // chkStartDate
            // 
            this.chkStartDate.AutoSize = true;
            this.chkStartDate.Location = new System.Drawing.Point(14, 80);
            this.chkStartDate.Name = "chkStartDate";
            this.chkStartDate.Size = new System.Drawing.Size(74, 17);
            this.chkStartDate.TabIndex = 17;
            this.chkStartDate.Text = "Start Date";
            this.chkStartDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkStartDate.UseVisualStyleBackColor = true;
            this.chkStartDate.CheckedChanged += new System.EventHandler(this.chkStartDate_CheckedChanged);
            // 
            // dtStartDay
            // 
            this.dtStartDay.CustomFormat = "";
            this.dtStartDay.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtStartDay.Location = new System.Drawing.Point(120, 80);
            this.dtStartDay.Name = "dtStartDay";
            this.dtStartDay.Size = new System.Drawing.Size(99, 20);
            this.dtStartDay.TabIndex = 16;
            this.dtStartDay.Value = new System.DateTime(2010, 9, 13, 0, 0, 0, 0);
            // 
            // chkStartBarAtOpen
            // 
            this.chkStartBarAtOpen.AutoSize = true;
            this.chkStartBarAtOpen.Location = new System.Drawing.Point(253, 13);
            this.chkStartBarAtOpen.Name = "chkStartBarAtOpen";
            this.chkStartBarAtOpen.Size = new System.Drawing.Size(113, 17);
            this.chkStartBarAtOpen.TabIndex = 3;
            this.chkStartBarAtOpen.Text = "Start Bars at Open";
            this.chkStartBarAtOpen.UseVisualStyleBackColor = true;
            this.chkStartBarAtOpen.CheckedChanged += new System.EventHandler(this.chkStartBarAtOpen_CheckedChanged);
            // 
            // chkExcludeNoVolBar
            // 
            this.chkExcludeNoVolBar.AutoSize = true;
            this.chkExcludeNoVolBar.Location = new System.Drawing.Point(253, 34);
            this.chkExcludeNoVolBar.Name = "chkExcludeNoVolBar";
            this.chkExcludeNoVolBar.Size = new System.Drawing.Size(165, 17);
            this.chkExcludeNoVolBar.TabIndex = 4;
            this.chkExcludeNoVolBar.Text = "Exclude Bars with No Volume";
            this.chkExcludeNoVolBar.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 106);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "End Date";
            // 
            // dtEndDay
            // 
            this.dtEndDay.CustomFormat = "";
            this.dtEndDay.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtEndDay.Location = new System.Drawing.Point(120, 106);
            this.dtEndDay.Name = "dtEndDay";
            this.dtEndDay.Size = new System.Drawing.Size(99, 20);
            this.dtEndDay.TabIndex = 0;
            this.dtEndDay.Value = new System.DateTime(2010, 9, 13, 13, 26, 53, 0);
            // 
            // dtStartTime
            // 
            this.dtStartTime.CustomFormat = "HH:MM:SS";
            this.dtStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtStartTime.Location = new System.Drawing.Point(336, 80);
            this.dtStartTime.Name = "dtStartTime";
            this.dtStartTime.ShowUpDown = true;
            this.dtStartTime.Size = new System.Drawing.Size(126, 20);
            this.dtStartTime.TabIndex = 7;
            this.dtStartTime.Value = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 9, 30, 0, 0);
            // 
            // edtDayBack
            // 
            this.edtDayBack.Location = new System.Drawing.Point(120, 50);
            this.edtDayBack.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.edtDayBack.Name = "edtDayBack";
            this.edtDayBack.Size = new System.Drawing.Size(96, 20);
            this.edtDayBack.TabIndex = 1;
            this.edtDayBack.ThousandsSeparator = true;
            this.edtDayBack.ValueChanged += new System.EventHandler(this.edtDayBack_ValueChanged);
            // 
            // edtRowsToShow
            // 
            this.edtRowsToShow.Location = new System.Drawing.Point(120, 20);
            this.edtRowsToShow.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.edtRowsToShow.Name = "edtRowsToShow";
            this.edtRowsToShow.Size = new System.Drawing.Size(97, 20);
            this.edtRowsToShow.TabIndex = 2;
            // 
            // lblRowsToShow
            // 
            this.lblRowsToShow.AutoSize = true;
            this.lblRowsToShow.Location = new System.Drawing.Point(14, 23);
            this.lblRowsToShow.Name = "lblRowsToShow";
            this.lblRowsToShow.Size = new System.Drawing.Size(87, 13);
            this.lblRowsToShow.TabIndex = 10;
            this.lblRowsToShow.Text = "#Rows To Show";
            // 
            // chkShowPrePostData
            // 
            this.chkShowPrePostData.AutoSize = true;
            this.chkShowPrePostData.Location = new System.Drawing.Point(253, 55);
            this.chkShowPrePostData.Name = "chkShowPrePostData";
            this.chkShowPrePostData.Size = new System.Drawing.Size(168, 17);
            this.chkShowPrePostData.TabIndex = 18;
            this.chkShowPrePostData.Text = "Include Pre/Post Market Data";
            this.chkShowPrePostData.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(273, 106);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "End Time";
            // 
            // lblDaysBack
            // 
            this.lblDaysBack.AutoSize = true;
            this.lblDaysBack.Location = new System.Drawing.Point(14, 49);
            this.lblDaysBack.Name = "lblDaysBack";
            this.lblDaysBack.Size = new System.Drawing.Size(69, 13);
            this.lblDaysBack.TabIndex = 6;
            this.lblDaysBack.Text = "# Days Back";
            // 
            // dtEndTime
            // 
            this.dtEndTime.CustomFormat = "HH:MM:SS";
            this.dtEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtEndTime.Location = new System.Drawing.Point(336, 106);
            this.dtEndTime.Name = "dtEndTime";
            this.dtEndTime.ShowUpDown = true;
            this.dtEndTime.Size = new System.Drawing.Size(125, 20);
            this.dtEndTime.TabIndex = 8;
            this.dtEndTime.Value = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 15, 30, 0, 0);
            // 
            // chkStartTime
            // 
            this.chkStartTime.AutoSize = true;
            this.chkStartTime.Location = new System.Drawing.Point(253, 80);
            this.chkStartTime.Name = "chkStartTime";
            this.chkStartTime.Size = new System.Drawing.Size(74, 17);
            this.chkStartTime.TabIndex = 5;
            this.chkStartTime.Text = "Start Time";
            this.chkStartTime.UseVisualStyleBackColor = true;
            this.chkStartTime.CheckedChanged += new System.EventHandler(this.chkStartTime_CheckedChanged);
            // 
            // grpDataType
            // 
            this.grpDataType.Controls.Add(this.lstColumns);
            this.grpDataType.Controls.Add(this.lblBarIntervalMinutes);
            this.grpDataType.Controls.Add(this.lblBarInterval);
            this.grpDataType.Controls.Add(this.edtBarInervals);
            this.grpDataType.Controls.Add(this.cmbDataPeriod);
            this.grpDataType.Controls.Add(this.label1);
            this.grpDataType.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.grpDataType.Location = new System.Drawing.Point(247, 8);
            this.grpDataType.Name = "grpDataType";
            this.grpDataType.Size = new System.Drawing.Size(236, 249);
            this.grpDataType.TabIndex = 1;
            this.grpDataType.TabStop = false;
            this.grpDataType.Text = "Data Type";
            // 
            // chkUseCellReference
            // 
            this.chkUseCellReference.AutoSize = true;
            this.chkUseCellReference.Location = new System.Drawing.Point(10, 435);
            this.chkUseCellReference.Name = "chkUseCellReference";
            this.chkUseCellReference.Size = new System.Drawing.Size(118, 17);
            this.chkUseCellReference.TabIndex = 4;
            this.chkUseCellReference.Text = "Use Cell Reference";
            this.chkUseCellReference.UseVisualStyleBackColor = true;
            // 
            // chkBarNumbers
            // 
            this.chkBarNumbers.AutoSize = true;
            this.chkBarNumbers.Location = new System.Drawing.Point(360, 400);
            this.chkBarNumbers.Name = "chkBarNumbers";
            this.chkBarNumbers.Size = new System.Drawing.Size(112, 17);
            this.chkBarNumbers.TabIndex = 7;
            this.chkBarNumbers.Text = "Show Key Column";
            this.chkBarNumbers.UseVisualStyleBackColor = true;
            // 
            // cmbDataKey
            // 
            this.cmbDataKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDataKey.FormattingEnabled = true;
            this.cmbDataKey.Location = new System.Drawing.Point(38, 398);
            this.cmbDataKey.Name = "cmbDataKey";
            this.cmbDataKey.Size = new System.Drawing.Size(115, 21);
            this.cmbDataKey.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label4.Location = new System.Drawing.Point(10, 402);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(25, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Key";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cmbSortKey
            // 
            this.cmbSortKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSortKey.FormattingEnabled = true;
            this.cmbSortKey.Location = new System.Drawing.Point(195, 398);
            this.cmbSortKey.Name = "cmbSortKey";
            this.cmbSortKey.Size = new System.Drawing.Size(115, 21);
            this.cmbSortKey.TabIndex = 15;
            // 
            // SetupHistoricData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 472);
            this.Controls.Add(this.chkBarNumbers);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.chkUseCellReference);
            this.Controls.Add(this.grpDataType);
            this.Controls.Add(this.grpDataProperties);
            this.Controls.Add(this.grpSymbols);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.txtSymbol);
            this.Controls.Add(this.cmbDataKey);
            this.Controls.Add(this.cmbSortKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupHistoricData";
            this.Text = "Setup Historic Data";
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.edtBarInervals)).EndInit();
            this.grpSymbols.ResumeLayout(false);
            this.grpSymbols.PerformLayout();
            this.grpDataProperties.ResumeLayout(false);
            this.grpDataProperties.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtDayBack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtRowsToShow)).EndInit();
            this.grpDataType.ResumeLayout(false);
            this.grpDataType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbDataPeriod;
        private System.Windows.Forms.NumericUpDown edtBarInervals;
        private System.Windows.Forms.Label lblBarInterval;
        private System.Windows.Forms.Label lblBarIntervalMinutes;
        private System.Windows.Forms.CheckedListBox lstColumns;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.GroupBox grpSymbols;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnSymbolGuide;
        private System.Windows.Forms.CheckBox chkUpperCaseSymbol;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.ListBox lstSymbols;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.TextBox txtSymbol;
        private System.Windows.Forms.GroupBox grpDataProperties;
        private System.Windows.Forms.GroupBox grpDataType;
        private System.Windows.Forms.NumericUpDown edtDayBack;
        private System.Windows.Forms.Label lblDaysBack;
        private System.Windows.Forms.Label lblRowsToShow;
        private System.Windows.Forms.NumericUpDown edtRowsToShow;
        private System.Windows.Forms.DateTimePicker dtEndTime;
        private System.Windows.Forms.DateTimePicker dtStartTime;
        private System.Windows.Forms.CheckBox chkStartTime;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker dtEndDay;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkVertical;
        private System.Windows.Forms.CheckBox chkStartBarAtOpen;
        private System.Windows.Forms.CheckBox chkExcludeNoVolBar;
        private System.Windows.Forms.Button btnMoveDn;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.CheckBox chkUseCellReference;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.CheckBox chkStartDate;
        private System.Windows.Forms.DateTimePicker dtStartDay;
        private System.Windows.Forms.ToolTip MyToolTip;
        private System.Windows.Forms.TextBox txtExtraSymbol;
        private System.Windows.Forms.CheckBox chkBarNumbers;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmbDataKey;
        private System.Windows.Forms.CheckBox chkShowPrePostData;
        private System.Windows.Forms.ComboBox cmbSortKey;
    }
}
