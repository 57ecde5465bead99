namespace Mellenia.Core
{
	/// <summary>
	/// The device a dumped packet or a chosen port belongs to; the device side fills it in.
	/// </summary>
	public sealed class NodeRef
	{
	}

	/// <summary>
	/// Where a dumped packet came from; the device side fills it in.
	/// </summary>
	public sealed class ByteSource
	{
	}
}
