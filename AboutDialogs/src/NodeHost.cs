using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using AboutDialogs;
using Mellenia.PluginApi;
using MenuScreens;
using Nodes;

namespace Mellenia.Core
{
	/// <summary>
	/// The test window: the graph view of the main window's test environment, with its GUI panel
	/// (CanvasForm, whose Host this is). Every change of the graph goes through HistoryManager, and
	/// both views follow the history. While a test runs the views follow the nodes' values and the
	/// Mouse node follows the cursor.
	/// </summary>
	public partial class NodeHost : Form
	{
		private SerialTestEnvironment environment;
		private GraphView view;
		private CanvasForm canvas;
		private ToolStrip toolStrip;
		private ToolStripButton runButton;
		private ToolStripButton simulateButton;
		private ToolStripButton stopButton;
		private ToolStripButton undoButton;
		private ToolStripButton redoButton;
		private Timer timer;

		public NodeHost(SerialTestEnvironment environment)
		{
			this.environment = environment;
			Text = "Test";
			ClientSize = new Size(800, 600);
			KeyPreview = true;
			view = new GraphView(this);
			view.Dock = DockStyle.Fill;
			toolStrip = new ToolStrip();
			toolStrip.Items.Add("Open...", null, delegate { OpenWithDialog(); });
			toolStrip.Items.Add("Save...", null, delegate { SaveWithDialog(); });
			toolStrip.Items.Add(new ToolStripSeparator());
			runButton = (ToolStripButton)toolStrip.Items.Add("Run", null, delegate { Run(true); });
			simulateButton = (ToolStripButton)toolStrip.Items.Add("Simulate", null, delegate { Run(false); });
			stopButton = (ToolStripButton)toolStrip.Items.Add("Stop", null, delegate { Stop(); });
			toolStrip.Items.Add(new ToolStripSeparator());
			toolStrip.Items.Add("GUI Panel", null, delegate { ShowPanel(); });
			toolStrip.Items.Add(new ToolStripSeparator());
			undoButton = (ToolStripButton)toolStrip.Items.Add(null, StringResources.GetUndoImage(), delegate { Undo(); });
			redoButton = (ToolStripButton)toolStrip.Items.Add(null, StringResources.GetRedoImage(), delegate { Redo(); });
			Controls.Add(view);
			Controls.Add(toolStrip);
			canvas = new CanvasForm();
			canvas.Host = this;
			timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate { OnRunTick(); };
			HistoryManager.Instance.Changed += OnHistoryChanged;
			RefreshViews();
		}

		public SerialTestEnvironment Environment
		{
			get { return environment; }
		}

		public NodeGraph Graph
		{
			get { return environment.Port; }
		}

		private void OnHistoryChanged(object sender, EventArgs e)
		{
			RefreshViews();
		}

		/// <summary>
		/// Both views follow the graph; the buttons follow the history and the run.
		/// </summary>
		private void RefreshViews()
		{
			view.RefreshGraph();
			canvas.RefreshNodes();
			bool running = timer.Enabled;
			runButton.Enabled = simulateButton.Enabled = !running;
			stopButton.Enabled = running;
			undoButton.Enabled = HistoryManager.Instance.CanUndo;
			redoButton.Enabled = HistoryManager.Instance.CanRedo;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyData == (Keys.Control | Keys.Z))
			{
				Undo();
			}
			else if (e.KeyData == (Keys.Control | Keys.Y))
			{
				Redo();
			}
			else if (e.KeyCode == Keys.Delete && view.Focused)
			{
				DeleteNode(view.SelectedNode, () => !IsDisposed);
			}
		}

		private void Undo()
		{
			if (HistoryManager.Instance.CanUndo)
			{
				HistoryManager.Instance.Undo();
			}
		}

		private void Redo()
		{
			if (HistoryManager.Instance.CanRedo)
			{
				HistoryManager.Instance.Redo();
			}
		}

		public void ShowPanel()
		{
			canvas.RefreshNodes();
			if (!canvas.Visible)
			{
				canvas.Show(this);
			}
			canvas.Activate();
		}

		/// <summary>
		/// Adds a node of the given type at the point, as one undoable step.
		/// </summary>
		public ITestNode AddNode(Type type, object[] parameters, Nodes.Vector2 point)
		{
			ITestNode node = (ITestNode)Activator.CreateInstance(type, parameters);
			node.X = point.X;
			node.Y = point.Y2;
			NodeGraph graph = Graph;
			HistoryManager.Instance.RecordAction(() => graph.AddNode(node), () => graph.RemoveNode(node));
			return node;
		}

		/// <summary>
		/// Wires an output to an input, in place of the wire the input had.
		/// </summary>
		public void Connect(ITestNode from, TestEndPoint output, ITestNode to, TestEndPoint input)
		{
			HistoryManager.Instance.BeginBatch();
			foreach (EndPointBinding old in Graph.Inputs.Where(wire => wire.Second == to && wire.SecondUsed == input).ToList())
			{
				Disconnect(old);
			}
			NodeGraph graph = Graph;
			EndPointBinding binding = new EndPointBinding { First = from, FirstUsed = output, Second = to, SecondUsed = input };
			HistoryManager.Instance.RecordAction(() => graph.AddIfAbsent(binding), () => graph.RemoveEdge(binding));
			HistoryManager.Instance.EndBatch();
		}

		public void Disconnect(EndPointBinding wire)
		{
			NodeGraph graph = Graph;
			HistoryManager.Instance.RecordAction(() => graph.RemoveEdge(wire), () => graph.AddIfAbsent(wire));
		}

		/// <summary>
		/// Removes the node and its wires, as one undoable step, while isValid still holds.
		/// </summary>
		public void DeleteNode(ITestNode node, Func<bool> isValid)
		{
			if (node == null || !isValid())
			{
				return;
			}
			NodeGraph graph = Graph;
			HistoryManager.Instance.BeginBatch();
			foreach (EndPointBinding wire in graph.Inputs.Where(wire => wire.First == node || wire.Second == node).ToList())
			{
				Disconnect(wire);
			}
			HistoryManager.Instance.RecordAction(() => graph.RemoveNode(node), () => graph.AddNode(node));
			HistoryManager.Instance.EndBatch();
		}

		/// <summary>
		/// Opens the node's own options through the plug-in GUI; the node records its changes in
		/// the history.
		/// </summary>
		public void EditNode(IWin32Window owner, ITestNode node, Func<bool> isValid)
		{
			if (node == null || !isValid())
			{
				return;
			}
			Nodes.JoystickNode joystick = node as Nodes.JoystickNode;
			if (joystick != null)
			{
				int index;
				if (ItemPickerForm.ShowSelectionDialog(owner, joystick.Position, out index))
				{
					HistoryHelper.RecordSet(HistoryManager.Instance, joystick, index, j => j.Position, (j, v) => j.Position = v);
				}
				RefreshViews();
				return;
			}
			node.ShowOptions(new BusyConfigGui(owner));
			RefreshViews();
		}

		/// <summary>
		/// The add-node menu: one item per add-menu entry of the loaded plug-ins, its path parts as
		/// submenus. The node goes to the graph point or, from the GUI panel, to the panel point,
		/// where only nodes the panel shows are offered.
		/// </summary>
		public ContextMenuStrip CreateContextMenu(Nodes.Vector2? graphPoint, Nodes.Vector2? panelPoint)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			Nodes.Vector2 point = graphPoint ?? panelPoint ?? default(Nodes.Vector2);
			foreach (AddinLoader.TestAddItemProperties item in AddinLoader.AddItemTypes)
			{
				if (graphPoint == null && panelPoint != null && !typeof(SizedNode).IsAssignableFrom(item.Type))
				{
					continue;
				}
				string[] parts = item.Attribute.GetDescriptionParts();
				ToolStripItemCollection items = menu.Items;
				for (int i = 0; i < parts.Length - 1; i++)
				{
					ToolStripMenuItem submenu = items.OfType<ToolStripMenuItem>().FirstOrDefault(candidate => candidate.Text == parts[i] && candidate.Tag == null);
					if (submenu == null)
					{
						submenu = new ToolStripMenuItem(parts[i]);
						items.Add(submenu);
					}
					items = submenu.DropDownItems;
				}
				AddinLoader.TestAddItemProperties entry = item;
				ToolStripMenuItem menuItem = new ToolStripMenuItem(parts[parts.Length - 1]);
				menuItem.Tag = entry.Type;
				menuItem.Click += delegate { AddNode(entry.Type, entry.Attribute.ConstructorParams, point); };
				items.Add(menuItem);
			}
			return menu;
		}

		/// <summary>
		/// A node's menu: its options and its removal, while isValid still holds.
		/// </summary>
		public ContextMenuStrip CreateContextMenu(IWin32Window owner, ITestNode node, Func<bool> isValid)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.Items.Add("Options...", null, delegate { EditNode(owner, node, isValid); });
			menu.Items.Add("Delete", null, delegate { DeleteNode(node, isValid); });
			return menu;
		}

		/// <summary>
		/// Runs the graph, against the devices (realTime) or simulated; the views follow its
		/// values until Stop.
		/// </summary>
		public void Run(bool realTime)
		{
			environment.BeginRun(realTime);
			timer.Enabled = true;
			RefreshViews();
		}

		public void Stop()
		{
			environment.StopRun();
			timer.Enabled = false;
			RefreshViews();
		}

		private void OnRunTick()
		{
			ScreenLayout.SweepScreens();
			RefreshViews();
		}

		public void SaveGraph(string path)
		{
			Graph.Export(path);
		}

		/// <summary>
		/// The graph in the file takes the place of the one shown, with a fresh history; a run is
		/// stopped first.
		/// </summary>
		public void OpenGraph(string path)
		{
			if (timer.Enabled)
			{
				Stop();
			}
			environment.Port = NodeGraph.Load(environment, path);
			HistoryManager.Instance.Reset();
			RefreshViews();
		}

		private void SaveWithDialog()
		{
			string path;
			if (MainForm2.ShowSaveFileDialog(this, "xml", "Test graphs (*.xml)|*.xml|All files (*.*)|*.*", out path))
			{
				try
				{
					SaveGraph(path);
				}
				catch (Exception e)
				{
					new BusyConfigGui(this).Error(e.Message, null);
				}
			}
		}

		private void OpenWithDialog()
		{
			string path;
			if (MainForm2.ShowOpenFileDialog(this, "xml", "Test graphs (*.xml)|*.xml|All files (*.*)|*.*", out path))
			{
				try
				{
					OpenGraph(path);
				}
				catch (Exception e)
				{
					new BusyConfigGui(this).Error(e.Message, null);
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (timer.Enabled)
			{
				Stop();
			}
			HistoryManager.Instance.Changed -= OnHistoryChanged;
			canvas.Dispose();
			timer.Dispose();
		}

		/// <summary>
		/// A run also stops when the window goes away without FormClosed: at Application.Exit under
		/// Mono, and when it is disposed without being closed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && timer.Enabled)
			{
				Stop();
			}
			base.Dispose(disposing);
		}

		// The two integer arguments are ignored.
		internal static bool IsEmptySize(ref Size size, int key1, int key2)
		{
			return size.IsEmpty;
		}

		// The two integer arguments are ignored.
		internal static void AddKeyUpHandler(Control control, KeyEventHandler handler, int key1, int key2)
		{
			control.KeyUp += handler;
		}

		// The two integer arguments are ignored.
		internal static void SetClientSize(Form form, Size size, int key1, int key2)
		{
			form.ClientSize = size;
		}
	}

	internal sealed class ButtonPainter
	{
		// The two integer arguments are ignored.
		internal static void DrawButton(Graphics graphics, Rectangle bounds, PushButtonState state, int key1, int key2)
		{
			ButtonRenderer.DrawButton(graphics, bounds, state);
		}
	}
}
