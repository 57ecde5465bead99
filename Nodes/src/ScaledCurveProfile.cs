/*
 * A variant of CurveProfile with format version 2 that adds Limit again with a 0..34 range and
 * default 34, after the base constructor has registered its parameters.
 */
using System.Collections.Specialized;

namespace Nodes
{
	public class ScaledCurveProfile : CurveProfile
	{
		public ScaledCurveProfile()
		{
			LinearMapper p = new LinearMapper(0.0, 34.0, 0.0, 696.0);
			AddParameter(ParameterCatalog.Limit, 0, 259, 2, p, 34.0);
		}

		public override byte FormatVersion => 2;

		public override string Title => IntegratorNode2.DecodeFirstTable(711273353);

		internal static string GetStringAt(StringCollection values, int index, int key1, int key2)
		{
			return values[index];
		}
	}
}
