using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mellenia.Core;
using Nodes;

namespace AboutDialogs
{
	public class ItemPickerForm
		: Form
	{
		private IContainer components;
		private Label captionLabel;
		private ComboBox itemComboBox;
		private Button okButton;
		private Button cancelButton;
		private Label hintLabel;
		private Label noteLabel;
		private int selectedValue;

		private static readonly char[] keyU;
		private static readonly string[] cacheU;
		private static readonly string[] encodedU;
		private static readonly char[] keyJ;
		private static readonly string[] cacheJ;
		private static readonly string[] encodedJ;
		private static readonly char[] keyC;
		private static readonly string[] cacheC;
		private static readonly string[] encodedC;

		static ItemPickerForm()
		{
			keyJ = "STRING_KEY_PLACEHOLDER".ToCharArray();
			cacheJ = new string[99];
			keyU = "STRING_KEY_PLACEHOLDER".ToCharArray();
			cacheU = new string[99];
			keyC = "STRING_KEY_PLACEHOLDER".ToCharArray();
			cacheC = new string[102];

			encodedU = Enumerable.Repeat(string.Empty, 99).ToArray();
			encodedU[0] = "᥀㓹③";
			encodedU[1] = "᪭ᆭ᥅㓉⑶";
			encodedU[3] = "\u0A3B";
			encodedU[8] = "㓥⑅\u0A77㲞▆";
			encodedU[9] = "⑦੦㲛▂᪗ᆡᥠ";
			encodedU[10] = "㓷⑃ੳ㲞▛᫛ᇯᤳ";
			encodedU[11] = "᥄㓄⑊੩㲅▗᪒ᇯᤵ";
			encodedU[13] = "\u0A52㳐";
			encodedU[16] = "㓯\u245E\u0A65㲂░";
			encodedU[17] = "ᪿ";
			encodedU[20] = "░᪖ᆤ᥋㓅⑅੬㲳";
			encodedU[22] = "\u0A6F㲾";
			encodedU[24] = "㓣①";
			encodedU[25] = "ᆲ\u1954㓕";
			encodedU[27] = "㓓";
			encodedU[28] = "㒒\u242A";
			encodedU[31] = "\u1A96";
			encodedU[33] = "㒂④ੴ";
			encodedU[35] = "\u1942㓞\u2459੨㲙";
			encodedU[36] = "△\u1A9Aᆫ";
			encodedU[39] = "\u0A5E";
			encodedU[40] = "㓀⑊\u0A65㲎▞᫏";
			encodedU[41] = "⑿\u0A62㲘▆";
			encodedU[45] = "ᤤ㒖";
			encodedU[46] = "㓵";
			encodedU[50] = "ᆝᤵ";
			encodedU[55] = "↶";
			encodedU[56] = "䕣";
			encodedU[57] = "␍ੈ㲛▗᪐ᇡᤩ㒂";
			encodedU[65] = "⑨੦㲅░\u1A9Bᆣ";
			encodedU[70] = "\u0A65㲟▜᪱ᆄ";
			encodedU[78] = "\u0A49㲄";
			encodedU[80] = "㓀⑉੫㲯▻\u1AAE";
			encodedU[83] = "᥀㓹③";
			encodedU[92] = "▼\u1A9Fᆢᥢ";

			encodedJ = Enumerable.Repeat(string.Empty, 99).ToArray();
			encodedJ[3] = "㒜␋ੴ";
			encodedJ[11] = "㓺";
			encodedJ[25] = "ᆻ\u197F㓘";
			encodedJ[26] = "\u244Cੵ㲊▂᪖";
			encodedJ[35] = "㓣①";
			encodedJ[48] = "᥏㓖";
			encodedJ[53] = "\u0A3D㳋";
			encodedJ[59] = "㒊④\u0A62㲇▂";
			encodedJ[74] = "␛\u0A29㳈◑";
			encodedJ[75] = "㒁";
			encodedJ[77] = "\u0A55㲨";
			encodedJ[84] = "㳀";
			encodedJ[86] = "᪰ᆮᥪ㓉";
			encodedJ[88] = "ᥒ㓾⑧\u0A3D";
			encodedJ[98] = "⑇੦㲉▗᪒ᇾ";

			encodedC = Enumerable.Repeat(string.Empty, 102).ToArray();
			encodedC[0] = "᪨";
			encodedC[1] = "◂᫛";
			encodedC[12] = "⑥੨㲅▗";
			encodedC[15] = "ᆻ\u197F㓘";
			encodedC[21] = "㓿\u245B੫㲂▆";
			encodedC[26] = "㲉▆᪐ᆀ᥌";
			encodedC[28] = "⑨੦㲅░\u1A9Bᆣ";
			encodedC[31] = "ᇮ";
			encodedC[35] = "੫㲊▐\u1A9Bᆣᤳ";
			encodedC[44] = "⑤ੌ";
			encodedC[52] = "\u2458";
			encodedC[53] = "㒓␔ਸ";
			encodedC[57] = "▟᪐ᆺ";
			encodedC[58] = "㳍▴᪗ᆣᥢ";
			encodedC[63] = "ᇯ";
			encodedC[65] = "◂᫐ᇶ\u193E";
			encodedC[75] = "\u0A65㳚";
			encodedC[82] = "㽗▁";
			encodedC[96] = "᪫ᆝ᥋";
			encodedC[100] = "\u245F੮㲟▞\u1A9B";
		}

		public ItemPickerForm()
		{
			InitializeComponent();
			ScaleSettingsPanel.RefreshHost(108, 102);
			for (int index = 0; index < JoystickTable.Count; index++)
			{
				string name = ProgressForm.UiDispatcher.GetPageName(index, 164, 198);
				if (name != null)
				{
					itemComboBox.Items.Add(string.Concat(index.ToString(), ScaleSettingsPanel.DecodeString(1087777848), name));
				}
			}
		}

		public static bool ShowSelectionDialog(IWin32Window owner, int current, out int value)
		{
			ItemPickerForm form = new ItemPickerForm();
			form.itemComboBox.Text = current.ToString();
			ComboBox combo = form.itemComboBox;
			string prefix = string.Concat(current.ToString(), ScaleSettingsPanel.DecodeString(1087777848));
			for (int index = 0; index < combo.Items.Count; index++)
			{
				if (((string)combo.Items[index]).StartsWith(prefix))
				{
					combo.SelectedIndex = index;
					break;
				}
			}
			if (DialogResult.OK == form.ShowDialog(owner))
			{
				value = form.selectedValue;
				return true;
			}
			value = 0;
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ItemPickerForm));
			captionLabel = new Label();
			itemComboBox = new ComboBox();
			okButton = new Button();
			cancelButton = new Button();
			hintLabel = new Label();
			noteLabel = new Label();
			SuspendLayout();
			captionLabel.AutoSize = true;
			captionLabel.Location = new Point(8, 8);
			captionLabel.Name = DecodeCachedStringC(318208053);
			captionLabel.Size = new Size(44, 13);
			captionLabel.TabIndex = 0;
			captionLabel.Text = DecodeCachedStringU(1309960138);
			itemComboBox.FormattingEnabled = true;
			itemComboBox.Location = new Point(56, 8);
			itemComboBox.Name = DecodeCachedStringC(318208052);
			itemComboBox.Size = new Size(216, 21);
			itemComboBox.TabIndex = 1;
			okButton.Location = new Point(120, 80);
			okButton.Name = ScaleSettingsPanel.DecodeString(1087777901);
			okButton.Size = new Size(72, 24);
			okButton.TabIndex = 2;
			okButton.Text = DecodeCachedStringJ(2075528050);
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new EventHandler(OnOkClick);
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(200, 80);
			cancelButton.Name = DecodeCachedStringC(318208051);
			cancelButton.Size = new Size(72, 24);
			cancelButton.TabIndex = 3;
			cancelButton.Text = DecodeCachedStringU(1309960139);
			cancelButton.UseVisualStyleBackColor = true;
			hintLabel.AutoSize = true;
			hintLabel.Location = new Point(8, 40);
			hintLabel.Name = ScaleSettingsPanel.DecodeSecondString(555609088);
			hintLabel.Size = new Size(167, 13);
			hintLabel.TabIndex = 6;
			hintLabel.Text = DecodeCachedStringU(1309960136);
			noteLabel.AutoSize = true;
			noteLabel.Location = new Point(8, 56);
			noteLabel.Name = DecodeCachedStringC(318208086);
			noteLabel.Size = new Size(249, 13);
			noteLabel.TabIndex = 7;
			noteLabel.Text = ScaleSettingsPanel.DecodeString(1087777846);
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(282, 114);
			ControlBox = false;
			Controls.Add(noteLabel);
			Controls.Add(hintLabel);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			Controls.Add(itemComboBox);
			Controls.Add(captionLabel);
			FormBorderStyle = FormBorderStyle.None;
			Icon = (Icon)resources.GetObject(DecodeCachedStringC(318208050));
			MaximizeBox = false;
			Name = DecodeCachedStringU(1309960137);
			StartPosition = FormStartPosition.CenterParent;
			Text = ScaleSettingsPanel.DecodeString(1087777847);
			Paint += new PaintEventHandler(OnPaintBorder);
			ResumeLayout(false);
			PerformLayout();
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			string text = itemComboBox.Text;
			int separator = text.IndexOf('-');
			if (separator >= 0)
			{
				text = text.Substring(0, separator);
			}
			text = text.Trim();
			if (int.TryParse(text, out selectedValue) && selectedValue >= 0)
			{
				DialogResult = DialogResult.OK;
				Close();
				return;
			}
			MessageBox.Show(this, DecodeCachedStringJ(2075528044), DecodeCachedStringJ(2075528047), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		private void OnPaintBorder(object sender, PaintEventArgs e)
		{
			ControlPaint.DrawBorder3D(e.Graphics, 0, 0, Width, Height, Border3DStyle.Raised);
		}

		internal static string DecodeCachedStringU(int id)
		{
			return Decode(id, id ^ 1309960074, encodedU, cacheU, keyU);
		}

		internal static string DecodeCachedStringJ(int id)
		{
			return Decode(id, id ^ 2075528017, encodedJ, cacheJ, keyJ);
		}

		internal static string DecodeCachedStringC(int id)
		{
			return Decode(id, id ^ 318208119, encodedC, cacheC, keyC);
		}

		private static string Decode(int id, int index, string[] encoded, string[] cache, char[] key)
		{
			string cached = cache[index];
			if (cached != null)
			{
				return cached;
			}
			string source = encoded[index];
			char[] chars = new char[source.Length];
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char)(ushort)(source[i] ^ key[(i + id) % key.Length]);
			}
			cached = new string(chars);
			cache[index] = cached;
			return cached;
		}

		internal static void SuspendControlLayout(Control control, int checkA, int checkB)
		{
			control.SuspendLayout();
		}

		internal static ColumnStyle GetColumnStyle(TableLayoutColumnStyleCollection styles, int index, int checkA, int checkB)
		{
			return styles[index];
		}

		internal static int ChooseMinOrMax(int first, int second, int modeA, int modeB)
		{
			return (modeA ^ modeB) == 19 ? Math.Max(first, second) : Math.Min(first, second);
		}

		internal static Graphics GetPaintGraphics(PaintEventArgs args, int checkA, int checkB)
		{
			return args.Graphics;
		}

		internal static string FormatObjectText(object value, int checkA, int checkB)
		{
			return SerialTestEnvironment.FormatValue(value);
		}

		internal static void SelectComboItem(ComboBox combo, object item, int checkA, int checkB)
		{
			combo.SelectedItem = item;
		}

		internal static string GetAppInfoTitle(AppInfo info, int checkA, int checkB)
		{
			return info.GetTitle();
		}

		internal static bool ValidateContainer(ContainerControl container, int checkA, int checkB)
		{
			return container.ValidateChildren();
		}

		internal static void DrawSegment(Graphics graphics, Pen pen, float x1, float y1, float x2, float y2, int checkA, int checkB)
		{
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		internal static RecentFileList GetRecentFiles(AppSettings settings, int checkA, int checkB)
		{
			return settings.RecentFiles;
		}

		internal static bool IsRadioChecked(RadioButton radio, int checkA, int checkB)
		{
			return radio.Checked;
		}

		internal static void ClickButton(Button button, int checkA, int checkB)
		{
			button.PerformClick();
		}

		internal static void AddCheckedChangedHandler(RadioButton radio, EventHandler handler, int checkA, int checkB)
		{
			radio.CheckedChanged += handler;
		}
	}
}
