using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace LorvoRix
{
    /// <summary>
    /// Shared helpers for editing list boxes in place; one instance serves every form through
    /// Instance.
    /// </summary>
    class ControlUtil
    {
        #region Singleton methods
        private static ControlUtil _instance = new ControlUtil();

        public static ControlUtil Instance
        {
            get { return _instance; }
        }
        #endregion

        /// <summary>
        /// Overlays the text box on the selected list item so it can be edited in place. With
        /// nothing selected the last item is chosen, and an empty list first gets a blank item so
        /// there is always a row to edit.
        /// </summary>
        public void ShowEditBox(ref ListBox lstBox, ref TextBox txtBox)
        {
            try
            {
                if (lstBox.SelectedIndex < 0)
                {
                    //default to first item
                    if (lstBox.Items.Count == 0)
                    {
                        lstBox.SelectedIndex = lstBox.Items.Add("");
                    }
                    else
                    {
                        lstBox.SelectedIndex = (lstBox.Items.Count - 1);
                    }
                }
                Rectangle itmRect =lstBox.GetItemRectangle(lstBox.SelectedIndex);
                string strItm = (string)lstBox.Items[lstBox.SelectedIndex];

                //Update the quick edit box with item's rectanlge
                txtBox.Location = new Point(itmRect.X+2, itmRect.Y+2);
                txtBox.Size = new Size(itmRect.Width-10, itmRect.Height-2);
                txtBox.Show();
                // The text box becomes a child of the list box, so the item rectangle, which is in
                // the list's client coordinates, places it over the row.
                lstBox.Controls.AddRange(new System.Windows.Forms.Control[] { txtBox });
               
                //Populate the edit box with the selected item's value
                txtBox.Text = strItm;
                txtBox.Focus();
                txtBox.SelectAll();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// applies the quick edit box text to the list and hides the box
        /// </summary>
        /// <param name="l"></param>
        /// <param name="e"></param>
        public void FocusOrEditOver(ref ListBox l, ref TextBox e)
        {
            // Commits the edit: the first non-blank comma-separated piece replaces the selected
            // item and the rest are appended at the end. Nothing is written when no item is
            // selected.
            string strTemp="";
            try
            {
                //remove any comma-separated symbols over the textbox items.
                strTemp = e.Text.Trim();
                if (strTemp.Length > 0)
                {
                    //if more than one symbol found, add the remaining one at the end oftheir respective lists
                    string[] arrStr = strTemp.Split(',');
                    
                    bool bFirst = true;
                    foreach (string strItem in arrStr)
                    {
                        string strT = strItem.Trim();
                        if ( strT != "" && l.SelectedIndex != -1)
                        {
                            if (bFirst)
                            {
                                l.Items[l.SelectedIndex] = strT;
                                bFirst = false;
                            }
                            else
                            {
                                l.Items.Add(strT);
                            }
                        }
                    }
                    e.Text = ""; //comma's are not allowed in cell.
                }
                else if ((l.SelectedIndex != -1) && (l.Items[l.SelectedIndex].ToString() == ""))
                {
                    //remove the item empty item after a user enters a symbol and tabs out and nothing found.
                    l.Items.RemoveAt(l.SelectedIndex);
                }
                e.Hide();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Appends every non-blank comma-separated piece as a new item and clears the box.
        /// Duplicates are not checked here, unlike AddItem.
        /// </summary>
        public void TextEditOver(ref ListBox l, ref TextBox e)
        {
            string strTemp = "";
            try
            {
                //If more than one symbol exists in the textbox, break them into their respective lines
                strTemp = e.Text.Trim();
                if (strTemp.Length > 0)
                {
                    string[] arrStr = strTemp.Split(',');
                    foreach (string strItem in arrStr)
                    {
                        string strT = strItem.Trim();
                        if (strT != "")
                        {
                            l.Items.Add(strT);
                        }
                    }
                }
                e.Clear();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Swaps the text of the selected item with the one above and keeps it selected. Items are
        /// written back as strings.
        /// </summary>
        public void MoveUp(ref ListBox lb)
        {
            //move selected list item up one level
            if ( lb.SelectedIndex != -1 && lb.SelectedIndex != 0)
            {
                int selectedindex = lb.SelectedIndex;
                string valueCurrent  = lb.Items[selectedindex].ToString();
                string valuePrevious = lb.Items[selectedindex - 1].ToString();

                lb.Items[selectedindex - 1] = valueCurrent;
                lb.Items[selectedindex] = valuePrevious;
                lb.SelectedIndex = selectedindex - 1;
            }
        }
        /// <summary>
        /// Mirror of MoveUp; the last item cannot move down.
        /// </summary>
        public void MoveDown(ref ListBox lb)
        {
            //Move selected list item down one level
            if (lb.SelectedIndex != -1 && lb.SelectedIndex != lb.Items.Count-1)
            {
                int selectedindex = lb.SelectedIndex;
                string valueCurrent = lb.Items[selectedindex].ToString();
                string valueNext = lb.Items[selectedindex+1].ToString();

                lb.Items[selectedindex + 1] = valueCurrent;
                lb.Items[selectedindex] = valueNext;
                lb.SelectedIndex = selectedindex + 1;
            }
        }
        public void AddItem(ref ListBox lb, string addstr)
        {
            //if ItemName already exisits don't add it again.
            string strT = addstr.Trim();
            // Contains is an exact, case-sensitive match on the trimmed text.
            if ((strT != "") && !lb.Items.Contains(strT))
            {
                lb.Items.Add(strT);
            }
        }
        public void DeleteItem(ref ListBox lb)
        {
            int selectindex = lb.SelectedIndex;
            if (selectindex != -1)
            {
                lb.Items.RemoveAt(lb.SelectedIndex);
            }
            // Keeps the same index selected so the item that moved up into the gap gets the
            // selection; after deleting the last item this index is past the end and the selection
            // is left as is.
            if (selectindex < lb.Items.Count)
            {
                lb.SelectedIndex = selectindex;
            }
        }
        public void ClearItems(ref ListBox lb)
        {
            lb.Items.Clear();
        }
        /// <summary>
        /// Replaces the list contents, skipping blank lines.
        /// </summary>
        public void LoadListBox (ref ListBox lb, ref List<string> lst)
        {
            //clear data
            lb.Items.Clear();

            foreach (string strLine in lst)
            {
                string strTemp = strLine.Trim(); //already trimmed while reading the file
                if (strTemp != "")
                {
                    lb.Items.Add(strTemp);
                }
            }
        }
        /// <summary>
        /// Returns trimmed, non-blank items with case-sensitive duplicates dropped, first
        /// occurrence kept, in list order.
        /// </summary>
        public List<string> GetListItems(ref ListBox lb)
        {
            List<string> newlist = new List<string>();

            foreach (string strLine in lb.Items)
            {
                string strTemp = strLine.Trim();
                if ((strTemp != "") && !newlist.Contains(strTemp))
                {
                    newlist.Add(strTemp);
                }
            }
            return newlist;
        }
        /// <summary>
        /// Checked items are not trimmed; only exact duplicates are dropped.
        /// </summary>
        public List<string> GetCheckedItems(ref CheckedListBox lb)
        {
            List<string> newlist = new List<string>();

            foreach (string strLine in lb.CheckedItems)
            {
                if (!newlist.Contains(strLine))
                {
                    newlist.Add(strLine);
                }
            }
            return newlist;
        }
 

        /// <summary>
        /// Needs a form with a Parent; the offset is in screen pixels from the parent's corner.
        /// </summary>
        public void frmPosition(ref Form frm)
        {
            // Set the modal form's location to be 1000px from
            // the top of its parent and 1000px from the left.
            frm.Left = frm.Parent.Left + 1000;
            frm.Top = frm.Parent.Top + 1000;
        }
    }
}
