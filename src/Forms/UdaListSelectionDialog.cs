/*
 * A WinForms dialog that shows a list of names and returns the user's pick. Callers set
 * Instructions, SelectedItem and MultiSelect and call SetItemNames before showing it. The Load
 * handler fills the list box and preselects an item. OK, Enter in the list or a double-click
 * copies the choice into SelectedItem (single mode) or SelectedItems (multi mode) and closes with
 * DialogResult.OK. An exception while loading is shown through MessageManager and closes the form.
 */
using System;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Keysight.N5467X.FwAdapter3.Forms
{
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    partial class UdaListSelectionDialog : Form
    {

        private readonly List<string> mItemNames = new List<string>();

        /// <summary>
        /// Filled only by mOK in multi-select mode, so it stays empty after a single-select OK or a
        /// cancel.
        /// </summary>
        private readonly Collection<string> mSelectedItems = new Collection<string>();
        internal UdaListSelectionDialog()
        {
            this.InitializeComponent();
        }

        internal bool MultiSelect { get; set; }

        internal string SelectedItem { get; set; }

        internal Collection<string> SelectedItems
        {
            get
            {
                return this.mSelectedItems;
            }
        }

        internal string Instructions { get; set; }

        internal void SetItemNames(IEnumerable<string> names)
        {
            // Null and empty names are dropped and duplicates are kept. Repeated calls append
            // rather than replace.
            this.mItemNames.AddRange(names.ToList().FindAll(name => !string.IsNullOrEmpty(name)));
        }

        private void UdaListSelectionDialog_Load(object sender, EventArgs e)
        {
            try
            {
                this.mLoad();
            }
            catch (Exception fatal)
            {
                MessageManager.Tell(fatal.Message, EMsgType.Error);
                this.Close();
            }
        }
        private void mLoad()
        {
            this.txtInstructions.Text = this.Instructions;

            foreach (string itemName in this.mItemNames)
            {
                this.lstItemNames.Items.Add(itemName);
            }

            this.lstItemNames.Select();

            // mGetIndexOfItemName also returns 0 when nothing matches, so an unknown SelectedItem
            // preselects the first entry. For example, with items a and b and SelectedItem "B",
            // index 1 is selected.
            var idxItem = 0;
            if (!string.IsNullOrEmpty(this.SelectedItem))
            {
                idxItem = this.mGetIndexOfItemName(this.SelectedItem);
            }

            // idxItem is either 0 or an index that was found, so with a non-empty list the
            // assignment stays in range. An empty list gets no selection.
            if (this.lstItemNames.Items.Count > 0 && this.lstItemNames.Items.Count >= (idxItem - 1))
            {
                this.lstItemNames.SelectedIndex = idxItem;
            }

            lstItemNames.SelectionMode = this.MultiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
                
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.mOK();
        }

        private int mGetIndexOfItemName(string label)
        {
            for (var i = 0; i < this.lstItemNames.Items.Count; i++)
            {
                // The comparison ignores case, and the first match wins when names repeat.
                if (string.Compare(label, this.lstItemNames.Items[i].ToString(), true) == 0)
                    return i;
            }

            return 0;
        }


        private void mOK()
        {
            if (this.MultiSelect)
            {
                foreach (string itemName in this.lstItemNames.SelectedItems)
                {
                    this.SelectedItems.Add(itemName);
                }
            }
            else
            {
                // Gives null when no item is selected.
                this.SelectedItem = this.lstItemNames.SelectedItem?.ToString();
            }


            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void lstItemNames_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Handled stops the list box from processing the Enter key any further once OK has
                // run.
                e.Handled = true;
                this.mOK();
            }

        }

        private void lstItemNames_DoubleClick(object sender, EventArgs e)
        {
            this.mOK();
        }
    }
}
