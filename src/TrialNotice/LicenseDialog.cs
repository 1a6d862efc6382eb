/*
 * Builds a fixed-size key-entry dialog in code. After the dialog closes with OK, it turns the
 * typed text into a TrialLicense and returns that licence only if the licence reports itself
 * licensed. The caller must show the dialog first and then call GetEnteredLicense, which reads the
 * result of that showing.
 */
namespace TrialNotice
{
    using System.Drawing;
    using System.Windows.Forms;
    using LicenseManagement;

    // The key dialog that the trial notice's unlock button opens.
    internal sealed class LicenseDialog : Form
    {
        private readonly TextBox keyTextBox;

        internal LicenseDialog(TrialLicense license)
        {
            Label keyLabel = new Label();
            keyLabel.Text = "License key:";
            keyLabel.Location = new Point(12, 15);
            keyLabel.AutoSize = true;

            this.keyTextBox = new TextBox();
            this.keyTextBox.Location = new Point(12, 35);
            this.keyTextBox.Size = new Size(360, 20);

            Button okButton = new Button();
            okButton.Text = "OK";
            // A button with a DialogResult closes the modal dialog with that result, which
            // GetEnteredLicense checks.
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(216, 70);

            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(297, 70);

            this.Text = "Unlock";
            this.ClientSize = new Size(384, 105);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            // AcceptButton and CancelButton make Enter press OK and Escape press Cancel.
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.Controls.AddRange(new Control[] { keyLabel, this.keyTextBox, okButton, cancelButton });
        }

        // The licence of the entered key after OK, when it is valid; otherwise null.
        internal TrialLicense GetEnteredLicense()
        {
            // Cancel, closing by the title bar, or calling before the dialog has been shown all
            // leave a result other than OK, so no licence is built from the text.
            if (this.DialogResult != DialogResult.OK)
            {
                return null;
            }
            TrialLicense entered = new TrialLicense(this.keyTextBox.Text);
            return entered.IsTypeLicensed(null) ? entered : null;
        }
    }
}
