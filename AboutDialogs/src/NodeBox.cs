/*
 * Lays out and draws a graph node as a box: its description lines come first, then one row per end
 * point, with inputs in the left half and outputs in the right half. Row, label and anchor
 * positions are all built from the node's X and Y through GetRowOrigin. DrawConnector uses these
 * anchors to draw a line from one node's output to another node's input. It falls back to the
 * given default point when a node is null or an index is out of range.
 */
using Mellenia.PluginApi;
using System;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Mellenia.Core;

namespace AboutDialogs
{
    public partial struct NodeBox
    {
        public const float DefaultLineWidth = 1.0f;
        public const float LabelPadding = 9.0f;
        public const double ArrowInset = 2.5;
        public static readonly Brush NodeFillBrush = new SolidBrush(ScaleSettingsPanel.MakeColor(176, ControlHelpers.GetDefaultColor(498, 468), 409, 499));
        /// <summary>
        /// Color.FromArgb puts the alpha first, so 192 and 224 make the caption colour partly
        /// see-through.
        /// </summary>
        public static readonly Brush InactiveCaptionBrush = new SolidBrush(Color.FromArgb(192, SystemColors.InactiveCaption));
        public static readonly Brush InactiveHeaderBrush = new SolidBrush(Color.FromArgb(224, SystemColors.InactiveCaption));
        public static readonly Brush HighlightBrush = new SolidBrush(ScaleSettingsPanel.MakeColor(216, ControlHelpers.GetDefaultColor(502, 464), 1015, 925));
        public static readonly Brush ShadowBrush = new SolidBrush(ScaleSettingsPanel.MakeColor(192, BindableControl.PickColor(307, 283), 998, 908));
        public static readonly Brush LabelBrush = new SolidBrush(Color.FromArgb(224, BindableControl.PickColor(1008, 984)));
        public static readonly Brush ShadowOverlayBrush = new SolidBrush(Color.FromArgb(128, Color.Black));
        /// <summary>
        /// The width of the whole box: inputs start at 0 and outputs at 72, half of this value.
        /// </summary>
        public const double ColumnWidth = 144.0;
        public const double RowHeight = 15.0;
        public const double IconSize = 11.0;

        private GraphView host;
        private ITestNode node;

        public NodeBox(GraphView host, ITestNode node)
            : this()
        {
            this.host = host;
            this.node = node;
        }

        /// <summary>
        /// Here left selects inputs. Inputs occupy the left column, so this matches GetRowOrigin.
        /// </summary>
        private static Nodes.Vector2? FindAnchorPoint(GraphView host, ITestNode owner, int inputIndex, bool left)
        {
            var box = new NodeBox(host, owner);
            if (owner == null)
                return null;
            if (inputIndex >= 0 && inputIndex < box.GetEndPointCount(left))
                return new Nodes.Vector2?(box.GetAnchorPoint(inputIndex, left));
            return null;
        }
        public static void DrawConnector(Graphics g, GraphView host, Pen pen, string label, ITestNode owner1, int inputIndex1, Nodes.Vector2 defaultInfo1, ITestNode owner2, int inputIndex2, Nodes.Vector2 defaultInfo2)
        {
            // The connector starts at an output of owner1 and ends at an input of owner2.
            var layoutInfo = FindAnchorPoint(host, owner1, inputIndex1, false);
            var width = (layoutInfo != null) ? layoutInfo.GetValueOrDefault() : defaultInfo1;
            var layoutInfo2 = FindAnchorPoint(host, owner2, inputIndex2, true);
            var width2 = (layoutInfo2 != null) ? layoutInfo2.GetValueOrDefault() : defaultInfo2;

            // Points are in graph units, so the scroll offset must be in place before drawing.
            ApplyScrollTransform(g, host);
            ProgressPanel.DrawSegment(g, pen, ToPointF(width), ToPointF(width2), 927, 948);
        }

        /// <summary>
        /// Counts the sequence again on each call, as do InputCount, OutputCount and
        /// DescriptionHeight.
        /// </summary>
        public int DescriptionLines { get { return this.node.Description.Count(); } }
        public double Width { get; }
        public double DescriptionHeight { get { return RowHeight * this.DescriptionLines; } }

        public double Spacing { get; }
        public int InputCount { get { return this.node.AvailableInput.Count(); } }
        public int OutputCount { get { return this.node.AvailableOutput.Count(); } }
        public int MaxEndPointCount { get { return ItemPickerForm.ChooseMinOrMax(this.InputCount, this.OutputCount, 656, 643); } }

        /// <summary>
        /// input selects inputs when true and outputs when false; any index outside 0..count-1 yields
        /// null instead of throwing.
        /// </summary>
        public TestEndPoint GetEndPoint(int index, bool input)
        {
            if (index < 0)
                return null;
            if (index < this.GetEndPointCount(input))
                return (input ? this.node.AvailableInput : this.node.AvailableOutput).ElementAtOrDefault(index);
            return null;
        }
        public int GetEndPointCount(bool input)
        {
            if (!input)
                return this.OutputCount;
            return this.InputCount;
        }
        public Nodes.Vector2 GetAnchorPoint(int index, bool input)
        {
            // The anchor is offset inside the row: x 5.5 for inputs or 66.5 for outputs, and y
            // 7.5, half of RowHeight.
            return ScaleSettingsPanel.Combine(this.GetRowOrigin(index, input), new Nodes.Vector2(input ? 5.5 : 66.5, 7.5), 152, 233);
        }
        public RowBounds GetRowBounds(int index, bool input)
        {
            var origin = this.GetRowOrigin(index, input);
            // Each row spans 72 units, half of ColumnWidth, and one RowHeight.
            return new RowBounds(origin, ScaleSettingsPanel.Combine(origin, new Nodes.Vector2(72.0, RowHeight), 704, 689));
        }
        public RowBounds GetLabelBounds(int index, bool input)
        {
            var row = GetRowBounds(index, input);
            // Removes the IconSize strip from the row: on the left edge for inputs, or on the
            // right edge for outputs.
            return new RowBounds(ScaleSettingsPanel.Combine(row.Min, new Nodes.Vector2(input ? IconSize : 0.0, 0.0), 108, 29), row.Max - new Nodes.Vector2(input ? 0.0 : IconSize, 0.0));
        }
        /// <summary>
        /// The origin of end-point row index: inputs fill the left column and outputs the right one,
        /// both below the description lines.
        /// </summary>
        public Nodes.Vector2 GetRowOrigin(int index, bool input)
        {
            // Example: with 3 description lines, output index 2 has the offset (72, 3*15 + 15*2) =
            // (72, 75) from Location.
            return ScaleSettingsPanel.Combine(this.Location, new Nodes.Vector2(input ? 0.0 : ColumnWidth / 2, this.DescriptionHeight + RowHeight * index), 181, 144);
        }

        /// <summary>
        /// Draws in the host's coordinates: graph units, moved by the host's scroll position.
        /// </summary>
        private static void ApplyScrollTransform(Graphics g, GraphView host)
        {
            // Resetting first means repeated calls do not add up their translations.
            g.ResetTransform();
            // WinForms reports AutoScrollPosition as negative when scrolled, so this shifts
            // drawing up and to the left.
            g.TranslateTransform(host.AutoScrollPosition.X, host.AutoScrollPosition.Y);
        }

        private static PointF ToPointF(Nodes.Vector2 point)
        {
            // Narrows both doubles to float for GDI+.
            return new PointF((float)point.X, (float)point.Y2);
        }

        public Nodes.Vector2 Anchor { get; }
        public RowBounds Bounds { get; }
        public Nodes.Vector2 Location
        {
            get { return new Nodes.Vector2(this.node.X, this.node.Y); }
        }
    }
}
