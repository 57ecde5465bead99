/*
 * Runs an editable canvas of GUI test nodes. While editing, a PictureBox shows painted look-alikes
 * of each node's control, and mouse and keyboard input drives a small state machine of select,
 * move and resize states. During a run, a panel shows real WinForms controls wired to the nodes.
 * RefreshNodes keeps nodeInfo in step with the host graph, and each binding's refresh delegate
 * copies node values into its control. Control events write back to the nodes unless the
 * populating flag marks an update that came from the node. Moves and resizes reach the nodes only
 * on mouse-up, through RecordChange between HistoryManager BeginBatch and EndBatch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Mellenia.PluginApi;
using Mellenia.Core;
using Nodes;

namespace AboutDialogs
{
	public partial class CanvasForm : Form
	{
		/// <summary>
		/// Grid step used by SnapToGrid; every move and resize result passes through it before it
		/// reaches a node.
		/// </summary>
		public static readonly double GridSize = 5;
		
		/// <summary>
		/// Cache of one SolidBrush per colour, filled by GetBrush and shared by every form
		/// instance, so repaints reuse brushes instead of creating one per draw call.
		/// </summary>
		private static Dictionary<Color, Brush> brushes = new Dictionary<Color, Brush>();
		/// <summary>
		/// Created once when the type initialises; null when the themed text box cannot be built,
		/// in which case DrawControl paints a plain fill and a black border.
		/// </summary>
		private static VisualStyleRenderer textBoxRenderer = GetTextBoxRenderer();

		/// <summary>
		/// One editing mode of the canvas. The form forwards input to the current instance:
		/// MouseDown and MouseMove with the node under the pointer (or null) and the pointer
		/// position, Reset on left mouse-up, Complete on double-click, Cancel on Escape or when a
		/// run starts, and OnPreviewKeyDown for other keys. RedrawBuffer then reads GetBounds,
		/// GetSelectionBounds, GetNode and CanDrag to paint. A state changes mode by passing a new
		/// state to SetState on its owner.
		/// </summary>
		private abstract class InteractionState
		{
			/// <summary>
			/// Set only through SetOwner, which SetState calls before the state becomes current, so
			/// GetOwner is null for a state that was never activated.
			/// </summary>
			private CanvasForm owner;

			public abstract void Activate();
			public abstract void Cancel();
			public abstract void MouseDown(SizedNode node, double x, double y);
			public abstract void MouseMove(SizedNode node, double x, double y);
			public abstract void Reset();
			public abstract void Complete();
			public abstract Cursor GetCursor();
			/// <summary>
			/// Rectangle of the selected or dragged node in canvas pixels, drawn as the selection
			/// outline; Rectangle.Empty means no outline.
			/// </summary>
			public abstract Rectangle GetBounds();
			/// <summary>
			/// Node this state works on; RefreshNodes compares it with removed nodes, and
			/// RedrawBuffer uses it to find the dragged node.
			/// </summary>
			public abstract SizedNode GetNode();

			public virtual void OnPreviewKeyDown(PreviewKeyDownEventArgs e) {}
			
			public virtual void ShowContextMenu(SizedNode node, double x, double y) {}
			
			/// <summary>
			/// Outline of the node under the pointer, drawn as a focus rectangle; the default
			/// Rectangle.Empty draws none.
			/// </summary>
			public virtual Rectangle GetSelectionBounds()
			{
				return Rectangle.Empty;
			}
			
			/// <summary>
			/// When true, RedrawBuffer paints the node returned by GetNode at GetBounds instead of
			/// at the node's stored bounds, so a drag is previewed without changing the node.
			/// </summary>
			public virtual bool CanDrag()
			{
				return false;
			}
			
			public CanvasForm GetOwner()
			{
				return owner;
			}
			
			internal void SetOwner(CanvasForm value)
			{
				owner = value;
			}
		}
		
		private sealed partial class MoveState : InteractionState
		{
			/// <summary>
			/// Tracks a drag in canvas coordinates; the node itself is not changed while the mouse
			/// moves, and only Reset writes the result.
			/// </summary>
			private SizedNode node;
			
			/// <summary>
			/// Pointer position at mouse-down; the drag offset is measured from here.
			/// </summary>
			private double startX, startY;
			/// <summary>
			/// Node position read once at mouse-down, so the preview does not drift as the pointer
			/// moves.
			/// </summary>
			private double originalX, originalY;
			private double currentX, currentY;
			
			/// <summary>
			/// x and y are the pointer position of the mouse-down that started the drag; current
			/// starts equal to start, so the first preview offset is zero.
			/// </summary>
			public MoveState(SizedNode node, double x, double y)
			{
				this.node = node;
				this.startX = this.currentX = x;
				this.startY = this.currentY = y;
				this.originalX = ControlHelpers.GetX(this.node, 28, 16);
				this.originalY = this.node.Y;
			}
			
			public override void Activate()
			{
			}

			public override void Cancel()
			{
				this.ReturnToSelection();
			}
			
			/// <summary>
			/// Hands control back to a SelectState that keeps the node selected; the field is
			/// cleared afterwards, so this instance must not be used once it is no longer current.
			/// </summary>
			private void ReturnToSelection()
			{
				this.GetOwner().SetState(new SelectState(this.node));
				this.node = null;
			}

			public override void MouseDown(SizedNode node, double x, double y)
			{
			}

			/// <summary>
			/// Only records the pointer. NewX and NewY compute the preview when the form redraws,
			/// and the node argument is ignored because the dragged node is fixed.
			/// </summary>
			public override void MouseMove(SizedNode node, double x, double y)
			{
				this.currentX = x;
				this.currentY = y;
			}

			/// <summary>
			/// The release of the mouse: the node takes the dragged position, as one undoable step,
			/// and shows selected again.
			/// </summary>
			public override void Reset()
			{
				// The accessor gives RecordChange a getter and setter pair per axis; its delegates
				// keep their own node reference after ReturnToSelection clears this state's field.
				NodeAccessor accessor = new NodeAccessor();
				accessor.node = this.node;
				// Both axes are recorded inside one batch, and an axis whose snapped value equals
				// the current value records nothing.
				HistoryManager.Instance.BeginBatch();
				CanvasForm.RecordChange(accessor.GetX, accessor.SetX, this.NewX);
				CanvasForm.RecordChange(accessor.GetY, accessor.SetY, this.NewY);
				HistoryManager.Instance.EndBatch();
				this.ReturnToSelection();
			}

			/// <summary>
			/// Double-click during a move acts as on a selected node. The new SelectState is made
			/// current first, so its IsEditValid check finds it is the owner's current state when
			/// its Complete runs.
			/// </summary>
			public override void Complete()
			{
				SelectState state = new SelectState(this.node);
				this.GetOwner().SetState(state);
				state.Complete();
			}
			
			public override Cursor GetCursor()
			{
				return BusyConfigGui.PickResizeCursor(216, 254);
			}
			
			/// <summary>
			/// Preview rectangle: the snapped new position with the node's current size, as the
			/// node would be after Reset.
			/// </summary>
			public override Rectangle GetBounds()
			{
				return new Rectangle(CanvasForm.ToPoint(this.NewX, this.NewY), CanvasForm.GetNodeSize(this.node));
			}
			
			public override SizedNode GetNode()
			{
				return this.node;
			}
			
			public override bool CanDrag()
			{
				return true;
			}
			
			/// <summary>
			/// Original position plus pointer offset, snapped to the grid. Example: node at 40,
			/// press at 100, pointer now at 113 gives 40 + 13 = 53 before SnapToGrid.
			/// </summary>
			private double NewX
			{
				get { return CanvasForm.SnapToGrid(this.originalX + (this.currentX - this.startX)); }
			}
			
			private double NewY
			{
				get { return CanvasForm.SnapToGrid(this.originalY + (this.currentY - this.startY)); }
			}
			
			/// <summary>
			/// Reads and writes of the node's position, bound as delegates because RecordChange
			/// takes a Func&lt;double&gt; and an Action&lt;double&gt; per value.
			/// </summary>
			private sealed class NodeAccessor
			{
				public SizedNode node;
				
				public double GetX()
				{
					return ControlHelpers.GetX(this.node, 386, 398);
				}
				
				public void SetX(double value)
				{
					ItemPickerForm2.SetX(this.node, value, 309, 324);
				}
				
				public double GetY()
				{
					return OptionsForm2.GetScale(this.node, 994, 915);
				}
				
				public void SetY(double value)
				{
					EntryDialog.ApplyNumericValue(this.node, value, 378, 283);
				}
			}
		}
		
		private sealed partial class ResizeState : InteractionState
		{
			/// <summary>
			/// Tracks a resize drag. On each active axis one edge stays fixed and the other follows
			/// the pointer; a direction of 0 leaves that axis as it was.
			/// </summary>
			private SizedNode node;
			
			private double startX, startY;
			/// <summary>
			/// Position of the dragged edge at mouse-down; MovingX and MovingY add the pointer
			/// offset to it.
			/// </summary>
			private double movingEdgeX, movingEdgeY;
			private double currentX, currentY;
			
			/// <summary>
			/// Each is -1, 0 or 1 as set by SelectState.UpdateHover: the sign picks which edge
			/// moves, and 0 means the axis is not resized.
			/// </summary>
			private int verticalDirection, horizontalDirection;
			
			/// <summary>
			/// Edge that does not move, stored once in the constructor through FixedX and FixedY.
			/// </summary>
			private double fixedEdgeX, fixedEdgeY;

			/// <summary>
			/// Corners are tested before single axes, so a diagonal grip gets a diagonal cursor;
			/// with both directions 0 the result is SizeAll. SelectState also calls this to show
			/// the cursor before a drag starts.
			/// </summary>
			public static Cursor GetResizeCursor(int vertical, int horizontal)
			{
				if (horizontal < 0 && vertical < 0)
				{
					// North, West
					return BusyConfigGui.PickResizeCursor(678, 641);
				}
				if (horizontal < 0 && vertical > 0)
				{
					// South, West
					return BusyConfigGui.PickResizeCursor(811, 771);
				}
				if (horizontal > 0 && vertical < 0)
				{
					// North, East
					return BusyConfigGui.PickResizeCursor(131, 171);
				}
				if (horizontal > 0 && vertical > 0)
				{
					// South, East
					return BusyConfigGui.PickResizeCursor(204, 235);
				}
				
				if (horizontal != 0)
				{
					// West or East
					return Cursors.SizeWE;
				}
				
				if (vertical != 0)
				{
					// North or South
					return Cursors.SizeNS;
				}
				
				return Cursors.SizeAll;
			}

			/// <summary>
			/// For a positive horizontal direction node.X is fixed and node.X + Width moves; for a
			/// negative one node.X moves. Example: a node at X 20 with Width 50 and direction 1 has
			/// fixed 20 and moving 70.
			/// </summary>
			public ResizeState(SizedNode node, double x, double y, int verticalDirection, int horizontalDirection)
			{
				this.node = node;
				this.startX = this.currentX = x;
				this.startY = this.currentY = y;
				this.verticalDirection = verticalDirection;
				this.horizontalDirection = horizontalDirection;
				
				if (this.verticalDirection != 0)
				{
					// Same scheme vertically: for a positive direction the first value read is
					// fixed and its sum with the height is the moving edge, and for a negative
					// direction the roles swap.
					this.FixedY = (this.verticalDirection > 0) ? OptionsForm2.GetScale(this.node, 195, 178) : OptionsForm2.GetScale(this.node, 57, 72) + SettingsForm.GetHeight(this.node, 337, 377);
					this.movingEdgeY = (this.verticalDirection > 0) ? OptionsForm2.GetScale(this.node, 826, 843) + SettingsForm.GetHeight(this.node, 674, 650) : OptionsForm2.GetScale(this.node, 891, 778);
				}
				
				if (this.horizontalDirection != 0)
				{
					this.FixedX = (this.horizontalDirection > 0) ? this.node.X : ControlHelpers.GetX(this.node, 781, 769) + OptionsForm2.GetScale(this.node, 710, 694);
					this.movingEdgeX = (this.horizontalDirection > 0) ? this.node.X + this.node.Width : this.node.X;
				}
			}
			
			public override void Activate()
			{
			}

			public override void Cancel()
			{
				this.ReturnToSelection();
			}
			
			private void ReturnToSelection()
			{
				this.GetOwner().SetState(new SelectState(this.node));
				this.node = null;
			}

			public override void MouseDown(SizedNode node, double x, double y)
			{
			}

			/// <summary>
			/// Only the pointer is stored; GetBounds recomputes the proposed rectangle from it on
			/// each redraw.
			/// </summary>
			public override void MouseMove(SizedNode node, double x, double y)
			{
				this.currentX = x;
				this.currentY = y;
			}

			/// <summary>
			/// The release of the mouse: the node takes the proposed bounds, as one undoable step,
			/// and shows selected again.
			/// </summary>
			public override void Reset()
			{
				// The new bounds are computed once from the final pointer and recorded as four
				// values in one history batch; a value already equal to the node's records
				// nothing.
				double left, top, width, height;
				this.GetNewBounds(out left, out top, out width, out height);
				NodeSizeAccessor accessor = new NodeSizeAccessor();
				accessor.node = this.node;
				HistoryManager.Instance.BeginBatch();
				CanvasForm.RecordChange(accessor.GetLeft, accessor.SetLeft, left);
				CanvasForm.RecordChange(accessor.GetTop, accessor.SetTop, top);
				CanvasForm.RecordChange(accessor.GetWidth, accessor.SetWidth, width);
				CanvasForm.RecordChange(accessor.GetHeight, accessor.SetHeight, height);
				HistoryManager.Instance.EndBatch();
				this.ReturnToSelection();
			}

			/// <summary>
			/// A double-click switches to selection and runs its Complete only when
			/// MainForm.AreRectanglesEqual accepts the proposed bounds and the node's current
			/// bounds; otherwise the resize state stays current.
			/// </summary>
			public override void Complete()
			{
				if (MainForm.AreRectanglesEqual(this.GetBounds(), CanvasForm.GetNodeBounds(this.node), 269, 372))
				{
					SelectState state = new SelectState(this.node);
					this.GetOwner().SetState(state);
					state.Complete();
				}
			}
			
			/// <summary>
			/// Starts from the node's current rectangle and replaces only the active axes. Left and
			/// right (or top and bottom) come from the fixed and moving edges through
			/// ComboSelection.ComputeBound and StringResources.Maximum, and width is their
			/// difference. Example: left 20 and right 82 give a width of 62, which is then held to
			/// the minimum and snapped.
			/// </summary>
			private void GetNewBounds(out double left, out double top, out double width, out double height)
			{
				double oldLeft = ControlHelpers.GetX(this.node, 516, 520);
				double oldTop = OptionsForm2.GetScale(this.node, 774, 887);
				double oldWidth = OptionsForm2.GetScale(this.node, 345, 297);
				double oldHeight = SettingsForm.GetHeight(this.node, 721, 761);
				
				double newLeft = oldLeft;
				double newTop = oldTop;
				double newRight = oldLeft + oldWidth;
				double newBottom = oldTop + oldHeight;
				
				if (this.verticalDirection != 0)
				{
					newTop = ComboSelection.ComputeBound(this.FixedY, this.MovingY, 546, 615);
					newBottom = StringResources.Maximum(this.FixedY, this.MovingY, 292, 325);
				}
				if (this.horizontalDirection != 0)
				{
					newLeft = ComboSelection.ComputeBound(this.FixedX, this.MovingX, 925, 984);
					newRight = StringResources.Maximum(this.FixedX, this.MovingX, 560, 593);
				}
				
				left = newLeft;
				left = CanvasForm.SnapToGrid(left);
				top = newTop;
				top = CanvasForm.SnapToGrid(top);
				// BindableControl.GetMinWidth sets the floor, so a span that is smaller or
				// negative is raised to that minimum before snapping.
				width = Math.Max(BindableControl.GetMinWidth(this.node, 78, 50), newRight - newLeft);
				width = CanvasForm.SnapToGrid(width);
				// Same floor for height, using node.MinHeight.
				height = Math.Max(this.node.MinHeight, newBottom - newTop);
				height = CanvasForm.SnapToGrid(height);
			}
			
			private double FixedX
			{
				get { return this.fixedEdgeX; }
				set { this.fixedEdgeX = value; }
			}
			
			private double FixedY
			{
				get { return this.fixedEdgeY; }
				set { this.fixedEdgeY = value; }
			}
			
			/// <summary>
			/// Dragged edge plus pointer offset, snapped. The fixed edges are not snapped here;
			/// GetNewBounds snaps the final left, top, width and height.
			/// </summary>
			private double MovingX
			{
				get { return CanvasForm.SnapToGrid(this.movingEdgeX + (this.currentX - this.startX)); }
			}
			
			private double MovingY
			{
				get { return CanvasForm.SnapToGrid(this.movingEdgeY + (this.currentY - this.startY)); }
			}
			
			public override Cursor GetCursor()
			{
				return GetResizeCursor(this.verticalDirection, this.horizontalDirection);
			}
			
			/// <summary>
			/// Proposed rectangle in whole pixels via ToPoint and ToSize; RedrawBuffer paints the
			/// node there because CanDrag is true.
			/// </summary>
			public override Rectangle GetBounds()
			{
				double left, top, width, height;
				this.GetNewBounds(out left, out top, out width, out height);
				return new Rectangle(CanvasForm.ToPoint(left, top), CanvasForm.ToSize(width, height));
			}
			
			public override SizedNode GetNode()
			{
				return this.node;
			}
			
			public override bool CanDrag()
			{
				return true;
			}
			
			/// <summary>
			/// Getter and setter pairs for the four values Reset records, in the form RecordChange
			/// takes.
			/// </summary>
			private sealed class NodeSizeAccessor
			{
				public SizedNode node;
				
				public double GetLeft()
				{
					return ControlHelpers.GetX(this.node, 396, 384);
				}
				
				public void SetLeft(double value)
				{
					ItemPickerForm2.SetX(this.node, value, 678, 727);
				}
				
				public double GetTop()
				{
					return OptionsForm2.GetScale(this.node, 292, 341);
				}
				
				public void SetTop(double value)
				{
					EntryDialog.ApplyNumericValue(this.node, value, 811, 842);
				}
				
				public double GetWidth()
				{
					return OptionsForm2.GetScale(this.node, 131, 243);
				}
				
				public void SetWidth(double value)
				{
					EntryDialog.ApplyNumericValue(this.node, value, 57, 91);
				}
				
				public double GetHeight()
				{
					return SettingsForm.GetHeight(this.node, 337, 377);
				}
				
				public void SetHeight(double value)
				{
					EntryDialog.ApplyNumericValue(this.node, value, 891, 792);
				}
			}
		}
		
		private sealed partial class SelectState : InteractionState
		{
			/// <summary>
			/// Node under the pointer, outlined by GetSelectionBounds; null over empty canvas.
			/// </summary>
			private SizedNode hoverNode;
			/// <summary>
			/// Node last clicked, outlined by GetBounds; it is the target of Delete, of editing and
			/// of the node context menu.
			/// </summary>
			private SizedNode selectedNode;
			
			/// <summary>
			/// Grip under the pointer, -1, 0 or 1 per axis; copied into a ResizeState on
			/// mouse-down.
			/// </summary>
			private int verticalEdge, horizontalEdge;
			/// <summary>
			/// True when the pointer is over a node but on neither edge band; a press there starts
			/// a move.
			/// </summary>
			private bool onMoveArea;
			
			/// <summary>
			/// A node passed here is both hovered and selected, as after a move or resize; null
			/// starts with nothing selected.
			/// </summary>
			public SelectState(SizedNode node)
			{
				this.hoverNode = node;
				this.selectedNode = node;
			}
			
			public override void Activate()
			{
			}

			/// <summary>
			/// Clears hover and selection, so Escape or the start of a run leaves no outline.
			/// </summary>
			public override void Cancel()
			{
				this.ClearHover();
				this.selectedNode = null;
			}
			
			private void ClearHover()
			{
				this.hoverNode = null;
				this.horizontalEdge = 0;
				this.verticalEdge = 0;
				this.onMoveArea = false;
			}

			/// <summary>
			/// Only Delete is acted on; the host receives the selected node and IsDeleteValid as a
			/// callback.
			/// </summary>
			public override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
			{
				if (BindableControl.GetKeyCode(e, 428, 432) == Keys.Delete)
				{
					this.GetOwner().Host.DeleteNode(this.selectedNode, new Func<bool>(this.IsDeleteValid));
				}
			}

			/// <summary>
			/// A press over empty canvas only clears the hover and keeps the selection. Over a node
			/// it selects it, and UpdateHover makes one of the two branches below always apply, so
			/// the press starts a move from the inner area or a resize from an edge band. SetState
			/// replaces this state, so the new one receives the following moves.
			/// </summary>
			public override void MouseDown(SizedNode node, double x, double y)
			{
				this.UpdateHover(node, x, y);
				
				if (this.hoverNode == null)
				{
					return;
				}
				
				this.selectedNode = this.hoverNode;
				
				if (this.onMoveArea)
				{
					this.GetOwner().SetState(new MoveState(this.selectedNode, x, y));
					return;
				}
				
				if (this.horizontalEdge != 0 || this.verticalEdge != 0)
				{
					this.GetOwner().SetState(new ResizeState(this.selectedNode, x, y, this.verticalEdge, this.horizontalEdge));
				}
			}
			
			/// <summary>
			/// Recomputes the grip on each call. Horizontally, -1 means within 5 units after the
			/// value from ControlHelpers.GetX, and 1 means from 5 units before that value plus
			/// OptionsForm2.GetScale; vertically the same test uses OptionsForm2.GetScale and
			/// SettingsForm.GetHeight. Example: with 100 and 60, x = 103 gives -1, x = 157 gives 1
			/// and x = 130 gives 0. On a node narrower than 10 the bands overlap and the first test
			/// wins.
			/// </summary>
			private void UpdateHover(SizedNode node, double x, double y)
			{
				if (node == null)
				{
					this.ClearHover();
					return;
				}
				
				this.hoverNode = node;
				this.horizontalEdge = 0;
				this.verticalEdge = 0;
				this.onMoveArea = false;
				
				if (x < ControlHelpers.GetX(node, 216, 212) + 5d)
				{
					this.horizontalEdge = -1;
				}
				else if (x >= ControlHelpers.GetX(node, 950, 954) + OptionsForm2.GetScale(node, 929, 977) - 5d)
				{
					this.horizontalEdge = 1;
				}
				
				if (y < OptionsForm2.GetScale(node, 444, 461) + 5d)
				{
					this.verticalEdge = -1;
				}
				else if (y >= OptionsForm2.GetScale(node, 619, 538) + SettingsForm.GetHeight(node, 258, 298) - 5d)
				{
					this.verticalEdge = 1;
				}
				
				// When neither edge is hit, the pointer is on the inner area, where a press moves
				// the node instead of resizing it.
				if (this.horizontalEdge == 0 && this.verticalEdge == 0)
				{
					this.onMoveArea = true;
				}
			}

			public override void MouseMove(SizedNode node, double x, double y)
			{
				this.UpdateHover(node, x, y);
			}

			public override void Reset()
			{
			}

			/// <summary>
			/// Right-click updates the hover first, so the menu targets the node under the pointer
			/// rather than the previous hover.
			/// </summary>
			public override void ShowContextMenu(SizedNode node, double x, double y)
			{
				this.UpdateHover(node, x, y);
				Func<bool> isValid = new Func<bool>(this.IsMenuValid);
				
				// Over empty canvas the host builds a menu for the click position with no first
				// vector, and it is shown only if IsMenuValid holds at that moment.
				if (this.hoverNode == null)
				{
					if (isValid())
					{
						ComboSelection.ShowDropDown(
							this.GetOwner().Host.CreateContextMenu(default(Nodes.Vector2?), new Nodes.Vector2?(new Nodes.Vector2(x, y))),
							this.GetOwner(), (int)x, (int)y, 476, 411);
					}
					return;
				}
				
				// Right-clicking a node also selects it; the host may return no menu, and then
				// none is shown.
				this.selectedNode = this.hoverNode;
				ContextMenuStrip menu = this.GetOwner().Host.CreateContextMenu(this.GetOwner(), this.selectedNode, isValid);
				if (menu != null)
				{
					menu.Show(this.GetOwner(), (int)x, (int)y);
				}
			}

			/// <summary>
			/// Uses the hover from the last mouse event. On empty canvas it clears the selection if
			/// IsEditValid holds; on a node it selects the node and asks the host to edit it,
			/// passing IsEditValid as a callback.
			/// </summary>
			public override void Complete()
			{
				Func<bool> isValid = new Func<bool>(this.IsEditValid);
				
				if (this.hoverNode == null)
				{
					if (isValid())
					{
						this.OnBackgroundComplete();
					}
					return;
				}
				
				this.selectedNode = this.hoverNode;
				this.GetOwner().Host.EditNode(this.GetOwner(), this.selectedNode, isValid);
			}
			
			/// <summary>
			/// Move cursor over the inner area and the matching resize cursor on an edge band, the
			/// same choice a press would make.
			/// </summary>
			public override Cursor GetCursor()
			{
				if (this.onMoveArea)
				{
					return BusyConfigGui.PickResizeCursor(668, 698);
				}
				
				if (this.verticalEdge != 0 || this.horizontalEdge != 0)
				{
					return ResizeState.GetResizeCursor(this.verticalEdge, this.horizontalEdge);
				}
				
				return Cursors.Default;
			}
			
			public override Rectangle GetBounds()
			{
				if (this.selectedNode == null)
				{
					return Rectangle.Empty;
				}
				
				return CanvasForm.GetNodeBounds(this.selectedNode);
			}
			
			public override SizedNode GetNode()
			{
				return this.selectedNode;
			}
			
			public override Rectangle GetSelectionBounds()
			{
				if (this.hoverNode == null)
				{
					return Rectangle.Empty;
				}
				
				return CanvasForm.GetNodeBounds(this.hoverNode);
			}
			
			/// <summary>
			/// Completing on empty canvas clears the selection.
			/// </summary>
			private void OnBackgroundComplete()
			{
				this.Cancel();
			}
			
			/// <summary>
			/// Host callback. It is false while AddinManagerForm.IsControlVisible reports true for
			/// the owner, and false once a move, resize or reset has replaced this instance as the
			/// owner's current state.
			/// </summary>
			private bool IsDeleteValid()
			{
				if (AddinManagerForm.IsControlVisible(this.GetOwner(), 668, 728))
				{
					return false;
				}
				
				return this.GetOwner().currentActivity == this;
			}
			
			/// <summary>
			/// Same rule as IsDeleteValid, for the context menu.
			/// </summary>
			private bool IsMenuValid()
			{
				if (AddinManagerForm.IsControlVisible(this.GetOwner(), 347, 287))
				{
					return false;
				}
				
				return this.GetOwner().currentActivity == this;
			}
			
			/// <summary>
			/// Same rule, for editing a node and for a double-click on empty canvas.
			/// </summary>
			private bool IsEditValid()
			{
				if (AddinManagerForm.IsControlVisible(this.GetOwner(), 181, 241))
				{
					return false;
				}
				
				return this.GetOwner().currentActivity == this;
			}
		}
		
		/// <summary>
		/// Links a node to its live control. refresh copies the node's state into the control, and
		/// rank is the number of bindings that existed when this one was added.
		/// </summary>
		private sealed class ControlBinding
		{
			public Control control;
			public Action refresh;
			public int rank;
		}
		
		/// <summary>
		/// Shared by one node's binding objects. CreateBinding leaves null every node field whose
		/// type cast failed, and owner gives the bindings the form's update methods and populating
		/// flag.
		/// </summary>
		private sealed class EventRouter
		{
			public ButtonTestNode buttonNode;
			public BoolOptionNode checkNode;
			public GuiLabelNode labelNode;
			public GuiSlider trackNode;
			public TextBoxNode textNode;
			public CanvasForm owner;
			
			/// <summary>
			/// A Return or Space key, as read through AddinManagerForm.GetKeyCode, starts the
			/// button node.
			/// </summary>
			public void HandleKeyDown(object sender, KeyEventArgs e)
			{
				if (AddinManagerForm.GetKeyCode(e, 373, 273) == Keys.Return
					|| AddinManagerForm.GetKeyCode(e, 879, 779) == Keys.Return
					|| AddinManagerForm.GetKeyCode(e, 430, 458) == Keys.Space)
				{
					this.buttonNode.Start();
				}
			}
			
			/// <summary>
			/// Only the left mouse button starts the button node.
			/// </summary>
			public void HandleMouseDown(object sender, MouseEventArgs e)
			{
				if (ProgressForm.UiDispatcher.GetButton(e, 553, 623) == MouseButtons.Left)
				{
					this.buttonNode.Start();
				}
			}
			
			/// <summary>
			/// Any key-up releases the button, whatever key was pressed.
			/// </summary>
			public void HandleKeyUp(object sender, KeyEventArgs e)
			{
				OptionsForm2.ReleaseButton(this.buttonNode, 210, 228);
			}
			
			/// <summary>
			/// Any mouse-up releases it too, whichever button it was.
			/// </summary>
			public void HandleMouseUp(object sender, MouseEventArgs e)
			{
				OptionsForm2.ReleaseButton(this.buttonNode, 252, 202);
			}
		}
		
		private sealed class ButtonBinding
		{
			public EventRouter router;
			public Button button;
			
			/// <summary>
			/// Button text and bounds follow the node through UpdateTextControl; the button has no
			/// value of its own.
			/// </summary>
			public void RefreshControl()
			{
				this.router.owner.UpdateTextControl(this.router.buttonNode, this.button);
			}
		}
		
		private sealed partial class CheckBoxBinding
		{
			public EventRouter router;
			public CheckBox checkBox;
			
			public void RefreshCheckBox()
			{
				this.router.owner.UpdateCheckBox(this.router.checkNode, this.checkBox);
			}
			
			/// <summary>
			/// populating is true while the form sets Checked from the node, so only user changes
			/// are written back and the node's own value is not echoed.
			/// </summary>
			public void OnCheckedChanged(object sender, EventArgs e)
			{
				if (!this.router.owner.populating)
				{
					this.router.checkNode.State = this.checkBox.Checked;
				}
			}
		}
		
		private sealed class LabelBinding
		{
			public EventRouter router;
			public Label label;
			
			public void RefreshLabel()
			{
				this.router.owner.UpdateTextControl(this.router.labelNode, this.label);
			}
		}
		
		private sealed partial class TrackBarBinding
		{
			public EventRouter router;
			public TrackBar trackBar;
			
			public void RefreshTrackBar()
			{
				this.router.owner.UpdateTrackBar(this.router.trackNode, this.trackBar);
			}
			
			/// <summary>
			/// Track bar values are mapped from 0..1000 to the slider's limits; for Minimum -1 and
			/// Maximum 1, value 750 gives -1 + 2 × 750 / 1000 = 0.5. Skipped while populating, as
			/// for the check box.
			/// </summary>
			public void OnValueChanged(object sender, EventArgs e)
			{
				if (!this.router.owner.populating)
				{
					this.router.trackNode.Position = CanvasForm.ScaleToRange(this.router.trackNode.Minimum, this.router.trackNode.Maximum, this.trackBar.Value);
				}
			}
		}
		
		private sealed partial class TextBoxBinding
		{
			public EventRouter router;
			public TextBox textBox;
			
			public void RefreshTextBox()
			{
				this.router.owner.UpdateTextControl(this.router.textNode, this.textBox);
			}
			
			/// <summary>
			/// User edits go to the node through SetText; text set from the node is skipped via
			/// populating.
			/// </summary>
			public void OnTextChanged(object sender, EventArgs e)
			{
				if (!this.router.owner.populating)
				{
					this.router.textNode.SetText(this.textBox.Text);
				}
			}
		}
		
		/// <summary>
		/// Designer container, disposed in Dispose.
		/// </summary>
		private IContainer components;
		
		private NodeHost host;
		/// <summary>
		/// Holds the live controls; visible only during a run, in place of backBuffer.
		/// </summary>
		private Panel testPanel;
		/// <summary>
		/// Shows bufferBitmap while editing and receives the canvas mouse events.
		/// </summary>
		private PictureBox backBuffer;
		
		/// <summary>
		/// Off-screen image of the whole canvas, replaced by EnsureBitmap when the PictureBox size
		/// changes.
		/// </summary>
		private Bitmap bufferBitmap;
		
		/// <summary>
		/// One scratch bitmap per control, reused across redraws while the control's drawn size
		/// stays the same.
		/// </summary>
		private Dictionary<Control, Bitmap> controlBitmaps;
		/// <summary>
		/// Every node that has a control; its order sets hit testing in GetNodeAt and paint order
		/// in RedrawBuffer.
		/// </summary>
		private Dictionary<SizedNode, ControlBinding> nodeInfo;
		
		private int mouseX;
		private bool anyChange;
		/// <summary>
		/// True while the form writes a node value into a control, so the control's change handler
		/// does not write it back to the node.
		/// </summary>
		private bool populating;
		
		/// <summary>
		/// Changed only through SetState; null until the constructor's final SetState call.
		/// </summary>
		private InteractionState currentActivity;

		public NodeHost Host
		{
			get { return host; }
			set { host = value; }
		}

		/// <summary>
		/// Divides by GridSize, passes the quotient through MainForm.RoundValue and multiplies
		/// back. Example: 53 gives a quotient of 10.6, and the result is 5 times what RoundValue
		/// returns for 10.6.
		/// </summary>
		public static double SnapToGrid(double value)
		{
			return MainForm.RoundValue(value / GridSize, 385, 446) * GridSize;
		}
		
		/// <summary>
		/// Linear mapping between ranges. MainForm.ClampValue first holds the value to the source
		/// range, a source range of zero width returns toMin instead of dividing by zero, and the
		/// result is held to the target range.
		/// </summary>
		private static double Map(double fromMin, double fromMax, double toMin, double toMax, double value)
		{
			value = MainForm.ClampValue(fromMin, fromMax, value, 735, 662);
			
			if (fromMin == fromMax)
			{
				return toMin;
			}
			
			return MainForm.ClampValue(toMin, toMax, toMin + (toMax - toMin) * (value - fromMin) / (fromMax - fromMin), 171, 226);
		}
		
		/// <summary>
		/// Track bar position to slider value, mapping 0..1000 onto min..max. Example: min 10, max
		/// 20 and position 250 give 12.5.
		/// </summary>
		private static double ScaleToRange(double min, double max, int position)
		{
			return Map(0d, 1000d, min, max, position);
		}
		
		/// <summary>
		/// Slider value to track bar position, the inverse of ScaleToRange, passed through
		/// RoundValue. Example: 12.5 in 10..20 gives 250; a slider with equal limits always gives
		/// 0.
		/// </summary>
		private static int RangeToScale(double min, double max, double value)
		{
			return (int)MainForm.RoundValue(Map(min, max, 0d, 1000d, value), 447, 384);
		}
		
		/// <summary>
		/// The owner is set before the state becomes current and Activate runs last, so Activate
		/// can already use GetOwner. The previous state is dropped without any call on it.
		/// </summary>
		private void SetState(InteractionState state)
		{
			state.SetOwner(this);
			currentActivity = state;
			currentActivity.Activate();
		}
		
		/// <summary>
		/// Returns the first node in dictionary order whose rectangle holds the point. Each range
		/// includes its start and excludes its end, so a point on a shared far edge belongs to the
		/// neighbour. Nodes without a control are not in nodeInfo and cannot be hit.
		/// </summary>
		private SizedNode GetNodeAt(int x, int y)
		{
			foreach (KeyValuePair<SizedNode, ControlBinding> pair in nodeInfo)
			{
				SizedNode node = pair.Key;
				
				if (x >= ControlHelpers.GetX(node, 624, 636)
					&& x < ControlHelpers.GetX(node, 812, 800) + OptionsForm2.GetScale(node, 517, 629)
					&& y >= OptionsForm2.GetScale(node, 1018, 907)
					&& y < OptionsForm2.GetScale(node, 915, 994) + SettingsForm.GetHeight(node, 202, 226))
				{
					return node;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns true only when a new bitmap was made, so callers know to attach it. An empty
		/// size becomes 1 x 1 because a Bitmap needs positive dimensions. A bitmap of the right
		/// size is kept; any other is handed to MainForm.DisposeImage and replaced.
		/// </summary>
		private bool EnsureBitmap(ref Bitmap bitmap, Size size)
		{
			if (NodeHost.IsEmptySize(ref size, 478, 464))
			{
				size = new Size(1, 1);
			}
			
			if (bitmap != null && WaitCursorScope.SizesEqual(AddinManagerForm.GetImageSize(bitmap, 46, 71), size, 127, 17))
			{
				return false;
			}
			
			if (bitmap != null)
			{
				MainForm.DisposeImage(bitmap, 924, 905);
			}
			
			bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
			return true;
		}
		
		/// <summary>
		/// Offset that centres content of the given width: the sum of two edges from
		/// BusyConfigGui.GetRectangleEdge, less the width, halved. Example: edges 0 and 100 with
		/// width 30 give 35.
		/// </summary>
		private static float CenterX(Rectangle bounds, float width)
		{
			return (float)(BusyConfigGui.GetRectangleEdge(ref bounds, 816, 875) + BusyConfigGui.GetRectangleEdge(ref bounds, 129, 221) - width) / 2f;
		}
		
		/// <summary>
		/// Vertical counterpart of CenterX, using EntryDialog.GetRectangleEdge.
		/// </summary>
		private static float CenterY(Rectangle bounds, float height)
		{
			return (float)(EntryDialog.GetRectangleEdge(ref bounds, 776, 892) + EntryDialog.GetRectangleEdge(ref bounds, 679, 722) - height) / 2f;
		}
		
		private static PointF CenterPoint(Rectangle bounds, SizeF size)
		{
			return new PointF(CenterX(bounds, AboutForm.GetWidth(ref size, 426, 406)), CenterY(bounds, ComboSelection.GetHeight(ref size, 796, 793)));
		}
		
		/// <summary>
		/// Measures the text in the given font and centres it in bounds.
		/// </summary>
		private static PointF GetTextPosition(Graphics graphics, Font font, string text, Rectangle bounds)
		{
			return CenterPoint(bounds, BusyConfigGui.MeasureText(graphics, text, font, 427, 478));
		}
		
		private static Brush GetBrush(Color color)
		{
			Brush brush;
			if (brushes.TryGetValue(color, out brush))
			{
				return brush;
			}
			
			brush = new SolidBrush(color);
			brushes[color] = brush;
			return brush;
		}
		
		/// <summary>
		/// The VisualStyleRenderer constructor throws when visual styles are off or the element is
		/// not defined, so any failure yields null and DrawControl uses the plain style.
		/// </summary>
		private static VisualStyleRenderer GetTextBoxRenderer()
		{
			try
			{
				return new VisualStyleRenderer(VisualStyleElement.TextBox.TextEdit.Normal);
			}
			catch
			{
				return null;
			}
		}
		
		/// <summary>
		/// Paints a static look-alike of a control, in bitmap coordinates from 0,0 as RedrawBuffer
		/// passes them. Types are tested in order and only the first match is drawn; a control of
		/// any other type leaves the bitmap as it was cleared.
		/// </summary>
		private static void DrawControl(Graphics graphics, Bitmap bitmap, Control control, Rectangle bounds)
		{
			Button button = control as Button;
			if (button != null)
			{
				ButtonPainter.DrawButton(graphics, bounds, PushButtonState.Normal, 741, 683);
				ItemPickerForm2.DrawText(graphics, ScaleSettingsPanel.GetText(control, 229, 200), ViewPanel.GetControlFont(control, 872, 857), GetBrush(SettingsForm.GetForeColor(control, 123, 82)),
					GetTextPosition(graphics, ViewPanel.GetControlFont(control, 584, 633), ScaleSettingsPanel.GetText(control, 944, 925), bounds), 533, 550);
				return;
			}
			
			CheckBox checkBox = control as CheckBox;
			if (checkBox != null)
			{
				// A check box with button appearance, such as a toggle button, is drawn as centred
				// text only.
				if (StringResources.GetAppearance(checkBox, 235, 238) == Appearance.Button)
				{
					ItemPickerForm2.DrawText(graphics, ScaleSettingsPanel.GetText(control, 587, 614), ViewPanel.GetControlFont(control, 914, 931), GetBrush(SettingsForm.GetForeColor(control, 1020, 981)),
						GetTextPosition(graphics, ViewPanel.GetControlFont(control, 51, 2), ScaleSettingsPanel.GetText(control, 889, 852), bounds), 950, 901);
					return;
				}
				
				// Ordinary check box: the glyph sits at x 0, centred vertically, and the text
				// starts right after the glyph's width.
				CheckBoxState state = OptionsForm.IsChecked(checkBox, 35, 81) ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
				Size glyphSize = ProgressForm.UiDispatcher.GetGlyphSize(graphics, state, 167, 207);
				ControlHelpers.DrawCheckBoxState(graphics, new Point(0, (int)AboutForm.FloorValue(CenterY(bounds, ComboSelection.GetSizeHeight(ref glyphSize, 643, 738)), 919, 968)), state, 484, 392);
				
				SizeF textSize = BusyConfigGui.MeasureText(graphics, ScaleSettingsPanel.GetText(control, 550, 523), ViewPanel.GetControlFont(control, 402, 419), 693, 704);
				ItemPickerForm2.DrawText(graphics, ScaleSettingsPanel.GetText(control, 856, 885), ViewPanel.GetControlFont(control, 964, 1013), GetBrush(SettingsForm.GetForeColor(control, 51, 26)),
					new PointF(MainForm.GetSizeWidth(ref glyphSize, 223, 231), CenterY(bounds, ComboSelection.GetHeight(ref textSize, 905, 908))), 208, 227);
				return;
			}
			
			Label label = control as Label;
			if (label != null)
			{
				SizeF textSize = BusyConfigGui.MeasureText(graphics, ScaleSettingsPanel.GetText(control, 242, 223), ViewPanel.GetControlFont(control, 885, 836), 955, 974);
				ItemPickerForm2.DrawText(graphics, ScaleSettingsPanel.GetText(control, 425, 388), ViewPanel.GetControlFont(control, 971, 1018), GetBrush(SettingsForm.GetForeColor(control, 517, 556)),
					new PointF(0f, CenterY(bounds, ComboSelection.GetHeight(ref textSize, 382, 379))), 560, 515);
				return;
			}
			
			TextBox textBox = control as TextBox;
			if (textBox != null)
			{
				// Themed text box background when the renderer exists; otherwise a fill in the
				// control's back colour with a black border.
				if (textBoxRenderer != null)
				{
					ControlHelpers.DrawStyleBackground(textBoxRenderer, graphics, bounds, 574, 538);
				}
				else
				{
					graphics.FillRectangle(GetBrush(textBox.BackColor), bounds);
					ControlPaint.DrawBorder(graphics, bounds, Color.Black, ButtonBorderStyle.Solid);
				}
				
				SizeF textSize = graphics.MeasureString(control.Text, control.Font);
				graphics.DrawString(control.Text, control.Font, GetBrush(control.ForeColor), new PointF(0f, CenterY(bounds, textSize.Height)));
				return;
			}
			
			TrackBar trackBar = control as TrackBar;
			if (trackBar != null)
			{
				// A thin track inset 6 pixels at each end, and a 12 by 20 thumb in the middle (20
				// by 12 when vertical) drawn centred whatever the control's Value. Example: width
				// 100 gives a track from 6 to 94 and a thumb at x 44. Math.Max keeps the track at
				// least one pixel long on very small controls.
				if (trackBar.Orientation == Orientation.Horizontal)
				{
					ButtonRenderer.DrawButton(graphics, new Rectangle(bounds.Left + 6, 9, Math.Max(1, bounds.Width - 12), 4), PushButtonState.Normal);
					ButtonRenderer.DrawButton(graphics, new Rectangle((bounds.Left + bounds.Right - 12) / 2, 2, 12, 20), PushButtonState.Normal);
				}
				else
				{
					ButtonRenderer.DrawButton(graphics, new Rectangle(9, bounds.Top + 6, 4, Math.Max(1, bounds.Height - 12)), PushButtonState.Normal);
					ButtonRenderer.DrawButton(graphics, new Rectangle(2, (bounds.Top + bounds.Bottom - 12) / 2, 20, 12), PushButtonState.Normal);
				}
			}
		}
		
		/// <summary>
		/// Picks the live control by testing the node's type in order: button, check box, label,
		/// slider, text box. A node of any other type gets null, is skipped by RefreshNodes and is
		/// tried again on the next refresh. The control's events are wired here, and RefreshNodes
		/// calls the returned refresh delegate to update the control.
		/// </summary>
		private ControlBinding CreateBinding(SizedNode node)
		{
			EventRouter router = new EventRouter();
			router.owner = this;
			
			router.buttonNode = node as ButtonTestNode;
			if (router.buttonNode != null)
			{
				ButtonBinding buttonBinding = new ButtonBinding();
				buttonBinding.router = router;
				Button button = new Button();
				ProgressPanel.SetTextAlign(button, System.Drawing.ContentAlignment.MiddleCenter, 171, 203);
				ControlHelpers.SetUseMnemonic(button, false, 515, 547);
				buttonBinding.button = button;
				
				ProgressPanel.AddKeyDownHandler(buttonBinding.button, new KeyEventHandler(router.HandleKeyDown), 500, 503);
				ScaleSettingsPanel.BindMouse(buttonBinding.button, new MouseEventHandler(router.HandleMouseDown), 540, 577);
				NodeHost.AddKeyUpHandler(buttonBinding.button, new KeyEventHandler(router.HandleKeyUp), 2, 75);
				ScaleSettingsPanel.BindMouse(buttonBinding.button, new MouseEventHandler(router.HandleMouseUp), 637, 547);
				
				ControlBinding binding = new ControlBinding();
				binding.control = buttonBinding.button;
				binding.refresh = new Action(buttonBinding.RefreshControl);
				return binding;
			}
			
			router.checkNode = node as BoolOptionNode;
			if (router.checkNode != null)
			{
				CheckBoxBinding checkBoxBinding = new CheckBoxBinding();
				checkBoxBinding.router = router;
				CheckBox checkBox = new CheckBox();
				ControlHelpers.SetUseMnemonic(checkBox, false, 1008, 976);
				checkBoxBinding.checkBox = checkBox;
				
				// ToggleButtonNode is tested inside the BoolOptionNode branch, so it gets a check
				// box with button appearance and centred text.
				if (router.checkNode is ToggleButtonNode)
				{
					ProgressForm.UiDispatcher.SetAppearance(checkBoxBinding.checkBox, Appearance.Button, 173, 131);
					ProgressPanel.SetTextAlign(checkBoxBinding.checkBox, System.Drawing.ContentAlignment.MiddleCenter, 721, 689);
				}
				else
				{
					ProgressPanel.SetTextAlign(checkBoxBinding.checkBox, System.Drawing.ContentAlignment.MiddleLeft, 486, 390);
				}
				
				ControlPanel.BindCheckedChanged(checkBoxBinding.checkBox, new EventHandler(checkBoxBinding.OnCheckedChanged), 337, 359);
				
				ControlBinding binding = new ControlBinding();
				binding.control = checkBoxBinding.checkBox;
				binding.refresh = new Action(checkBoxBinding.RefreshCheckBox);
				return binding;
			}
			
			router.labelNode = node as GuiLabelNode;
			if (router.labelNode != null)
			{
				LabelBinding labelBinding = new LabelBinding();
				labelBinding.router = router;
				Label label = new Label();
				AddinManagerForm.SetLabelAlignment(label, System.Drawing.ContentAlignment.MiddleLeft, 655, 750);
				ProgressForm.UiDispatcher.SetUseMnemonic(label, false, 669, 670);
				labelBinding.label = label;
				
				ControlBinding binding = new ControlBinding();
				binding.control = labelBinding.label;
				binding.refresh = new Action(labelBinding.RefreshLabel);
				return binding;
			}
			
			router.trackNode = node as GuiSlider;
			if (router.trackNode != null)
			{
				TrackBarBinding trackBarBinding = new TrackBarBinding();
				trackBarBinding.router = router;
				// ScaleToRange and RangeToScale treat this track bar's values as 0..1000; the
				// calls below set it up with a minimum of 0 and no tick marks.
				TrackBar trackBar = new TrackBar();
				AboutForm.SetAutoSize(trackBar, false, 397, 405);
				ProgressForm.UiDispatcher.SetMinimum(trackBar, 0, 631, 578);
				AboutForm.SetTrackBarRange(trackBar, 1000, 371, 383);
				EntryDialog.SetSmallChange(trackBar, 10, 287, 321);
				AboutForm.SetTrackBarRange(trackBar, 125, 262, 267);
				AddinManagerForm.ConfigureTrackBar(trackBar, 0, 851, 774);
				EntryDialog.SetTickStyle(trackBar, TickStyle.None, 280, 316);
				trackBarBinding.trackBar = trackBar;
				
				trackBarBinding.trackBar.ValueChanged += new EventHandler(trackBarBinding.OnValueChanged);
				
				ControlBinding binding = new ControlBinding();
				binding.control = trackBarBinding.trackBar;
				binding.refresh = new Action(trackBarBinding.RefreshTrackBar);
				return binding;
			}
			
			router.textNode = node as TextBoxNode;
			if (router.textNode != null)
			{
				TextBoxBinding textBoxBinding = new TextBoxBinding();
				textBoxBinding.router = router;
				textBoxBinding.textBox = new TextBox();
				
				textBoxBinding.textBox.TextChanged += new EventHandler(textBoxBinding.OnTextChanged);
				
				ControlBinding binding = new ControlBinding();
				binding.control = textBoxBinding.textBox;
				binding.refresh = new Action(textBoxBinding.RefreshTextBox);
				return binding;
			}
			
			return null;
		}
		
		/// <summary>
		/// Shared by button, check box, label and text box: bounds first, then text from
		/// ViewPanel.GetName, with a fixed string from ScaleSettingsPanel.DecodeString when that
		/// returns null. Text is assigned only when AboutForm.IsDifferent reports a change, and
		/// under populating so TextChanged does not send it back to the node.
		/// </summary>
		private void UpdateTextControl(TextNodeBase node, Control control)
		{
			this.UpdateControlBounds(node, control);
			
			string text = ViewPanel.GetName(node, 581, 554);
			if (text == null)
			{
				text = ScaleSettingsPanel.DecodeString(1087777918);
			}
			
			if (AboutForm.IsDifferent(ScaleSettingsPanel.GetText(control, 447, 402), text, 220, 154))
			{
				this.populating = true;
				control.Text = text;
				this.populating = false;
			}
		}
		
		/// <summary>
		/// Canvas coordinates are doubles; pixel positions are whole numbers obtained through
		/// MainForm.RoundValue.
		/// </summary>
		private static Point ToPoint(double x, double y)
		{
			int pointX = (int)MainForm.RoundValue(x, 739, 732);
			int pointY = (int)MainForm.RoundValue(y, 375, 328);
			return new Point(pointX, pointY);
		}
		
		private static Point GetNodeLocation(SizedNode node)
		{
			return ToPoint(ControlHelpers.GetX(node, 189, 177), node.Y);
		}
		
		/// <summary>
		/// A negative width or height is raised to 0, so the resulting Size is never negative.
		/// </summary>
		private static Size ToSize(double width, double height)
		{
			int sizeWidth = (int)StringResources.Maximum(0d, MainForm.RoundValue(width, 999, 984), 603, 570);
			int sizeHeight = (int)Math.Max(0d, MainForm.RoundValue(height, 776, 823));
			return new Size(sizeWidth, sizeHeight);
		}
		
		private static Size GetNodeSize(SizedNode node)
		{
			return ToSize(OptionsForm2.GetScale(node, 204, 188), node.Height);
		}
		
		/// <summary>
		/// Node rectangle in pixels, used for the outlines and for painting every node not being
		/// dragged.
		/// </summary>
		private static Rectangle GetNodeBounds(SizedNode node)
		{
			return new Rectangle(GetNodeLocation(node), GetNodeSize(node));
		}
		
		/// <summary>
		/// Location and size are written only when they differ from the control's, so an unchanged
		/// node sets nothing on the control.
		/// </summary>
		private void UpdateControlBounds(SizedNode node, Control control)
		{
			Point oldLocation = ComboSelection.GetControlLocation(control, 739, 763);
			Point newLocation = GetNodeLocation(node);
			if (ScaleSettingsPanel.PointsDiffer(oldLocation, newLocation, 670, 686))
			{
				OptionsForm2.SetLocation(control, newLocation, 555, 638);
			}
			
			Size oldSize = BindableControl.GetSize(control, 465, 409);
			Size newSize = GetNodeSize(node);
			if (oldSize != newSize)
			{
				control.Size = newSize;
			}
		}
		
		/// <summary>
		/// The panel starts in the select state, showing look-alikes of its controls; a run shows
		/// the live controls instead (RefreshNodes).
		/// </summary>
		public CanvasForm()
		{
			// The dictionaries are created before the PictureBox is added because its SizeChanged
			// handler redraws and reads them; the state is set last, and RedrawBuffer returns
			// early until then.
			InitializeComponent();
			nodeInfo = new Dictionary<SizedNode, ControlBinding>();
			controlBitmaps = new Dictionary<Control, Bitmap>();
			testPanel = new Panel();
			testPanel.Dock = DockStyle.Fill;
			testPanel.Visible = false;
			backBuffer = new PictureBox();
			backBuffer.Dock = DockStyle.Fill;
			backBuffer.MouseDown += new MouseEventHandler(OnCanvasMouseDown);
			backBuffer.MouseMove += new MouseEventHandler(OnCanvasMouseMove);
			backBuffer.MouseUp += new MouseEventHandler(OnCanvasMouseUp);
			backBuffer.DoubleClick += new EventHandler(OnCanvasDoubleClick);
			backBuffer.SizeChanged += delegate { RedrawBuffer(); };
			Controls.Add(testPanel);
			Controls.Add(backBuffer);
			// KeyPreview lets OnKeyDown see Escape and Delete before the focused control.
			KeyPreview = true;
			SetState(new SelectState(null));
		}
		
		/// <summary>
		/// Sets a value through the history, so it can be undone; an unchanged value records nothing.
		/// </summary>
		private static void RecordChange(Func<double> get, Action<double> set, double value)
		{
			// The old value is captured before recording, so the undo action sets back exactly
			// what the node held; the exact comparison records any difference, however small.
			double old = get();
			if (old != value)
			{
				HistoryManager.Instance.RecordAction(() => set(value), () => set(old));
			}
		}
		
		/// <summary>
		/// Text and bounds as for other text controls, then the checked state, again under
		/// populating.
		/// </summary>
		private void UpdateCheckBox(BoolOptionNode node, CheckBox checkBox)
		{
			this.UpdateTextControl(node, checkBox);
			if (checkBox.Checked != node.State)
			{
				this.populating = true;
				checkBox.Checked = node.State;
				this.populating = false;
			}
		}
		
		/// <summary>
		/// The track bar shows the slider's live value between its two limits.
		/// </summary>
		private void UpdateTrackBar(GuiSlider node, TrackBar trackBar)
		{
			// Orientation and value are copied together under populating. Example: Minimum 0,
			// Maximum 10 and Position 2.5 give a track bar value of 250.
			this.UpdateControlBounds(node, trackBar);
			Orientation orientation = node.Horizontal ? Orientation.Horizontal : Orientation.Vertical;
			int value = RangeToScale(node.Minimum, node.Maximum, node.Position);
			if (trackBar.Orientation != orientation || trackBar.Value != value)
			{
				this.populating = true;
				trackBar.Orientation = orientation;
				trackBar.Value = value;
				this.populating = false;
			}
		}
		
		/// <summary>
		/// True while a test runs: the panel then shows its live controls.
		/// </summary>
		public bool Running
		{
			// Follows the panel's visibility, which RefreshNodes sets from the host's test mode.
			get { return testPanel.Visible; }
		}
		
		/// <summary>
		/// Follows the host's graph: a control for each new GUI node, none for a removed one, each
		/// control brought up to date with its node.
		/// </summary>
		public void RefreshNodes()
		{
			// First pass gathers the sized nodes of the graph.
			List<SizedNode> nodes = new List<SizedNode>();
			foreach (ITestNode testNode in Host.Graph.TestNodes)
			{
				SizedNode node = testNode as SizedNode;
				if (node != null)
				{
					nodes.Add(node);
				}
			}
			// Loops over a copy of the keys because entries are removed from nodeInfo inside the
			// loop. A removed node's control leaves the panel and is disposed with its cached
			// bitmap, and if the current state works on that node it is replaced by an empty
			// selection.
			foreach (SizedNode node in new List<SizedNode>(nodeInfo.Keys))
			{
				if (!nodes.Contains(node))
				{
					ControlBinding binding = nodeInfo[node];
					nodeInfo.Remove(node);
					if (binding != null)
					{
						testPanel.Controls.Remove(binding.control);
						Bitmap bitmap;
						if (controlBitmaps.TryGetValue(binding.control, out bitmap))
						{
							bitmap.Dispose();
							controlBitmaps.Remove(binding.control);
						}
						binding.control.Dispose();
					}
					if (currentActivity.GetNode() == node)
					{
						SetState(new SelectState(null));
					}
				}
			}
			foreach (SizedNode node in nodes)
			{
				ControlBinding binding;
				if (!nodeInfo.TryGetValue(node, out binding))
				{
					binding = CreateBinding(node);
					if (binding == null)
					{
						continue;
					}
					// rank is the count before adding, so the first binding gets 0.
					binding.rank = nodeInfo.Count;
					nodeInfo.Add(node, binding);
					testPanel.Controls.Add(binding.control);
				}
				// Every binding, new or existing, is refreshed on each call.
				binding.refresh();
			}
			// Any mode other than Editing counts as running. Entering a run cancels the current
			// state so no selection or drag carries over, and the panel and the PictureBox swap
			// visibility.
			bool running = Host.Environment.Mode != TestMode.Editing;
			if (running != testPanel.Visible)
			{
				if (running)
				{
					currentActivity.Cancel();
				}
				testPanel.Visible = running;
				backBuffer.Visible = !running;
			}
			// The painted canvas is only visible while editing, so it is only redrawn then.
			if (!running)
			{
				RedrawBuffer();
			}
		}
		
		/// <summary>
		/// Paints the look-alike of each control at its node's bounds, or at the proposed bounds
		/// while it is dragged, then the selection and the hover outline.
		/// </summary>
		private void RedrawBuffer()
		{
			if (currentActivity == null)
			{
				return;
			}
			// The PictureBox gets a new image only when EnsureBitmap made one.
			if (EnsureBitmap(ref bufferBitmap, backBuffer.ClientSize))
			{
				backBuffer.Image = bufferBitmap;
			}
			using (Graphics graphics = Graphics.FromImage(bufferBitmap))
			{
				graphics.Clear(BackColor);
				foreach (KeyValuePair<SizedNode, ControlBinding> pair in nodeInfo)
				{
					// The dragged node is painted at the state's proposed bounds and every other
					// node at its stored bounds.
					Rectangle bounds = (currentActivity.CanDrag() && currentActivity.GetNode() == pair.Key) ? currentActivity.GetBounds() : GetNodeBounds(pair.Key);
					Bitmap bitmap;
					controlBitmaps.TryGetValue(pair.Value.control, out bitmap);
					// The per-control bitmap is created or resized to the drawn size and stored
					// back, because EnsureBitmap may have replaced it.
					EnsureBitmap(ref bitmap, bounds.Size);
					controlBitmaps[pair.Value.control] = bitmap;
					using (Graphics controlGraphics = Graphics.FromImage(bitmap))
					{
						controlGraphics.Clear(BackColor);
						DrawControl(controlGraphics, bitmap, pair.Value.control, new Rectangle(Point.Empty, bounds.Size));
					}
					graphics.DrawImage(bitmap, bounds.Location);
				}
				// The hover outline is drawn first, then the selection outline on top in the
				// highlight colour, 2 pixels wide.
				Rectangle hover = currentActivity.GetSelectionBounds();
				if (!hover.IsEmpty)
				{
					ControlPaint.DrawFocusRectangle(graphics, hover);
				}
				Rectangle selection = currentActivity.GetBounds();
				if (!selection.IsEmpty)
				{
					using (Pen pen = new Pen(SystemColors.Highlight, 2))
					{
						graphics.DrawRectangle(pen, selection);
					}
				}
			}
			// The image object is unchanged, so the PictureBox is invalidated to repaint it.
			backBuffer.Invalidate();
		}
		
		/// <summary>
		/// The left button goes to MouseDown and the right to ShowContextMenu; other buttons only
		/// redraw. The node under the pointer is found afresh on each event.
		/// </summary>
		private void OnCanvasMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				currentActivity.MouseDown(GetNodeAt(e.X, e.Y), e.X, e.Y);
			}
			else if (e.Button == MouseButtons.Right)
			{
				currentActivity.ShowContextMenu(GetNodeAt(e.X, e.Y), e.X, e.Y);
			}
			RedrawBuffer();
		}
		
		/// <summary>
		/// The cursor is read after the state has seen the move, so it matches the grip just
		/// computed.
		/// </summary>
		private void OnCanvasMouseMove(object sender, MouseEventArgs e)
		{
			currentActivity.MouseMove(GetNodeAt(e.X, e.Y), e.X, e.Y);
			backBuffer.Cursor = currentActivity.GetCursor();
			RedrawBuffer();
		}
		
		/// <summary>
		/// Left mouse-up commits a move or resize through Reset; SelectState ignores it.
		/// </summary>
		private void OnCanvasMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				currentActivity.Reset();
				RedrawBuffer();
			}
		}
		
		/// <summary>
		/// Double-click goes to Complete without a redraw here.
		/// </summary>
		private void OnCanvasDoubleClick(object sender, EventArgs e)
		{
			currentActivity.Complete();
		}
		
		/// <summary>
		/// While editing, Escape cancels and the keys reach the current state (Delete deletes).
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// While a run shows the live controls, keys are left to them.
			base.OnKeyDown(e);
			if (testPanel.Visible)
			{
				return;
			}
			if (e.KeyCode == Keys.Escape)
			{
				currentActivity.Cancel();
			}
			else
			{
				// Other keys are passed on as a PreviewKeyDownEventArgs built from the key data;
				// only SelectState acts on them, and only on Delete.
				currentActivity.OnPreviewKeyDown(new PreviewKeyDownEventArgs(e.KeyData));
			}
			RedrawBuffer();
		}
		
		/// <summary>
		/// Closing only hides the panel, so the host can show it again.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// Only a user close is turned into hiding; other close reasons close the form
			// normally.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Sets scaling, client size, the icon from the form's resources, the name and the caption,
		/// with layout suspended until the end.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(OptionsForm.ResolveType(typeof(CanvasForm).TypeHandle, 42, 84));
			ItemPickerForm.SuspendControlLayout(this, 700, 746);
			MainForm.SetAutoScaleSize(this, new SizeF(6f, 13f), 570, 624);
			SettingsForm.SetAutoScaleMode(this, AutoScaleMode.Font, 576, 608);
			NodeHost.SetClientSize(this, new Size(265, 218), 32, 5);
			this.Icon = (Icon)resources.GetObject(ScaleSettingsPanel.DecodeString(1087777900));
			this.Name = ScaleSettingsPanel.DecodeSecondString(555609196);
			this.Text = ItemPickerForm.DecodeCachedStringU(1309960153);
			this.ResumeLayout(false);
		}
	}
}
