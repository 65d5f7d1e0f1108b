namespace MitaTiaApiQuickStart
{
    partial class Form2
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
            this.cfgAccountCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cfgSymbolCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cfgExpirationCombo1 = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cfgRouteCombo1 = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cfgPriceNumeric = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.cfgPriceTypeCombo = new System.Windows.Forms.ComboBox();
            this.cfgNeutralAccountCombo = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cfgSymbol2Combo = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cfgComboCurrencies1 = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cfgMgrCombo = new System.Windows.Forms.ComboBox();
            this.cfgTraderCombo = new System.Windows.Forms.ComboBox();
            this.cfgCustodianCombo = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cfgUserStrategyCombo = new System.Windows.Forms.ComboBox();
            this.cfgReasonCodeCombo = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.cfgExchangesCombo1 = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.cfgExchangesCombo2 = new System.Windows.Forms.ComboBox();
            this.cfgComboCurrencies2 = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.cfgRouteCombo2 = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.cmbSide1 = new System.Windows.Forms.ComboBox();
            this.cmbSide2 = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.numQty2 = new System.Windows.Forms.NumericUpDown();
            this.numQty1 = new System.Windows.Forms.NumericUpDown();
            this.checkClaimRqd = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.cfgPriceNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numQty2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numQty1)).BeginInit();
            this.SuspendLayout();
            // 
            // cfgAccountCombo
            // 
            this.cfgAccountCombo.FormattingEnabled = true;
            this.cfgAccountCombo.Location = new System.Drawing.Point(12, 29);
            this.cfgAccountCombo.Name = "cfgAccountCombo";
            this.cfgAccountCombo.Size = new System.Drawing.Size(287, 21);
            this.cfgAccountCombo.Sorted = true;
            this.cfgAccountCombo.TabIndex = 1;
            this.cfgAccountCombo.SelectedIndexChanged += new System.EventHandler(this.cfgAccountCombo_SelectedIndexChanged);
            this.cfgAccountCombo.TextChanged += new System.EventHandler(this.cfgAccountCombo_TextChanged);
            this.cfgAccountCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgAccountCombo_KeyDown);
            this.cfgAccountCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgAccountCombo_KeyPress);
            this.cfgAccountCombo.Validating += new System.ComponentModel.CancelEventHandler(this.cfgAccountCombo_Validating);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(250, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Account ( BANK;BRANCH;CUSTOMER;DEPOSIT)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label2.Location = new System.Drawing.Point(9, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Symbol 1";
            // 
            // cfgSymbolCombo
            // 
            this.cfgSymbolCombo.FormattingEnabled = true;
            this.cfgSymbolCombo.Location = new System.Drawing.Point(12, 79);
            this.cfgSymbolCombo.Name = "cfgSymbolCombo";
            this.cfgSymbolCombo.Size = new System.Drawing.Size(97, 21);
            this.cfgSymbolCombo.Sorted = true;
            this.cfgSymbolCombo.TabIndex = 5;
            this.cfgSymbolCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgSymbolCombo_KeyDown);
            this.cfgSymbolCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgSymbolCombo_KeyPress);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(422, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Expiration";
            // 
            // cfgExpirationCombo1
            // 
            this.cfgExpirationCombo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cfgExpirationCombo1.FormattingEnabled = true;
            this.cfgExpirationCombo1.Location = new System.Drawing.Point(422, 79);
            this.cfgExpirationCombo1.Name = "cfgExpirationCombo1";
            this.cfgExpirationCombo1.Size = new System.Drawing.Size(66, 21);
            this.cfgExpirationCombo1.Sorted = true;
            this.cfgExpirationCombo1.TabIndex = 15;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(492, 63);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(45, 13);
            this.label4.TabIndex = 16;
            this.label4.Text = "Route 1";
            // 
            // cfgRouteCombo1
            // 
            this.cfgRouteCombo1.FormattingEnabled = true;
            this.cfgRouteCombo1.Location = new System.Drawing.Point(493, 79);
            this.cfgRouteCombo1.Name = "cfgRouteCombo1";
            this.cfgRouteCombo1.Size = new System.Drawing.Size(90, 21);
            this.cfgRouteCombo1.Sorted = true;
            this.cfgRouteCombo1.TabIndex = 17;
            this.cfgRouteCombo1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgRouteCombo1_KeyDown);
            this.cfgRouteCombo1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgRouteCombo1_KeyPress);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(112, 160);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(42, 13);
            this.label6.TabIndex = 33;
            this.label6.Text = "Price(s)";
            // 
            // cfgPriceNumeric
            // 
            this.cfgPriceNumeric.DecimalPlaces = 2;
            this.cfgPriceNumeric.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.cfgPriceNumeric.Location = new System.Drawing.Point(115, 177);
            this.cfgPriceNumeric.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this.cfgPriceNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.cfgPriceNumeric.Name = "cfgPriceNumeric";
            this.cfgPriceNumeric.Size = new System.Drawing.Size(70, 20);
            this.cfgPriceNumeric.TabIndex = 34;
            this.cfgPriceNumeric.Value = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(188, 160);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(58, 13);
            this.label7.TabIndex = 35;
            this.label7.Text = "Price Type";
            // 
            // cfgPriceTypeCombo
            // 
            this.cfgPriceTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cfgPriceTypeCombo.FormattingEnabled = true;
            this.cfgPriceTypeCombo.Location = new System.Drawing.Point(191, 177);
            this.cfgPriceTypeCombo.Name = "cfgPriceTypeCombo";
            this.cfgPriceTypeCombo.Size = new System.Drawing.Size(87, 21);
            this.cfgPriceTypeCombo.Sorted = true;
            this.cfgPriceTypeCombo.TabIndex = 36;
            this.cfgPriceTypeCombo.Leave += new System.EventHandler(this.cfgPriceTypeCombo_Leave);
            // 
            // cfgNeutralAccountCombo
            // 
            this.cfgNeutralAccountCombo.FormattingEnabled = true;
            this.cfgNeutralAccountCombo.Location = new System.Drawing.Point(305, 29);
            this.cfgNeutralAccountCombo.Name = "cfgNeutralAccountCombo";
            this.cfgNeutralAccountCombo.Size = new System.Drawing.Size(287, 21);
            this.cfgNeutralAccountCombo.Sorted = true;
            this.cfgNeutralAccountCombo.TabIndex = 3;
            this.cfgNeutralAccountCombo.TextChanged += new System.EventHandler(this.cfgNeutralAccountCombo_TextChanged);
            this.cfgNeutralAccountCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgNeutralAccountCombo_KeyDown);
            this.cfgNeutralAccountCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgNeutralAccountCombo_KeyPress);
            this.cfgNeutralAccountCombo.Validating += new System.ComponentModel.CancelEventHandler(this.cfgNeutralAccountCombo_Validating);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(302, 13);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(284, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Neutral Account (BANK;BRANCH;CUSTOMER;DEPOSIT)";
            // 
            // cfgSymbol2Combo
            // 
            this.cfgSymbol2Combo.FormattingEnabled = true;
            this.cfgSymbol2Combo.Location = new System.Drawing.Point(12, 126);
            this.cfgSymbol2Combo.Name = "cfgSymbol2Combo";
            this.cfgSymbol2Combo.Size = new System.Drawing.Size(97, 21);
            this.cfgSymbol2Combo.Sorted = true;
            this.cfgSymbol2Combo.TabIndex = 19;
            this.cfgSymbol2Combo.SelectedIndexChanged += new System.EventHandler(this.cfgSymbol2Combo_SelectedIndexChanged);
            this.cfgSymbol2Combo.TextChanged += new System.EventHandler(this.cfgSymbol2Combo_TextChanged);
            this.cfgSymbol2Combo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgSymbol2Combo_KeyDown);
            this.cfgSymbol2Combo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgSymbol2Combo_KeyPress);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(9, 110);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(50, 13);
            this.label9.TabIndex = 18;
            this.label9.Text = "Symbol 2";
            // 
            // cfgComboCurrencies1
            // 
            this.cfgComboCurrencies1.FormattingEnabled = true;
            this.cfgComboCurrencies1.Location = new System.Drawing.Point(360, 79);
            this.cfgComboCurrencies1.Name = "cfgComboCurrencies1";
            this.cfgComboCurrencies1.Size = new System.Drawing.Size(57, 21);
            this.cfgComboCurrencies1.Sorted = true;
            this.cfgComboCurrencies1.TabIndex = 13;
            this.cfgComboCurrencies1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgComboCurrencies_KeyDown);
            this.cfgComboCurrencies1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgComboCurrencies1_KeyPress);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(359, 63);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(58, 13);
            this.label10.TabIndex = 12;
            this.label10.Text = "Currency 1";
            // 
            // cfgMgrCombo
            // 
            this.cfgMgrCombo.FormattingEnabled = true;
            this.cfgMgrCombo.Location = new System.Drawing.Point(12, 226);
            this.cfgMgrCombo.Name = "cfgMgrCombo";
            this.cfgMgrCombo.Size = new System.Drawing.Size(78, 21);
            this.cfgMgrCombo.Sorted = true;
            this.cfgMgrCombo.TabIndex = 38;
            this.cfgMgrCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgMgrCombo_KeyDown);
            this.cfgMgrCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgMgrCombo_KeyPress);
            // 
            // cfgTraderCombo
            // 
            this.cfgTraderCombo.FormattingEnabled = true;
            this.cfgTraderCombo.Location = new System.Drawing.Point(97, 226);
            this.cfgTraderCombo.Name = "cfgTraderCombo";
            this.cfgTraderCombo.Size = new System.Drawing.Size(78, 21);
            this.cfgTraderCombo.Sorted = true;
            this.cfgTraderCombo.TabIndex = 40;
            this.cfgTraderCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgTraderCombo_KeyDown);
            this.cfgTraderCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgTraderCombo_KeyPress);
            // 
            // cfgCustodianCombo
            // 
            this.cfgCustodianCombo.FormattingEnabled = true;
            this.cfgCustodianCombo.Location = new System.Drawing.Point(182, 226);
            this.cfgCustodianCombo.Name = "cfgCustodianCombo";
            this.cfgCustodianCombo.Size = new System.Drawing.Size(132, 21);
            this.cfgCustodianCombo.Sorted = true;
            this.cfgCustodianCombo.TabIndex = 42;
            this.cfgCustodianCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgCustodianCombo_KeyDown);
            this.cfgCustodianCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgCustodianCombo_KeyPress);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(9, 211);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(76, 13);
            this.label11.TabIndex = 37;
            this.label11.Text = "OMS Manager";
            // 
            // cfgUserStrategyCombo
            // 
            this.cfgUserStrategyCombo.FormattingEnabled = true;
            this.cfgUserStrategyCombo.Location = new System.Drawing.Point(321, 226);
            this.cfgUserStrategyCombo.Name = "cfgUserStrategyCombo";
            this.cfgUserStrategyCombo.Size = new System.Drawing.Size(132, 21);
            this.cfgUserStrategyCombo.Sorted = true;
            this.cfgUserStrategyCombo.TabIndex = 44;
            this.cfgUserStrategyCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgUserStrategyCombo_KeyDown);
            this.cfgUserStrategyCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgUserStrategyCombo_KeyPress);
            // 
            // cfgReasonCodeCombo
            // 
            this.cfgReasonCodeCombo.FormattingEnabled = true;
            this.cfgReasonCodeCombo.Location = new System.Drawing.Point(460, 226);
            this.cfgReasonCodeCombo.Name = "cfgReasonCodeCombo";
            this.cfgReasonCodeCombo.Size = new System.Drawing.Size(132, 21);
            this.cfgReasonCodeCombo.Sorted = true;
            this.cfgReasonCodeCombo.TabIndex = 46;
            this.cfgReasonCodeCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgReasonCodeCombo_KeyDown);
            this.cfgReasonCodeCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgReasonCodeCombo_KeyPress);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(94, 210);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(65, 13);
            this.label12.TabIndex = 39;
            this.label12.Text = "OMS Trader";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(179, 210);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(54, 13);
            this.label13.TabIndex = 41;
            this.label13.Text = "Custodian";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(318, 210);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(128, 13);
            this.label14.TabIndex = 43;
            this.label14.Text = "User Strategy (Strategy 1)";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(457, 210);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(132, 13);
            this.label15.TabIndex = 45;
            this.label15.Text = "Reason Code  (Strategy 2)";
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(496, 254);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(97, 25);
            this.btnApply.TabIndex = 47;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // cfgExchangesCombo1
            // 
            this.cfgExchangesCombo1.FormattingEnabled = true;
            this.cfgExchangesCombo1.Location = new System.Drawing.Point(295, 79);
            this.cfgExchangesCombo1.Name = "cfgExchangesCombo1";
            this.cfgExchangesCombo1.Size = new System.Drawing.Size(60, 21);
            this.cfgExchangesCombo1.Sorted = true;
            this.cfgExchangesCombo1.TabIndex = 11;
            this.cfgExchangesCombo1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgExchangesCombo1_KeyDown);
            this.cfgExchangesCombo1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgExchangesCombo1_KeyPress);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(292, 63);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(64, 13);
            this.label16.TabIndex = 10;
            this.label16.Text = "Exchange 1";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(292, 110);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(64, 13);
            this.label17.TabIndex = 24;
            this.label17.Text = "Exchange 2";
            // 
            // cfgExchangesCombo2
            // 
            this.cfgExchangesCombo2.FormattingEnabled = true;
            this.cfgExchangesCombo2.Location = new System.Drawing.Point(294, 126);
            this.cfgExchangesCombo2.Name = "cfgExchangesCombo2";
            this.cfgExchangesCombo2.Size = new System.Drawing.Size(61, 21);
            this.cfgExchangesCombo2.Sorted = true;
            this.cfgExchangesCombo2.TabIndex = 25;
            this.cfgExchangesCombo2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgExchangesCombo2_KeyDown);
            this.cfgExchangesCombo2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgExchangesCombo2_KeyPress);
            // 
            // cfgComboCurrencies2
            // 
            this.cfgComboCurrencies2.FormattingEnabled = true;
            this.cfgComboCurrencies2.Location = new System.Drawing.Point(360, 125);
            this.cfgComboCurrencies2.Name = "cfgComboCurrencies2";
            this.cfgComboCurrencies2.Size = new System.Drawing.Size(57, 21);
            this.cfgComboCurrencies2.Sorted = true;
            this.cfgComboCurrencies2.TabIndex = 27;
            this.cfgComboCurrencies2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgComboCurrencies2_KeyDown);
            this.cfgComboCurrencies2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgComboCurrencies2_KeyPress);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(358, 110);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(58, 13);
            this.label18.TabIndex = 26;
            this.label18.Text = "Currency 2";
            // 
            // cfgRouteCombo2
            // 
            this.cfgRouteCombo2.FormattingEnabled = true;
            this.cfgRouteCombo2.Location = new System.Drawing.Point(493, 125);
            this.cfgRouteCombo2.Name = "cfgRouteCombo2";
            this.cfgRouteCombo2.Size = new System.Drawing.Size(90, 21);
            this.cfgRouteCombo2.Sorted = true;
            this.cfgRouteCombo2.TabIndex = 31;
            this.cfgRouteCombo2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cfgRouteCombo2_KeyDown);
            this.cfgRouteCombo2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cfgRouteCombo2_KeyPress);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(493, 110);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(45, 13);
            this.label20.TabIndex = 30;
            this.label20.Text = "Route 2";
            // 
            // cmbSide1
            // 
            this.cmbSide1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSide1.FormattingEnabled = true;
            this.cmbSide1.Location = new System.Drawing.Point(114, 79);
            this.cmbSide1.Name = "cmbSide1";
            this.cmbSide1.Size = new System.Drawing.Size(103, 21);
            this.cmbSide1.TabIndex = 7;
            // 
            // cmbSide2
            // 
            this.cmbSide2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSide2.FormattingEnabled = true;
            this.cmbSide2.Location = new System.Drawing.Point(114, 127);
            this.cmbSide2.Name = "cmbSide2";
            this.cmbSide2.Size = new System.Drawing.Size(102, 21);
            this.cmbSide2.TabIndex = 21;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(111, 63);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(37, 13);
            this.label19.TabIndex = 6;
            this.label19.Text = "Side 1";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(112, 111);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(37, 13);
            this.label21.TabIndex = 20;
            this.label21.Text = "Side 2";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(218, 111);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(32, 13);
            this.label22.TabIndex = 22;
            this.label22.Text = "Qty 2";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(219, 63);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(32, 13);
            this.label23.TabIndex = 8;
            this.label23.Text = "Qty 1";
            // 
            // numQty2
            // 
            this.numQty2.Location = new System.Drawing.Point(221, 126);
            this.numQty2.Name = "numQty2";
            this.numQty2.Size = new System.Drawing.Size(68, 20);
            this.numQty2.TabIndex = 23;
            // 
            // numQty1
            // 
            this.numQty1.Location = new System.Drawing.Point(222, 79);
            this.numQty1.Name = "numQty1";
            this.numQty1.Size = new System.Drawing.Size(68, 20);
            this.numQty1.TabIndex = 9;
            // 
            // checkClaimRqd
            // 
            this.checkClaimRqd.AutoSize = true;
            this.checkClaimRqd.Location = new System.Drawing.Point(12, 160);
            this.checkClaimRqd.Name = "checkClaimRqd";
            this.checkClaimRqd.Size = new System.Drawing.Size(97, 17);
            this.checkClaimRqd.TabIndex = 32;
            this.checkClaimRqd.Text = "Claim Required";
            this.checkClaimRqd.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 260);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(397, 13);
            this.label5.TabIndex = 48;
            this.label5.Text = "NB: When Sending Standard Staged Order (single leg) - Symbol 1 info will be used.";
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 291);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.checkClaimRqd);
            this.Controls.Add(this.numQty1);
            this.Controls.Add(this.numQty2);
            this.Controls.Add(this.label22);
            this.Controls.Add(this.label23);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.cmbSide2);
            this.Controls.Add(this.cmbSide1);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.cfgRouteCombo2);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.cfgComboCurrencies2);
            this.Controls.Add(this.cfgExchangesCombo2);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.cfgExchangesCombo1);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.cfgReasonCodeCombo);
            this.Controls.Add(this.cfgUserStrategyCombo);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.cfgCustodianCombo);
            this.Controls.Add(this.cfgTraderCombo);
            this.Controls.Add(this.cfgMgrCombo);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.cfgComboCurrencies1);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.cfgSymbol2Combo);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.cfgNeutralAccountCombo);
            this.Controls.Add(this.cfgPriceTypeCombo);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.cfgPriceNumeric);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cfgRouteCombo1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cfgExpirationCombo1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cfgSymbolCombo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cfgAccountCombo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Default Settings";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form2_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.cfgPriceNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numQty2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numQty1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ComboBox cfgAccountCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cfgSymbolCombo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cfgExpirationCombo1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cfgRouteCombo1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown cfgPriceNumeric;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cfgPriceTypeCombo;
        private System.Windows.Forms.ComboBox cfgNeutralAccountCombo;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cfgSymbol2Combo;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cfgComboCurrencies1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cfgMgrCombo;
        private System.Windows.Forms.ComboBox cfgTraderCombo;
        private System.Windows.Forms.ComboBox cfgCustodianCombo;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox cfgUserStrategyCombo;
        private System.Windows.Forms.ComboBox cfgReasonCodeCombo;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.ComboBox cfgExchangesCombo1;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ComboBox cfgExchangesCombo2;
        private System.Windows.Forms.ComboBox cfgComboCurrencies2;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.ComboBox cfgRouteCombo2;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.ComboBox cmbSide1;
        private System.Windows.Forms.ComboBox cmbSide2;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.NumericUpDown numQty2;
        private System.Windows.Forms.NumericUpDown numQty1;
        private System.Windows.Forms.CheckBox checkClaimRqd;
        private System.Windows.Forms.Label label5;
    }
}
