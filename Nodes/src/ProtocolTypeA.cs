/*
 * Port protocol with one linearly scaled Limit parameter, format version 20 and a table-decoded
 * title.
 */
namespace Nodes
{
	public class ProtocolTypeA : PortProtocolBase
	{
		public ProtocolTypeA()
		{
			// Linear scale between 0..34 and 0..696; for example 17 corresponds to 348.
			LinearMapper mapper = new LinearMapper(0.0, 34.0, 0.0, 696.0);
			// The last argument matches the mapper's upper input bound, 34.0.
			AddParameter(ParameterCatalog.Limit,
				0, 259, 2, mapper, 34.0);
		}
		
		public override byte    FormatVersion			{ get { return 20; } }
		
		public override string  Title				{ get { return IntegratorNode2.DecodeFirstTable(711273354); } }
	}
}
