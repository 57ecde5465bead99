/*
 * Encodes unsigned integers of Length bytes with the least significant byte at logical index 0. It
 * goes through ReversibleBinding's byte access, so the reversed flag flips the order in the
 * buffer.
 */
using System;
using System.IO.Ports;
using Mellenia.PluginApi;

namespace Nodes {
 public class UnsignedBinding : ConvertedBinding {
  public UnsignedBinding(int source, int length) : base(source, length) {}
  protected override double ReadValue(ByteBuffer buffer)
  {return ReadUInt32(buffer);}
  protected uint ReadUInt32(ByteBuffer buffer)
  {uint value= 0;
   // With Length 2, bytes 0x34 then 0x12 combine to 0x1234.
   for(int index= 0; index<Length; index++)
    value|= (uint)ReadByte(buffer, index)<<index*8;
   return value;}
  protected override void WriteValue(ByteBuffer buffer, double value)
  {WriteUInt32(buffer, (uint)GuiSlider.RoundValue(value, 473, 433));}
  /// <summary>
  /// Stores only the low Length bytes and drops higher bits, so 0x1234 with Length 1 writes 0x34.
  /// </summary>
  protected void WriteUInt32(ByteBuffer buffer, uint value)
  {for(int index= 0; index<Length; index++)
    WriteByte(buffer, index, (byte)(value>>index*8));}
  internal static void WritePort(SerialPort port, byte[] data, int offset, int count, int key1, int key2)
  {port.Write(data, offset, count);}
  internal static string ToBase64(byte[] data, int key1, int key2)
  {return Convert.ToBase64String(data);}
 }
}
