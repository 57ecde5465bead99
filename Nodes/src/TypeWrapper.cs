/*
 * Holds one Type, settable only through Wrap because the constructor and setter are private.
 */
using System;

namespace Nodes {
 public class TypeWrapper {
  private Type type;
  private TypeWrapper(Type type) {this.Type= type;}
  public static TypeWrapper Wrap(Type type)
  {return new TypeWrapper(type);}
  public Type Type {get {return type;} private set {type= value;}}
  internal static void AddItem(System.Xml.Linq.XContainer container, object item, int key1, int key2)
  {container.Add(item);}
 }
}
