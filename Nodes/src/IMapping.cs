/*
 * Declares the contract for reversible numeric mappings with fixed Minimum and Maximum bounds, an
 * interface exposing such a mapping through Source, and byte- and int-backed enums for long-packet
 * phases, short-packet levels and outcome codes.
 */
using System;

namespace Nodes
{
	public interface IDataSource
	{
		IMapping Source { get; }
	}
	
	public enum LongPacketCommand : byte
	{
		Start = 0,
		Middle = 1,
		End = 2,
	}
	
	#region Behavior interface
	
	public interface IMapping
	{
		Double Forward(Double value);
		Double Inverse(Double value);
		
		Double Minimum { get; }
		Double Maximum { get; }
	}
	
	public enum ShortPacketCommand : byte
	{
		None = 0,
		Minimal = 1,
		Low = 4,
		Moderate = 5,
		High = 8,
		Severe = 9,
		Critical = 10,
		Fatal = 11,
		Terminal = 18,
		Maximum = 126,
	}
	
	public enum Outcome : int
	{
		Success = 0,
		Warning = 1,
		Failure = 2,
		Pending = 3,
		Cancelled = -1,
	}
	
	#endregion Behavior interface
}
