/*
 * Reads and writes two's-complement integers of Length bytes by sign-extending the unsigned value.
 */
using System;
using Mellenia.PluginApi;

namespace Nodes {
 public class SignedBinding : UnsignedBinding {
  public SignedBinding(int source, int length) : base(source, length) {}
  protected override double ReadValue(ByteBuffer buffer)
  {uint value= ReadUInt32(buffer), signBit= 1u<<(Length*8-1);
   if((value&signBit)!=0)
    value|= ~(signBit-1u);
   return (int)value;}
  protected override void WriteValue(ByteBuffer buffer, double value)
  {WriteUInt32(buffer, (uint)(int)GuiSlider.RoundValue(value, 473, 433));}
  internal static double Absolute(double value, int key1, int key2)
  {return Math.Abs(value);}
 }
}
