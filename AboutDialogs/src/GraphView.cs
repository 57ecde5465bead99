using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using AboutDialogs;
using Mellenia.PluginApi;
using Nodes;

namespace Mellenia.Core
{
	/// <summary>
	/// The graph view of the test window: each node's box laid out by NodeBox and each
	/// wire drawn by NodeBox.DrawConnector, in graph units moved by the scroll position. A node is
	/// dragged by its box, a wire drawn from an output row to an input row, and a wired input row
	/// picks its wire up again (dropped on empty space, the wire is removed).
	/// </summary>
	public partial class GraphView : UserControl
	{
		private NodeHost host;
		private ITestNode selectedNode;
		private ITestNode draggedNode;
		private double draggedFromX, draggedFromY;
		private Nodes.Vector2 dragStart;
		private ITestNode wireSource;
		private int wireOutput = -1;
		private EndPointBinding detachedWire;
		private Nodes.Vector2 wireEnd;

		public GraphView(NodeHost host)
		{
			this.host = host;
			DoubleBuffered = true;
			AutoScroll = true;
			BackColor = SystemColors.Window;
		}

		public ITestNode SelectedNode
		{
			get { return selectedNode; }
		}

		private Nodes.Vector2 ToGraph(Point point)
		{
			return new Nodes.Vector2(point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y);
		}

		/// <summary>
		/// The height of a node's box: its description lines, its end-point rows and a row for its
		/// error.
		/// </summary>
		private double BoxHeight(NodeBox box, ITestNode node)
		{
			return box.DescriptionHeight + NodeBox.RowHeight * box.MaxEndPointCount + (node.Error != null ? NodeBox.RowHeight : 0.0);
		}

		/// <summary>
		/// The top-most node whose box holds the point, with the end-point row under it (-1 when
		/// there is none) and its side.
		/// </summary>
		public ITestNode NodeAt(Nodes.Vector2 point, out int row, out bool input)
		{
			row = -1;
			input = false;
			foreach (ITestNode node in host.Graph.TestNodes.Reverse())
			{
				NodeBox box = new NodeBox(this, node);
				if (point.X < node.X || point.X >= node.X + NodeBox.ColumnWidth || point.Y2 < node.Y || point.Y2 >= node.Y + BoxHeight(box, node))
				{
					continue;
				}
				input = point.X < node.X + NodeBox.ColumnWidth / 2;
				int index = (int)Math.Floor((point.Y2 - node.Y - box.DescriptionHeight) / NodeBox.RowHeight);
				if (index >= 0 && index < box.GetEndPointCount(input))
				{
					row = index;
				}
				return node;
			}
			return null;
		}

		/// <summary>
		/// Keeps the scroll range over every box and repaints.
		/// </summary>
		public void RefreshGraph()
		{
			double right = 0, bottom = 0;
			foreach (ITestNode node in host.Graph.TestNodes)
			{
				right = Math.Max(right, node.X + NodeBox.ColumnWidth);
				bottom = Math.Max(bottom, node.Y + BoxHeight(new NodeBox(this, node), node));
			}
			AutoScrollMinSize = new Size((int)right + 20, (int)bottom + 20);
			if (selectedNode != null && !host.Graph.TestNodes.Contains(selectedNode))
			{
				selectedNode = null;
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics graphics = e.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
			foreach (ITestNode node in host.Graph.TestNodes)
			{
				DrawNode(graphics, node);
			}
			using (Pen pen = new Pen(Color.Black, (float)NodeBox.DefaultLineWidth))
			{
				foreach (EndPointBinding wire in host.Graph.Inputs)
				{
					if (wire == detachedWire)
					{
						continue;
					}
					NodeBox.DrawConnector(graphics, this, pen, null,
						wire.First, IndexOf(wire.First.AvailableOutput, wire.FirstUsed), default(Nodes.Vector2),
						wire.Second, IndexOf(wire.Second.AvailableInput, wire.SecondUsed), default(Nodes.Vector2));
				}
				if (wireSource != null)
				{
					NodeBox.DrawConnector(graphics, this, pen, null, wireSource, wireOutput, default(Nodes.Vector2), null, -1, wireEnd);
				}
			}
		}

		private static int IndexOf(System.Collections.Generic.IEnumerable<TestEndPoint> endPoints, TestEndPoint endPoint)
		{
			int index = 0;
			foreach (TestEndPoint candidate in endPoints)
			{
				if (candidate == endPoint)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// One box: the description lines in its header, the inputs on the left and the outputs on
		/// the right, each with its anchor, and the node's error below them.
		/// </summary>
		private void DrawNode(Graphics graphics, ITestNode node)
		{
			NodeBox box = new NodeBox(this, node);
			RectangleF bounds = new RectangleF((float)node.X, (float)node.Y, (float)NodeBox.ColumnWidth, (float)BoxHeight(box, node));
			graphics.FillRectangle(NodeBox.ShadowOverlayBrush, bounds.X + 3, bounds.Y + 3, bounds.Width, bounds.Height);
			graphics.FillRectangle(NodeBox.NodeFillBrush, bounds);
			graphics.FillRectangle(node == selectedNode ? NodeBox.HighlightBrush : NodeBox.InactiveHeaderBrush, bounds.X, bounds.Y, bounds.Width, (float)box.DescriptionHeight);
			int line = 0;
			foreach (string text in node.Description)
			{
				graphics.DrawString(text, Font, NodeBox.LabelBrush, bounds.X + NodeBox.LabelPadding, bounds.Y + (float)(NodeBox.RowHeight * line++));
			}
			using (StringFormat format = new StringFormat())
			{
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;
				for (int side = 0; side < 2; side++)
				{
					bool input = side == 0;
					format.Alignment = input ? StringAlignment.Near : StringAlignment.Far;
					for (int i = 0; i < box.GetEndPointCount(input); i++)
					{
						RowBounds label = box.GetLabelBounds(i, input);
						graphics.DrawString(node.GetEndPointDescription(box.GetEndPoint(i, input), input), Font, NodeBox.LabelBrush,
							new RectangleF((float)label.Min.X, (float)label.Min.Y2, (float)(label.Max.X - label.Min.X), (float)(label.Max.Y2 - label.Min.Y2)), format);
						Nodes.Vector2 anchor = box.GetAnchorPoint(i, input);
						float radius = (float)(NodeBox.IconSize / 2 - NodeBox.ArrowInset);
						graphics.FillEllipse(NodeBox.ShadowBrush, (float)anchor.X - radius, (float)anchor.Y2 - radius, radius * 2, radius * 2);
					}
				}
			}
			if (node.Error != null)
			{
				graphics.DrawString(node.Error, Font, Brushes.Red, new RectangleF(bounds.X, bounds.Bottom - (float)NodeBox.RowHeight, bounds.Width, (float)NodeBox.RowHeight));
			}
			graphics.DrawRectangle(Pens.Gray, bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}

		/// <summary>
		/// A press on an output row starts a wire, on a wired input row picks that wire up, and
		/// elsewhere on a box starts dragging the node; on empty space it clears the selection.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Nodes.Vector2 point = ToGraph(e.Location);
			int row;
			bool input;
			ITestNode node = NodeAt(point, out row, out input);
			selectedNode = node;
			if (e.Button == MouseButtons.Right)
			{
				ContextMenuStrip menu = node == null
					? host.CreateContextMenu(new Nodes.Vector2?(point), default(Nodes.Vector2?))
					: host.CreateContextMenu(FindForm(), node, () => !IsDisposed);
				menu.Show(this, e.Location);
			}
			else if (e.Button == MouseButtons.Left && node != null)
			{
				wireEnd = point;
				if (row >= 0 && !input)
				{
					wireSource = node;
					wireOutput = row;
				}
				else if (row >= 0 && input)
				{
					TestEndPoint endPoint = new NodeBox(this, node).GetEndPoint(row, true);
					detachedWire = host.Graph.Inputs.FirstOrDefault(wire => wire.Second == node && wire.SecondUsed == endPoint);
					if (detachedWire != null)
					{
						wireSource = detachedWire.First;
						wireOutput = IndexOf(wireSource.AvailableOutput, detachedWire.FirstUsed);
					}
				}
				if (wireSource == null)
				{
					draggedNode = node;
					draggedFromX = node.X;
					draggedFromY = node.Y;
					dragStart = point;
				}
			}
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Nodes.Vector2 point = ToGraph(e.Location);
			if (draggedNode != null)
			{
				draggedNode.X = draggedFromX + point.X - dragStart.X;
				draggedNode.Y = draggedFromY + point.Y2 - dragStart.Y2;
				RefreshGraph();
			}
			else if (wireSource != null)
			{
				wireEnd = point;
				Invalidate();
			}
		}

		/// <summary>
		/// Ends a drag: the node's move becomes one undoable step; a wire dropped on an input row
		/// is connected there (in place of the wire it picked up), and a picked-up wire dropped
		/// elsewhere is removed.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (draggedNode != null)
			{
				ITestNode node = draggedNode;
				double x = node.X, y = node.Y, fromX = draggedFromX, fromY = draggedFromY;
				draggedNode = null;
				if (x != fromX || y != fromY)
				{
					HistoryManager.Instance.RecordAction(() => { node.X = x; node.Y = y; }, () => { node.X = fromX; node.Y = fromY; });
				}
			}
			else if (wireSource != null)
			{
				int row;
				bool input;
				ITestNode target = NodeAt(ToGraph(e.Location), out row, out input);
				TestEndPoint output = new NodeBox(this, wireSource).GetEndPoint(wireOutput, false);
				EndPointBinding detached = detachedWire;
				ITestNode source = wireSource;
				wireSource = null;
				detachedWire = null;
				HistoryManager.Instance.BeginBatch();
				if (target != null && row >= 0 && input)
				{
					TestEndPoint endPoint = new NodeBox(this, target).GetEndPoint(row, true);
					if (detached == null || detached.Second != target || detached.SecondUsed != endPoint)
					{
						if (detached != null)
						{
							host.Disconnect(detached);
						}
						host.Connect(source, output, target, endPoint);
					}
				}
				else if (detached != null)
				{
					host.Disconnect(detached);
				}
				HistoryManager.Instance.EndBatch();
			}
			RefreshGraph();
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			int row;
			bool input;
			ITestNode node = NodeAt(ToGraph(e.Location), out row, out input);
			if (node != null)
			{
				host.EditNode(FindForm(), node, () => !IsDisposed);
			}
		}
	}

	public struct RowBounds
	{
		public Nodes.Vector2 Min;
		public Nodes.Vector2 Max;

		public RowBounds(Nodes.Vector2 min, Nodes.Vector2 max)
		{
			Min = min;
			Max = max;
		}
	}
}
