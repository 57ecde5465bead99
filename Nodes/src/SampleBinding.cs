/*
 * Converts a CalibrationTable to and from sample bytes in the buffer. Writing computes the table's
 * samples and stores every step-th one as a byte. Reading expands 256/step bytes back to 256
 * samples and fits a fresh table with BuildCurve. A step of 2 lets a subclass pack the table into
 * 128 bytes.
 */
using System;
using System.Linq;
using System.IO.Ports;
using Mellenia.PluginApi;

namespace Nodes {
 public partial class SampleBinding : ValueBinding {
  private int source;
  public SampleBinding(int source) {this.Source= source;}
  private static double FromSampleByte(byte value)
  {if(value==127 || value==128)
    return 0;
   return Math.Max(-1, SizedNode.Smaller(1, value/127.5-1, 216, 187));}
  public override object Read(BytePair pair, ByteBuffer buffer)
  {return ReadSamples(buffer, Source, 1);}
  public override void Write(BytePair pair, ByteBuffer buffer, object value, PropertyBag bag)
  {WriteSamples(buffer, value, Source, 1);}
  protected void WriteSamples(ByteBuffer buffer, object value, int address, int step)
  {double[] samples= ((CalibrationTable)value).ComputeSamples();
   // Only samples 0, step, 2*step and so on are stored, so with step 2 the odd samples are
   // dropped.
   int[] bytes= samples.Select<double, int>(ToSampleByte).ToArray();
   for(int index= 0; index<256/step; index++)
    buffer.SetByte(address+index, (byte)bytes[index*step]);}
  /// <summary>
  /// Inverse of WriteSamples: each of the 256/step bytes stands for step samples, and the curve
  /// is fitted to them at the table's own 0.9995 threshold.
  /// </summary>
  protected object ReadSamples(ByteBuffer buffer, int address, int step)
  {double[] samples= new double[256];
   for(int index= 0; index<256; index++)
    samples[index]= FromSampleByte(buffer.GetByte(address+index/step));
   CalibrationTable table= new CalibrationTable();
   // Empties Segments first so the table holds only what BuildCurve returns.
   table.Segments.Clear();
   foreach(CurveSegment segment in CalibrationTable.BuildCurve(samples, 0.9995))
    table.Segments.Add(segment);
   return table;}
  public new int Source {get {return source;} set {source= value;}}
  /// <summary>
  /// Inverse of FromSampleByte: -1 maps to 0 and 1 to 255, and the rounded result is clamped to
  /// 0..255.
  /// </summary>
  private static int ToSampleByte(double value)
  {return Math.Max(0, Math.Min(255, (int)GuiSlider.RoundValue(127.5*(1+value), 294, 334)));}
  internal static int PendingBytes(SerialPort port, int key1, int key2)
  {return port.BytesToRead;}
 }
}
