/*
 * Holds one shared TypeWrapper built around the int type.
 */
namespace Nodes
{
	public static class TypeRegistry
	{
		public static readonly TypeWrapper DefaultInstance = TypeWrapper.Wrap(typeof(int));
	}
}
