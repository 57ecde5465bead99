using Mellenia.PluginApi;

namespace Nodes {
 /// <summary>
 /// Maps one setting to device memory. Read returns a boxed value and Write stores one; the bag
 /// gives access to other slots.
 /// </summary>
 public abstract class ValueBinding {
  private object source;
  private byte? command;
  public abstract object Read(BytePair pair, ByteBuffer buffer);
  public abstract void Write(BytePair pair, ByteBuffer buffer, object value, PropertyBag bag);
  public object Source {get {return source;} set {source= value;}}
  public byte? Command {get {return command;} set {command= value;}}
  /// <summary>
  /// A binding without a Command applies to every device; one with a Command only to that type.
  /// </summary>
  public bool AppliesTo(byte high)
  {return Command==null || Command==high;}
 }
}
