using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using Mellenia.PluginApi.SerialPorts;
using Mono.Addins;
using Mono.Addins.Description;
using Mono.Addins.Setup;
using Nodes;

namespace Mellenia.Core
{
	/// <summary>
	/// Thin static wrappers the windows call; every method ignores its two trailing integers
	/// except where it selects its call by them.
	/// </summary>
	internal sealed class ScaleSettingsPanel
	{
		internal static string DecodeString(int id)
		{
			return "s" + id;
		}

		internal static string DecodeSecondString(int id)
		{
			return "s" + id;
		}

		// The two integer arguments are ignored.
		internal static Addin FindAddin(AddinRegistry registry, string id, int key1, int key2)
		{
			return registry.GetAddin(id);
		}

		// The two integer arguments are ignored.
		internal static int GetLength(string text, int key1, int key2)
		{
			return text.Length;
		}

		// The two integer arguments are ignored.
		internal static bool IsEmpty(string text, int key1, int key2)
		{
			return string.IsNullOrEmpty(text);
		}

		// The two integer arguments are ignored.
		internal static bool IsUninstallable(AddinDescription description, int key1, int key2)
		{
			return description.CanUninstall;
		}

		// The two integer arguments are ignored.
		internal static void RefreshHost(int key1, int key2)
		{
			JoystickTable.Refresh();
		}

		// The two integer arguments are ignored.
		internal static void SetVisible(Control control, bool visible, int key1, int key2)
		{
			control.Visible = visible;
		}

		// The two integer arguments are ignored.
		internal static void SetTabStop(Control control, bool value, int key1, int key2)
		{
			control.TabStop = value;
		}

		// key1 ^ key2 selects the event: 93 is a press, 94 a release.
		internal static void BindMouse(Control control, MouseEventHandler handler, int key1, int key2)
		{
			if ((key1 ^ key2) == 93)
				control.MouseDown += handler;
			else
				control.MouseUp += handler;
		}

		// The two integer arguments are ignored.
		internal static Color MakeColor(int alpha, Color color, int key1, int key2)
		{
			return Color.FromArgb(alpha, color);
		}

		// The two integer arguments are ignored.
		internal static string GetText(Control control, int key1, int key2)
		{
			return control.Text;
		}

		// The two integer arguments are ignored.
		internal static bool PointsDiffer(Point a, Point b, int key1, int key2)
		{
			return a != b;
		}

		// The two integer arguments are ignored.
		internal static Nodes.Vector2 Combine(Nodes.Vector2 a, Nodes.Vector2 b, int key1, int key2)
		{
			return a + b;
		}
	}

	internal sealed class SettingsForm
	{
		// The two integer arguments are ignored.
		internal static void AddControlAt(TableLayoutControlCollection controls, Control control, int column, int row, int key1, int key2)
		{
			controls.Add(control, column, row);
		}

		// The two integer arguments are ignored.
		internal static SerialPortInfo CloneSerialPortInfo(SerialPortInfo info, int key1, int key2)
		{
			return info.Clone();
		}

		// The two integer arguments are ignored.
		internal static string GetAddinName(Addin addin, int key1, int key2)
		{
			return addin.Name;
		}

		// The two integer arguments are ignored.
		internal static string GetPortName(SerialPortInfo info, int key1, int key2)
		{
			return info.PortName;
		}

		// The two integer arguments are ignored.
		internal static string[] ListPortNames(int key1, int key2)
		{
			return SerialPort.GetPortNames();
		}

		// The two integer arguments are ignored.
		internal static void LogMessage(string message, int key1, int key2)
		{
			Console.WriteLine(message);
		}

		// The two integer arguments are ignored.
		internal static void SetControlEnabled(Control control, bool enabled, int key1, int key2)
		{
			control.Enabled = enabled;
		}

		// The two integer arguments are ignored.
		internal static void SetUseVisualStyleBackColor(ButtonBase button, bool value, int key1, int key2)
		{
			button.UseVisualStyleBackColor = value;
		}

		// The two integer arguments are ignored.
		internal static void AddMouseMove(Control control, MouseEventHandler handler, int key1, int key2)
		{
			control.MouseMove += handler;
		}

		// The two integer arguments are ignored.
		internal static Color GetRedColor(int key1, int key2)
		{
			return Color.Red;
		}

		// The two integer arguments are ignored.
		internal static void SetWrapContents(FlowLayoutPanel panel, bool value, int key1, int key2)
		{
			panel.WrapContents = value;
		}

		// The two integer arguments are ignored.
		internal static Color GetForeColor(Control control, int key1, int key2)
		{
			return control.ForeColor;
		}

		// The two integer arguments are ignored.
		internal static double GetHeight(SizedNode node, int key1, int key2)
		{
			return node.Height;
		}

		// The two integer arguments are ignored.
		internal static void SetAutoScaleMode(ContainerControl control, AutoScaleMode mode, int key1, int key2)
		{
			control.AutoScaleMode = mode;
		}
	}

	internal sealed class EntryDialog
	{
		// The two integer arguments are ignored.
		internal static void AddTickHandler(Timer timer, EventHandler handler, int key1, int key2)
		{
			timer.Tick += handler;
		}

		// The two integer arguments are ignored.
		internal static void BeginListUpdate(ListView listView, int key1, int key2)
		{
			listView.BeginUpdate();
		}

		// The two integer arguments are ignored.
		internal static string GetErrorMessage(Exception exception, int key1, int key2)
		{
			return exception.Message;
		}

		// The two integer arguments are ignored.
		internal static void InstallAddin(SetupService service, IProgressStatus status, string[] files, int key1, int key2)
		{
			service.Install(status, files);
		}

		// The two integer arguments are ignored.
		internal static void SetSelectionStart(TextBoxBase textBox, int start, int key1, int key2)
		{
			textBox.SelectionStart = start;
		}

		// The two integer arguments are ignored.
		internal static int GetControlHeight(Control control, int key1, int key2)
		{
			return control.Height;
		}

		// The two integer arguments are ignored.
		internal static int GetSegmentStart(CalibrationTable table, int segment, int key1, int key2)
		{
			return table.GetOffsetAt(segment);
		}

		// The two integer arguments are ignored.
		internal static void ResetGraphicsTransform(Graphics graphics, int key1, int key2)
		{
			graphics.ResetTransform();
		}

		// The two integer arguments are ignored.
		internal static void SetTabOrder(Control control, int index, int key1, int key2)
		{
			control.TabIndex = index;
		}

		// key1 ^ key2 selects the edge: 116 is the top, 117 the bottom.
		internal static int GetRectangleEdge(ref Rectangle rectangle, int key1, int key2)
		{
			return (key1 ^ key2) == 116 ? rectangle.Top : rectangle.Bottom;
		}

		// The two integer arguments are ignored.
		internal static void SetSmallChange(TrackBar trackBar, int value, int key1, int key2)
		{
			trackBar.SmallChange = value;
		}

		// The two integer arguments are ignored.
		internal static void SetTickStyle(TrackBar trackBar, TickStyle style, int key1, int key2)
		{
			trackBar.TickStyle = style;
		}

		// key1 ^ key2 selects the member: 97 is Y, 98 Width, 99 Height.
		internal static void ApplyNumericValue(SizedNode node, double value, int key1, int key2)
		{
			switch (key1 ^ key2) {
			case 97:
				node.Y = value;
				break;
			case 98:
				node.Width = value;
				break;
			default:
				node.Height = value;
				break;
			}
		}
	}

	internal sealed class ItemPickerForm2
	{
		// The two integer arguments are ignored.
		internal static TableLayoutRowStyleCollection GetRowStyles(TableLayoutPanel panel, int key1, int key2)
		{
			return panel.RowStyles;
		}

		// The two integer arguments are ignored.
		internal static ProgressForm.DiagnosticsState GetDiagnosticsState(int key1, int key2)
		{
			return ProgressForm.Diagnostics.State;
		}

		// The two integer arguments are ignored.
		internal static int GetControlWidth(Control control, int key1, int key2)
		{
			return control.Width;
		}

		// The two integer arguments are ignored.
		internal static void SetCheckPathExists(FileDialog dialog, bool value, int key1, int key2)
		{
			dialog.CheckPathExists = value;
		}

		// The two integer arguments are ignored.
		internal static void SetChecked(RadioButton button, bool value, int key1, int key2)
		{
			button.Checked = value;
		}

		// The two integer arguments are ignored.
		internal static void SetDefaultExtension(FileDialog dialog, string extension, int key1, int key2)
		{
			dialog.DefaultExt = extension;
		}

		// The two integer arguments are ignored.
		internal static void DrawText(Graphics graphics, string text, Font font, Brush brush, PointF point, int key1, int key2)
		{
			graphics.DrawString(text, font, brush, point);
		}

		// The two integer arguments are ignored.
		internal static void SetX(SizedNode node, double value, int key1, int key2)
		{
			node.X = value;
		}
	}

	/// <summary>
	/// Shows the wait cursor on a control until disposed, then puts the control's cursor back.
	/// </summary>
	internal sealed class WaitCursorScope : IDisposable
	{
		private Control control;
		private Cursor previous;

		internal static WaitCursorScope BeginWait(Control control)
		{
			WaitCursorScope scope = new WaitCursorScope { control = control, previous = control.Cursor };
			control.Cursor = Cursors.WaitCursor;
			return scope;
		}

		public void Dispose()
		{
			control.Cursor = previous;
		}

		// The two integer arguments are ignored.
		internal static string GetAddinId(Addin addin, int key1, int key2)
		{
			return addin.Id;
		}

		// The two integer arguments are ignored.
		internal static int GetAddress(SerialPortInfo info, int key1, int key2)
		{
			return info.Address;
		}

		// The two integer arguments are ignored.
		internal static int GetIndex(ItemCheckEventArgs args, int key1, int key2)
		{
			return args.Index;
		}

		// The two integer arguments are ignored.
		internal static string GetName(TypedValue value, int key1, int key2)
		{
			return value.Name;
		}

		// The two integer arguments are ignored.
		internal static AddinRepository[] GetRepositories(RepositoryRegistry registry, int key1, int key2)
		{
			return registry.GetRepositories();
		}

		// The two integer arguments are ignored.
		internal static int GetSelectedIndex(TabControl tabControl, int key1, int key2)
		{
			return tabControl.SelectedIndex;
		}

		// The two integer arguments are ignored.
		internal static bool IsFlagSet(AppSettings settings, int key1, int key2)
		{
			return settings.Enabled;
		}

		// The two integer arguments are ignored.
		internal static bool SizesEqual(Size a, Size b, int key1, int key2)
		{
			return a == b;
		}
	}

	internal sealed class ControlPanel
	{
		// The two integer arguments are ignored.
		internal static Addin[] GetAddins(AddinRegistry registry, int key1, int key2)
		{
			return registry.GetAddins();
		}

		// The two integer arguments are ignored.
		internal static AddinRepositoryEntry[] GetAvailableAddins(RepositoryRegistry registry, int key1, int key2)
		{
			return registry.GetAvailableAddins();
		}

		// The two integer arguments are ignored.
		internal static bool IsEmergencyStopDisabled(SerialPortInfo info, int key1, int key2)
		{
			return info.DisableEmergencyStop;
		}

		// The two integer arguments are ignored.
		internal static string TrimText(string text, int key1, int key2)
		{
			return text.Trim();
		}

		// The two integer arguments are ignored.
		internal static string FormatText(string format, object first, object second, int key1, int key2)
		{
			return string.Format(format, first, second);
		}

		// The two integer arguments are ignored.
		internal static double[] GetValues(CalibrationTable table, int key1, int key2)
		{
			return table.ComputeSamples();
		}

		// The two integer arguments are ignored.
		internal static void BindCheckedChanged(CheckBox box, EventHandler handler, int key1, int key2)
		{
			box.CheckedChanged += handler;
		}
	}

	internal sealed class RowStyleHelper
	{
		// The two integer arguments are ignored.
		internal static int GetBaudRate(SerialPortInfo info, int key1, int key2)
		{
			return info.BaudRate;
		}

		// The two integer arguments are ignored.
		internal static int AddRowStyle(TableLayoutRowStyleCollection styles, RowStyle style, int key1, int key2)
		{
			return styles.Add(style);
		}

		// The two integer arguments are ignored.
		internal static void SetSize(Control control, Size size, int key1, int key2)
		{
			control.Size = size;
		}
	}

	public partial class GraphView
	{
		// The two integer arguments are ignored.
		internal static void UpdateAllRepositories(RepositoryRegistry registry, IProgressStatus status, int key1, int key2)
		{
			registry.UpdateAllRepositories(status);
		}
	}

	/// <summary>
	/// Set, the status panel shows the Unknown state's status line before any other state has
	/// been seen.
	/// </summary>
	internal static class ProgressPanelOptions
	{
		internal static bool ShowStatusAtStart;
	}
}
