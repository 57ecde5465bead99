using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

using Mellenia.PluginApi.SerialPorts;
using Mellenia.Core;

namespace AboutDialogs
{
	public partial class PortSelectionForm : Form
	{
		private IContainer components;
		private Label portLabel;
		private Label baudRateLabel;
		private ComboBox portComboBox;
		private ComboBox baudRateComboBox;
		private Button okButton;
		private Button cancelButton;
		private Label addressLabel;
		private ComboBox addressComboBox;
		private RadioButton serialRadioButton;
		private RadioButton packetSerialRadioButton;
		private Button infoButton;
		private CheckBox emergencyStopCheckBox;
		private Func<PortSelectionForm, bool> validator;

		private static SerialPortInfo defaultPortInfo = new SerialPortInfo();

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PortSelectionForm));
			portLabel = new Label();
			baudRateLabel = new Label();
			portComboBox = new ComboBox();
			baudRateComboBox = new ComboBox();
			okButton = new Button();
			cancelButton = new Button();
			addressLabel = new Label();
			addressComboBox = new ComboBox();
			serialRadioButton = new RadioButton();
			packetSerialRadioButton = new RadioButton();
			infoButton = new Button();
			emergencyStopCheckBox = new CheckBox();
			SuspendLayout();
			portLabel.AutoSize = true;
			portLabel.Location = new Point(8, 8);
			portLabel.Name = ScaleSettingsPanel.DecodeString(1087777902);
			portLabel.Size = new Size(58, 13);
			portLabel.TabIndex = 0;
			portLabel.Text = ItemPickerForm.DecodeCachedStringJ(2075528046);
			baudRateLabel.AutoSize = true;
			baudRateLabel.Location = new Point(8, 32);
			baudRateLabel.Name = ScaleSettingsPanel.DecodeString(1087777849);
			baudRateLabel.Size = new Size(61, 13);
			baudRateLabel.TabIndex = 1;
			baudRateLabel.Text = ItemPickerForm.DecodeCachedStringJ(2075527953);
			portComboBox.FormattingEnabled = true;
			portComboBox.Location = new Point(72, 8);
			portComboBox.Name = ScaleSettingsPanel.DecodeString(1087777850);
			portComboBox.Size = new Size(88, 21);
			portComboBox.TabIndex = 1;
			baudRateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			baudRateComboBox.FormattingEnabled = true;
			baudRateComboBox.Location = new Point(72, 32);
			baudRateComboBox.Name = ItemPickerForm.DecodeCachedStringU(1309960143);
			baudRateComboBox.Size = new Size(88, 21);
			baudRateComboBox.TabIndex = 2;
			okButton.Location = new Point(8, 152);
			okButton.Name = ItemPickerForm.DecodeCachedStringU(1309960140);
			okButton.Size = new Size(72, 24);
			okButton.TabIndex = 8;
			okButton.Text = ScaleSettingsPanel.DecodeString(1087777851);
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += this.OkButton_Click;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(88, 152);
			cancelButton.Name = ScaleSettingsPanel.DecodeSecondString(555609114);
			cancelButton.Size = new Size(72, 24);
			cancelButton.TabIndex = 9;
			cancelButton.Text = ScaleSettingsPanel.DecodeString(1087777852);
			cancelButton.UseVisualStyleBackColor = true;
			addressLabel.AutoSize = true;
			addressLabel.Location = new Point(24, 104);
			addressLabel.Name = ScaleSettingsPanel.DecodeString(1087777853);
			addressLabel.Size = new Size(48, 13);
			addressLabel.TabIndex = 6;
			addressLabel.Text = ItemPickerForm.DecodeCachedStringJ(2075527952);
			addressComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			addressComboBox.FormattingEnabled = true;
			addressComboBox.Location = new Point(72, 104);
			addressComboBox.Name = ItemPickerForm.DecodeCachedStringJ(2075527955);
			addressComboBox.Size = new Size(88, 21);
			addressComboBox.TabIndex = 6;
			serialRadioButton.AutoSize = true;
			serialRadioButton.Location = new Point(8, 64);
			serialRadioButton.Name = ItemPickerForm.DecodeCachedStringU(1309960141);
			serialRadioButton.Size = new Size(98, 17);
			serialRadioButton.TabIndex = 3;
			serialRadioButton.TabStop = true;
			serialRadioButton.Text = ItemPickerForm.DecodeCachedStringU(1309960130);
			serialRadioButton.UseVisualStyleBackColor = true;
			serialRadioButton.CheckedChanged += this.SerialRadioButton_CheckedChanged;
			packetSerialRadioButton.AutoSize = true;
			packetSerialRadioButton.Location = new Point(8, 80);
			packetSerialRadioButton.Name = ItemPickerForm.DecodeCachedStringC(318208049);
			packetSerialRadioButton.Size = new Size(88, 17);
			packetSerialRadioButton.TabIndex = 4;
			packetSerialRadioButton.TabStop = true;
			packetSerialRadioButton.Text = ItemPickerForm.DecodeCachedStringC(318208048);
			packetSerialRadioButton.UseVisualStyleBackColor = true;
			packetSerialRadioButton.CheckedChanged += this.PacketSerialRadioButton_CheckedChanged;
			infoButton.Enabled = false;
			infoButton.Location = new Point(112, 72);
			infoButton.Name = ItemPickerForm.DecodeCachedStringU(1309960131);
			infoButton.Size = new Size(48, 24);
			infoButton.TabIndex = 5;
			infoButton.Text = ScaleSettingsPanel.DecodeString(1087777854);
			infoButton.UseVisualStyleBackColor = true;
			infoButton.Click += this.InfoButton_Click;
			emergencyStopCheckBox.AutoSize = true;
			emergencyStopCheckBox.Location = new Point(24, 128);
			emergencyStopCheckBox.Name = ScaleSettingsPanel.DecodeSecondString(555609115);
			emergencyStopCheckBox.Size = new Size(96, 17);
			emergencyStopCheckBox.TabIndex = 7;
			emergencyStopCheckBox.Text = ItemPickerForm.DecodeCachedStringC(318208063);
			emergencyStopCheckBox.UseVisualStyleBackColor = true;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(170, 186);
			ControlBox = false;
			Controls.Add(emergencyStopCheckBox);
			Controls.Add(infoButton);
			Controls.Add(packetSerialRadioButton);
			Controls.Add(serialRadioButton);
			Controls.Add(addressComboBox);
			Controls.Add(addressLabel);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			Controls.Add(baudRateComboBox);
			Controls.Add(portComboBox);
			Controls.Add(baudRateLabel);
			Controls.Add(portLabel);
			FormBorderStyle = FormBorderStyle.None;
			Icon = (Icon)resources.GetObject(ScaleSettingsPanel.DecodeString(1087777900));
			MaximizeBox = false;
			Name = ItemPickerForm.DecodeCachedStringJ(2075527954);
			StartPosition = FormStartPosition.CenterParent;
			Text = ScaleSettingsPanel.DecodeSecondString(555609112);
			Paint += this.PortSelectionForm_Paint;
			ResumeLayout(false);
			PerformLayout();
		}

		public PortSelectionForm() {
			InitializeComponent();
			portComboBox.Items.AddRange(SettingsForm.ListPortNames(314, 354));
			foreach (int baudRate in Nodes.PacketIo.BaudRateCycleValues) {
				baudRateComboBox.Items.Add(baudRate.ToString());
			}
			addressComboBox.Items.AddRange(Nodes.PacketIo.ExtendedByteValues.Select(address => address.ToString()).ToArray());
		}

		internal static bool ShowDevicePortDialog(BusyConfigGui gui, out PortSelectionForm dialog) {
			return ShowPortDialog(gui, null, true, false, true, false, ValidateSelection, out dialog);
		}

		internal static bool ShowPortDialog(BusyConfigGui gui, SerialPortInfo portInfo, bool fixedPortList, bool serialEnabled, bool packetSerialEnabled, bool showEmergencyStop, Func<PortSelectionForm, bool> validator, out PortSelectionForm dialog) {
			SerialPortInfo info = portInfo ?? SettingsForm.CloneSerialPortInfo(defaultPortInfo, 27, 83);
			dialog = new PortSelectionForm {
				validator = validator
			};
			int address = WaitCursorScope.GetAddress(info, 94, 46);
			dialog.addressComboBox.SelectedIndex = ItemPickerForm.ChooseMinOrMax(0, dialog.addressComboBox.Items.IndexOf(address.ToString()), 838, 853);
			int baudRate = RowStyleHelper.GetBaudRate(info, 654, 694);
			dialog.baudRateComboBox.SelectedIndex = ItemPickerForm.ChooseMinOrMax(0, dialog.baudRateComboBox.Items.IndexOf(baudRate.ToString()), 346, 329);
			dialog.serialRadioButton.Enabled = serialEnabled;
			dialog.packetSerialRadioButton.Enabled = packetSerialEnabled;
			dialog.addressLabel.Enabled = packetSerialEnabled;
			dialog.emergencyStopCheckBox.Checked = ControlPanel.IsEmergencyStopDisabled(info, 314, 320);
			dialog.emergencyStopCheckBox.Visible = showEmergencyStop;
			dialog.serialRadioButton.Checked = true;
			if (packetSerialEnabled && (!serialEnabled || StringResources.HasPacketSerial(info, 805, 877))) {
				dialog.packetSerialRadioButton.Checked = true;
			}
			int portIndex = dialog.portComboBox.Items.IndexOf(SettingsForm.GetPortName(info, 347, 338));
			if (fixedPortList) {
				dialog.portComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				if (dialog.portComboBox.Items.Count <= 0) {
					MessageBox.Show(gui.CurrentOwner(), ItemPickerForm.DecodeCachedStringU(1309960128), ItemPickerForm.DecodeCachedStringU(1309960129), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					dialog = null;
					return false;
				}
				dialog.portComboBox.SelectedIndex = ItemPickerForm.ChooseMinOrMax(0, portIndex, 919, 900);
			} else {
				dialog.portComboBox.DropDownStyle = ComboBoxStyle.DropDown;
				if (portIndex >= 0) {
					dialog.portComboBox.SelectedIndex = portIndex;
				} else if (string.IsNullOrEmpty(info.PortName) && dialog.portComboBox.Items.Count > 0) {
					dialog.portComboBox.SelectedIndex = 0;
				} else {
					dialog.portComboBox.SelectedText = info.PortName;
				}
			}
			IWin32Window owner = gui.CurrentOwner();
			gui.PushOwner(dialog);
			try {
				if (DialogResult.OK != dialog.ShowDialog(owner)) {
					dialog = null;
					return false;
				}
			} finally {
				gui.PopOwner();
			}
			return true;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			UpdateControlStates();
		}

		private NodeRef node;
		public NodeRef Node {
			get {
				return node;
			}
			private set {
				node = value;
			}
		}

		private SerialPort port;
		public SerialPort Port {
			get {
				return port;
			}
			private set {
				port = value;
			}
		}

		private SerialPortInfo portInfo;
		public SerialPortInfo PortInfo {
			get {
				return portInfo;
			}
			private set {
				portInfo = value;
			}
		}

		private bool checkBoxHelper;
		public bool CheckBoxHelper {
			get {
				return checkBoxHelper;
			}
			private set {
				checkBoxHelper = value;
			}
		}

		private void PortSelectionForm_Paint(object sender, PaintEventArgs e) {
			ControlPaint.DrawBorder3D(e.Graphics, 0, 0, Width, Height, Border3DStyle.Raised);
		}

		private void PacketSerialRadioButton_CheckedChanged(object sender, EventArgs e) {
			UpdateControlStates();
		}

		private void SerialRadioButton_CheckedChanged(object sender, EventArgs e) {
			UpdateControlStates();
		}

		/// <summary>
		/// Takes the choices into PortInfo and closes with OK once the validator accepts them; a
		/// refused choice keeps the dialog open.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e) {
			PortInfo = new SerialPortInfo {
				PortName = portComboBox.Text,
				BaudRate = int.Parse(baudRateComboBox.Text),
				Address = int.Parse(addressComboBox.Text),
				PacketSerial = packetSerialRadioButton.Checked,
				DisableEmergencyStop = emergencyStopCheckBox.Checked
			};
			if (validator(this)) {
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Asks the device at the chosen port, baud rate and address who it is, and tells: its
		/// profile and identification, or that nothing answered.
		/// </summary>
		private void InfoButton_Click(object sender, EventArgs e) {
			string text;
			try {
				using (SerialPort device = new SerialPort(portComboBox.Text, int.Parse(baudRateComboBox.Text)) { ReadTimeout = 500, WriteTimeout = 500 }) {
					device.Open();
					Nodes.BytePair? pair = Nodes.SerialPacketIo.ReadPair(device, int.Parse(addressComboBox.Text));
					Nodes.SettingsProfile profile = pair == null ? null : Nodes.ConverterRegistry.FindConverter(pair.Value);
					text = pair == null ? "No device answered." : string.Format("{0} ({1}, {2})", profile == null ? "?" : profile.Title, pair.Value.Low, pair.Value.High);
				}
			} catch (Exception ex) {
				text = ex.Message;
			}
			MessageBox.Show(this, text, Text);
		}

		internal static bool ValidateSelection(PortSelectionForm dialog) {
			return dialog.PortInfo.IsComplete;
		}

		private void UpdateControlStates() {
			infoButton.Enabled = packetSerialRadioButton.Checked && packetSerialRadioButton.Enabled;
			addressComboBox.Enabled = packetSerialRadioButton.Checked && packetSerialRadioButton.Enabled;
			emergencyStopCheckBox.Enabled = packetSerialRadioButton.Checked && packetSerialRadioButton.Enabled && emergencyStopCheckBox.Visible;
		}
	}
}
