/*
 * Loads order rows from an Excel worksheet into SubmitOrder objects, then submits, cancels or
 * re-tags them as a group. ReadRange must run first: it reads the header row of integer field ids,
 * which acts as the schema, turns each following non-empty row into a SubmitOrder, and remembers
 * both anchor ranges for later calls. In a 64-bit process the order operations go one order at a
 * time through the dynamic OrderEntry object from ComFactoryUtil. Otherwise they start the
 * DataCache and hand the whole list to SubmitOrderGroups. A password, once entered in the dialog,
 * is kept in a static field and reused by every instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using CalmeVo.Cache;
using System.Reflection;
using System.Windows.Forms;

namespace CalmeVo
{
    /// <summary>
    /// Exposed to COM with a fixed Guid so that worksheet VBA can create it and call its public
    /// methods in the order AddOrder/SetField or ReadRange, then SendOrders, CancelOrders or
    /// RefreshOrders.
    /// </summary>
    [ComVisible(true)]
    [Guid("80621641-3504-3BF7-8CB6-043A7AFB6546")]
    public class OrderList
    {
        /// <summary>
        /// Static, so a password typed into the dialog once is shared by every OrderList in the
        /// process and is not asked for again.
        /// </summary>
        private static string _password;
        /// <summary>
        /// Grows with each AddOrder or successful ReadRange and is never cleared, so reading the
        /// same range twice queues each order twice.
        /// </summary>
        private readonly List<SubmitOrder> _lst = new List<SubmitOrder>();

        /// <summary>
        /// Kept from the last ReadRange call; RefreshOrders rescans the sheet from these anchors
        /// and throws if ReadRange was never called.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Range _schemaRow;
        private Microsoft.Office.Interop.Excel.Range _firstOrderRow;

        public OrderList() { }

        public void AddOrder()
        {
            _lst.Add(new SubmitOrder());
        }

        public int NumOrders()
        {
            return _lst.Count;
        }

        /// <summary>
        /// idx indexes the list in insertion order, so it must be below NumOrders(), or the list
        /// throws.
        /// </summary>
        public void SetField(int idx, int fid, string val)
        {
            _lst[idx].SetField(fid, val);
        }

        /// <summary>
        /// CodeBase gives the loaded assembly's location in URI form rather than as a plain file
        /// path.
        /// </summary>
        public string GetInstallLocation()
        {
            return Assembly.GetExecutingAssembly().CodeBase;
        }

        public bool ReadRange(
            Microsoft.Office.Interop.Excel.Range schemaRow,
            Microsoft.Office.Interop.Excel.Range firstOrderRow,
            Microsoft.Office.Interop.Excel.Range lastOrderRow=null,
            bool displayResult=true)
        {
            // Both anchors are stored before validation, so RefreshOrders can still use them even
            // when this read fails.
            _schemaRow = schemaRow;
            _firstOrderRow = firstOrderRow;
            string error;
            var lst = ReadOrdersFromRange(schemaRow, firstOrderRow, lastOrderRow, out error);
            if (lst == null) {
                if (displayResult) {
                    Popper.Pop(error);
                }
                return false;
            }
            // Only a fully valid read is appended; a single invalid row leaves the list unchanged.
            _lst.AddRange(lst);
            return true;
        }

        public void SendOrdersByProxy()
        {
            foreach (var sub in _lst) {
                if (sub.Active != 1) {
                    continue;
                }

                // Account must hold at least four comma-separated parts; with fewer, the index
                // throws, and SendOrders catches this and shows it as an error.
                var accs = sub.Account.Split(',');
                dynamic orderEntry = ComFactoryUtil.OrderEntry;
                orderEntry.SendOrder(sub.Tag, accs[0], accs[1], accs[2], accs[3], sub.Route,
                    sub.Symbol, sub.BuyOrSell, sub.Volume, sub.Price, sub.TimeInForce);
            }
        }

        /// <summary>
        /// In a 64-bit process the password and flag arguments are ignored and the proxy path sends
        /// every active order. In a 32-bit process an explicit password skips the login and
        /// permission checks and the dialog. An empty one requires a logged-in, permitted user and
        /// falls back to the cached or prompted password.
        /// </summary>
        public bool SendOrders(string password, bool prompt, bool displayResult,
            bool submitNew, bool updateExisting)
        {
            if (Environment.Is64BitProcess) {
                try {
                    SendOrdersByProxy();
                    return true;
                }
                catch (Exception ex) {
                    Popper.Error(ex.Message);
                    return false;
                }
            }
            
            DataCache.Start();
            var dc = DataCache.Instance;

            if (String.IsNullOrEmpty(password)) {
                if (!Perms.IsLoggedIn()) {
                    Popper.Error("Please log in with the 'Start' button before submitting orders.");
                    return (false);
                }

                if (!Perms.IsPermedForExcel()) {
                    Popper.Error("The MITATIAFOREXCEL is required; please contact Contoso Support.");
                    return (false);
                }

                if (String.IsNullOrEmpty(_password)) {
                    var pwd = new PasswordForm();
                    // Cancelling the dialog aborts before anything is cached, so the next call
                    // prompts again.
                    if (pwd.ShowDialog() == DialogResult.Cancel) {
                        return (false);
                    }

                    _password = pwd.Password;
                }
                password = _password;
            }
            
            // Grouping is done against the cache's MyRt, which is only available after
            // DataCache.Start has run.
            var groups = new SubmitOrderGroups(_lst, dc.MyRt);
            string msg;
            bool success = groups.DoSubmit(password, submitNew, updateExisting, out msg);

            if (displayResult) {
                if (success) {
                    Popper.Pop(msg);
                }
                else {
                    Popper.Error(msg);
                }
            }

            return (success);
        }        

        /// <summary>
        /// The 64-bit path cancels each order whose tag still maps to a non-blank id, ignores the
        /// matched and unmatched flags, and always returns true. The 32-bit path leaves the choice
        /// to SubmitOrderGroups.DoCancel.
        /// </summary>
        public bool CancelOrders(bool prompt, bool displayResult, bool cancelMatched, bool cancelUnmatched)
        {
            if (Environment.Is64BitProcess) {
                foreach (var sub in _lst) {
                    dynamic orderEntry = ComFactoryUtil.OrderEntry;
                    if (!String.IsNullOrWhiteSpace(orderEntry.LookupId(sub.Tag))) {
                        orderEntry.CancelOrder(sub.Tag);
                    }
                }
                return (true);
            }
            
            DataCache.Start();
            var dc = DataCache.Instance;
            var groups = new SubmitOrderGroups(_lst, dc.MyRt);
            string msg;
            var success = groups.DoCancel("", cancelMatched, cancelUnmatched, out msg);
            if (displayResult) {
                Popper.Pop(msg);
            }
            return (success);
        }
        
        /// <summary>
        /// Rewrites the tag column only when none of the listed orders is still live, since a live
        /// order would lose its link to its tag. If a live order is found, it returns false before
        /// touching the sheet.
        /// </summary>
        public bool RefreshOrders(bool displayResult)
        {
            if (Environment.Is64BitProcess) {
                foreach (var sub in _lst) {
                    dynamic orderEntry = ComFactoryUtil.OrderEntry;
                    string id = orderEntry.LookupId(sub.Tag);
                    if (!String.IsNullOrWhiteSpace(id)) {
                        Popper.Error("Unable to refresh order tags.  Order {0} ({1} {2}) is still live.",
                            sub.Tag, sub.BuyOrSell, sub.Symbol);
                        return false;
                    }
                }
            }
            else {
                DataCache.Start();
                var dc = DataCache.Instance;
                var groups = new SubmitOrderGroups(_lst, dc.MyRt);
                // Only the first live match is reported, and the message is skipped when
                // displayResult is false, but the refusal happens either way.
                if (groups.MatchedLiveSubmits.Count > 0) {
                    if (displayResult) {
                        var sub = groups.MatchedLiveSubmits[0];
                        Popper.Error("Unable to refresh order tags.  Order {0} ({1} {2}) is still live.",
                            sub.Item2.Tag, sub.Item2.BuyOrSell, sub.Item2.Symbol);
                    }
                    return false;
                }
            }
            
            var sheet = new MySheet(_firstOrderRow.Worksheet);
            // Walks down the order rows until the first blank cell in the anchor column;
            // lastOrderRow is not taken into account here.
            for (int row = _firstOrderRow.Row; !sheet.Empty(row, _firstOrderRow.Column); row++) {
                // Scans the schema row across to its first blank cell, treating columns with
                // non-numeric headers as not matching.
                for (int col = _schemaRow.Column; ; col++) {
                    var val = sheet.Val(_schemaRow.Row, col);
                    if (String.IsNullOrEmpty(val)) {
                        break;
                    }
                    int fid;
                    if (int.TryParse(val, out fid)) {
                        if (fid != 20692) {
                            continue;
                        }
                        // Cells driven by a live RTD formula are left alone, so only static tags
                        // are overwritten.
                        if (!sheet.IsRtdCell(row, col)) {
                            _firstOrderRow.Worksheet.Cells[row, col].Value = MakeTag(DateTime.Now, _firstOrderRow.Row - 1 + row);
                        }
                    }
                }
            }
            return (true);
        }
        
        /// <summary>
        /// Returns null together with an error message on any problem, so a caller gets either
        /// every active valid row or none.
        /// </summary>
        private List<SubmitOrder> ReadOrdersFromRange(
            Microsoft.Office.Interop.Excel.Range schemaRow,
            Microsoft.Office.Interop.Excel.Range firstOrderRow,
            Microsoft.Office.Interop.Excel.Range lastOrderRow,
            out string error)
        {
            if (schemaRow == null) {
                error = "Schema row required";
                return (null);
            }

            if (firstOrderRow == null) {
                error = "First order row required";
                return (null);
            }

            if (firstOrderRow.Worksheet != schemaRow.Worksheet) {
                error = "Schema and orders must be in same worksheet";
                return (null);
            }

            if (lastOrderRow != null) {
                if (lastOrderRow.Worksheet != firstOrderRow.Worksheet) {
                    error = "first and last order rows must be in same worksheet";
                    return (null);
                }
                // lastOrderRow is inclusive; for example, rows 5 to 5 read exactly one order.
                if (lastOrderRow.Row < firstOrderRow.Row) {
                    error = "Last order row must come AFTER first order row";
                    return (null);
                }
                if (lastOrderRow.Column != firstOrderRow.Column) {
                    error = "First and last order row must start in same column";
                    return (null);
                }
            }
            
            var schema = new List<int>();
            var sheet = new MySheet(schemaRow.Worksheet);
            var row = schemaRow.Row;
            var col = schemaRow.Column;
            bool foundNonZeroFid = false;

            // Built up front and appended to schema errors, using A1-style addresses of both
            // anchors to point at the VBA that supplied them.
            var extra = String.Format(
                "This worksheet's VBA code indicates the schema row starts at cell {0} " + 
                "and the order data starts at cell {1}.  If the order entry grid has been relocated, " +
                "then you can resolve this error by updating the VBA code.",
                schemaRow.get_Address(Type.Missing, Type.Missing, 
                Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing),
                firstOrderRow.get_Address(Type.Missing, Type.Missing, 
                Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing)
               );


            // For example, header cells "5", "0", "12" followed by a blank give the schema [5, 0,
            // 12]; zero entries are kept so that later columns stay aligned.
            for (; ; col++) {
                var val = sheet.Val(row, col);
                if (String.IsNullOrEmpty(val)) {
                    break;
                }
                int fid;
                if (!int.TryParse(val, out fid)) {
                    error =
                        String.Format("Got unexpected value \"{0}\" in column {1} of schema row.  " + extra,
                            val, col);
                    return (null);
                }
                schema.Add(fid);
                if (fid != 0) {
                    foundNonZeroFid = true;
                }
            }
            
            // A row made only of zeros maps no fields, so it is rejected as a misplaced grid.
            if (!foundNonZeroFid)
            {
                error = "No non-zero FIDs found in schema row.  " + extra;
                return (null);
            }
            
            var ret = new List<SubmitOrder>();

            var orderRow = firstOrderRow.Row;
            for (; ; orderRow++) {
                // The first empty cell in the anchor column ends the data even when lastOrderRow
                // lies further down.
                if (sheet.Empty(orderRow, firstOrderRow.Column)) {
                    break;
                }
                
                if (lastOrderRow != null && orderRow > lastOrderRow.Row)
                {
                    break;
                }
                
                var so = new SubmitOrder();
                so.Init(sheet, orderRow, firstOrderRow.Column, schema);

                // Inactive rows are skipped before validation, so they may hold incomplete data
                // without causing an error.
                if (so.Active == 0) {
                    continue;
                }

                if (!so.Validate()) {
                    error = String.Format("ERROR: {0} at row {1}", so.Error, orderRow);
                    return (null);
                }
                ret.Add(so);
            }
            error = "";
            return (ret);
        }

        /// <summary>
        /// Builds a tag from the time of day and the given number; for example, 09:05:07 and row 12
        /// give "090507-012". Numbers above 999 simply print with more digits.
        /// </summary>
        internal static string MakeTag(DateTime dt, int row)
        {
            return (String.Format("{0:00}{1:00}{2:00}-{3:000}", dt.Hour, dt.Minute, dt.Second, row));
        }
    }
}
