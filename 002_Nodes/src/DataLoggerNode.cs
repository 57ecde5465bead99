using System;
using System.IO;
using System.Collections.Generic;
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

			byte[] data = SerialInputNode.GetEncoding (260, 382).GetBytes (line);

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
