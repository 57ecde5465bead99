/*
 * Chooses between two sample-table layouts in a byte buffer. ConditionalBinding reads and writes
 * the full 256-byte table at its Source through SampleBinding. When its selector applies to the
 * device and is active, it uses instead a 128-byte half that holds every other sample. Read judges
 * "active" from the selector's value in the buffer, while Write judges it from a mode value stored
 * in a PropertyBag under modeSlot.
 */
using System.Xml.Linq;
using Mellenia.PluginApi;

namespace Nodes {
 public class ConditionalBinding : SampleBinding {
  private bool secondHalf, invert;
  private ValueBinding selector;
  private Slot modeSlot;
  public ConditionalBinding(int source, bool secondHalf, bool invert, ValueBinding selector, Slot modeSlot) : base(source)
  {this.secondHalf= secondHalf;
   this.invert= invert;
   this.selector= selector;
   this.modeSlot= modeSlot;}
  private int AlternateAddress()
  {return Source+((secondHalf^invert)?128:0);}
  /// <summary>
  /// Uses the alternate half only if the selector applies to pair.High and reads nonzero. The
  /// unboxing cast needs selector.Read to return a double.
  /// </summary>
  public override object Read(BytePair pair, ByteBuffer buffer)
  {if(selector.AppliesTo(pair.High) && (double)selector.Read(pair, buffer)!=0)
    return ReadSamples(buffer, AlternateAddress(), 2);
   return base.Read(pair, buffer);}
  public override void Write(BytePair pair, ByteBuffer buffer, object value, PropertyBag bag)
  {object mode= bag.Get(modeSlot);
   if(mode is double && (double)mode==1 && selector.AppliesTo(pair.High))
   {WriteSamples(buffer, value, AlternateAddress(), 2);
    return;}
   // Otherwise a second-half binding writes nothing, so only the first-half binding writes the
   // full table and the two never overwrite each other.
   if(secondHalf)
    return;
   base.Write(pair, buffer, value, bag);}
  internal static XDocument LoadDocument(System.IO.TextReader reader, int key1, int key2)
  {return XDocument.Load(reader);}
 }
 /// <summary>
 /// Maps slots to values. A missing slot and a null value mean the same thing, because Set with
 /// null removes the entry and Get returns null for absent keys.
 /// </summary>
 public class PropertyBag :
   System.Collections.Generic.IEnumerable<
    System.Collections.Generic.KeyValuePair<Slot, object>> {
  private System.Collections.Generic.Dictionary<Slot, object> values;
  public PropertyBag() {values= new System.Collections.Generic.Dictionary<Slot,object>();}
  /// <summary>
  /// Copies the dictionary so the clone's entries can change independently; the stored value
  /// objects themselves stay shared.
  /// </summary>
  private PropertyBag(PropertyBag other) {values= new System.Collections.Generic.Dictionary<Slot,object>(other.values);}
  public void Clear() {values.Clear();}
  public PropertyBag Clone() {return new PropertyBag(this);}
  public System.Collections.Generic.IEnumerator<
   System.Collections.Generic.KeyValuePair<Slot, object>>
    GetEnumerator() {return values.GetEnumerator();}
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {return GetEnumerator();}
  public object Get(Slot slot)
  {object value;
   if(values.TryGetValue(slot, out value))
    return value;
   return null;}
  public void Set(Slot slot, object value)
  {if(value==null)
    values.Remove(slot);
   else
    values[slot]= value;}
  internal static int TextLength(string text, int key1, int key2)
  {return text.Length;}
 }
}
