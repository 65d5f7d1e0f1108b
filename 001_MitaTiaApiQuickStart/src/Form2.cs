/*
 * Lets the user edit the shared default order settings in a small dialog and save them. The
 * constructor fills each combo box from a distinct copy of the matching list in the settings
 * object and preselects the stored default by exact text. The two side boxes are bound to a
 * dictionary of buy/sell names and their integer codes. While the form is open, KeyDown handlers
 * add typed text to a box's list when Enter or Tab is pressed, and KeyPress handlers uppercase
 * typed letters. Apply copies every list, default text, side, quantity, price and flag back into
 * the same settings object, merging the lists of paired boxes, then writes the settings to file
 * and closes.
 */
using System;

using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MitaTia.Api.Settings;
using Order = MitaTia.Api.Domain.Order;


namespace MitaTiaApiQuickStart
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Settings.Instance is read once, when the form is created; the constructor reads from
        /// this object and Apply writes into it.
        /// </summary>
        MitaTia.Api.Settings.Settings dataSettings = MitaTia.Api.Settings.Settings.Instance;
        /// <summary>
        /// Maps each side's display name to its integer code and feeds both side boxes. Keys must
        /// be unique, since Dictionary.Add throws on a duplicate.
        /// </summary>
        Dictionary<string, int> dict_bst = new Dictionary<string, int>();
        public Form2()
        {
            InitializeComponent();

            // symbol combo boxes
            cfgSymbolCombo.Items.AddRange(dataSettings.symbols.Distinct().ToArray());
            // FindStringExact returns -1 when the stored default is not in the list. That leaves
            // the box with no selection instead of failing.
            cfgSymbolCombo.SelectedIndex = cfgSymbolCombo.FindStringExact(dataSettings.default_symbol1);
            // exchange combo boxes
            cfgExchangesCombo1.Items.AddRange(dataSettings.exchanges.Distinct().ToArray());
            cfgExchangesCombo1.SelectedIndex = cfgExchangesCombo1.FindStringExact(dataSettings.default_exchange1);
            cfgExchangesCombo2.Items.AddRange(dataSettings.exchanges.Distinct().ToArray());
            cfgExchangesCombo2.SelectedIndex = cfgExchangesCombo2.FindStringExact(dataSettings.default_exchange2);
            // symbol 2
            cfgSymbol2Combo.Items.AddRange(dataSettings.symbols.Distinct().ToArray());
            cfgSymbol2Combo.SelectedIndex = cfgSymbolCombo.FindStringExact(dataSettings.default_symbol2);
            // routes
            cfgRouteCombo1.Items.AddRange(dataSettings.routes.Distinct().ToArray());
            cfgRouteCombo1.SelectedIndex = cfgRouteCombo1.FindStringExact(dataSettings.default_route1);
            cfgRouteCombo2.Items.AddRange(dataSettings.routes.Distinct().ToArray());
            cfgRouteCombo2.SelectedIndex = cfgRouteCombo2.FindStringExact(dataSettings.default_route2);
            // accounts
            cfgAccountCombo.Items.AddRange(dataSettings.accounts.Distinct().ToArray());
            cfgAccountCombo.SelectedIndex = cfgAccountCombo.FindStringExact(dataSettings.default_account);
            // neutral accounts
            cfgNeutralAccountCombo.Items.AddRange(dataSettings.neutral_accounts.Distinct().ToArray());
            cfgNeutralAccountCombo.SelectedIndex = cfgNeutralAccountCombo.FindStringExact(dataSettings.default_neutral_account);
            // expirations
            cfgExpirationCombo1.Items.Add("DAY");
            cfgExpirationCombo1.Items.Add("GTC");
            // Expiration is a drop-down list holding only DAY and GTC. A stored expiration other
            // than these leaves it unselected, and the user cannot type a new value.
            cfgExpirationCombo1.SelectedIndex = cfgExpirationCombo1.FindStringExact(dataSettings.default_expiration1);
            // price types
            cfgPriceTypeCombo.Items.AddRange(dataSettings.price_types.Distinct().ToArray());
            cfgPriceTypeCombo.SelectedIndex = cfgPriceTypeCombo.FindStringExact(dataSettings.default_price_type);

            // qty
            numQty1.Minimum = 0;
            // Maximum is raised before Value is set because a NumericUpDown throws
            // ArgumentOutOfRangeException when Value falls outside Minimum..Maximum. With the
            // default maximum of 100, a stored volume such as 500 would throw. A stored volume
            // below 0 or above 400,000,000 still throws.
            numQty1.Maximum = 400000000;
            numQty1.Increment = 100;
            numQty1.Value = dataSettings.default_volume1;

            // numQty2 gets the same range as numQty1 before its Value is set. The price box set
            // after it keeps the designer's range of 0.01 to 20000 with two decimal places, so a
            // stored default price outside that range throws in the same way.
            numQty2.Minimum = 0;
            numQty2.Maximum = 400000000;
            numQty2.Increment = 100;
            numQty2.Value = dataSettings.default_volume2;
            // price
            cfgPriceNumeric.Value = (decimal)dataSettings.default_price;
            // currencies
            cfgComboCurrencies1.Items.AddRange(dataSettings.currencies.Distinct().ToArray());
            cfgComboCurrencies1.SelectedIndex = cfgComboCurrencies1.FindStringExact(dataSettings.default_currency1);

            cfgComboCurrencies2.Items.AddRange(dataSettings.currencies.Distinct().ToArray());
            cfgComboCurrencies2.SelectedIndex = cfgComboCurrencies2.FindStringExact(dataSettings.default_currency2);

            // managers
            cfgMgrCombo.Items.AddRange(dataSettings.oms_managers.Distinct().ToArray());
            cfgMgrCombo.SelectedIndex = cfgMgrCombo.FindStringExact(dataSettings.default_oms_manager);
            // traders
            cfgTraderCombo.Items.AddRange(dataSettings.oms_traders.Distinct().ToArray());
            cfgTraderCombo.SelectedIndex = cfgTraderCombo.FindStringExact(dataSettings.default_oms_trader);
            // reason code
            cfgReasonCodeCombo.Items.AddRange(dataSettings.reason_codes.Distinct().ToArray());
            cfgReasonCodeCombo.SelectedIndex = cfgReasonCodeCombo.FindStringExact(dataSettings.default_reason_code);
            // strategies
            cfgUserStrategyCombo.Items.AddRange(dataSettings.user_strategies.Distinct().ToArray());
            cfgUserStrategyCombo.SelectedIndex = cfgUserStrategyCombo.FindStringExact(dataSettings.default_user_strategy);
            // custodian
            cfgCustodianCombo.Items.AddRange(dataSettings.custodians.Distinct().ToArray());
            cfgCustodianCombo.SelectedIndex = cfgCustodianCombo.FindStringExact(dataSettings.default_custodian);

            // Buy/Sell Options include
            foreach (MitaTia.Api.Domain.Order.OrderBuilder.BuySell value in Enum.GetValues(typeof(MitaTia.Api.Domain.Order.OrderBuilder.BuySell)))
            {
                // Each BuySell member is keyed by its name and stored with its value cast to int.
                dict_bst.Add(value.ToString(), (int)value);
            }
            // The buy-to-cover entry comes from settings rather than from the enum. Add throws
            // ArgumentException if its string equals a BuySell member name.
            dict_bst.Add(dataSettings.buy_to_cover_string, dataSettings.buy_to_cover_value);
            cmbSide1.DisplayMember = "Key";
            cmbSide1.ValueMember = "Value";
            // Binding a dictionary yields KeyValuePair items, so the box shows "Key" and "Value"
            // (the integer code) becomes SelectedValue.
            cmbSide1.DataSource = new BindingSource(dict_bst, null);

            cmbSide2.DisplayMember = "Key";
            cmbSide2.ValueMember = "Value";
            // Each box gets its own BindingSource. Two boxes on one BindingSource share its
            // current position, so choosing a side in one box would also change the other.
            cmbSide2.DataSource = new BindingSource(dict_bst, null);

            //claim required
            checkClaimRqd.Checked = dataSettings.claim_required;


            // Sides are selected only after DataSource is set, because the bound items exist only
            // once binding is in place.
            SelectBST(ref cmbSide1, dataSettings.buy_sell1);
            SelectBST(ref cmbSide2, dataSettings.buy_sell2);
        }
        /// <summary>
        /// Turns an integer side code back into its display name and selects that entry. The
        /// buy-to-cover code is checked first, so it wins if it equals a BuySell value; otherwise
        /// the first enum member with that value is used. An unknown code leaves the search string
        /// empty.
        /// </summary>
        void SelectBST(ref ComboBox box, int selValue)
        {
            String selValueStr = "";
            if (dataSettings.buy_to_cover_value == selValue)
            {
                selValueStr = dataSettings.buy_to_cover_string;
            }
            else
            {
                foreach (MitaTia.Api.Domain.Order.OrderBuilder.BuySell value in Enum.GetValues(typeof(MitaTia.Api.Domain.Order.OrderBuilder.BuySell)))
                {
                    if (selValue == (int)value)
                    {
                        selValueStr = value.ToString();
                        break;
                    }
                }
            }
            box.SelectedIndex = box.FindStringExact(selValueStr);
        }

        private void cfgAccountCombo_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void cfgNeutralAccountCombo_TextChanged(object sender, EventArgs e)
        {

        }

        private void cfgAccountCombo_TextChanged(object sender, EventArgs e)
        {

        }

        private void cfgSymbol2Combo_TextChanged(object sender, EventArgs e)
        {

        }

        private void cfgAccountCombo_Validating(object sender, CancelEventArgs e)
        {
            ComboBox currentBox = (ComboBox)sender;
            // Cancelling Validating keeps focus in the box until the text is cleared or passes
            // IsValidAccount. Empty text is always accepted.
            if ((currentBox.Text.Length > 0) && (IsValidAccount(currentBox.Text) == false))
            {
                e.Cancel = true;
            }
        }

        private void cfgNeutralAccountCombo_Validating(object sender, CancelEventArgs e)
        {
            ComboBox currentBox = (ComboBox)sender;
            if ((currentBox.Text.Length > 0) && (IsValidAccount(currentBox.Text) == false))
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Treats Enter or Tab as the end of typing. Any other key returns false, so AddItemToCombo
        /// does nothing.
        /// </summary>
        bool IsTextEntryCompleted(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Tab))
                return (true);

            return (false);
        }
        /// <summary>
        /// Accepts empty text. Otherwise it requires four alphanumeric groups separated by
        /// semicolons: "1;22;AB;9" passes and "1;22;AB" fails. Match searches anywhere in the text,
        /// so extra characters around such a run also pass; "X;1;2;3;4" matches. A new Regex is
        /// built on each call.
        /// </summary>
        bool IsValidAccount(String sText)
        {
            if (sText.Length <= 0)
                return (true);
            Regex reg = new Regex(@"([A-Za-z0-9]+);([A-Za-z0-9]+);([A-Za-z0-9]+);([A-Za-z0-9]+)");

            if (reg.Match(sText).Success)
                return (true);
            return (false);
        }
        private void cfgPriceTypeCombo_Leave(object sender, EventArgs e)
        {
        }

        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// On Enter or Tab, adds the box's current text as a new item unless an exact match already
        /// exists. FindStringExact ignores case, so typing "abc" when "ABC" is listed adds nothing.
        /// With bUpper, the new item is stored uppercased. The item only joins the box's list; it
        /// reaches the settings when Apply reads that list.
        /// </summary>
        private void AddItemToCombo(ComboBox cmb, KeyEventArgs e, bool bUpper)
        {
            string sText = cmb.Text;
            if (IsTextEntryCompleted(e) && cmb.FindStringExact(sText) < 0)
                cmb.Items.Add(bUpper ? sText.ToUpper() : sText);

        }
        private void cfgSymbolCombo_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgSymbol2Combo_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }


        private void cfgComboCurrencies_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgAccountCombo_KeyDown(object sender, KeyEventArgs e)
        {
            // An account is only added to the list when IsValidAccount accepts the text, which is
            // the same test the Validating handler applies.
            if (IsValidAccount(cfgAccountCombo.Text))
                AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgNeutralAccountCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (IsValidAccount(cfgNeutralAccountCombo.Text))
                AddItemToCombo((ComboBox)sender, e, true);
        }
        /// <summary>
        /// Copies the box items into a new list in display order. Each item must be a string,
        /// because the foreach casts to String and would throw InvalidCastException otherwise.
        /// </summary>
        List<String> GetComboList(ComboBox cmb)
        {
            List<String> list = new List<string>();
            foreach (String sItem in cmb.Items)
            {
                list.Add(sItem);
            }
            return list;
        }
        /// <summary>
        /// Appends lst2 to lst1 in place, so the caller's lst1 is changed. Returns a new list of
        /// distinct values in first-seen order: ["A","B"] and ["B","C"] give ["A","B","C"].
        /// Distinct uses default string equality, which is case-sensitive, unlike FindStringExact.
        /// </summary>
        List<String> MergeLists(List<String> lst1, List<String> lst2)
        {
            List<String> lst = new List<string>();
            lst1.AddRange(lst2);

            return lst1.Distinct().ToList();
        }

        void load_buysell(ref ComboBox box)
        {

        }
        private void btnApply_Click(object sender, EventArgs e)
        {
            {
                // Clear empties the current list object before a new merged list replaces it. The
                // merged list is built from the box items, so clearing does not change what is
                // saved.
                dataSettings.symbols.Clear();
                dataSettings.symbols = MergeLists(GetComboList(cfgSymbolCombo), GetComboList(cfgSymbol2Combo));
                // Defaults are taken from Text. Text that was typed but never confirmed with Enter
                // or Tab is saved as a default without being added to the list.
                dataSettings.default_symbol1 = cfgSymbolCombo.Text;
                dataSettings.default_symbol2 = cfgSymbol2Combo.Text;
                dataSettings.routes.Clear();
                dataSettings.routes = MergeLists(GetComboList(cfgRouteCombo1), GetComboList(cfgRouteCombo2));
                dataSettings.default_route1 = cfgRouteCombo1.Text;
                dataSettings.default_route2 = cfgRouteCombo2.Text;
                // SelectedValue is the boxed integer code from dict_bst. The cast needs a side
                // selected in each box, because a null value cannot be cast to int.
                dataSettings.buy_sell1 = (int)cmbSide1.SelectedValue;
                dataSettings.buy_sell2 = (int)cmbSide2.SelectedValue;
                // accounts
                dataSettings.accounts = GetComboList(cfgAccountCombo);
                dataSettings.default_account = cfgAccountCombo.Text;
                dataSettings.neutral_accounts = GetComboList(cfgNeutralAccountCombo);
                dataSettings.default_neutral_account = cfgNeutralAccountCombo.Text;
                dataSettings.default_expiration1 = cfgExpirationCombo1.Text;
                dataSettings.price_types = GetComboList(cfgPriceTypeCombo);
                dataSettings.default_price_type = cfgPriceTypeCombo.Text;
                // Quantities have no decimal places and a cap of 400,000,000, so the cast to int
                // fits. The price goes back as a double.
                dataSettings.default_volume1 = (int)numQty1.Value;
                dataSettings.default_volume2 = (int)numQty2.Value;
                dataSettings.default_price = (double)cfgPriceNumeric.Value;
                dataSettings.currencies.Clear();
                dataSettings.currencies = MergeLists(GetComboList(cfgComboCurrencies1), GetComboList(cfgComboCurrencies2));
                dataSettings.default_currency1 = cfgComboCurrencies1.Text;
                dataSettings.default_currency2 = cfgComboCurrencies2.Text;
                dataSettings.oms_managers = GetComboList(cfgMgrCombo);
                dataSettings.default_oms_manager = cfgMgrCombo.Text;
                dataSettings.oms_traders = GetComboList(cfgTraderCombo);
                dataSettings.default_oms_trader = cfgTraderCombo.Text;
                dataSettings.reason_codes = GetComboList(cfgReasonCodeCombo);
                dataSettings.default_reason_code = cfgReasonCodeCombo.Text;
                dataSettings.user_strategies = GetComboList(cfgUserStrategyCombo);
                dataSettings.default_user_strategy = cfgUserStrategyCombo.Text;
                dataSettings.custodians = GetComboList(cfgCustodianCombo);
                dataSettings.default_custodian = cfgCustodianCombo.Text;
                dataSettings.exchanges.Clear();
                dataSettings.exchanges = MergeLists(GetComboList(cfgExchangesCombo1), GetComboList(cfgExchangesCombo2));
                dataSettings.default_exchange1 = cfgExchangesCombo1.Text;
                dataSettings.default_exchange2 = cfgExchangesCombo2.Text;
                dataSettings.claim_required = checkClaimRqd.Checked;
                // The settings object is fully updated before WriteToFile, so the file gets every
                // field. Close runs only if the write returns without throwing.
                dataSettings.WriteToFile();
                Close();
            }
        }

        private void cfgMgrCombo_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgTraderCombo_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgCustodianCombo_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);

        }

        private void cfgUserStrategyCombo_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);

        }

        private void cfgReasonCodeCombo_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgComboCurrencies2_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgExpirationCombo2_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgRouteCombo2_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);

        }

        private void cfgRouteCombo1_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);

        }

        private void cfgExchangesCombo2_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }

        private void cfgExchangesCombo1_KeyDown(object sender, KeyEventArgs e)
        {
            AddItemToCombo((ComboBox)sender, e, true);
        }


        /// <summary>
        /// Replaces a typed letter with its uppercase form before the box inserts it, so typed text
        /// appears uppercase as it is entered. Digits, punctuation and control keys pass through
        /// unchanged. Every editable combo's KeyPress handler uses this.
        /// </summary>
        private void MakeUpper(object sender, KeyPressEventArgs e)
        {
            if (char.IsLetter(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }
        private void cfgAccountCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgNeutralAccountCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgSymbolCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgExchangesCombo1_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgComboCurrencies1_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgRouteCombo1_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgSymbol2Combo_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void cfgSymbol2Combo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgExchangesCombo2_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgComboCurrencies2_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgRouteCombo2_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgMgrCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgTraderCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgCustodianCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgUserStrategyCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }

        private void cfgReasonCodeCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            MakeUpper(sender, e);
        }
    }
}
