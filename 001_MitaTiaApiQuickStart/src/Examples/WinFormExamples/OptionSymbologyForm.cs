/*
 * Two button handlers convert in opposite directions: each reads one side of the form, writes the
 * other and clears lblError on success. Any exception, from parsing or from the helper, is caught
 * and its message is shown in lblError instead.
 */
using System;
using System.Windows.Forms;
using MitaTia.Api.Domain;

namespace MitaTiaApiQuickStart.Examples.WinFormExamples
{
    /// <summary>
    /// Converts an option's root, expiration, put/call and strike to its symbol and back, through
    /// OptionSymbolHelper. It needs no server.
    /// </summary>
    public partial class OptionSymbologyForm : Form
    {
        public OptionSymbologyForm()
        {
            InitializeComponent();

            // The combo holds the enum values themselves, so SelectedItem casts straight back to
            // PutCall and a parsed value can be selected directly; index 0 keeps the cast from
            // seeing null.
            cmbPutCall.Items.Add(OptionSymbolHelper.PutCall.Call);
            cmbPutCall.Items.Add(OptionSymbolHelper.PutCall.Put);
            cmbPutCall.SelectedIndex = 0;
        }

        private void btnToSymbol_Click(object sender, EventArgs e)
        {
            try
            {
                // decimal.Parse throws on empty or non-numeric strike text, which ends up in
                // lblError. Only the date part of the picker is passed.
                txtSymbol.Text = OptionSymbolHelper.FieldsToSymbol(txtRoot.Text, dtpExpiration.Value.Date,
                    (OptionSymbolHelper.PutCall)cmbPutCall.SelectedItem, decimal.Parse(txtStrike.Text));
                lblError.Text = "";
            }
            catch (Exception xE)
            {
                lblError.Text = xE.Message;
            }
        }

        private void btnToFields_Click(object sender, EventArgs e)
        {
            try
            {
                string root;
                DateTime expiration;
                OptionSymbolHelper.PutCall putCall;
                decimal strike;
                OptionSymbolHelper.SymbolToFields(txtSymbol.Text, DateTime.Now, out root, out expiration, out putCall, out strike);
                // The fields are assigned only after SymbolToFields returns, so a symbol it
                // rejects leaves them unchanged.
                txtRoot.Text = root;
                dtpExpiration.Value = expiration;
                cmbPutCall.SelectedItem = putCall;
                txtStrike.Text = strike.ToString();
                lblError.Text = "";
            }
            catch (Exception xE)
            {
                lblError.Text = xE.Message;
            }
        }
    }
}
