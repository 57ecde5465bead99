/*
 * Base for bindings that cover Length bytes from an integer address; its int Source hides
 * ValueBinding's object Source.
 */
using System;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes {
 public abstract class RangeBinding : ValueBinding {
  private int source, length;
  public RangeBinding(int source, int length) {this.Source= source; this.Length= length;}
  public new int Source {get {return source;} set {source= value;}}
  public int Length {get {return length;} set {length= value;}}
  internal static bool AreEqual(object first, object second, int key1, int key2)
  {return object.Equals(first, second);}
  /// <summary>
  /// Sets Filter when key1^key2 is 28 and DefaultExtension when it is 27; any other value leaves
  /// the field unchanged.
  /// </summary>
  internal static void ApplyFileFilter(FilenameField field, string value, int key1, int key2)
  {switch(key1^key2)
   {case 28:
     field.Filter= value;
     break;
    case 27:
     field.DefaultExtension= value;
     break;}
  }
 }
}
