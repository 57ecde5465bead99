using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AboutDialogs;
using Mellenia.Core;
using Mellenia.PluginApi;
using Nodes;
using Xunit;
using static Mellenia.Tests.Reflect;

namespace Mellenia.Tests
{
	/// <summary>The test environment: the test window, its graph view and its GUI panel, through NodeHost.</summary>
	[Collection ("WinForms")]
	public class TestEnvTests
	{
		static void On (Control control, string method, EventArgs e)
		{
			for (var type = control.GetType (); ; type = type.BaseType) {
				var m = type.GetMethod (method, Any | BindingFlags.DeclaredOnly, null, new[] { e.GetType () }, null);
				if (m != null) {
					m.Invoke (control, new object[] { e });
					return;
				}
			}
		}

		static void Mouse (Control control, string method, double x, double y, MouseButtons button = MouseButtons.Left)
		{
			On (control, method, new MouseEventArgs (button, 1, (int)x, (int)y, 0));
		}

		static void Drag (Control control, double x, double y, double toX, double toY)
		{
			Mouse (control, "OnMouseDown", x, y);
			Mouse (control, "OnMouseMove", toX, toY);
			Mouse (control, "OnMouseUp", toX, toY);
		}

		static NodeHost Open ()
		{
			AddinLoader.LoadAddins ();
			HistoryManager.Instance.Reset ();
			var host = new NodeHost (new SerialTestEnvironment ());
			host.Show ();
			return host;
		}

		static T Add<T> (NodeHost host, double x, double y, params object[] args) where T : ITestNode
		{
			return (T)host.AddNode (typeof (T), args, new Nodes.Vector2 (x, y));
		}

		static ToolStripMenuItem Find (ToolStripItemCollection items, params string[] path)
		{
			var item = items.OfType<ToolStripMenuItem> ().First (i => i.Text == path [0]);
			return path.Length == 1 ? item : Find (item.DropDownItems, path.Skip (1).ToArray ());
		}

		static void Pump (int ms)
		{
			for (int t = 0; t < ms; t += 10) {
				Application.DoEvents ();
				Thread.Sleep (10);
			}
		}

		static void Undo ()
		{
			HistoryManager.Instance.Undo ();
		}

		/// <summary>The row origin of end point row in the view (graph units = pixels when not scrolled).</summary>
		static Nodes.Vector2 Row (NodeHost host, ITestNode node, int row, bool input)
		{
			return new NodeBox (Get<GraphView> (host, "view"), node).GetAnchorPoint (row, input);
		}

		[Fact]
		public void TestWindowOpensFromTheMainWindowAndDrawsBoxesAndWires ()
		{
			AddinLoader.LoadAddins ();
			using (var main = new MainForm2 ()) {
				main.Show ();
				var tools = Get<ToolStripMenuItem> (main, "toolsMenuItem");
				tools.DropDownItems.OfType<ToolStripMenuItem> ().Single (i => i.Text == "Test...").PerformClick ();
				var host = Application.OpenForms.OfType<NodeHost> ().Single ();
				Assert.Same (main.TestEnvironment, host.Environment);
				var sine = Add<SineNode> (host, 10, 20);
				var label = Add<GuiLabelNode> (host, 200, 20);
				host.Connect (sine, sine.AvailableOutput.First (), label, TestEndPoints.Text);
				var box = new NodeBox (Get<GraphView> (host, "view"), sine);
				Assert.Equal (new Nodes.Vector2 (10 + 72 + 66.5, 20 + box.DescriptionHeight + 7.5), box.GetAnchorPoint (0, false));
				Assert.Equal (new Nodes.Vector2 (200 + 5.5, 20 + 15 + 7.5), Row (host, label, 0, true));
				Assert.Same (sine, Get<GraphView> (host, "view").NodeAt (new Nodes.Vector2 (100, 20 + box.DescriptionHeight + 1), out int row, out bool input));
				Assert.True (row == 0 && !input);
				using (var bitmap = new Bitmap (400, 300))
				using (var g = Graphics.FromImage (bitmap)) {
					On (Get<GraphView> (host, "view"), "OnPaint", new PaintEventArgs (g, new Rectangle (0, 0, 400, 300)));
					// the wire (DrawConnector) runs from the sine's output anchor to the label's input anchor
					var a = box.GetAnchorPoint (0, false);
					var b = Row (host, label, 0, true);
					Assert.NotEqual (0, bitmap.GetPixel ((int)((a.X + b.X) / 2), (int)Math.Round ((a.Y2 + b.Y2) / 2)).A);
				}
				host.Close ();
				Assert.True (host.IsDisposed);
			}
		}

		[Fact]
		public void NodesAreAddedFromTheAddMenuDraggedWiredUnwiredAndDeletedEachUndoable ()
		{
			using (var host = Open ()) {
				var menu = host.CreateContextMenu (new Nodes.Vector2 (30, 40), null);
				Find (menu.Items, "Signals", "Sine").PerformClick ();
				Find (menu.Items, "GUI", "Horizontal Slider").PerformClick ();
				var sine = host.Graph.TestNodes.OfType<SineNode> ().Single ();
				Assert.True (sine.X == 30 && sine.Y == 40);
				Assert.True (host.Graph.TestNodes.OfType<GuiSlider> ().Single ().Horizontal); // its ConstructorParams
				// the GUI panel's menu offers only what the panel shows
				Assert.Equal (new[] { "GUI" }, host.CreateContextMenu (null, new Nodes.Vector2 (0, 0)).Items.Cast<ToolStripItem> ().Select (i => i.Text));
				Undo ();
				Assert.Empty (host.Graph.TestNodes.OfType<GuiSlider> ());

				Drag (Get<GraphView> (host, "view"), 35, 45, 135, 245);
				Assert.True (sine.X == 130 && sine.Y == 240);
				Undo ();
				Assert.True (sine.X == 30 && sine.Y == 40);

				var label = Add<GuiLabelNode> (host, 300, 40);
				var from = Row (host, sine, 0, false);
				var to = Row (host, label, 0, true);
				Drag (Get<GraphView> (host, "view"), from.X, from.Y2, to.X, to.Y2);
				var wire = host.Graph.Inputs.Single ();
				Assert.True (wire.First == sine && wire.Second == label && wire.SecondUsed == TestEndPoints.Text);
				Drag (Get<GraphView> (host, "view"), to.X, to.Y2, 600, 400); // picked up and dropped on empty space
				Assert.Empty (host.Graph.Inputs);
				Undo ();
				Assert.Same (wire, host.Graph.Inputs.Single ());

				host.DeleteNode (sine, () => false);
				Assert.Equal (2, host.Graph.TestNodes.Count ());
				host.DeleteNode (sine, () => true);
				Assert.Same (label, host.Graph.TestNodes.Single ());
				Assert.Empty (host.Graph.Inputs);
				Undo ();
				Assert.Contains (sine, host.Graph.TestNodes);
				Assert.Same (wire, host.Graph.Inputs.Single ());
			}
		}

		/// <summary>Runs act once on the first visible form of the type name, once a modal loop has shown it and it has settled.</summary>
		internal static System.Windows.Forms.Timer WhenShown (string typeName, Action<Form> act)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			int seen = 0;
			timer.Tick += (s, e) => {
				var f = Application.OpenForms.Cast<Form> ().FirstOrDefault (x => x.GetType ().Name == typeName && x.Visible);
				if (f != null && ++seen == 3) {
					timer.Stop ();
					act (f);
				}
			};
			timer.Start ();
			return timer;
		}

		[Fact]
		public void NodeOptionsGoThroughBusyConfigGuiAndAreUndoable ()
		{
			using (var host = Open ()) {
				var box = Add<TextBoxNode> (host, 10, 10);
				var menu = host.CreateContextMenu (host, box, () => true);
				WhenShown ("OptionsForm2", f => {
					f.Controls.Find ("tableLayoutPanel1", true) [0].Controls.OfType<TextBox> ().Single ().Text = "42";
					((Button)f.Controls.Find ("btnOk", true) [0]).PerformClick ();
				});
				menu.Items [0].PerformClick ();
				Assert.Equal ("42", box.Text);
				Undo ();
				Assert.NotEqual ("42", box.Text);
				// a node without options says so in an information box
				var sum = Add<MouseInputNode> (host, 10, 100);
				int boxes = 0;
				WhenShown ("MessageBoxForm", f => { boxes++; f.Close (); });
				host.EditNode (host, sum, () => true);
				Assert.Equal (1, boxes);
			}
		}

		[Fact]
		public void TheJoystickPickerSetsTheNodesStickUndoablyAndCancelKeepsIt ()
		{
			using (var host = Open ()) {
				var stick = Add<JoystickNode> (host, 10, 10);
				string shown = null;
				Action<string> answer = typed => WhenShown ("ItemPickerForm", f => {
					var combo = Get<ComboBox> (f, "itemComboBox");
					shown = combo.Text;
					combo.Text = typed ?? combo.Text;
					Get<Button> (f, typed == null ? "cancelButton" : "okButton").PerformClick ();
				});
				answer ("3");
				host.EditNode (host, stick, () => true);
				Assert.Equal (3, stick.Position);
				answer (null);
				host.EditNode (host, stick, () => true);
				Assert.StartsWith ("3", shown); // opened on the node's stick
				Assert.Equal (3, stick.Position);
				Undo ();
				Assert.Equal (0, stick.Position);
			}
		}

		[Fact]
		public void ARunMovesValuesAlongWiresShowsErrorsAndTheMouseNodeFollowsTheCursor ()
		{
			using (var host = Open ()) {
				var mouse = Add<MouseInputNode> (host, 10, 10);
				var label = Add<GuiLabelNode> (host, 200, 10);
				var motor = Add<SyRenMotorNode> (host, 10, 200);
				host.Connect (mouse, TestEndPoints.X, label, TestEndPoints.Text);
				Cursor.Position = new Point (0, 0);
				host.Run (true);
				// Waits for a pass after the run's timer has read the cursor.
				for (int t = 0; t < 5000 && (label.DisplayText != (-1.0).ToString ("0.000") || motor.Error == null); t += 10)
					Pump (10);
				Assert.Equal (TestMode.Testing, host.Environment.Mode);
				Assert.Equal (-1, MouseInputNode.CursorX, 3);
				Assert.Equal ((-1.0).ToString ("0.000"), label.DisplayText);
				Assert.NotNull (motor.Error);
				var motorBox = new NodeBox (Get<GraphView> (host, "view"), motor);
				Assert.Same (motor, Get<GraphView> (host, "view").NodeAt (new Nodes.Vector2 (20, motor.Y + motorBox.DescriptionHeight + 15 * motorBox.MaxEndPointCount + 2), out int row, out bool input)); // its error row
				Assert.Equal (-1, row);
				host.Stop ();
				Assert.Equal (TestMode.Editing, host.Environment.Mode);
				// The window going away without FormClosed (Exit under Mono, a bare Dispose) stops a run too.
				host.Run (false);
				host.Dispose ();
				Assert.Equal (TestMode.Editing, host.Environment.Mode);
				Assert.Null (Get<Thread> (host.Environment, "testingThread"));
			}
		}

		[Fact]
		public void TheGuiPanelShowsGuiNodesAsLiveControlsAndEditsThemOnItsGrid ()
		{
			using (var host = Open ()) {
				var button = Add<ButtonTestNode> (host, 20, 20);
				var check = Add<CheckBoxNode> (host, 20, 60);
				var toggle = Add<ToggleButtonNode> (host, 20, 100);
				var slider = Add<GuiSlider> (host, 120, 20, true);
				var text = Add<TextBoxNode> (host, 120, 60);
				var label = Add<GuiLabelNode> (host, 120, 100);
				Add<SineNode> (host, 300, 300);
				host.ShowPanel ();
				var canvas = Get<CanvasForm> (host, "canvas");
				var controls = Get<System.Collections.IDictionary> (canvas, "nodeInfo");
				Assert.Equal (6, controls.Count);
				Func<object, Control> control = n => Get<Control> (controls [n], "control");
				Assert.Equal (Appearance.Button, ((CheckBox)control (toggle)).Appearance);
				Assert.Equal (new Rectangle (20, 20, 80, 25), control (button).Bounds);

				host.Run (false);
				// Waits for the run's first pass, which resets every node (Elapsed grows from the
				// second), and for the panel's first refresh in the run.
				for (int t = 0; t < 5000 && (host.Environment.Elapsed == 0 || !canvas.Running); t += 10)
					Pump (10);
				Assert.True (canvas.Running);
				Mouse (control (button), "OnMouseDown", 5, 5);
				Assert.Equal (1, button.QueryValue (TestEndPoints.Set));
				Mouse (control (button), "OnMouseUp", 5, 5);
				((CheckBox)control (check)).Checked = true;
				Assert.True (check.State);
				toggle.State = true;
				((TrackBar)control (slider)).Value = 250;
				Assert.Equal (0.25, slider.Position, 3);
				control (text).Text = "1.5";
				Assert.Equal (1.5, text.QueryValue (TestEndPoints.Value));
				label.ProvideValue (TestEndPoints.Text, 2);
				// Waits for the panel's refresh to show the toggle and the label.
				for (int t = 0; t < 5000 && (!((CheckBox)control (toggle)).Checked || control (label).Text != "2.000"); t += 10)
					Pump (10);
				Assert.True (((CheckBox)control (toggle)).Checked);
				Assert.Equal ("2.000", control (label).Text);
				host.Stop ();
				Assert.False (canvas.Running);

				var picture = Get<PictureBox> (canvas, "backBuffer");
				Drag (picture, 40, 30, 47, 30); // move: 20 + 7 snaps to 25
				Assert.Equal (25, button.X);
				Drag (picture, 25 + 79, 30, 25 + 10, 30); // east edge, far left: held at the minimum width
				Assert.Equal (15, button.Width);
				Undo ();
				Assert.Equal (80, button.Width);
				Mouse (picture, "OnMouseDown", 40, 30);
				Mouse (picture, "OnMouseUp", 40, 30);
				On (canvas, "OnKeyDown", new KeyEventArgs (Keys.Delete));
				Assert.DoesNotContain (button, host.Graph.TestNodes);
				Undo ();
				canvas.RefreshNodes ();
				int boxes = 0;
				WhenShown ("OptionsForm2", f => { boxes++; f.Close (); });
				Mouse (picture, "OnMouseDown", 40, 30);
				On (picture, "OnDoubleClick", EventArgs.Empty); // edit
				Assert.Equal (1, boxes);
			}
		}

		[Fact]
		public void AGraphSavedToAFileOpensAgain ()
		{
			string path = Path.GetTempFileName ();
			using (var host = Open ()) {
				var sine = Add<SineNode> (host, 10, 20);
				var label = Add<GuiLabelNode> (host, 200, 40);
				host.Connect (sine, sine.AvailableOutput.First (), label, TestEndPoints.Text);
				host.SaveGraph (path);
				Assert.True (HistoryManager.Instance.CanUndo);
				// A file that can't be read keeps the graph and its history.
				Assert.ThrowsAny<Exception> (() => host.OpenGraph (path + ".missing"));
				Assert.True (Get<ToolStripButton> (host, "undoButton").Enabled);
				host.OpenGraph (path);
				// The opened graph starts the history afresh.
				Assert.False (HistoryManager.Instance.CanUndo);
				Assert.False (Get<ToolStripButton> (host, "undoButton").Enabled || Get<ToolStripButton> (host, "redoButton").Enabled);
				Assert.NotSame (sine, host.Graph.TestNodes.First ());
				Assert.Equal (new[] { typeof (SineNode), typeof (GuiLabelNode) }, host.Graph.TestNodes.Select (n => n.GetType ()));
				Assert.Equal (200, host.Graph.TestNodes.Last ().X);
				var wire = host.Graph.Inputs.Single ();
				Assert.True (wire.First == host.Graph.TestNodes.First () && wire.SecondUsed == TestEndPoints.Text);
			}
			File.Delete (path);
		}
	}
}
