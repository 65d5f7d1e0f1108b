using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace LorvoRix
{
    [Guid("A44276E0-732A-4F6D-A879-2D1EEFE98481"), ProgId("LorvoRix.AddinModule")]
    public partial class AddinModule : ADXAddinModule
    {
        private ImageList ToolBarImageList;
        private ADXRibbonTab MitaTiaRibbonTab;
        private ADXRibbonGroup grpControl;
        private ADXRibbonGroup grpData;
        private ADXRibbonGroup grpInsertSymbols;
        private ADXRibbonGroup grpInsertFields;
        private ADXRibbonGroup grpTrading;
        private ADXRibbonGroup grpServiceCenter;
        private ADXRibbonButton rib_btnStartData;
        private ADXRibbonButton rib_btnRefresh;
        private ADXRibbonButton rib_btnMarketData;
        private ADXRibbonButton rib_btnHistoricData;
        private ADXRibbonButton rib_btnLoadSymbols;
        private ADXRibbonButton rib_btnSearchSymbols;
        private ADXRibbonButton rib_btnLoadFields;
        private ADXRibbonButton rib_btnSearchFields;
        private ADXRibbonButton rib_btnOrderGrid;
        private ADXRibbonButton rib_btnPositionGrid;
        private ADXRibbonButton rib_btnDepositGrid;
        private ADXMainMenu MitaTiaWorkSheetMenu;
        private ADXCommandBarPopup MitaTiaMainMenu;
        private ADXCommandBarButton menu_btnStartData;
        private ADXCommandBarButton menu_btnRefresh;
        private ADXCommandBarButton menu_btnMarketData;
        private ADXCommandBarButton menu_btnHistoricData;
        private ADXCommandBarButton menu_btnLoadSymbols;
        private ADXCommandBarButton menu_btnSearchSymbols;
        private ADXCommandBarButton menu_btnLoadFields;
        private ADXCommandBarButton menu_btnSearchFields;
        private ADXCommandBarButton menu_btnOrderGrid;
        private ADXCommandBarButton menu_btnPositionGrid;
        private ADXCommandBarButton menu_btnDepositGrid;
        private ImageList Excel2003BMPList;
        private ADXCommandBar MitaTiaCommandBar;
        private ADXCommandBarButton cmdbar_btnStartData;
        private ADXCommandBarButton cmdbar_btnRefresh;
        private ADXCommandBarButton cmdbar_btnMarketData;
        private ADXCommandBarButton cmdbar_btnHistoricData;
        private ADXCommandBarButton cmdbar_btnLoadSymbols;
        private ADXCommandBarButton cmdbar_btnSearchSymbols;
        private ADXCommandBarButton cmdbar_btnLoadFields;
        private ADXCommandBarButton cmdbar_btnSearchFields;
        private ADXCommandBarButton cmdbar_btnOrderGrid;
        private ADXCommandBarButton cmdbar_btnPositionGrid;
        private ADXCommandBarButton cmdbar_btnDepositGrid;
        private ADXRibbonButton rib_btnConfigureExcel;
        private ADXCommandBarButton menu_btnConfigureExcel;
        private ADXCommandBarButton cmdbar_btnConfigureExcel;
        private ADXRibbonButton rib_btnFixLinks;
        private ADXCommandBarButton menu_btnFixLinks;
        private ADXCommandBarButton cmdbar_btnFixLinks;
        private ADXRibbonButton rib_btnTemplates;
        private ADXCommandBarButton menu_btnTemplates;
        private ADXCommandBarButton cmdbar_btnTemplates;
        private ADXRibbonButton rib_btnDownload;
        private ADXCommandBarButton menu_btnDownload;
        private ADXCommandBarButton cmdbar_btnDownload;
        private ADXRibbonButton rib_btnHelpDesk;
        private ADXCommandBarButton menu_btnHelpDesk;
        private ADXCommandBarButton cmdbar_btnHelpDesk;
        private ADXRibbonButton rib_btnAbout;
        private ADXCommandBarButton menu_btnAbout;
        private ADXCommandBarButton cmdbar_btnAbout;
        private ImageList Excel2003ImageList;
        private System.ComponentModel.IContainer components;

        public AddinModule()
            : base()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LorvoRix.AddinModule));
            this.ToolBarImageList = new System.Windows.Forms.ImageList(this.components);
            this.MitaTiaRibbonTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.grpControl = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.rib_btnStartData = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnRefresh = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpData = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.rib_btnMarketData = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnHistoricData = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpInsertSymbols = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.rib_btnLoadSymbols = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnSearchSymbols = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpInsertFields = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.rib_btnLoadFields = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnSearchFields = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpTrading = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.rib_btnOrderGrid = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnPositionGrid = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnDepositGrid = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.grpServiceCenter = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.rib_btnConfigureExcel = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnFixLinks = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnTemplates = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnDownload = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnHelpDesk = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.rib_btnAbout = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.MitaTiaWorkSheetMenu = new AddinExpress.MSO.ADXMainMenu(this.components);
            this.MitaTiaMainMenu = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.menu_btnStartData = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.Excel2003BMPList = new System.Windows.Forms.ImageList(this.components);
            this.menu_btnRefresh = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnMarketData = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnHistoricData = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnLoadSymbols = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnSearchSymbols = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnLoadFields = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnSearchFields = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnOrderGrid = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnPositionGrid = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnDepositGrid = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnConfigureExcel = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnFixLinks = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnTemplates = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnDownload = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnHelpDesk = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.menu_btnAbout = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.Excel2003ImageList = new System.Windows.Forms.ImageList(this.components);
            this.MitaTiaCommandBar = new AddinExpress.MSO.ADXCommandBar(this.components);
            this.cmdbar_btnStartData = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnRefresh = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnMarketData = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnHistoricData = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnLoadSymbols = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnSearchSymbols = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnLoadFields = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnSearchFields = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnOrderGrid = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnPositionGrid = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnDepositGrid = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnConfigureExcel = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnFixLinks = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnTemplates = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnDownload = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnHelpDesk = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.cmdbar_btnAbout = new AddinExpress.MSO.ADXCommandBarButton(this.components);

            this.ToolBarImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("ToolBarImageList.ImageStream");
            this.ToolBarImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.ToolBarImageList.Images.SetKeyName(0, "NN-Play-icon_64.png");
            this.ToolBarImageList.Images.SetKeyName(1, "Play.png");
            this.ToolBarImageList.Images.SetKeyName(2, "NN-Pause-icon_64.png");
            this.ToolBarImageList.Images.SetKeyName(3, "Pause.png");
            this.ToolBarImageList.Images.SetKeyName(4, "reload_64.png");
            this.ToolBarImageList.Images.SetKeyName(5, "Minder_png.png");
            this.ToolBarImageList.Images.SetKeyName(6, "Chart.png");
            this.ToolBarImageList.Images.SetKeyName(7, "folder_64.png");
            this.ToolBarImageList.Images.SetKeyName(8, "search_64.png");
            this.ToolBarImageList.Images.SetKeyName(9, "network_64.png");
            this.ToolBarImageList.Images.SetKeyName(10, "buy_64.png");
            this.ToolBarImageList.Images.SetKeyName(11, "account128.png");
            this.ToolBarImageList.Images.SetKeyName(12, "earning-statements256.png");
            this.ToolBarImageList.Images.SetKeyName(13, "Settings-64x64.png");
            this.ToolBarImageList.Images.SetKeyName(14, "Resolve-64x64.png");
            this.ToolBarImageList.Images.SetKeyName(15, "Templates-64x64.png");
            this.ToolBarImageList.Images.SetKeyName(16, "mailbox.png");
            this.ToolBarImageList.Images.SetKeyName(17, "Help-64x64.png");
            this.ToolBarImageList.Images.SetKeyName(18, "About-64x64.png");
            // 
            // MitaTiaRibbonTab
            // 
            this.MitaTiaRibbonTab.Caption = "Beltafen EMS";
            this.MitaTiaRibbonTab.Controls.Add(this.grpControl);
            this.MitaTiaRibbonTab.Controls.Add(this.grpData);
            this.MitaTiaRibbonTab.Controls.Add(this.grpInsertSymbols);
            this.MitaTiaRibbonTab.Controls.Add(this.grpInsertFields);
            this.MitaTiaRibbonTab.Controls.Add(this.grpTrading);
            this.MitaTiaRibbonTab.Controls.Add(this.grpServiceCenter);
            this.MitaTiaRibbonTab.Id = "MitaTiaRibbonTab_eb97fecf5d274467931e4c62b41e6173";
            this.MitaTiaRibbonTab.KeyTip = "RLT";
            this.MitaTiaRibbonTab.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            // 
            // grpControl
            // 
            this.grpControl.Caption = "Control";
            this.grpControl.Controls.Add(this.rib_btnStartData);
            this.grpControl.Controls.Add(this.rib_btnRefresh);
            this.grpControl.Id = "grpControl_31342a17bf254a9795593096b8a0d9f7";
            this.grpControl.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpControl.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            // 
            // rib_btnStartData
            // 
            this.rib_btnStartData.Caption = "Start";
            this.rib_btnStartData.Description = "Start streaming data ";
            this.rib_btnStartData.Id = "btnStartData_323a82026993470e81fcd8ccba41ac76";
            this.rib_btnStartData.Image = 0;
            this.rib_btnStartData.ImageList = ToolBarImageList;
            this.rib_btnStartData.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnStartData.KeyTip = "ST";
            this.rib_btnStartData.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnStartData.ScreenTip = "Start/Pause streaming data ";
            this.rib_btnStartData.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnStartData.SuperTip = "Start/Pause streaming data ";
            this.rib_btnStartData.OnClick += rib_btnStartData_OnClick;
            // 
            // rib_btnRefresh
            // 
            this.rib_btnRefresh.Caption = "Refresh";
            this.rib_btnRefresh.Description = "Refresh Data";
            this.rib_btnRefresh.Id = "btnRefresh_f8e24e840e8a4fbe8bac4cda5d4c970b";
            this.rib_btnRefresh.Image = 4;
            this.rib_btnRefresh.ImageList = ToolBarImageList;
            this.rib_btnRefresh.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnRefresh.KeyTip = "RF";
            this.rib_btnRefresh.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnRefresh.ScreenTip = "Refresh Data";
            this.rib_btnRefresh.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnRefresh.SuperTip = "Refresh Data";
            this.rib_btnRefresh.OnClick += rib_btnRefresh_OnClick;
            // 
            // grpData
            // 
            this.grpData.Caption = "Data";
            this.grpData.Controls.Add(this.rib_btnMarketData);
            this.grpData.Controls.Add(this.rib_btnHistoricData);
            this.grpData.Id = "grpData_408bbc848e8c420ba25d8bfeeaf74796";
            this.grpData.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpData.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            // 
            // rib_btnMarketData
            // 
            this.rib_btnMarketData.Caption = "Market";
            this.rib_btnMarketData.Description = "Invoke Market data setup";
            this.rib_btnMarketData.Id = "btnMarket_12fc8803c21140da92cf2c5565a6188d";
            this.rib_btnMarketData.Image = 5;
            this.rib_btnMarketData.ImageList = ToolBarImageList;
            this.rib_btnMarketData.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnMarketData.KeyTip = "MD";
            this.rib_btnMarketData.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnMarketData.ScreenTip = "Invoke Market data setup";
            this.rib_btnMarketData.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnMarketData.SuperTip = "Invoke Market data setup";
            this.rib_btnMarketData.OnClick += rib_btnMarketData_OnClick;
            // 
            // rib_btnHistoricData
            // 
            this.rib_btnHistoricData.Caption = "Historic";
            this.rib_btnHistoricData.Description = "Invoke Historic data setup";
            this.rib_btnHistoricData.Id = "btnHistoricData_31b810a002fc4b7baa5b87630911a1e7";
            this.rib_btnHistoricData.Image = 6;
            this.rib_btnHistoricData.ImageList = ToolBarImageList;
            this.rib_btnHistoricData.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnHistoricData.KeyTip = "HD";
            this.rib_btnHistoricData.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnHistoricData.ScreenTip = "Invoke Historic data setup";
            this.rib_btnHistoricData.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnHistoricData.SuperTip = "Invoke Historic data setup";
            this.rib_btnHistoricData.OnClick += rib_btnHistoricData_OnClick;
            // 
            // grpInsertSymbols
            // 
            this.grpInsertSymbols.Caption = "Insert Symbols";
            this.grpInsertSymbols.Controls.Add(this.rib_btnLoadSymbols);
            this.grpInsertSymbols.Controls.Add(this.rib_btnSearchSymbols);
            this.grpInsertSymbols.Id = "grpInsertSymbols_28b1d16f35244c15bd734a9ff5776f50";
            this.grpInsertSymbols.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpInsertSymbols.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.grpInsertSymbols.ScreenTip = "Insert Symbols";
            this.grpInsertSymbols.SuperTip = "Insert Symbols";
            // 
            // rib_btnLoadSymbols
            // 
            this.rib_btnLoadSymbols.Caption = "Load";
            this.rib_btnLoadSymbols.Description = "Load Symbols";
            this.rib_btnLoadSymbols.Id = "btnLoadSymbols_ac9c5ba2e40e4cfa837812ca12a688eb";
            this.rib_btnLoadSymbols.Image = 7;
            this.rib_btnLoadSymbols.ImageList = ToolBarImageList;
            this.rib_btnLoadSymbols.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnLoadSymbols.KeyTip = "SL";
            this.rib_btnLoadSymbols.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnLoadSymbols.ScreenTip = "Load Symbols";
            this.rib_btnLoadSymbols.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnLoadSymbols.SuperTip = "Load Symbols";
            this.rib_btnLoadSymbols.OnClick += rib_btnLoadSymbols_OnClick;
            // 
            // rib_btnSearchSymbols
            // 
            this.rib_btnSearchSymbols.Caption = "Search";
            this.rib_btnSearchSymbols.Description = "Search Symbols";
            this.rib_btnSearchSymbols.Id = "btnSearchSymbols_c45548005e54497f961b491a4b07f691";
            this.rib_btnSearchSymbols.Image = 8;
            this.rib_btnSearchSymbols.ImageList = ToolBarImageList;
            this.rib_btnSearchSymbols.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnSearchSymbols.KeyTip = "SS";
            this.rib_btnSearchSymbols.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnSearchSymbols.ScreenTip = "Search Symbols";
            this.rib_btnSearchSymbols.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnSearchSymbols.SuperTip = "Search Symbols";
            this.rib_btnSearchSymbols.OnClick += rib_btnSearchSymbols_OnClick;
            // 
            // grpInsertFields
            // 
            this.grpInsertFields.Caption = "Insert Fields";
            this.grpInsertFields.Controls.Add(this.rib_btnLoadFields);
            this.grpInsertFields.Controls.Add(this.rib_btnSearchFields);
            this.grpInsertFields.Id = "grpInsertFields_21038101fcb94ef492217cc210479472";
            this.grpInsertFields.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpInsertFields.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.grpInsertFields.ScreenTip = "Insert Fields";
            this.grpInsertFields.SuperTip = "Insert Fields";
            // 
            // rib_btnLoadFields
            // 
            this.rib_btnLoadFields.Caption = "Load";
            this.rib_btnLoadFields.Description = "Load Fields";
            this.rib_btnLoadFields.Id = "btnLoadFields_ec97bee5076142b9ae05f21d8e73aedb";
            this.rib_btnLoadFields.Image = 7;
            this.rib_btnLoadFields.ImageList = ToolBarImageList;
            this.rib_btnLoadFields.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnLoadFields.KeyTip = "FL";
            this.rib_btnLoadFields.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnLoadFields.ScreenTip = "Load Fields";
            this.rib_btnLoadFields.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnLoadFields.SuperTip = "Load Fields";
            this.rib_btnLoadFields.OnClick += rib_btnLoadFields_OnClick;
            // 
            // rib_btnSearchFields
            // 
            this.rib_btnSearchFields.Caption = "Search";
            this.rib_btnSearchFields.Description = "Search Fields";
            this.rib_btnSearchFields.Id = "btnSearchFields_e1c0180d73f84ef99bf977e9003835ce";
            this.rib_btnSearchFields.Image = 8;
            this.rib_btnSearchFields.ImageList = ToolBarImageList;
            this.rib_btnSearchFields.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnSearchFields.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnSearchFields.ScreenTip = "Search Fields";
            this.rib_btnSearchFields.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnSearchFields.SuperTip = "Search Fields";
            this.rib_btnSearchFields.OnClick += rib_btnSearchFields_OnClick;
            // 
            // grpTrading
            // 
            this.grpTrading.Caption = "Trading";
            this.grpTrading.Controls.Add(this.rib_btnOrderGrid);
            this.grpTrading.Controls.Add(this.rib_btnPositionGrid);
            this.grpTrading.Controls.Add(this.rib_btnDepositGrid);
            this.grpTrading.Id = "grpTrading_4942a3b0e8e049738fdbd9d11771fafa";
            this.grpTrading.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpTrading.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.grpTrading.ScreenTip = "Trading";
            this.grpTrading.SuperTip = "Trading";
            // 
            // rib_btnOrderGrid
            // 
            this.rib_btnOrderGrid.Caption = "Orders";
            this.rib_btnOrderGrid.Description = "Create Order Grid";
            this.rib_btnOrderGrid.Id = "btnOrders_ba35b5ea4d4f47549389e0ba62e8f50b";
            this.rib_btnOrderGrid.Image = 9;
            this.rib_btnOrderGrid.ImageList = ToolBarImageList;
            this.rib_btnOrderGrid.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnOrderGrid.KeyTip = "OR";
            this.rib_btnOrderGrid.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnOrderGrid.ScreenTip = "Create Order Grid";
            this.rib_btnOrderGrid.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnOrderGrid.SuperTip = "Create Order Grid";
            this.rib_btnOrderGrid.OnClick += rib_btnOrderGrid_OnClick;
            // 
            // rib_btnPositionGrid
            // 
            this.rib_btnPositionGrid.Caption = "Positions";
            this.rib_btnPositionGrid.Description = "Create Position Grid";
            this.rib_btnPositionGrid.Id = "btnPositions_4ad1a7eff4a847bdabad6e2f2cc48a73";
            this.rib_btnPositionGrid.Image = 11;
            this.rib_btnPositionGrid.ImageList = ToolBarImageList;
            this.rib_btnPositionGrid.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnPositionGrid.KeyTip = "PO";
            this.rib_btnPositionGrid.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnPositionGrid.ScreenTip = "Create Position Grid";
            this.rib_btnPositionGrid.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnPositionGrid.SuperTip = "Create Position Grid";
            this.rib_btnPositionGrid.OnClick += rib_btnPositionGrid_OnClick;
            // 
            // rib_btnDepositGrid
            // 
            this.rib_btnDepositGrid.Caption = "Balances";
            this.rib_btnDepositGrid.Description = "Create Account Balance Grid";
            this.rib_btnDepositGrid.Id = "btnBalances_1881d88520584efb8ca41b70a46dd610";
            this.rib_btnDepositGrid.Image = 12;
            this.rib_btnDepositGrid.ImageList = ToolBarImageList;
            this.rib_btnDepositGrid.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnDepositGrid.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnDepositGrid.ScreenTip = "Create Account Balance Grid";
            this.rib_btnDepositGrid.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnDepositGrid.SuperTip = "Create Account Balance Grid";
            this.rib_btnDepositGrid.OnClick += rib_btnDepositGrid_OnClick;
            // 
            // grpServiceCenter
            // 
            this.grpServiceCenter.Caption = "Service Center";
            this.grpServiceCenter.Controls.Add(this.rib_btnConfigureExcel);
            this.grpServiceCenter.Controls.Add(this.rib_btnFixLinks);
            this.grpServiceCenter.Controls.Add(this.rib_btnTemplates);
            this.grpServiceCenter.Controls.Add(this.rib_btnDownload);
            this.grpServiceCenter.Controls.Add(this.rib_btnHelpDesk);
            this.grpServiceCenter.Controls.Add(this.rib_btnAbout);
            this.grpServiceCenter.Id = "grpServiceCenter_53ec6cb470334695b8b0efc19a066620";
            this.grpServiceCenter.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.grpServiceCenter.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.grpServiceCenter.ScreenTip = "Service Center";
            this.grpServiceCenter.SuperTip = "Service Center";
            // 
            // rib_btnConfigureExcel
            // 
            this.rib_btnConfigureExcel.Caption = "Settings";
            this.rib_btnConfigureExcel.Id = "btnSettings_c86da3ec8a9b4eb2a6a2800bff1d2f53";
            this.rib_btnConfigureExcel.Image = 13;
            this.rib_btnConfigureExcel.ImageList = ToolBarImageList;
            this.rib_btnConfigureExcel.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnConfigureExcel.KeyTip = "C";
            this.rib_btnConfigureExcel.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnConfigureExcel.ScreenTip = "Settings";
            this.rib_btnConfigureExcel.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnConfigureExcel.SuperTip = "Open Beltafen EMS Settings";
            this.rib_btnConfigureExcel.OnClick += rib_btnConfigureExcel_OnClick;
            // 
            // rib_btnFixLinks
            // 
            this.rib_btnFixLinks.Caption = "Resolve Macros";
            this.rib_btnFixLinks.Description = "Resolve Macros";
            this.rib_btnFixLinks.Id = "btnResolve_3139db915a5e428b8470f149f527793f";
            this.rib_btnFixLinks.Image = 14;
            this.rib_btnFixLinks.ImageList = ToolBarImageList;
            this.rib_btnFixLinks.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnFixLinks.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnFixLinks.ScreenTip = "Resolve Macros";
            this.rib_btnFixLinks.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnFixLinks.SuperTip = "Resolve Macros";
            this.rib_btnFixLinks.OnClick += rib_btnFixLinks_OnClick;
            // 
            // rib_btnTemplates
            // 
            this.rib_btnTemplates.Caption = "Templates";
            this.rib_btnTemplates.Description = "Templates";
            this.rib_btnTemplates.Id = "btnTemplates_7dafb68386764a108675653482a3e123";
            this.rib_btnTemplates.Image = 15;
            this.rib_btnTemplates.ImageList = ToolBarImageList;
            this.rib_btnTemplates.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnTemplates.KeyTip = "TE";
            this.rib_btnTemplates.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnTemplates.ScreenTip = "Templates";
            this.rib_btnTemplates.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnTemplates.SuperTip = "Open Beltafen EMS Excel Templates Folder";
            this.rib_btnTemplates.OnClick += rib_btnTemplates_OnClick;
            // 
            // rib_btnDownload
            // 
            this.rib_btnDownload.Caption = "Download";
            this.rib_btnDownload.Description = "Connect to Updates and Download Central";
            this.rib_btnDownload.Id = "btnDownland_ff6e7a27923f409f96580d982f3b8d00";
            this.rib_btnDownload.Image = 16;
            this.rib_btnDownload.ImageList = ToolBarImageList;
            this.rib_btnDownload.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnDownload.KeyTip = "D";
            this.rib_btnDownload.Visible = false;
            this.rib_btnDownload.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnDownload.ScreenTip = "Connect to Updates and Download Central";
            this.rib_btnDownload.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnDownload.SuperTip = "Connect to Updates and Download Central";
            this.rib_btnDownload.OnClick += rib_btnDownload_OnClick;
            // 
            // rib_btnHelpDesk
            // 
            this.rib_btnHelpDesk.Caption = "Help";
            this.rib_btnHelpDesk.Description = "Click for more information about this feature.";
            this.rib_btnHelpDesk.Id = "btnHelpDesk_9ad37ab4e7a44caf87acf7846e4238b4";
            this.rib_btnHelpDesk.Image = 17;
            this.rib_btnHelpDesk.ImageList = ToolBarImageList;
            this.rib_btnHelpDesk.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnHelpDesk.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnHelpDesk.ScreenTip = "Help";
            this.rib_btnHelpDesk.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnHelpDesk.SuperTip = "Open Help Documentation";
            this.rib_btnHelpDesk.OnClick += rib_btnHelpDesk_OnClick;
            // 
            // rib_btnAbout
            // 
            this.rib_btnAbout.Caption = "About";
            this.rib_btnAbout.Description = "About Beltafen EMS For Microsoft Excel";
            this.rib_btnAbout.Id = "btnAbout_49eca9fa58c04ebbad7578647b5c55a9";
            this.rib_btnAbout.Image = 18;
            this.rib_btnAbout.ImageList = ToolBarImageList;
            this.rib_btnAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.rib_btnAbout.Ribbons = (AddinExpress.MSO.ADXRibbons)524288L;//Excel
            this.rib_btnAbout.ScreenTip = "About";
            this.rib_btnAbout.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.rib_btnAbout.SuperTip = "Open About Window";
            this.rib_btnAbout.OnClick += rib_btnAbout_OnClick;
            // 
            // MitaTiaWorkSheetMenu
            // 
            this.MitaTiaWorkSheetMenu.CommandBarName = "Worksheet Menu Bar";
            this.MitaTiaWorkSheetMenu.CommandBarTag = "41268ebb-ff18-4c09-8396-bb09eca6ed70";
            this.MitaTiaWorkSheetMenu.Controls.Add(this.MitaTiaMainMenu);
            this.MitaTiaWorkSheetMenu.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.MitaTiaWorkSheetMenu.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.MitaTiaWorkSheetMenu.Temporary = true;
            this.MitaTiaWorkSheetMenu.UpdateCounter = 10;
            // 
            // MitaTiaMainMenu
            // 
            this.MitaTiaMainMenu.Caption = "Beltafen EMS";
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnStartData);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnRefresh);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnMarketData);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnHistoricData);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnLoadSymbols);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnSearchSymbols);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnLoadFields);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnSearchFields);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnOrderGrid);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnPositionGrid);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnDepositGrid);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnConfigureExcel);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnFixLinks);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnTemplates);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnDownload);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnHelpDesk);
            this.MitaTiaMainMenu.Controls.Add(this.menu_btnAbout);
            this.MitaTiaMainMenu.ControlTag = "a4f310cb-6d11-4fa5-b21b-a9a7fca21084";
            this.MitaTiaMainMenu.Temporary = true;
            this.MitaTiaMainMenu.TooltipText = "Beltafen EMS For Microsoft Excel";
            this.MitaTiaMainMenu.UpdateCounter = 5;
            // 
            // menu_btnStartData
            // 
            this.menu_btnStartData.Caption = "Start...";
            this.menu_btnStartData.ControlTag = "d4eeeacf-6a9b-417f-96ff-617eb6ac6f95";
            this.menu_btnStartData.DescriptionText = "Start streaming data ";
            this.menu_btnStartData.Image = 0;
            this.menu_btnStartData.ImageList = Excel2003BMPList;
            this.menu_btnStartData.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnStartData.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnStartData.Temporary = true;
            this.menu_btnStartData.TooltipText = "Start/Pause streaming data";
            this.menu_btnStartData.UpdateCounter = 14;
            this.menu_btnStartData.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnStartData_Click);
            // 
            // Excel2003BMPList
            // 
            this.Excel2003BMPList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("Excel2003BMPList.ImageStream");
            this.Excel2003BMPList.TransparentColor = System.Drawing.Color.Transparent;
            this.Excel2003BMPList.Images.SetKeyName(0, "NN-Play-icon_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(1, "Style-Play-icon_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(2, "NN-Pause-icon_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(3, "Style-Pause-icon_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(4, "reload_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(5, "Minder_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(6, "Chart_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(7, "folder_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(8, "search_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(9, "network_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(10, "buy_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(11, "account16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(12, "earning-statements16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(13, "Settings-16x16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(14, "Resolve-16x16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(15, "Templates-16x16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(16, "mailbox-1-icon_16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(17, "Help-16x16.bmp");
            this.Excel2003BMPList.Images.SetKeyName(18, "About-16x16.bmp");
            // 
            // menu_btnRefresh
            // 
            this.menu_btnRefresh.Caption = "Refresh";
            this.menu_btnRefresh.ControlTag = "db56bb4d-e44f-44d5-8087-869ebeaba06a";
            this.menu_btnRefresh.DescriptionText = "Refresh Data";
            this.menu_btnRefresh.Image = 4;
            this.menu_btnRefresh.ImageList = Excel2003BMPList;
            this.menu_btnRefresh.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnRefresh.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnRefresh.Temporary = true;
            this.menu_btnRefresh.TooltipText = "Refresh Data";
            this.menu_btnRefresh.UpdateCounter = 10;
            this.menu_btnRefresh.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnRefresh_Click);
            // 
            // menu_btnMarketData
            // 
            this.menu_btnMarketData.BeginGroup = true;
            this.menu_btnMarketData.Caption = "Market Data...";
            this.menu_btnMarketData.ControlTag = "168a6b13-20a7-4fdd-a6b6-dba699910c99";
            this.menu_btnMarketData.DescriptionText = "Invoke Market data setup";
            this.menu_btnMarketData.Image = 5;
            this.menu_btnMarketData.ImageList = Excel2003BMPList;
            this.menu_btnMarketData.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnMarketData.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnMarketData.Temporary = true;
            this.menu_btnMarketData.TooltipText = "Invoke Market data setup";
            this.menu_btnMarketData.UpdateCounter = 11;
            this.menu_btnMarketData.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnMarketData_Click);
            // 
            // menu_btnHistoricData
            // 
            this.menu_btnHistoricData.Caption = "Historic Data...";
            this.menu_btnHistoricData.ControlTag = "328fbccc-327f-4140-af89-c5c2ac4bd51b";
            this.menu_btnHistoricData.DescriptionText = "Invoke Historic data setup";
            this.menu_btnHistoricData.Image = 6;
            this.menu_btnHistoricData.ImageList = Excel2003BMPList;
            this.menu_btnHistoricData.ImageTransparentColor = System.Drawing.Color.White;
            this.menu_btnHistoricData.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnHistoricData.Temporary = true;
            this.menu_btnHistoricData.TooltipText = "Invoke Historic data setup";
            this.menu_btnHistoricData.UpdateCounter = 10;
            this.menu_btnHistoricData.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnHistoricData_Click);
            // 
            // menu_btnLoadSymbols
            // 
            this.menu_btnLoadSymbols.BeginGroup = true;
            this.menu_btnLoadSymbols.Caption = "Load Symbols...";
            this.menu_btnLoadSymbols.ControlTag = "7fd7a774-0e86-403b-b56a-0e1a695db8ac";
            this.menu_btnLoadSymbols.DescriptionText = "Load Symbols";
            this.menu_btnLoadSymbols.Image = 7;
            this.menu_btnLoadSymbols.ImageList = Excel2003BMPList;
            this.menu_btnLoadSymbols.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnLoadSymbols.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnLoadSymbols.Temporary = true;
            this.menu_btnLoadSymbols.TooltipText = "Load Symbols";
            this.menu_btnLoadSymbols.UpdateCounter = 11;
            this.menu_btnLoadSymbols.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnLoadSymbols_Click);
            // 
            // menu_btnSearchSymbols
            // 
            this.menu_btnSearchSymbols.Caption = "Search Symbols...";
            this.menu_btnSearchSymbols.ControlTag = "b731eaf7-6a63-4ffb-a47a-2f7b229afe3c";
            this.menu_btnSearchSymbols.DescriptionText = "Search Symbols";
            this.menu_btnSearchSymbols.Image = 8;
            this.menu_btnSearchSymbols.ImageList = Excel2003BMPList;
            this.menu_btnSearchSymbols.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnSearchSymbols.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnSearchSymbols.Temporary = true;
            this.menu_btnSearchSymbols.TooltipText = "Search Symbols";
            this.menu_btnSearchSymbols.UpdateCounter = 10;
            this.menu_btnSearchSymbols.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnSearchSymbols_Click);
            // 
            // menu_btnLoadFields
            // 
            this.menu_btnLoadFields.BeginGroup = true;
            this.menu_btnLoadFields.Caption = "Load Fields...";
            this.menu_btnLoadFields.ControlTag = "ac9c4abc-9e61-42b2-b576-490c4516f49a";
            this.menu_btnLoadFields.DescriptionText = "Load Fields";
            this.menu_btnLoadFields.Image = 7;
            this.menu_btnLoadFields.ImageList = Excel2003BMPList;
            this.menu_btnLoadFields.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnLoadFields.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnLoadFields.Temporary = true;
            this.menu_btnLoadFields.TooltipText = "Load Fields";
            this.menu_btnLoadFields.UpdateCounter = 11;
            this.menu_btnLoadFields.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnLoadFields_Click);
            // 
            // menu_btnSearchFields
            // 
            this.menu_btnSearchFields.Caption = "Search Fields...";
            this.menu_btnSearchFields.ControlTag = "a5d616dc-0362-41be-99a3-65a550d35d0b";
            this.menu_btnSearchFields.DescriptionText = "Search Fields";
            this.menu_btnSearchFields.Image = 8;
            this.menu_btnSearchFields.ImageList = Excel2003BMPList;
            this.menu_btnSearchFields.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnSearchFields.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnSearchFields.Temporary = true;
            this.menu_btnSearchFields.TooltipText = "Search Fields";
            this.menu_btnSearchFields.UpdateCounter = 10;
            this.menu_btnSearchFields.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnSearchFields_Click);
            // 
            // menu_btnOrderGrid
            // 
            this.menu_btnOrderGrid.BeginGroup = true;
            this.menu_btnOrderGrid.Caption = "Orders...";
            this.menu_btnOrderGrid.ControlTag = "457d6d08-f7f1-4d20-9b72-a9afcd679b9c";
            this.menu_btnOrderGrid.DescriptionText = "Create Order Grid";
            this.menu_btnOrderGrid.Image = 9;
            this.menu_btnOrderGrid.ImageList = Excel2003BMPList;
            this.menu_btnOrderGrid.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnOrderGrid.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnOrderGrid.Temporary = true;
            this.menu_btnOrderGrid.TooltipText = "Create Order Grid";
            this.menu_btnOrderGrid.UpdateCounter = 11;
            this.menu_btnOrderGrid.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnOrderGrid_Click);
            // 
            // menu_btnPositionGrid
            // 
            this.menu_btnPositionGrid.Caption = "Positions...";
            this.menu_btnPositionGrid.ControlTag = "4410f073-7e96-4572-829a-ca318cb6b40a";
            this.menu_btnPositionGrid.DescriptionText = "Create Position Grid";
            this.menu_btnPositionGrid.Image = 11;
            this.menu_btnPositionGrid.ImageList = Excel2003BMPList;
            this.menu_btnPositionGrid.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnPositionGrid.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnPositionGrid.Temporary = true;
            this.menu_btnPositionGrid.TooltipText = "Create Position Grid";
            this.menu_btnPositionGrid.UpdateCounter = 14;
            this.menu_btnPositionGrid.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnPositionGrid_Click);
            // 
            // menu_btnDepositGrid
            // 
            this.menu_btnDepositGrid.Caption = "Balances...";
            this.menu_btnDepositGrid.ControlTag = "93d4ed9d-650e-4aff-9964-4e0b628411d2";
            this.menu_btnDepositGrid.DescriptionText = "Create Account Balance Grid";
            this.menu_btnDepositGrid.Image = 12;
            this.menu_btnDepositGrid.ImageList = Excel2003BMPList;
            this.menu_btnDepositGrid.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnDepositGrid.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnDepositGrid.Temporary = true;
            this.menu_btnDepositGrid.TooltipText = "Create Account Balance Grid";
            this.menu_btnDepositGrid.UpdateCounter = 10;
            this.menu_btnDepositGrid.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnDepositGrid_Click);
            // 
            // menu_btnConfigureExcel
            // 
            this.menu_btnConfigureExcel.BeginGroup = true;
            this.menu_btnConfigureExcel.Caption = "Settings";
            this.menu_btnConfigureExcel.ControlTag = "cacb6bf6-9dc4-4a18-ba04-563a069a796a";
            this.menu_btnConfigureExcel.DescriptionText = "Settings";
            this.menu_btnConfigureExcel.Image = 13;
            this.menu_btnConfigureExcel.ImageList = Excel2003BMPList;
            this.menu_btnConfigureExcel.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnConfigureExcel.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnConfigureExcel.Temporary = true;
            this.menu_btnConfigureExcel.TooltipText = "Open Beltafen EMS Settings";
            this.menu_btnConfigureExcel.UpdateCounter = 14;
            this.menu_btnConfigureExcel.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnConfigureExcel_Click);
            // 
            // menu_btnFixLinks
            // 
            this.menu_btnFixLinks.Caption = "Resolve Macros";
            this.menu_btnFixLinks.ControlTag = "d4b569d6-191f-4b37-bccb-2e0e2fc43c5c";
            this.menu_btnFixLinks.DescriptionText = "Resolve Macros";
            this.menu_btnFixLinks.Image = 14;
            this.menu_btnFixLinks.ImageList = Excel2003ImageList;
            this.menu_btnFixLinks.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnFixLinks.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnFixLinks.Temporary = true;
            this.menu_btnFixLinks.TooltipText = "Resolve Macros";
            this.menu_btnFixLinks.UpdateCounter = 10;
            this.menu_btnFixLinks.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnFixLinks_Click);
            // 
            // menu_btnTemplates
            // 
            this.menu_btnTemplates.Caption = "Templates";
            this.menu_btnTemplates.ControlTag = "0679c4d8-4915-4224-ab81-38dd4664e25f";
            this.menu_btnTemplates.DescriptionText = "Templates";
            this.menu_btnTemplates.Image = 15;
            this.menu_btnTemplates.ImageList = Excel2003ImageList;
            this.menu_btnTemplates.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnTemplates.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnTemplates.Temporary = true;
            this.menu_btnTemplates.TooltipText = "Open Beltafen EMS Excel Templates Folder";
            this.menu_btnTemplates.UpdateCounter = 13;
            this.menu_btnTemplates.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnTemplates_Click);
            // 
            // menu_btnDownload
            // 
            this.menu_btnDownload.Caption = "Download";
            this.menu_btnDownload.ControlTag = "0768fad1-c02e-491a-a01a-01c49475a653";
            this.menu_btnDownload.DescriptionText = "Connect to Updates and Download Central";
            this.menu_btnDownload.Image = 16;
            this.menu_btnDownload.ImageList = Excel2003ImageList;
            this.menu_btnDownload.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnDownload.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnDownload.Temporary = true;
            this.menu_btnDownload.Visible = false;
            this.menu_btnDownload.TooltipText = "Connect to Updates and Download Central";
            this.menu_btnDownload.UpdateCounter = 10;
            this.menu_btnDownload.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnDownload_Click);
            // 
            // menu_btnHelpDesk
            // 
            this.menu_btnHelpDesk.Caption = "Help";
            this.menu_btnHelpDesk.ControlTag = "20b696d7-c850-4267-8846-fb10efec62c0";
            this.menu_btnHelpDesk.DescriptionText = "Help";
            this.menu_btnHelpDesk.Image = 17;
            this.menu_btnHelpDesk.ImageList = Excel2003ImageList;
            this.menu_btnHelpDesk.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnHelpDesk.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnHelpDesk.Temporary = true;
            this.menu_btnHelpDesk.TooltipText = "Open Help Documentation";
            this.menu_btnHelpDesk.UpdateCounter = 10;
            this.menu_btnHelpDesk.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnHelpDesk_Click);
            // 
            // menu_btnAbout
            // 
            this.menu_btnAbout.Caption = "About";
            this.menu_btnAbout.ControlTag = "15a5772b-73b4-4d5e-a632-bc58f2dc7458";
            this.menu_btnAbout.DescriptionText = "About";
            this.menu_btnAbout.Image = 18;
            this.menu_btnAbout.ImageList = Excel2003ImageList;
            this.menu_btnAbout.ImageTransparentColor = System.Drawing.Color.Black;
            this.menu_btnAbout.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.menu_btnAbout.Temporary = true;
            this.menu_btnAbout.TooltipText = "Open About Window";
            this.menu_btnAbout.UpdateCounter = 13;
            this.menu_btnAbout.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnAbout_Click);
            // 
            // Excel2003ImageList
            // 
            this.Excel2003ImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("Excel2003ImageList.ImageStream");
            this.Excel2003ImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.Excel2003ImageList.Images.SetKeyName(0, "NN-Play-icon_16.png");
            this.Excel2003ImageList.Images.SetKeyName(1, "Style-Play-icon_16.png");
            this.Excel2003ImageList.Images.SetKeyName(2, "NN-Pause-icon_16.png");
            this.Excel2003ImageList.Images.SetKeyName(3, "Style-Pause-icon_16.png");
            this.Excel2003ImageList.Images.SetKeyName(4, "reload_16.png");
            this.Excel2003ImageList.Images.SetKeyName(5, "Minder_16.png");
            this.Excel2003ImageList.Images.SetKeyName(6, "Chart_16.png");
            this.Excel2003ImageList.Images.SetKeyName(7, "folder_16.png");
            this.Excel2003ImageList.Images.SetKeyName(8, "search_16.png");
            this.Excel2003ImageList.Images.SetKeyName(9, "network_16.png");
            this.Excel2003ImageList.Images.SetKeyName(10, "buy_16.png");
            this.Excel2003ImageList.Images.SetKeyName(11, "account16.png");
            this.Excel2003ImageList.Images.SetKeyName(12, "earning-statements16.png");
            this.Excel2003ImageList.Images.SetKeyName(13, "Settings-16x16.png");
            this.Excel2003ImageList.Images.SetKeyName(14, "Resolve-16x16.png");
            this.Excel2003ImageList.Images.SetKeyName(15, "Templates-16x16.png");
            this.Excel2003ImageList.Images.SetKeyName(16, "mailbox-1-icon_16.png");
            this.Excel2003ImageList.Images.SetKeyName(17, "Help-16x16.png");
            this.Excel2003ImageList.Images.SetKeyName(18, "About-16x16.png");
            // 
            // MitaTiaCommandBar
            // 
            this.MitaTiaCommandBar.CommandBarName = "MitaTiaCommandBar";
            this.MitaTiaCommandBar.CommandBarTag = "595bf4fb-3dd3-4a85-93f1-7356a4fd2e02";
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnStartData);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnRefresh);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnMarketData);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnHistoricData);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnLoadSymbols);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnSearchSymbols);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnLoadFields);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnSearchFields);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnOrderGrid);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnPositionGrid);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnDepositGrid);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnConfigureExcel);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnFixLinks);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnTemplates);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnDownload);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnHelpDesk);
            this.MitaTiaCommandBar.Controls.Add(this.cmdbar_btnAbout);
            this.MitaTiaCommandBar.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.MitaTiaCommandBar.Temporary = true;
            this.MitaTiaCommandBar.UpdateCounter = 16;
            // 
            // cmdbar_btnStartData
            // 
            this.cmdbar_btnStartData.Caption = "Start";
            this.cmdbar_btnStartData.ControlTag = "935e90f7-06d3-449d-9263-2c242f251735";
            this.cmdbar_btnStartData.DescriptionText = "Start streaming data ";
            this.cmdbar_btnStartData.Image = 0;
            this.cmdbar_btnStartData.ImageList = Excel2003BMPList;
            this.cmdbar_btnStartData.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnStartData.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnStartData.Temporary = true;
            this.cmdbar_btnStartData.TooltipText = "Start/Pause streaming data";
            this.cmdbar_btnStartData.UpdateCounter = 12;
            this.cmdbar_btnStartData.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnStartData_Click);
            // 
            // cmdbar_btnRefresh
            // 
            this.cmdbar_btnRefresh.Caption = "Refresh";
            this.cmdbar_btnRefresh.ControlTag = "6eb14d68-6a19-427c-a117-0ac3cf908bf2";
            this.cmdbar_btnRefresh.DescriptionText = "Refresh Data";
            this.cmdbar_btnRefresh.Image = 4;
            this.cmdbar_btnRefresh.ImageList = Excel2003BMPList;
            this.cmdbar_btnRefresh.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnRefresh.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnRefresh.Temporary = true;
            this.cmdbar_btnRefresh.TooltipText = "Refresh Data";
            this.cmdbar_btnRefresh.UpdateCounter = 16;
            this.cmdbar_btnRefresh.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnRefresh_Click);
            // 
            // cmdbar_btnMarketData
            // 
            this.cmdbar_btnMarketData.BeginGroup = true;
            this.cmdbar_btnMarketData.Caption = "Market Data";
            this.cmdbar_btnMarketData.ControlTag = "52d346c4-2c59-4d44-b526-f1357f4f8417";
            this.cmdbar_btnMarketData.DescriptionText = "Invoke Market data setup";
            this.cmdbar_btnMarketData.Image = 5;
            this.cmdbar_btnMarketData.ImageList = Excel2003BMPList;
            this.cmdbar_btnMarketData.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnMarketData.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnMarketData.Temporary = true;
            this.cmdbar_btnMarketData.TooltipText = "Invoke Market data setup";
            this.cmdbar_btnMarketData.UpdateCounter = 16;
            this.cmdbar_btnMarketData.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnMarketData_Click);
            // 
            // cmdbar_btnHistoricData
            // 
            this.cmdbar_btnHistoricData.Caption = "Historic Data";
            this.cmdbar_btnHistoricData.ControlTag = "910b0068-c716-4f48-9b25-786eb4a52a57";
            this.cmdbar_btnHistoricData.DescriptionText = "Invoke Historic data setup";
            this.cmdbar_btnHistoricData.Image = 6;
            this.cmdbar_btnHistoricData.ImageList = Excel2003BMPList;
            this.cmdbar_btnHistoricData.ImageTransparentColor = System.Drawing.Color.White;
            this.cmdbar_btnHistoricData.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnHistoricData.Temporary = true;
            this.cmdbar_btnHistoricData.TooltipText = "Invoke Historic data setup";
            this.cmdbar_btnHistoricData.UpdateCounter = 15;
            this.cmdbar_btnHistoricData.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnHistoricData_Click);
            // 
            // cmdbar_btnLoadSymbols
            // 
            this.cmdbar_btnLoadSymbols.BeginGroup = true;
            this.cmdbar_btnLoadSymbols.Caption = "Load Symbols";
            this.cmdbar_btnLoadSymbols.ControlTag = "ef84ef90-b9c8-4103-961a-30763d6605a7";
            this.cmdbar_btnLoadSymbols.DescriptionText = "Load Symbols";
            this.cmdbar_btnLoadSymbols.Image = 7;
            this.cmdbar_btnLoadSymbols.ImageList = Excel2003BMPList;
            this.cmdbar_btnLoadSymbols.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnLoadSymbols.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnLoadSymbols.Temporary = true;
            this.cmdbar_btnLoadSymbols.TooltipText = "Load Symbols";
            this.cmdbar_btnLoadSymbols.UpdateCounter = 14;
            this.cmdbar_btnLoadSymbols.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnLoadSymbols_Click);
            // 
            // cmdbar_btnSearchSymbols
            // 
            this.cmdbar_btnSearchSymbols.Caption = "Search Symbols";
            this.cmdbar_btnSearchSymbols.ControlTag = "9aa6f302-a9d6-424d-9285-76e1e9595a73";
            this.cmdbar_btnSearchSymbols.DescriptionText = "Search Symbols";
            this.cmdbar_btnSearchSymbols.Image = 8;
            this.cmdbar_btnSearchSymbols.ImageList = Excel2003BMPList;
            this.cmdbar_btnSearchSymbols.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnSearchSymbols.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnSearchSymbols.Temporary = true;
            this.cmdbar_btnSearchSymbols.TooltipText = "Search Symbols";
            this.cmdbar_btnSearchSymbols.UpdateCounter = 13;
            this.cmdbar_btnSearchSymbols.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnSearchSymbols_Click);
            // 
            // cmdbar_btnLoadFields
            // 
            this.cmdbar_btnLoadFields.BeginGroup = true;
            this.cmdbar_btnLoadFields.Caption = "Load Fields";
            this.cmdbar_btnLoadFields.ControlTag = "b0b8db37-be18-4b21-9fd9-641cb6fa1c0f";
            this.cmdbar_btnLoadFields.DescriptionText = "Load Fields";
            this.cmdbar_btnLoadFields.Image = 7;
            this.cmdbar_btnLoadFields.ImageList = Excel2003BMPList;
            this.cmdbar_btnLoadFields.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnLoadFields.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnLoadFields.Temporary = true;
            this.cmdbar_btnLoadFields.TooltipText = "Load Fields";
            this.cmdbar_btnLoadFields.UpdateCounter = 14;
            this.cmdbar_btnLoadFields.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnLoadFields_Click);
            // 
            // cmdbar_btnSearchFields
            // 
            this.cmdbar_btnSearchFields.Caption = "Search Fields";
            this.cmdbar_btnSearchFields.ControlTag = "6a2ee659-0e09-44bd-bbd5-9ec483d07e86";
            this.cmdbar_btnSearchFields.DescriptionText = "Search Fields";
            this.cmdbar_btnSearchFields.Image = 8;
            this.cmdbar_btnSearchFields.ImageList = Excel2003BMPList;
            this.cmdbar_btnSearchFields.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnSearchFields.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnSearchFields.Temporary = true;
            this.cmdbar_btnSearchFields.TooltipText = "Search Fields";
            this.cmdbar_btnSearchFields.UpdateCounter = 13;
            this.cmdbar_btnSearchFields.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnSearchFields_Click);
            // 
            // cmdbar_btnOrderGrid
            // 
            this.cmdbar_btnOrderGrid.BeginGroup = true;
            this.cmdbar_btnOrderGrid.Caption = "Orders";
            this.cmdbar_btnOrderGrid.ControlTag = "f099dc9e-fc2a-41eb-b84b-11bbcd929581";
            this.cmdbar_btnOrderGrid.DescriptionText = "Create Order Grid";
            this.cmdbar_btnOrderGrid.Image = 9;
            this.cmdbar_btnOrderGrid.ImageList = Excel2003BMPList;
            this.cmdbar_btnOrderGrid.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnOrderGrid.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnOrderGrid.Temporary = true;
            this.cmdbar_btnOrderGrid.TooltipText = "Create Order Grid";
            this.cmdbar_btnOrderGrid.UpdateCounter = 15;
            this.cmdbar_btnOrderGrid.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnOrderGrid_Click);
            // 
            // cmdbar_btnPositionGrid
            // 
            this.cmdbar_btnPositionGrid.Caption = "Positions";
            this.cmdbar_btnPositionGrid.ControlTag = "d6cbb54f-db1a-4090-ae78-c355e7ae7a62";
            this.cmdbar_btnPositionGrid.DescriptionText = "Create Position Grid";
            this.cmdbar_btnPositionGrid.Image = 11;
            this.cmdbar_btnPositionGrid.ImageList = Excel2003BMPList;
            this.cmdbar_btnPositionGrid.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnPositionGrid.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnPositionGrid.Temporary = true;
            this.cmdbar_btnPositionGrid.TooltipText = "Create Position Grid";
            this.cmdbar_btnPositionGrid.UpdateCounter = 11;
            this.cmdbar_btnPositionGrid.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnPositionGrid_Click);
            // 
            // cmdbar_btnDepositGrid
            // 
            this.cmdbar_btnDepositGrid.Caption = "Balances";
            this.cmdbar_btnDepositGrid.ControlTag = "cb4c19c1-4fe0-44b1-a09a-50f586286d18";
            this.cmdbar_btnDepositGrid.DescriptionText = "Create Account Balance Grid";
            this.cmdbar_btnDepositGrid.Image = 12;
            this.cmdbar_btnDepositGrid.ImageList = Excel2003BMPList;
            this.cmdbar_btnDepositGrid.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnDepositGrid.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnDepositGrid.Temporary = true;
            this.cmdbar_btnDepositGrid.TooltipText = "Create Account Balance Grid";
            this.cmdbar_btnDepositGrid.UpdateCounter = 12;
            this.cmdbar_btnDepositGrid.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnDepositGrid_Click);
            // 
            // cmdbar_btnConfigureExcel
            // 
            this.cmdbar_btnConfigureExcel.BeginGroup = true;
            this.cmdbar_btnConfigureExcel.Caption = "Settings";
            this.cmdbar_btnConfigureExcel.ControlTag = "5bb6786c-94ee-491f-8fdf-c6597284564b";
            this.cmdbar_btnConfigureExcel.DescriptionText = "Settings";
            this.cmdbar_btnConfigureExcel.Image = 13;
            this.cmdbar_btnConfigureExcel.ImageList = Excel2003BMPList;
            this.cmdbar_btnConfigureExcel.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnConfigureExcel.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnConfigureExcel.Temporary = true;
            this.cmdbar_btnConfigureExcel.TooltipText = "Open Beltafen EMS Settings";
            this.cmdbar_btnConfigureExcel.UpdateCounter = 13;
            this.cmdbar_btnConfigureExcel.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnConfigureExcel_Click);
            // 
            // cmdbar_btnFixLinks
            // 
            this.cmdbar_btnFixLinks.Caption = "Resolve Macros";
            this.cmdbar_btnFixLinks.ControlTag = "3828a5f7-5273-4e0d-ba3d-9d3873400fda";
            this.cmdbar_btnFixLinks.DescriptionText = "Resolve Macros";
            this.cmdbar_btnFixLinks.Image = 14;
            this.cmdbar_btnFixLinks.ImageList = Excel2003BMPList;
            this.cmdbar_btnFixLinks.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnFixLinks.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnFixLinks.Temporary = true;
            this.cmdbar_btnFixLinks.TooltipText = "Resolve Macros";
            this.cmdbar_btnFixLinks.UpdateCounter = 13;
            this.cmdbar_btnFixLinks.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnFixLinks_Click);
            // 
            // cmdbar_btnTemplates
            // 
            this.cmdbar_btnTemplates.Caption = "Templates";
            this.cmdbar_btnTemplates.ControlTag = "8d398a0f-299f-4c27-b2f0-0c50b6ecc0ff";
            this.cmdbar_btnTemplates.DescriptionText = "Templates";
            this.cmdbar_btnTemplates.Image = 15;
            this.cmdbar_btnTemplates.ImageList = Excel2003BMPList;
            this.cmdbar_btnTemplates.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnTemplates.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnTemplates.Temporary = true;
            this.cmdbar_btnTemplates.TooltipText = "Open Beltafen EMS Excel Templates Folder";
            this.cmdbar_btnTemplates.UpdateCounter = 11;
            this.cmdbar_btnTemplates.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnTemplates_Click);
            // 
            // cmdbar_btnDownload
            // 
            this.cmdbar_btnDownload.Caption = "Download";
            this.cmdbar_btnDownload.ControlTag = "427a8af6-e4d5-4157-9630-6fe5477dc712";
            this.cmdbar_btnDownload.DescriptionText = "Connect to Updates and Download Central";
            this.cmdbar_btnDownload.Image = 16;
            this.cmdbar_btnDownload.ImageList = Excel2003BMPList;
            this.cmdbar_btnDownload.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnDownload.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnDownload.Temporary = true;
            this.cmdbar_btnDownload.Visible = false;
            this.cmdbar_btnDownload.TooltipText = "Connect to Updates and Download Central";
            this.cmdbar_btnDownload.UpdateCounter = 11;
            this.cmdbar_btnDownload.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnDownload_Click);
            // 
            // cmdbar_btnHelpDesk
            // 
            this.cmdbar_btnHelpDesk.Caption = "Help";
            this.cmdbar_btnHelpDesk.ControlTag = "52a66698-634a-47e7-9b24-f4057ca4e997";
            this.cmdbar_btnHelpDesk.DescriptionText = "Help";
            this.cmdbar_btnHelpDesk.Image = 17;
            this.cmdbar_btnHelpDesk.ImageList = Excel2003BMPList;
            this.cmdbar_btnHelpDesk.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnHelpDesk.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnHelpDesk.Temporary = true;
            this.cmdbar_btnHelpDesk.TooltipText = "Open Help Documentation";
            this.cmdbar_btnHelpDesk.UpdateCounter = 11;
            this.cmdbar_btnHelpDesk.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnHelpDesk_Click);
            // 
            // cmdbar_btnAbout
            // 
            this.cmdbar_btnAbout.Caption = "About";
            this.cmdbar_btnAbout.ControlTag = "6ca3c4c4-0428-4302-b19a-e99b4a4ea20a";
            this.cmdbar_btnAbout.DescriptionText = "About";
            this.cmdbar_btnAbout.Image = 18;
            this.cmdbar_btnAbout.ImageList = Excel2003BMPList;
            this.cmdbar_btnAbout.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdbar_btnAbout.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
            this.cmdbar_btnAbout.Temporary = true;
            this.cmdbar_btnAbout.TooltipText = "Open About Window";
            this.cmdbar_btnAbout.UpdateCounter = 13;
            this.cmdbar_btnAbout.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.menu_btnAbout_Click);
            // 
            // AddinModule
            // 
            this.AddinName = "LorvoRix";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
        }

        public override System.ComponentModel.IContainer GetContainer()
        {
            if (this.components == null)
            {
                this.components = new System.ComponentModel.Container();
            }
            return this.components;
        }
    }
}
