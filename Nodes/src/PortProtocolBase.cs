namespace Nodes
{
	/// <summary>
	/// Base class for support of Mellenia protocols.
	/// </summary>
	public abstract class PortProtocolBase : CurveProfile
	{
		protected PortProtocolBase()
		{
			AddParameter(ParameterCatalog.Minimum, 0);
			AddParameter(ParameterCatalog.Maximum,
				0, 286, 1, null, 0.0);
			AddParameter(ParameterCatalog.Tolerance,
				0, 289, 1, null, 0.0, 2);
		}
		
		public override int  GetBlockSize(BytePair pair)
		{
			// A high byte of 2 selects a 290-byte block; every other value, including zero, falls back
			// to 289.
			switch (pair.High)
			{
				case 2:
					return 290;
				
				default:
					return 289;
			}
		}
		
		public override byte    DeviceType				{ get { return 2; } }
		
		protected override int ValueCount			{ get { return 1; } }
	}
}
