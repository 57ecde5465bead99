/*
 * An about dialog whose controls are built in code: InitializeComponent creates a logo, labels, a
 * link label and an OK button and places them in a fixed 384 by 225 client area. The constructor
 * then replaces the version label's text with the running version. Clicking the link label calls
 * OpenHomepage, which is public and static so it can be used without the form. Each remaining
 * static helper wraps one assignment, read, call or comparison, and ignores its trailing int pair
 * except SetTrackBarRange.
 */
namespace AboutDialogs {
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using Mellenia.Core;
    using Nodes;

    public class AboutForm : Form {
        private IContainer components;
        private Button okButton;
        private PictureBox logoPictureBox;
        private Label websiteLabel;
        private LinkLabel historyLinkLabel;
        private Label originalLabel;
        private Label titleLabel;
        private Label versionLabel;
        private Label versionUrlLabel;

        /// <summary>
        /// The components container is freed only on an explicit Dispose, not when a finalizer
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions are in pixels for a 6 by 13 font base, which AutoScaleMode.Font rescales for
        /// other system fonts; BeginInit/EndInit and SuspendLayout/ResumeLayout make layout run
        /// once at the end.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutForm));
            this.okButton = new Button();
            this.logoPictureBox = new PictureBox();
            this.websiteLabel = new Label();
            this.historyLinkLabel = new LinkLabel();
            this.originalLabel = new Label();
            this.titleLabel = new Label();
            this.versionLabel = new Label();
            this.versionUrlLabel = new Label();
            ((ISupportInitialize) this.logoPictureBox).BeginInit();
            this.SuspendLayout();
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(304, 192);
            this.okButton.Name = "ZOK";
            this.okButton.Size = new Size(72, 24);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "موافق";
            this.okButton.UseVisualStyleBackColor = true;
            this.logoPictureBox.Image = (Image) resources.GetObject("logo");
            this.logoPictureBox.Location = new Point(8, 0);
            this.logoPictureBox.Name = "MelleNia Studios pictureBox1";
            this.logoPictureBox.Size = new Size(367, 100);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.logoPictureBox.TabIndex = 1;
            this.logoPictureBox.TabStop = false;
            this.websiteLabel.AutoSize = true;
            this.websiteLabel.Location = new Point(8, 144);
            this.websiteLabel.Name = "MelleNia Studios label1";
            this.websiteLabel.Size = new Size(214, 13);
            this.websiteLabel.TabIndex = 2;
            this.websiteLabel.Text = "MelleNia Studios https://studio.example";
            this.historyLinkLabel.AutoSize = true;
            this.historyLinkLabel.Location = new Point(8, 200);
            this.historyLinkLabel.Name = "Zfr";
            this.historyLinkLabel.Size = new Size(190, 13);
            this.historyLinkLabel.TabIndex = 2;
            this.historyLinkLabel.TabStop = true;
            this.historyLinkLabel.Text = "https://studio.example/fr/history/";
            this.historyLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHistoryLinkClicked);
            this.originalLabel.AutoSize = true;
            this.originalLabel.Location = new Point(8, 160);
            this.originalLabel.Name = "MelleNia Studios label2";
            this.originalLabel.Size = new Size(236, 13);
            this.originalLabel.TabIndex = 4;
            this.originalLabel.Text = "Original de MelleNia Studios (Copyright ©";
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.titleLabel.Location = new Point(8, 112);
            this.titleLabel.Name = "ZSi";
            this.titleLabel.Size = new Size(90, 24);
            this.titleLabel.TabIndex = 5;
            this.titleLabel.Text = "اصبغ تلقائيا";
            this.versionLabel.Location = new Point(304, 176);
            this.versionLabel.Name = "Ze";
            this.versionLabel.Size = new Size(72, 16);
            this.versionLabel.TabIndex = 6;
            this.versionLabel.Text = "الإصدار";
            this.versionLabel.TextAlign = ContentAlignment.TopCenter;
            this.versionUrlLabel.AutoSize = true;
            this.versionUrlLabel.Location = new Point(8, 176);
            this.versionUrlLabel.Name = "Zeee";
            this.versionUrlLabel.Size = new Size(193, 13);
            this.versionUrlLabel.TabIndex = 7;
            this.versionUrlLabel.Text = "https://studio.example/الإصدار5/";
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(384, 225);
            this.Controls.Add(this.versionUrlLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.originalLabel);
            this.Controls.Add(this.historyLinkLabel);
            this.Controls.Add(this.websiteLabel);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.okButton);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "تقرير";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "معلومات";
            ((ISupportInitialize) this.logoPictureBox).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public AboutForm() {
            this.InitializeComponent();
            this.versionLabel.Text = "الإصدار " + AppInfo.GetVersion().ToString(2);
        }

        private void OnHistoryLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            OpenHomepage();
        }

        public static void OpenHomepage() {
            try {
                // Mono's shell execute does not hand an address on to the desktop's launcher, so
                // there the launcher is started with it.
                if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
                    Process.Start("xdg-open", "https://studio.example/fr/history/");
                else
                    Process.Start("https://studio.example/fr/history/");
            } catch {
                // Any exception from starting the process lands here and is shown as an error box
                // instead of propagating.
                MessageBox.Show("يتعذر على برنامج التصفح فتح هذا الرابط", "خطأ", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        internal static void SetAutoSize(Control control, bool value, int key1, int key2) {
            control.AutoSize = value;
        }

        internal static void SetBackColor(Control control, Color color, int key1, int key2) {
            control.BackColor = color;
        }

        internal static void SetFlag(AppSettings settings, bool value, int key1, int key2) {
            settings.Enabled = value;
        }

        /// <summary>
        /// Forces a blocking collection of all generations.
        /// </summary>
        internal static void CollectMemory(int key1, int key2) {
            System.GC.Collect();
        }

        internal static ListView.ListViewItemCollection GetItems(ListView listView, int key1, int key2) {
            return listView.Items;
        }

        internal static float GetWidth(ref SizeF size, int key1, int key2) {
            return size.Width;
        }

        internal static void SetColumnWidth(ColumnHeader header, int width, int key1, int key2) {
            header.Width = width;
        }

        internal static void SetTag(ListViewItem item, object tag, int key1, int key2) {
            item.Tag = tag;
        }

        internal static void DrawEllipseShape(Graphics graphics, Pen pen, float x, float y, float width, float height, int key1, int key2) {
            graphics.DrawEllipse(pen, x, y, width, height);
        }

        internal static void SetSmoothingMode(Graphics graphics, System.Drawing.Drawing2D.SmoothingMode mode, int key1, int key2) {
            graphics.SmoothingMode = mode;
        }

        /// <summary>
        /// Rounds toward negative infinity, so -2.5 becomes -3.
        /// </summary>
        internal static double FloorValue(double value, int key1, int key2) {
            return System.Math.Floor(value);
        }

        // key1 ^ key2 selects the member: 12 is Maximum, 13 LargeChange.
        internal static void SetTrackBarRange(TrackBar trackBar, int value, int key1, int key2) {
            // Every result other than 12 sets LargeChange, not just 13; key1 5 with key2 9 gives
            // 12, while 5 with 8 gives 13.
            if ((key1 ^ key2) == 12)
                trackBar.Maximum = value;
            else
                trackBar.LargeChange = value;
        }

        /// <summary>
        /// Ordinal value comparison: two nulls count as equal, but null and an empty string differ.
        /// </summary>
        internal static bool IsDifferent(string a, string b, int key1, int key2) {
            return a != b;
        }
    }
}
