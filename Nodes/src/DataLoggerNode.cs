using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	[TestAddMenuItem("Monitoring\0Data Logger")]
	[TestNode("DataLogger")]
	public class DataLoggerNode : TestNode
	{
		/// <summary>
		/// Shared empty array for callers that need an empty entry list.
		/// </summary>
		private static string[] noEntries = new string[0];

		private IAsyncResult asyncOp;

		private string[] prefixes;
		private string[] formats;
		private string[] header;

		/// <summary>
		/// Latest value per log end point, indexed in the same order as TestEndPoints.Logs.
		/// </summary>
		private double[] values;

		private string filename;
		private bool append;
		private double flushInterval;

		private double zeroTime;
		private double lastFlush;

		private Stream output;

		/// <summary>
		/// Set after the first error is reported; Reset clears it so a new run can warn again.
		/// </summary>
		private bool warned;

		public DataLoggerNode ()
		{
			values = new double[TestEndPoints.Logs.Count];
			prefixes = Enumerable.Range (0, values.Length).Select (FormatName).ToArray ();
			header = new[] { "t" }.Concat (prefixes).ToArray ();
			Enabled = true;
		}

		/// <summary>
		/// Warns the user of log failues once
		/// </summary>
		private void Warn (string message)
		{
			// Only the first failure is reported, so repeated write errors do not flood the error
			// display.
			if (warned) {
				return;
			}

			SwitchNode.SetError (this, message, 302, 275);
			warned = true;
		}

		/// <summary>
		/// Get prefixes
		/// </summary>
		public string[] Prefixes
		{
			get
			{
				return prefixes;
			}
		}

		/// <summary>
		/// Gets or sets the filename
		/// </summary>
		public string FileName
		{
			get
			{
				return filename;
			}
			set
			{
				filename = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the file is in append mode or not
		/// </summary>
		public bool Append
		{
			get
			{
				return append;
			}
			set
			{
				append = value;
			}
		}

		/// <summary>
		/// Gets or sets whether logging is on
		/// </summary>
		public bool Enabled { get; set; }

		public double FlushInterval
		{
			get
			{
				return flushInterval;
			}
			set
			{
				flushInterval = value;
			}
		}

		/// <summary>
		/// Delivers a value to the node
		/// </summary>
		public override void ProvideValue ( TestEndPoint endpoint, double v )
		{
			base.ProvideValue (endpoint, v);

			// Matches by reference to find the slot; an endpoint not in Logs is stored nowhere.
			for (int i = 0; i < TestEndPoints.Logs.Count; i++) {
				if (TestEndPoints.Logs[i] == endpoint) {
					values[i] = v;
				}
			}
		}

		/// <summary>
		/// Perform log wait
		/// </summary>
		private void WaitLog ( )
		{
			if (asyncOp == null) {
				return;
			}

			// Wait for it first, it should block for very little time
			try {
				// EndWrite completes the pending write and rethrows any error it raised.
				output.EndWrite (asyncOp);
			}
			catch (Exception) {
				Warn ("Error encountered while writing log, disabling further output.");
			}
			finally {
				// Cleared even on failure so the same operation is never ended twice.
				asyncOp = null;
			}
		}

		/// <summary>
		/// Write the current values to the log
		/// </summary>
		private void Log (string[] values)
		{
			string line = TextJoiner.JoinTransformed (values) + MelleniaNative.LookupText (1613392247);

			byte[] data = EncodingAndLockHelper.GetEncoding (260, 382).GetBytes (line);

			try {
				// Only one write is tracked at a time; WaitLog should run before the next call so
				// asyncOp is not overwritten.
				asyncOp = output.BeginWrite (data, 0, data.Length, null, null);
			}
			catch (Exception) {
				Warn ("Error encountered while writing log output, disabling further output.");
			}
		}

		/// <summary>
		/// Reset this node and clears log information
		/// </summary>
		public override void Reset ( )
		{
			base.Reset ();

			zeroTime = 0.0;
			lastFlush = 0.0;

			// The pending write must finish before the stream is closed below.
			WaitLog ();

			warned = false;

			if (output != null) {
				output.Close ();
				output = null;
			}
		}

		/// <summary>
		/// Each step while enabled writes a line: the time since the file was opened, then the
		/// value of each log input. The first step opens the file (appended to or replaced) and
		/// writes the header. The file is flushed every FlushInterval seconds (every step at 0).
		/// After a failure nothing more is written until the next run.
		/// </summary>
		public override void Output ( )
		{
			base.Output ();
			if (!Enabled || string.IsNullOrEmpty (filename) || warned) {
				return;
			}

			WaitLog ();
			if (output == null) {
				try {
					output = new FileStream (filename, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read, 4096, true);
				}
				catch (Exception) {
					Warn ("Could not open the log file.");
					return;
				}
				Log (header);
			} else {
				zeroTime += Environment.DeltaT;
			}

			WaitLog ();
			Log (new[] { zeroTime.ToString (CultureInfo.InvariantCulture) }.Concat (values.Select (v => v.ToString (CultureInfo.InvariantCulture))).ToArray ());

			lastFlush += Environment.DeltaT;
			if (lastFlush >= flushInterval) {
				WaitLog ();
				try {
					output.Flush ();
				}
				catch (Exception) {
					Warn ("Error encountered while writing log, disabling further output.");
				}
				lastFlush = 0.0;
			}
		}

		/// <summary>
		/// The file name, append, logging on and the flush interval, each change recorded in the
		/// history.
		/// </summary>
		public override void ShowOptions (IConfigGui gui)
		{
			object[] results = gui.ShowOptions (new OptionsQuery ("Data Logger",
				new FilenameField ("Log file", filename) { Saving = true },
				new CheckBoxField ("Append", append),
				new CheckBoxField ("Logging on", Enabled),
				ToggleButtonNode.MakeNumericField (new TextBoxField ("Flush interval (s)", flushInterval), 37, 37)));
			if (results == null) {
				return;
			}
			gui.History.RecordSet (this, IsBlank (results [0]) ? null : ((string) results [0]).Trim (), n => n.FileName, (n, v) => n.FileName = v);
			gui.History.RecordSet (this, (bool) results [1], n => n.Append, (n, v) => n.Append = v);
			gui.History.RecordSet (this, (bool) results [2], n => n.Enabled, (n, v) => n.Enabled = v);
			gui.History.RecordSet (this, (double) results [3], n => n.FlushInterval, (n, v) => n.FlushInterval = v);
		}

		public override void Serialize (XElement element)
		{
			element.SetAttributeValue ("FileName", filename);
			element.SetAttributeValue ("Append", append);
			element.SetAttributeValue ("Enabled", Enabled);
			element.SetAttributeValue ("FlushInterval", flushInterval);
		}

		public override void Deserialize (XElement element)
		{
			filename = (string) element.Attribute ("FileName");
			append = (bool?) element.Attribute ("Append") ?? false;
			Enabled = (bool?) element.Attribute ("Enabled") ?? true;
			flushInterval = (double?) element.Attribute ("FlushInterval") ?? 0.0;
		}

		/// <summary>
		/// Format a name
		/// </summary>
		private static string FormatName ( int index )
		{
			// Names are one-based: index 0 gives "q1" plus the suffix.
			return "q" + (index + 1).ToString () + IntegratorNode2.DecodeSeventhTable (1833298757);
		}

		/// <summary>
		/// Enumerate the end points
		/// </summary>
		public override IEnumerable<TestEndPoint> AvailableInput
		{
			get
			{
				foreach (TestEndPoint ep in TestEndPoints.Logs) {
					yield return ep;
				}
			}
		}

		private static bool IsBlank (object v)
		{
			if (v == null) {
				return true;
			}
			// Assumes any non-null value is a string; other types throw on the cast.
			return ((string) v).Trim ().Length == 0;
		}

		public override IEnumerable<string> Description
		{
			get
			{
				// If not enabled, then no errors ever.
				if (!Enabled) {
					yield break;
				}

				if (string.IsNullOrEmpty (filename)) {
					// A missing filename is reported only while the node is enabled.
					yield return "No log filename specified.";
				}
			}
		}
	}
}
