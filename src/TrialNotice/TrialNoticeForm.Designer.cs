namespace TrialNotice
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Encryption;
    using Licensing;
    using LicenseManagement;

    internal sealed partial class TrialNoticeForm : Form
    {
        private TrialLicense license;
        private TrialLicense unlockedLicense;
        private Label footerLabel;
        private LinkLabel licensingLink;
        private Button unlockButton;
        private Button closeButton;
        private Label statusLabel;
        private Label expirationLabel;
        private PictureBox logoPictureBox;
        private LinkLabel productLink;
        private Label titleLabel;
        private Label infoLabel;
        private Container components;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TrialNoticeForm()
        {
            if (AreStringsDifferent(Encryptor.Encrypt((string) ToBase64(GetTypeFromHandle(typeof(TrialNoticeForm).TypeHandle).Assembly.GetName().GetPublicKeyToken()), StringDecoder.DecodeBase64Unicode("")), StringDecoder.DecodeBase64Unicode("")))
            {
                // Fails type initialization when the assembly's signing key does not match.
                byte check = 49;
                check -= check;
                check /= check;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.license = null;
                this.unlockedLicense = null;
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TrialNoticeForm));
            this.licensingLink = new LinkLabel();
            this.footerLabel = new Label();
            this.unlockButton = new Button();
            this.closeButton = new Button();
            this.statusLabel = new Label();
            this.expirationLabel = new Label();
            this.logoPictureBox = new PictureBox();
            this.productLink = new LinkLabel();
            this.titleLabel = new Label();
            this.infoLabel = new Label();
            ((ISupportInitialize) this.logoPictureBox).BeginInit();
            SuspendControlLayout(this);

            this.licensingLink.Location = new Point(109, 184);
            this.licensingLink.Name = string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 357632019));
            this.licensingLink.Size = new Size(116, 20);
            SetTabIndex(this.licensingLink, 5);
            SetLabelTabStop(this.licensingLink, true);
            SetText(this.licensingLink, string.Intern((string) LookupString(StringDecoder.DecodeBase64Unicode(""), 1178532174)));
            this.licensingLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LicensingLink_LinkClicked);

            this.footerLabel.Location = new Point(12, 184);
            SetName(this.footerLabel, InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 416200024)));
            this.footerLabel.Size = new Size(91, 16);
            SetTabIndex(this.footerLabel, 6);
            this.footerLabel.Text = string.Intern((string) LookupString(StringDecoder.DecodeBase64Unicode(""), 1560915129));

            this.unlockButton.Location = new Point(231, 176);
            this.unlockButton.Name = string.Intern((string) LookupString(StringDecoder.DecodeBase64Unicode(""), 1932078629));
            this.unlockButton.Size = new Size(75, 23);
            this.unlockButton.TabIndex = 7;
            SetText(this.unlockButton, string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 691430938)));
            this.unlockButton.UseVisualStyleBackColor = true;
            AddClickHandler(this.unlockButton, new EventHandler(this.UnlockButton_Click));

            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new Point(312, 176);
            SetName(this.closeButton, InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 189178298)));
            SetSize(this.closeButton, new Size(75, 23));
            SetTabIndex(this.closeButton, 8);
            SetText(this.closeButton, string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 86009554)));
            SetUseVisualStyleBackColor(this.closeButton, true);
            this.closeButton.Click += new EventHandler(this.CloseButton_Click);

            SetAutoSize(this.statusLabel, true);
            SetLocation(this.statusLabel, new Point(83, 30));
            SetName(this.statusLabel, string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1480402927)));
            SetSize(this.statusLabel, new Size(213, 13));
            this.statusLabel.TabIndex = 22;
            SetText(this.statusLabel, string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 718662074)));

            this.expirationLabel.Font = new Font((string) InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 805362526)), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.expirationLabel.Location = new Point(4, 108);
            SetName(this.expirationLabel, InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1916901517)));
            SetSize(this.expirationLabel, new Size(383, 34));
            this.expirationLabel.TabIndex = 23;
            this.expirationLabel.Text = string.Intern((string) LookupString(StringDecoder.DecodeBase64Unicode(""), 2103668475));
            this.expirationLabel.TextAlign = ContentAlignment.MiddleCenter;

            SetImage(this.logoPictureBox, (Image) resources.GetObject(string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1060526617))));
            this.logoPictureBox.Location = new Point(7, 9);
            this.logoPictureBox.Name = (string) InternString(LookupString(StringDecoder.DecodeBase64Unicode(""), 200971));
            this.logoPictureBox.Size = new Size(70, 67);
            SetPictureSizeMode(this.logoPictureBox, PictureBoxSizeMode.CenterImage);
            SetPictureTabIndex(this.logoPictureBox, 24);
            SetPictureTabStop(this.logoPictureBox, false);

            this.productLink.Location = new Point(83, 64);
            this.productLink.Name = (string) InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1061156734));
            SetSize(this.productLink, new Size(242, 20));
            SetTabIndex(this.productLink, 26);
            SetLabelTabStop(this.productLink, true);
            SetText(this.productLink, string.Intern((string) LookupString(StringDecoder.DecodeBase64Unicode(""), 1721263497)));
            this.productLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ProductLink_LinkClicked);

            SetAutoSize(this.titleLabel, true);
            this.titleLabel.Font = new Font((string) InternString(LookupString(StringDecoder.DecodeBase64Unicode(""), 1449484472)), 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.titleLabel.Location = new Point(83, 9);
            this.titleLabel.Name = (string) InternString(LookupString(StringDecoder.DecodeBase64Unicode(""), 1518724813));
            SetSize(this.titleLabel, new Size(225, 14));
            SetTabIndex(this.titleLabel, 25);
            SetText(this.titleLabel, InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1879712720)));

            this.infoLabel.AutoSize = true;
            SetLocation(this.infoLabel, new Point(83, 46));
            SetName(this.infoLabel, string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 989748450)));
            this.infoLabel.Size = new Size(208, 13);
            SetTabIndex(this.infoLabel, 27);
            SetText(this.infoLabel, InternString(LookupString(StringDecoder.DecodeBase64Unicode(""), 1669675295)));

            SetAutoScaleBaseSize(this, new Size(5, 14));
            SetClientSize(this, new Size(399, 209));
            AddControl(GetControls(this), this.infoLabel);
            AddControl(this.Controls, this.productLink);
            this.Controls.Add(this.titleLabel);
            AddControl(GetControls(this), this.logoPictureBox);
            AddControl(this.Controls, this.expirationLabel);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.closeButton);
            AddControl(GetControls(this), this.unlockButton);
            this.Controls.Add(this.footerLabel);
            AddControl(this.Controls, this.licensingLink);
            SetFont(this, new Font(string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 350378839)), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0));
            SetBorderStyle(this, FormBorderStyle.FixedDialog);
            this.Icon = (Icon) GetResourceObject(resources, InternString(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1990960363)));
            SetMaximizeBox(this, false);
            SetMinimizeBox(this, false);
            this.Name = string.Intern(ObfuscatedStringDecoder.DecodeObfuscatedString(StringDecoder.DecodeBase64Unicode(""), 1681118592));
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = (string) InternString(LookupString(StringDecoder.DecodeBase64Unicode(""), 2109664878));
            EndInitialize(this.logoPictureBox);
            ResumeControlLayout(this, false);
            PerformControlLayout(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TrialLicense GetUnlockedLicense()
        {
            return this.unlockedLicense;
        }
    }
}
