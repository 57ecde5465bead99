/*
 * Turns buffer bytes into numbers through the subclass's ReadValue and WriteValue plus an optional
 * IMapping. Reading applies Forward after decoding, and writing applies Inverse before encoding,
 * so a round trip needs Inverse to undo Forward.
 */
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;

namespace Nodes {
 public abstract class ConvertedBinding : ReversibleBinding, IDataSource {
  private IMapping mapping;
  protected abstract double ReadValue(ByteBuffer buffer);
  protected abstract void WriteValue(ByteBuffer buffer, double value);
  public ConvertedBinding(int source, int length) : base(source, length) {}
  public sealed override object Read(BytePair pair, ByteBuffer buffer)
  {double value= ReadValue(buffer);
   if(Source!=null)
    value= Source.Forward(value);
   return value;}
  public sealed override void Write(BytePair pair, ByteBuffer buffer, object value, PropertyBag bag)
  {double number= (double)value;
   if(Source!=null)
    number= Source.Inverse(number);
   WriteValue(buffer, number);}
  /// <summary>
  /// Hides the inherited Source with the mapping; while it is null, values pass through unchanged.
  /// </summary>
  public new IMapping Source {get {return mapping;} set {mapping= value;}}
  internal static void SetPortName(SerialPortInfo info, string name, int key1, int key2)
  {info.PortName= name;}
 }
}
