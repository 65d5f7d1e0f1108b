/*
 * Connects the add-in's three button surfaces to one set of actions: the ribbon, the worksheet
 * menu popup and the custom command bar. Ribbon clicks go through small rib_ adapters that drop
 * the ribbon-only arguments and call the matching menu_ handler, and command bar buttons are wired
 * straight to those same menu_ handlers. Each menu_ handler passes the host Excel application to a
 * shared RTExcelUIHelper instance. The Start/Pause handler also keeps the toggle state in bStart
 * and updates the caption and image of all three start buttons together.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using AddinExpress.MSO;

namespace LorvoRix
{
    public partial class AddinModule
    {
        /// <summary>
        /// Runs during COM registration of the assembly and hands the type to the framework's own
        /// registration routine.
        /// </summary>
        [ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            AddinModule.ADXRegister(t);
        }

        /// <summary>
        /// Runs during COM unregistration and reverses AddinRegister through the framework.
        /// </summary>
        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            AddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// The as cast yields null instead of throwing when the host application is not an Excel
        /// _Application.
        /// </summary>
        public Microsoft.Office.Interop.Excel._Application ExcelApp
        {
            get
            {
                return HostApplication as Microsoft.Office.Interop.Excel._Application;
            }
        }

        /// <summary>
        /// The ribbon adapters ignore control and pressed and pass only sender, so the ribbon, menu
        /// and command bar all run the same code for the same action.
        /// </summary>
        private void rib_btnRefresh_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnRefresh_Click(sender);
        }

        private void rib_btnStartData_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnStartData_Click(sender);
        }

        private void rib_btnHistoricData_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnHistoricData_Click(sender);
        }

        private void rib_btnMarketData_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnMarketData_Click(sender);
        }

        private void rib_btnLoadSymbols_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnLoadSymbols_Click(sender);
        }

        private void rib_btnSearchSymbols_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnSearchSymbols_Click(sender);
        }

        private void rib_btnLoadFields_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnLoadFields_Click(sender);
        }

        private void rib_btnSearchFields_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnSearchFields_Click(sender);
        }

        private void rib_btnDepositGrid_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnDepositGrid_Click(sender);
        }

        private void rib_btnOrderGrid_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnOrderGrid_Click(sender);
        }

        private void rib_btnPositionGrid_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnPositionGrid_Click(sender);
        }

        private void rib_btnAbout_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnAbout_Click(sender);
        }

        private void rib_btnConfigureExcel_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnConfigureExcel_Click(sender);
        }

        private void rib_btnDownload_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnDownload_Click(sender);
        }

        private void rib_btnFixLinks_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnFixLinks_Click(sender);
        }

        private void rib_btnHelpDesk_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnHelpDesk_Click(sender);
        }

        private void rib_btnTemplates_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            menu_btnTemplates_Click(sender);
        }

        /// <summary>
        /// Shared by every handler below, so any state the helper keeps lasts across clicks for the
        /// life of the add-in module.
        /// </summary>
        private RTExcelUIHelper commonUI = new RTExcelUIHelper();
        /// <summary>
        /// True means the next click on a start button starts streaming; false means it pauses.
        /// </summary>
        private bool bStart = true;
        /// <summary>
        /// Set on the first successful start and never cleared, not even when streaming stops.
        /// </summary>
        private bool bEverStarted = false;

        /// <summary>
        /// Toggles streaming. State and buttons change only when the helper returns true; on false,
        /// bStart and all captions stay as they were, so the next click tries the same branch
        /// again.
        /// </summary>
        private void menu_btnStartData_Click(object sender)
        {
            if (bStart == true)
            {
                if (commonUI.OnStartData() == true)
                {
                    // Index 2 is the pause image and index 0 the play image in both
                    // ToolBarImageList and Excel2003BMPList, so one index works for every surface.
                    // The ribbon button keeps its large list and the other two keep the 16-pixel
                    // list.
                    menu_btnStartData.Image = 2;
                    menu_btnStartData.ImageList = Excel2003BMPList;
                    menu_btnStartData.Caption = "Pause";
                    rib_btnStartData.Image = 2;
                    rib_btnStartData.ImageList = ToolBarImageList;
                    rib_btnStartData.Caption = "Pause";
                    cmdbar_btnStartData.Image = 2;
                    cmdbar_btnStartData.ImageList = Excel2003BMPList;
                    cmdbar_btnStartData.Caption = "Pause";

                    bStart = false;
                    bEverStarted = true;

                    // check user roles - trade access
                    if (commonUI.UserCanTrade() == false)
                    {
                        // The order, position and balance buttons are disabled on all three
                        // surfaces at once. This method never enables them again, so they stay off
                        // after a later pause and restart.
                        rib_btnOrderGrid.Enabled = false;
                        rib_btnPositionGrid.Enabled = false;
                        rib_btnDepositGrid.Enabled = false;

                        menu_btnOrderGrid.Enabled = false;
                        menu_btnPositionGrid.Enabled = false;
                        menu_btnDepositGrid.Enabled = false;

                        cmdbar_btnOrderGrid.Enabled = false;
                        cmdbar_btnPositionGrid.Enabled = false;
                        cmdbar_btnDepositGrid.Enabled = false;
                    }

                }
            }
            else
            {
                if (commonUI.OnStopData() == true)
                {
                    menu_btnStartData.Image = 0;
                    menu_btnStartData.ImageList = Excel2003BMPList;
                    menu_btnStartData.Caption = "Start";
                    rib_btnStartData.Image = 0;
                    rib_btnStartData.ImageList = ToolBarImageList;
                    rib_btnStartData.Caption = "Start";
                    cmdbar_btnStartData.Image = 0;
                    cmdbar_btnStartData.ImageList = Excel2003BMPList;
                    cmdbar_btnStartData.Caption = "Start";

                    bStart = true;
                }
            }
        }

        private void menu_btnRefresh_Click(object sender)
        {
            // The property is copied into a local because C# cannot pass a property by ref.
            // Anything the helper assigns to the parameter changes only this local.
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnRefreshData(ref _App);
        }

        private void menu_btnMarketData_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            // After a successful setup, bStart is forced to true so the toggle always takes the
            // start branch. For example, if streaming is already on (bStart false) and setup
            // succeeds, OnStartData is called again; if that succeeds, the captions read "Pause"
            // once more.
            if (commonUI.OnSetupMarketData(ref _App) == true)
            {
                bStart = true;
                menu_btnStartData_Click(sender);
            }
        }

        private void menu_btnHistoricData_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            // Follows the same forced-start path as market data setup, with the historic setup
            // call as the gate.
            if (commonUI.OnSetupHistoricData(ref _App) == true)
            {
                bStart = true;
                menu_btnStartData_Click(sender);
            }
        }

        private void menu_btnLoadSymbols_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnLoadSymbols(ref _App);
        }

        private void menu_btnSearchSymbols_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnSearchSymbol(ref _App);
        }

        private void menu_btnLoadFields_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnLoadFields(ref _App);
        }

        private void menu_btnSearchFields_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnSearchFields(ref _App);
        }

        private void menu_btnOrderGrid_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnOrders(ref _App);
        }

        private void menu_btnPositionGrid_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnPositions(ref _App);
        }

        private void menu_btnDepositGrid_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnBalances(ref _App);
        }

        private void menu_btnConfigureExcel_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnConfigureExcel(ref _App);
        }

        private void menu_btnFixLinks_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnFixLinks(ref _App);
        }

        private void menu_btnTemplates_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnTemplates(ref _App);
        }

        private void menu_btnDownload_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            // The download buttons are created hidden on every surface, so this handler runs only
            // if they are made visible elsewhere.
            commonUI.OnDownload(ref _App);
        }

        private void menu_btnHelpDesk_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnHelpDesk(ref _App);
        }

        private void menu_btnAbout_Click(object sender)
        {
            Microsoft.Office.Interop.Excel._Application _App = ExcelApp;
            commonUI.OnAbout(ref _App);
        }
    }
}
