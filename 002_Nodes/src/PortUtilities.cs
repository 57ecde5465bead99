using System.Collections.Generic;

namespace Nodes
{
	public static class PortUtilities
	{
		public static int IndexOf<T>(this IEnumerable<T> m, T Y)
		{
			int num = 0;
			foreach (T item in m)
			{
				if (EqualityComparer<T>.Default.Equals(item, Y))
				{
					return num;
				}
				num++;
			}
			return -1;
		}
	}
}
