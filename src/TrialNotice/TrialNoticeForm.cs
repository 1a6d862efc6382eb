/*
 * Shows the state of a trial license and lets the user swap it for an unlocked one. The
 * constructor stores the license, builds the controls and then fills the title and expiration
 * texts from that license. The unlock button opens a LicenseDialog; when it yields a license, that
 * license is kept for GetUnlockedLicense and the form closes with DialogResult.OK. The static
 * helpers take object, cast and forward one call each, for use by InitializeComponent and the
 * static constructor; passing the wrong type throws InvalidCastException.
 */
namespace TrialNotice
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Licensing;
    using LicenseManagement;

    internal sealed partial class TrialNoticeForm : Form
    {
        /// <summary>
        /// The license must not be null, because UpdateStatus reads it at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TrialNoticeForm(TrialLicense license)
        {
            this.license = license;
            // The controls are null until InitializeComponent runs, so it has to come before
            // UpdateStatus, which writes to titleLabel and expirationLabel.
            InitializeComponent();
            UpdateStatus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LicensingLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Both links start the same target through the shell's default handler.
            Process.Start("https://licensing.example/");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProductLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://licensing.example/");
        }

        /// <summary>
        /// Replaces the trial license with one the user enters, and ends this form only when an
        /// entry was made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnlockButton_Click(object sender, EventArgs e)
        {
            using (LicenseDialog dialog = new LicenseDialog(this.license))
            {
                // The dialog's own result is ignored; only a non-null entered license counts.
                dialog.ShowDialog();
                if (GetEnteredLicense(dialog) != null)
                {
                    // The value stored is the one from a second GetEnteredLicense call, made after
                    // the non-null check.
                    this.unlockedLicense = dialog.GetEnteredLicense();
                    // Setting OK before closing lets the caller of ShowDialog tell an unlock apart
                    // from the Cancel result given by closeButton.
                    SetDialogResult(this, DialogResult.OK);
                    this.Close();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseButton_Click(object sender, EventArgs e)
        {
            // closeButton carries DialogResult.Cancel, so a modal caller gets Cancel here.
            this.Close();
        }

        /// <summary>
        /// Fills the title with the product name, then chooses expiration text from three cases:
        /// invalid data, expired, or still running.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateStatus()
        {
            SetText(this.titleLabel, FormatText(InternString(LookupString(StringDecoder.DecodeBase64Unicode(""), 1678658858)), this.license.GetProductName()));
            // With invalid data only the title changes; expirationLabel keeps the text set in
            // InitializeComponent.
            if (!this.license.IsLicenseDataValid())
            {
                return;
            }
            if (IsExpired(this.license))
            {
                // The format gets an empty argument array, so a placeholder in that text would
                // throw FormatException.
                this.expirationLabel.Text = string.Format(string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1880898233)), new object[0]);
                // When expired, the remaining-days status line is hidden and the close button is
                // relabelled.
                this.statusLabel.Visible = false;
                this.closeButton.Text = (string) InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 184583752));
                return;
            }
            // span.Days counts only whole days since activation. For example, 5 days and 3 hours
            // gives 5, so 20 - 5 = 15 is shown.
            TimeSpan span = DateTime.Now - GetTrialStart(this.license);
            // This branch tests days elapsed, not days remaining. Exactly one elapsed day uses its
            // own format string, with 19 as the value.
            if (span.Days == 1)
            {
                this.expirationLabel.Text = string.Format(string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1221751589)), 20 - span.Days);
            }
            else
            {
                // Past 20 elapsed days the value goes negative unless IsLicenseExpired has already
                // taken the earlier branch. A future activation date gives a value above 20.
                SetText(this.expirationLabel, string.Format((string) InternString(LookupString(StringDecoder.DecodeBase64Unicode(""), 429207428)), 20 - span.Days));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBorderStyle(object form, FormBorderStyle value)
        {
            ((Form) form).FormBorderStyle = value;
        }

        /// <summary>
        /// string.Intern throws ArgumentNullException on null and returns the single pooled
        /// instance for equal text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InternString(object text)
        {
            return string.Intern((string) text);
        }

        /// <summary>
        /// ResourceManager.GetObject returns null for a name it does not hold, so the casts at the
        /// call sites then yield null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceObject(object manager, object name)
        {
            return ((ResourceManager) manager).GetObject((string) name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMaximizeBox(object form, bool value)
        {
            ((Form) form).MaximizeBox = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMinimizeBox(object form, bool value)
        {
            ((Form) form).MinimizeBox = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(object text, int key)
        {
            return ObfuscatedStringDecoder.DecodeObfuscatedString((string) text, key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndInitialize(object component)
        {
            ((ISupportInitialize) component).EndInit();
        }

        /// <summary>
        /// The designer calls this with false and then calls PerformControlLayout, so the layout
        /// runs once, after every control has been added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object control, bool performLayout)
        {
            ((Control) control).ResumeLayout(performLayout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object control)
        {
            ((Control) control).PerformLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object control)
        {
            return ((Control) control).Controls;
        }

        /// <summary>
        /// Controls are added in the order the calls are made, and that order sets their z-order in
        /// the collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(object controls, object control)
        {
            ((Control.ControlCollection) controls).Add((Control) control);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFont(object control, object font)
        {
            ((Control) control).Font = (Font) font;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetName(object control, object name)
        {
            ((Control) control).Name = (string) name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabIndex(object control, int value)
        {
            ((Control) control).TabIndex = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetText(object control, object text)
        {
            ((Control) control).Text = (string) text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleBaseSize(object form, Size value)
        {
            ((Form) form).AutoScaleBaseSize = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClientSize(object form, Size value)
        {
            ((Form) form).ClientSize = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(object control, Point value)
        {
            ((Control) control).Location = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoSize(object control, bool value)
        {
            ((Control) control).AutoSize = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSize(object control, Size value)
        {
            ((Control) control).Size = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureSizeMode(object pictureBox, PictureBoxSizeMode value)
        {
            ((PictureBox) pictureBox).SizeMode = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureTabIndex(object pictureBox, int value)
        {
            ((PictureBox) pictureBox).TabIndex = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureTabStop(object pictureBox, bool value)
        {
            ((PictureBox) pictureBox).TabStop = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetImage(object pictureBox, object image)
        {
            ((PictureBox) pictureBox).Image = (Image) image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(object button, bool value)
        {
            ((ButtonBase) button).UseVisualStyleBackColor = value;
        }

        /// <summary>
        /// handler must be an EventHandler; the cast throws for any other delegate type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(object control, object handler)
        {
            ((Control) control).Click += (EventHandler) handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object control)
        {
            ((Control) control).SuspendLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLabelTabStop(object label, bool value)
        {
            ((Label) label).TabStop = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDialogResult(object form, DialogResult value)
        {
            ((Form) form).DialogResult = value;
        }

        /// <summary>
        /// Returns whatever the dialog holds. InitializeComponent does not use this;
        /// UnlockButton_Click tests its result for null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEnteredLicense(object dialog)
        {
            return ((LicenseDialog) dialog).GetEnteredLicense();
        }

        /// <summary>
        /// Substitutes one argument into the format; UpdateStatus passes the product name here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object argument)
        {
            return string.Format((string) format, argument);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsExpired(object license)
        {
            return ((TrialLicense) license).IsLicenseExpired();
        }

        /// <summary>
        /// The activation date is the starting point that UpdateStatus subtracts from DateTime.Now.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetTrialStart(object license)
        {
            return ((TrialLicense) license).GetActivationDate();
        }

        /// <summary>
        /// Lets the static constructor reach the form's assembly, whose public key token it
        /// converts and compares.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        /// <summary>
        /// Convert.ToBase64String throws ArgumentNullException on a null array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Uses string inequality, which compares by value and treats two nulls as equal; the
        /// static constructor fails type initialization when this returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreStringsDifferent(object first, object second)
        {
            return (string) first != (string) second;
        }
    }
}
