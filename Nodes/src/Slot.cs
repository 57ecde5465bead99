/*
 * Key pairing a TypedValue with an index. Equality compares Address by reference and Index by
 * value.
 */
using System;
using Mellenia.PluginApi;

namespace Nodes {
 public struct Slot : IEquatable<Slot> {
  public TypedValue Address;
  public int Index;
  public Slot(TypedValue address, int index)
  {Address= address;
   Index= index;}
  public override bool Equals(object obj)
  {if(obj is Slot)
    return Equals((Slot)obj);
   return false;}
  public bool Equals(Slot other)
  {return (object)Address==(object)other.Address && Index==other.Index;}
  public override int GetHashCode()
  {return ExponentNode.ComputeHash(Address, 762, 756)^Index.GetHashCode();}
 }
}
