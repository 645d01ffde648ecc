/*
 * A WinForms dialog that lets the user pick one Choice from a combo box: it shows each Name and
 * returns the matching Value in SelectedChoiceValue. Callers set Caption, Instructions, Choices,
 * CanEdit and optionally SelectedChoiceValue before showing it. Form_Load fills the combo and
 * preselects the choice whose Value matches. Under EditType.ValueOnly the combo accepts typed
 * text, which OnOK can return as the result. Cancel empties the result and closes with
 * DialogResult.Cancel.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Keysight.DigitalTestApps.Framework.TestSteps;

namespace Keysight.N5467X.FwAdapter3.Forms
{
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public partial class UserConfigComboDialog : System.Windows.Forms.Form
    {
        [Browsable(false)]
        public UserConfigComboDialog()
        {
            this.InitializeComponent();
        }

        [Browsable(false)]
        public void Cancel()
        {
            // Invoke runs OnCancel on the thread that owns the form, so Cancel can be called from
            // another thread. The form's handle must already exist.
            VoidFunc func = this.OnCancel;
            this.Invoke(func);
        }

        [Browsable(false)]
        public delegate void VoidFunc();

        private void OnCancel()
        {
            this.SelectedChoiceValue = string.Empty;
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Finds the shown text by choice name, and the first match's Value becomes the result.
        /// With no match, SelectedChoiceValue keeps its earlier value. Under ValueOnly the result
        /// starts empty, and an empty result takes the typed text itself.
        /// </summary>
        private void OnOK()
        {
            if (this.CanEdit == EditType.ValueOnly) this.SelectedChoiceValue = string.Empty;
            foreach (Choice choice in this.Choices)
            {
                if (choice.Name == this.cmbUserData.Text)
                {
                    this.SelectedChoiceValue = choice.Value;
                    break;
                }
            }
            if (this.CanEdit == EditType.ValueOnly)
            {
                if (string.IsNullOrEmpty(this.SelectedChoiceValue))
                {
                    this.SelectedChoiceValue = this.cmbUserData.Text;
                }
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        public string Caption { get; set; }

        public string Instructions { get; set; }

        public List<Choice> Choices { get; set; }

        public EditType CanEdit { get; set; }

        public string SelectedChoiceValue { get; set; }

        private void Form_Load(object sender, EventArgs e)
        {
            this.Text = this.Caption;
            lblInstructions.Text = this.Instructions;

            var selectedName = string.Empty;
            // Choices must be set before loading. When several choices share the preselected
            // Value, the last one's name is used, because the loop does not stop at a match.
            foreach (Choice c in this.Choices)
            {
                this.cmbUserData.Items.Add(c.Name);

                if (c.Value == this.SelectedChoiceValue)
                {
                    selectedName = c.Name;
                }
            }

            // ValueOnly uses DropDown, which allows free text. Every other mode uses DropDownList,
            // which restricts the entry to the listed names.
            this.cmbUserData.DropDownStyle = (this.CanEdit == EditType.ValueOnly) ? System.Windows.Forms.ComboBoxStyle.DropDown : System.Windows.Forms.ComboBoxStyle.DropDownList;

            // The label sizes itself to the instructions, so for example a 300-pixel label widens
            // a narrower form to 330.
            var minWidth = this.lblInstructions.Width + 30;

            if (this.Width < minWidth)
                this.Width = minWidth;

            this.cmbUserData.Select();

            // Without a matching Value the first entry is shown. Under DropDownList the combo text
            // is then always a choice name, so OnOK finds a match.
            if (this.cmbUserData.Items.Count > 0)
            {
                if (string.IsNullOrEmpty(selectedName))
                {
                    this.cmbUserData.SelectedIndex = 0;
                }
                else
                {
                    this.cmbUserData.SelectedItem = selectedName;
                }
            }

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.OnOK();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.OnCancel();
        }

        private void cmbUserData_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                // Marking the key handled keeps the combo from acting on Enter after OnOK has
                // closed the form.
                e.Handled = true;
                this.OnOK();
            }

        }
    }
}
