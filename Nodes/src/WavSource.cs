/*
 * Plays a recorded signal through a node: setting FileName loads a WAV file or a text list of
 * numbers into float arrays, and an Integral kept by the base integrator and clamped to 0..1 by
 * ApplyStep picks the sample to output. Compute turns that Integral into Position through
 * SampleIndex, and QueryValue reads SamplesL and SamplesR at Position. SampleRate is shared state:
 * a WAV load overwrites it, so it has to be set before FileName, as both Deserialize and
 * ShowOptions do.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Mono.Addins;

using System.Xml.Linq;

using Mellenia.PluginApi.SerialPorts;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
    [TestNode ("WAV")]
	[TestAddMenuItem ("Signals\0WAV File")]
	public class WavSource : IntegratorNode2
	{
		public WavSource()
		{
			// Matches the fallback Deserialize uses when no SampleRate attribute is stored; it
			// matters only for text files, since a WAV load replaces it.
			SampleRate = 100;
		}

		private string fileName;

		/// <summary>
		/// The file played: a WAV file (its samples and rate), or else a text file of one sample
		/// per line, played at SampleRate. Setting it loads the file; one that loads neither way
		/// leaves no samples.
		/// </summary>
		public string FileName {
			get { return fileName; }
			set {
				fileName = value;
				float [] right;
				int rate;
				float [] samples;
				// Cleared first so that a mono WAV or a text file never keeps the right channel of
				// an earlier stereo file.
				SamplesR = null;
				if (string.IsNullOrEmpty (value))
					SamplesL = null;
				else if (TryReadWav (value, out samples, out right, out rate)) {
					SamplesL = samples;
					SamplesR = right;
					SampleRate = rate;
				} else if (TryLoadSamples (value, out samples))
					SamplesL = samples;
				else
					SamplesL = null;
			}
		}

		public override void Compute ()
		{
			base.Compute ();
			// SampleIndex reaches SampleCount when Integral is 1, so it is clamped to the last
			// sample; with no samples, Min gives -1 and Max lifts it to 0.
			Position = Math.Max (0, Math.Min (SampleIndex, SampleCount - 1));
		}

		/// <summary>
		/// L and R are the samples at the play position (R is L's for a file of one channel); 0
		/// with no file.
		/// </summary>
		public override double QueryValue (TestEndPoint endPoint)
		{
			if (SampleCount > 0 && endPoint == TestEndPoints.L)
				return SamplesL [Position];
			if (SampleCount > 0 && endPoint == TestEndPoints.R)
				return (SamplesR ?? SamplesL) [Position];
			return base.QueryValue (endPoint);
		}

		public override void Reset ()
		{
			base.Reset ();
			Position = 0;
		}

		public override void ShowOptions (IConfigGui gui)
		{
			object [] results = gui.ShowOptions (new OptionsQuery ("WAV File",
				new FilenameField ("File", fileName) { Filter = "WAV files (*.wav)|*.wav|Text files (*.txt)|*.txt|All files (*.*)|*.*" },
				ToggleButtonNode.MakeNumericField (new TextBoxField ("Sample rate of a text file", SampleRate), 37, 37)));
			if (results == null)
				return;
			// The rate is recorded before the file name because setting a WAV file name overwrites
			// SampleRate with the file's own rate.
			gui.History.RecordSet (this, (int)(double)results [1], n => n.SampleRate, (n, v) => n.SampleRate = v);
			gui.History.RecordSet (this, (string)results [0], n => n.FileName, (n, v) => n.FileName = v);
		}

		public override void Serialize (XElement element)
		{
			element.SetAttributeValue ("FileName", fileName);
			element.SetAttributeValue ("SampleRate", SampleRate);
		}

		public override void Deserialize (XElement element)
		{
			// Read before FileName for the same reason as in ShowOptions, so a WAV file's own rate
			// wins over the stored one.
			SampleRate = (int?)element.Attribute ("SampleRate") ?? 100;
			FileName = (string)element.Attribute ("FileName");
		}

		public static bool TryLoadSamples (string name, out float [] samples)
		{
			double [] samples2;

			if (TryParseDoubles (name, out samples2))
                samples = samples2.Select (x => (float)x).ToArray();
			else
				samples = null;

			return samples != null;
		}

		public static bool TryParseDoubles (string name, out double [] samples)
		{
			bool success = false;
			samples = null;

			try {
				var lines = File.ReadAllLines (name);
				// Commas become dots, so "0,25" parses as 0.25. A line that fails to parse,
				// including a blank one, fails the whole file. An empty file gives an empty array
				// and succeeds, which leaves SampleCount at 0.
				samples = lines.Select (x => double.Parse (x.Replace (',', '.'),
				                                           NumberStyles.Any,
				                                           CultureInfo.InvariantCulture)).ToArray();
				success = true;
			} catch (Exception e) {
				Console.WriteLine (e);
			}

			if (success)
				return true;

			samples = null;
			return false;
		}

		// Wave File I/O
		public static bool TryReadWav (string name, out float [] samplesL, out float [] samplesR, out int sampleRate)
		{
			// False until a valid fmt chunk has been read; the data case checks it so that it
			// never decodes with unknown channel count or bit depth.
			var result = new bool ();

			try {
				using (var stream = File.OpenRead (name)) {
					using (var reader = new BinaryReader (stream)) {
						var chunkID = reader.ReadBytes (4);
						var chunkSize = reader.ReadInt32();
						var format = reader.ReadBytes (4);

						// Any other header throws, and the catch below turns that into a false
						// return.
						if (chunkID[0] != 'R' ||
						    chunkID[1] != 'I' ||
						    chunkID[2] != 'F' ||
						    chunkID[3] != 'F' ||
						    format[0]  != 'W' ||
						    format[1]  != 'A' ||
						    format[2]  != 'V' ||
						    format[3]  != 'E')
							throw new Exception ("Problem with RIFF WAVE File");

						var audioFormat = 0u;
						var channels = 0;
						var bitsPerSample = 0;
						sampleRate = 1;

						// Chunks are read one after another; the default case reads and drops
						// unknown chunks.
						while (reader.PeekChar() >= 0) {
							var subChunkID   = reader.ReadBytes (4);
							var subChunkSize = reader.ReadInt32();

							if (subChunkSize < 0)
								throw new Exception ("Invalid Chunk Size");

							var data         = reader.ReadBytes (subChunkSize);
							// A chunk of odd size is followed by a pad byte.
							if (subChunkSize % 2 == 1 && stream.Position < stream.Length)
								stream.ReadByte ();

							using (var memoryReader = new BinaryReader (new MemoryStream (data))) {
								switch (Encoding.ASCII.GetString (subChunkID, 0, subChunkID.Length)) {
								case "fmt ":
									audioFormat   = memoryReader.ReadUInt16();
									channels      = memoryReader.ReadInt16();
									sampleRate    = memoryReader.ReadInt32();
									var byteRate  = memoryReader.ReadInt32();
									var blockAlign = memoryReader.ReadInt16();
									bitsPerSample = memoryReader.ReadInt16();

									if (audioFormat != 1)
										throw new Exception ("Compressed Files not supported!");

									if (channels < 1 || channels > 2)
										throw new Exception ("Unsupported Number of Channels");

									if (sampleRate < 1 || sampleRate > 2 * 1024 * 1024)
										throw new Exception ("Unsupported Sample-Rate");

									if (bitsPerSample != 8 && bitsPerSample != 16)
										throw new Exception ("Unsupported Bit-Depth");

									result = true;
									break;
								case "data":
									if (!result)
										throw new Exception ("Missing Format Chunk");

									// Frames per channel: for 16-bit stereo, a 4000-byte chunk
									// gives 4000 / (2 * 2) = 1000 samples in each of L and R.
									var count = (subChunkSize / (bitsPerSample / 8 * channels));

									switch (channels) {
									// The fmt check lets only one or two channels through, so
									// default is the mono case.
									default:
										samplesL = new float[count];
										samplesR = null;

										for (var i = 0; i < count; i++) {
											samplesL[i] = ReadSample (memoryReader, bitsPerSample);
										}
										break;

									case 2:
										samplesL = new float[count];
										samplesR = new float[count];

										for (var i = 0; i < count; i++) {
											samplesL[i] = ReadSample (memoryReader, bitsPerSample);
											samplesR[i] = ReadSample (memoryReader, bitsPerSample);
										}
										break;
									}

									// Returns at the first data chunk, and nothing after it is
									// read. A file with no data chunk leaves the loop and returns
									// false.
									return true;
								default:
									break;
								}
							}
						}
					}
				}
			} catch (Exception exception) {
				Console.WriteLine (exception);
			}

			// Every failure, thrown or not, leaves all three outputs empty or zero.
			samplesL = samplesR = null;
			sampleRate = 0;
			return false;
		}

		private static void Swap (byte [] bytes, int A, int B)
		{
			var temp    = bytes[A];
			bytes[A] = bytes[B];
			bytes[B] = temp;
		}

		/// <summary>
		/// Reverses the four bytes only on a big-endian host, so a float's bytes are held in
		/// little-endian order either way.
		/// </summary>
		private static void Flip4 (byte [] bytes, int offset)
		{
			if (BitConverter.IsLittleEndian)
				return;

			Swap (bytes, offset, offset + 3);
			Swap (bytes, offset + 1, offset + 2);
		}

		/// <summary>
		/// Packs the first count floats into a little-endian array of four bytes each.
		/// </summary>
		private static byte [] ToBytes (float [] samples, int count)
		{
			var bytes = new byte [count * 4];

			for (var i = 0 ; i < count ; i++) {
				BitConverter.GetBytes (samples [i]).CopyTo (bytes, i * 4);
				Flip4 (bytes, i * 4);
			}

			return bytes;
		}

		/// <summary>
		/// Reverses ToBytes. Trailing bytes beyond a multiple of four are ignored, and on a
		/// big-endian host the input array is reordered in place.
		/// </summary>
		private static float [] ToFloats (byte [] bytes)
		{
			var count = bytes.Length / 4;
			var samples  = new float [count];

			for (var i = 0 ; i < count ; i++) {
				Flip4 (bytes, i * 4);
				samples [i] = BitConverter.ToSingle (bytes, i * 4);
			}

			return samples;
		}

		private static float ReadSample (BinaryReader reader, int bitsPerSample)
		{
			switch (bitsPerSample) {
			case 16:
				// Maps -32768 to -1 and 32767 to 1: (-32768 + 0.5) / 32767.5 = -1.
				return ((float)reader.ReadInt16() + 0.5f) / 32767.5f;
			default:
				// 8-bit WAV samples are unsigned, so 0 maps to -1, 255 to 1, and the midpoint 128
				// to about 0.0039.
				return (float)reader.ReadByte() / 127.5f - 1f;
			}
		}

		protected override double ApplyStep (double value)
		{
			// Clamps the value to 0..1, which together with SampleIndex keeps the play position
			// inside the file.
			return Math.Max (0.0, Math.Min (1.0, value));
		}

		public override IEnumerable<TestEndPoint> AvailableInput {
			get {
				yield return TestEndPoints.Enable;
				yield return TestEndPoints.Reset;
			}
		}

		public override IEnumerable<TestEndPoint> AvailableOutput {
			get {
				yield return TestEndPoints.L;
				yield return TestEndPoints.R;
				yield return TestEndPoints.Position;
			}
		}

		public override IEnumerable<string> Description {
			get { yield break; }
		}

		public int Position { get; set; }

		public float [] SamplesL { get; set; }
		public float [] SamplesR { get; set; }

		public int SampleRate { get; set; }

		/// <summary>
		/// The number of samples in the loaded file.
		/// </summary>
		public int SampleCount {
			get { return SamplesL == null ? 0 : SamplesL.Length; }
		}

		/// <summary>
		/// Position runs from 0 to 1 through the file at its sample rate.
		/// </summary>
		protected override double Rate ()
		{
			// At 100 samples per second, a 500-sample file gives 0.2, the reciprocal of its
			// 5-second length; with no samples the rate is 0.
			return SampleCount == 0 ? 0 : (double)SampleRate / SampleCount;
		}

		public int SampleIndex {
			// With 500 samples, an Integral of 0.5 gives index 250, and an Integral of 1 gives
			// 500, one past the end, which Compute clamps.
			get { return (int)Math.Floor (base.Integral * SampleCount); }
		}
	}
}
