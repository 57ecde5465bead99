using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AboutDialogs;
using Mellenia.Core;
using Nodes;
using Xunit;
using static Mellenia.Tests.Reflect;

namespace Mellenia.Tests
{
	/// <summary>The settings document and its pages, through MainForm2 and its pages under Xvfb.</summary>
	[Collection ("WinForms")]
	public class SettingsTests
	{
		static object Value (MainForm2 form, TypedValue value, int index) => form.AppInfo.Values.Get (new Slot (value, index));

		static T Page<T> (MainForm2 form) => Get<TabControl> (form, "tabControl").TabPages.Cast<TabPage> ().Select (p => p.Controls [0]).OfType<T> ().First ();

		static MainForm2 Open (Type profile)
		{
			var form = new MainForm2 ();
			form.Show ();
			Get<ComboBox> (form, "profileComboBox").SelectedIndex = ConverterRegistry.Converters.IndexOf (ConverterRegistry.Converters.First (c => c.GetType () == profile));
			HistoryManager.Instance.Reset ();
			return form;
		}

		/// <summary>Closes each message box shown while a call runs, and counts them.</summary>
		static int Boxes (Action act)
		{
			int boxes = 0;
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) => {
				foreach (Form f in Application.OpenForms.Cast<Form> ().Where (f => f.GetType ().Name == "MessageBoxForm" && f.Visible).ToArray ()) {
					boxes++;
					f.Close ();
				}
			};
			timer.Start ();
			act ();
			timer.Stop ();
			return boxes;
		}

		static void Type (TextBox box, string text)
		{
			box.Text = text;
			typeof (Control).GetMethod ("OnValidating", Any).Invoke (box, new object[] { new CancelEventArgs () });
		}

		static void Mouse (CurveEditorControl editor, string handler, PointF at, MouseButtons button = MouseButtons.None)
		{
			Call (editor, handler, editor, new MouseEventArgs (button, 1, (int)Math.Round (at.X), (int)Math.Round (at.Y), 0));
		}

		/// <summary>A new or opened document starts the history afresh: nothing to undo or redo.</summary>
		static void NoHistory (MainForm2 form)
		{
			Assert.False (HistoryManager.Instance.CanUndo);
			Assert.False (Get<ToolStripMenuItem> (form, "undoMenuItem").Enabled || Get<Button> (form, "undoButton").Enabled);
			Assert.False (Get<ToolStripMenuItem> (form, "redoMenuItem").Enabled || Get<Button> (form, "redoButton").Enabled);
		}

		[Fact]
		public void DocumentSavedAndOpenedKeepsProfileAndValuesAndAnUnreadableFileIsReported ()
		{
			string dir = Path.Combine (Path.GetTempPath (), "settings-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (dir);
			string path = Path.Combine (dir, "doc.xml"), bad = Path.Combine (dir, "bad.xml"), curve = Path.Combine (dir, "curve.xml");
			File.WriteAllText (bad, "<mellenia formatVersion='99' type='0'><nodeStates /></mellenia>");
			using (var form = Open (typeof (Sampler))) {
				form.AppInfo.Values.Set (new Slot (ParameterCatalog.Ratio, 1), 1234.5);
				var saved = form.AppInfo.Values.ToDictionary (e => e.Key, e => e.Value);
				Call (form, "SaveAs", path);
				Assert.Equal ("doc.xml", form.Text);

				Get<ComboBox> (form, "profileComboBox").SelectedIndex = 0; // one undoable step
				Call (form, "newMenuItem_Click", form, EventArgs.Empty);
				Assert.Same (ConverterRegistry.Converters [0], form.AppInfo.Profile);
				NoHistory (form);
				Get<ComboBox> (form, "profileComboBox").SelectedIndex = 1;
				Call (form, "LoadFile", path);
				Assert.IsType<Sampler> (form.AppInfo.Profile);
				Assert.Equal (saved, form.AppInfo.Values.ToDictionary (e => e.Key, e => e.Value));
				Assert.Equal (form.AppInfo.Profile.Title, Get<ComboBox> (form, "profileComboBox").Text);
				NoHistory (form);

				// An unknown format raises its error, shown in a box; the open document stays, and
				// so does its history.
				Get<ComboBox> (form, "profileComboBox").SelectedIndex = 0;
				Assert.Equal (1, Boxes (() => Call (form, "LoadFile", bad)));
				Assert.True (Get<ToolStripMenuItem> (form, "undoMenuItem").Enabled);
				Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Assert.Equal (path, form.AppInfo.Path);

				// A curve is written with the hidden-string separators while reading splits on ';'
				// and ':', so a document holding one is written but cannot be read back.
				form.AppInfo.Values.Set (new Slot (ParameterCatalog.Unknown, 0), new CalibrationTable ());
				Call (form, "SaveAs", curve);
				Assert.Equal (1, Boxes (() => Call (form, "LoadFile", curve)));
			}
		}

		[Fact]
		public void PageEditsGoToTheDocumentHeldToRangeShownAfterATabChangeHiddenWhenAbsentAndUndone ()
		{
			using (var form = Open (typeof (Sampler))) {
				var tabs = Get<TabControl> (form, "tabControl");
				var rc = Page<MainForm> (form);
				Type (Get<TextBox> (rc, "row1FirstTextBox"), "70000");
				Assert.Equal (43690d, Value (form, ParameterCatalog.Ratio, 0)); // the word mapper's maximum
				Type (Get<TextBox> (rc, "row1FirstTextBox"), "abc");
				Assert.Equal (43690d, Value (form, ParameterCatalog.Ratio, 0));

				var baud = Get<ComboBox> (Page<ComboSelection> (form), "portComboBox");
				baud.SelectedIndex = 3;
				Assert.Equal (3d, Value (form, ParameterCatalog.Step, 0));
				var mode = Get<CheckBox> (Page<OptionsForm> (form), "checkBox");
				Assert.True (mode.Enabled);
				typeof (Control).GetMethod ("OnClick", Any).Invoke (mode, new object[] { EventArgs.Empty });
				Assert.Equal (1d, Value (form, ParameterCatalog.Default, 0));

				form.AppInfo.Values.Set (new Slot (ParameterCatalog.Step, 0), 1d);
				tabs.SelectedIndex = 1;
				Assert.Equal (1, baud.SelectedIndex);

				Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Assert.Equal (0d, Value (form, ParameterCatalog.Default, 0));
				Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Assert.Equal (1000d, Value (form, ParameterCatalog.Ratio, 0));

				// The profile choice is undoable too; a profile without the value hides its controls.
				Get<ComboBox> (form, "profileComboBox").SelectedIndex = ConverterRegistry.Converters.IndexOf (ConverterRegistry.Converters.OfType<ProtocolTypeA> ().First ());
				Assert.False (Get<TextBox> (rc, "row1SecondTextBox").Enabled);
				Assert.False (mode.Enabled);
				Assert.Null (Value (form, ParameterCatalog.Ratio, 1));
				Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Assert.IsType<Sampler> (form.AppInfo.Profile);
				Assert.True (Get<TextBox> (rc, "row1SecondTextBox").Enabled);
			}
		}

		[Fact]
		public void CurvePageHoversDragsResamplesLinksAndSavesTheDocumentsCurve ()
		{
			using (var form = Open (typeof (CurveProfile))) {
				Get<TabControl> (form, "tabControl").SelectedIndex = 2;
				Application.DoEvents ();
				var editor = Get<CurveEditorControl> (Page<OptionsForm> (form), "curveEditor");
				var table = (CalibrationTable)Call (editor, "GetDataSource");
				Assert.Equal (2, table.Segments.Count);
				Assert.Null (Value (form, ParameterCatalog.Unknown, 0)); // shown, not yet in the document

				var point = (PointF)Call (editor, "GetViewPoint", table, 1, 2);
				Mouse (editor, "OnViewMouseMove", point);
				Assert.Equal (1, Get<int> (editor, "hoveredSegment"));
				Mouse (editor, "OnViewMouseDown", point, MouseButtons.Left);
				Mouse (editor, "OnViewMouseMove", new PointF (point.X, point.Y - 20), MouseButtons.Left);
				Mouse (editor, "OnViewMouseUp", new PointF (point.X, point.Y - 20), MouseButtons.Left);
				Assert.True (table.Segments [1].ControlPoints [2] > 0.6);
				Assert.Same (table, Value (form, ParameterCatalog.Unknown, 0)); // the edit put it there

				Call (editor, "UpdateControlStates");
				var mode = Get<ComboBox> (editor, "modeComboBox");
				Assert.True (mode.Enabled);
				Assert.Equal (2, mode.SelectedIndex);
				mode.SelectedIndex = 1;
				Assert.Equal (2, table.Segments [1].ControlPoints.Length);
				Get<CheckBox> (editor, "firstOptionCheckBox").Checked = true;
				Assert.True (table.Segments [1].Reversed);
				for (int i = 0; i < 3; i++)
					Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Assert.Equal (new CalibrationTable ().Segments [1].ControlPoints, table.Segments [1].ControlPoints);
				Assert.False (table.Segments [1].Reversed);

				string path = Path.Combine (Path.GetTempPath (), "settings-curve-" + Guid.NewGuid ().ToString ("N") + ".txt");
				var timer = Answer (path, null);
				Call (editor, "OnSaveClick", editor, EventArgs.Empty);
				timer.Stop ();
				Assert.Equal (table.ComputeSamples ().Select (v => v.ToString (System.Globalization.CultureInfo.InvariantCulture)), File.ReadAllLines (path));
			}
		}

		/// <summary>Answers a file dialog with path, then the numeric prompt with threshold, or cancels it when null.</summary>
		static Timer Answer (string path, string threshold)
		{
			var timer = new Timer { Interval = 100 };
			int settled = 0;
			timer.Tick += (s, e) => {
				var dialog = Application.OpenForms.Cast<Form> ().FirstOrDefault (f => f.GetType ().Name == "DialogForm" && f.Visible);
				if (dialog != null) {
					var owner = (FileDialog)dialog.GetType ().GetField ("owner", Any).GetValue (dialog);
					((ComboBox)typeof (FileDialog).GetField ("fileNameComboBox", Any).GetValue (owner)).Text = path;
					((Button)typeof (FileDialog).GetField ("openSaveButton", Any).GetValue (owner)).PerformClick ();
				}
				var options = Application.OpenForms.OfType<OptionsForm2> ().FirstOrDefault (f => f.Visible);
				if (options == null || ++settled < 3)
					return;
				timer.Stop ();
				Get<Control[]> (options, "controls") [0].Text = threshold ?? "";
				var button = Get<Button> (options, threshold == null ? "btnCancel" : "btnOk");
				options.BeginInvoke ((Action)button.PerformClick);
			};
			timer.Start ();
			return timer;
		}

		[Fact]
		public void CurvePagePresetsAreUndoableAndLoadFitsACurveToAFileAtTheAskedThreshold ()
		{
			using (var form = Open (typeof (CurveProfile))) {
				Get<TabControl> (form, "tabControl").SelectedIndex = 2;
				Application.DoEvents ();
				var editor = Get<CurveEditorControl> (Page<OptionsForm> (form), "curveEditor");
				var table = (CalibrationTable)Call (editor, "GetDataSource");
				var before = table.ComputeSamples ();

				Call (editor, "OnPresetsClick", editor, EventArgs.Empty);
				// The menu is shown, not kept: it is found among the tool strips Mono tracks.
				var strips = (System.Collections.IEnumerable)typeof (ToolStripManager).GetField ("toolstrips", Any).GetValue (null);
				var menu = strips.Cast<WeakReference> ().Select (w => w.Target).OfType<ContextMenuStrip> ().Last (m => m.Visible);
				Assert.Equal (4, menu.Items.Count);
				menu.Items [0].PerformClick (); // the lower half mirrored into the upper
				var preset = table.ComputeSamples ();
				Assert.NotEqual (before, preset);
				Assert.Equal (preset [0], preset [255], 6);
				Assert.Same (table, Value (form, ParameterCatalog.Unknown, 0));
				Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Assert.Equal (before, table.ComputeSamples ());

				string path = Path.Combine (Path.GetTempPath (), "settings-load-" + Guid.NewGuid ().ToString ("N") + ".txt");
				var values = Enumerable.Range (0, 256).Select (i => Math.Sin ((i - 128) / 30.0)).ToArray ();
				File.WriteAllLines (path, values.Select (v => v.ToString (System.Globalization.CultureInfo.InvariantCulture)));
				Answer (path, null);
				Call (editor, "OnLoadClick", editor, EventArgs.Empty);
				Assert.Equal (before, table.ComputeSamples ());
				Answer (path, "0.999");
				Call (editor, "OnLoadClick", editor, EventArgs.Empty);
				Assert.All (table.ComputeSamples ().Zip (values, (a, b) => Math.Abs (a - b)), d => Assert.True (d < 0.02));
				Call (form, "undoMenuItem_Click", form, EventArgs.Empty);
				Assert.Equal (before, table.ComputeSamples ());
			}
		}
	}
}
