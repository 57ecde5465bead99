/*
 * Adds optional byte-order reversal to a range binding. Subclasses address bytes by a logical
 * index, and ToPhysicalIndex turns that into a buffer address. Setting the bool Source makes
 * logical index 0 land on the last byte of the range.
 */
using System.Collections.Specialized;
using Mellenia.PluginApi;

namespace Nodes {
 public abstract class ReversibleBinding : RangeBinding {
  private bool reversed;
  public ReversibleBinding(int source, int length) : base(source, length) {}
  public new bool Source {get {return reversed;} set {reversed= value;}}
  /// <summary>
  /// With base.Source 100, Length 2 and reversal on, index 0 maps to 101 and index 1 to 100.
  /// </summary>
  protected int ToPhysicalIndex(int index)
  {return base.Source+(Source?Length-1-index:index);}
  protected byte ReadByte(ByteBuffer buffer, int index)
  {return buffer.GetByte(ToPhysicalIndex(index));}
  protected void WriteByte(ByteBuffer buffer, int index, byte value)
  {buffer.SetByte(ToPhysicalIndex(index), value);}
  internal static string Join3(string first, string second, string third, int key1, int key2)
  {return first+second+third;}
  /// <summary>
  /// When key1^key2 is 49 it replaces the item at index, and when it is 48 it inserts before it;
  /// other values do nothing.
  /// </summary>
  internal static void SetOrInsert(StringCollection items, int index, string value, int key1, int key2)
  {switch(key1^key2)
   {case 49:
     items[index]= value;
     break;
    case 48:
     items.Insert(index, value);
     break;}
  }
 }
}
