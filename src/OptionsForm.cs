/*
 * Modal dialog whose properties read and write the head type, signal quality and version directly
 * through its controls. The OK and Cancel handlers set DialogResult, which closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace DiagHead
{
    public partial class OptionsForm : Form
    {
        public eHeadTypes eHdType
        {
            // Index 0 reads as BASIC and any other index as ECO. The setter uses the enum's
            // numeric value as the index, so the list order must follow the enum.
            get { return typeBox.SelectedIndex == 0 ? eHeadTypes.BASIC : eHeadTypes.ECO; }
            set { typeBox.SelectedIndex = (int)value; }
        }
        public int iSQ
        {
            set { sQbox.Value = value; }
            get { return (int)sQbox.Value; }
        }
        public int iVersion
        {
            set { verBox.Value = value; }
            get { return (int)verBox.Value; }
        }
        public OptionsForm()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
