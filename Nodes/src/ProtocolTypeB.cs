/*
 * Port protocol with one Limit parameter scaled linearly to 580, format version 22 and a
 * table-decoded title.
 */
namespace Nodes
{
	public class ProtocolTypeB : PortProtocolBase
	{
		public ProtocolTypeB()
		{
			// Linear scale between 0..28.32 and 0..580; for example 14.16 corresponds to 290.
			LinearMapper mapper = new LinearMapper(0.0, 28.32, 0.0, 580.0);
			// The last argument equals the mapper's upper input bound, 28.32.
			AddParameter(ParameterCatalog.Limit,
				0, 259, 2, mapper, 28.32);
		}
		
		public override byte    FormatVersion			{ get { return 22; } }
		
		public override string  Title				{ get { return IntegratorNode2.DecodeFirstTable(711273355); } }
	}
}
