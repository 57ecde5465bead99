namespace Mellenia.PluginApi.Options
{
	/// <summary>
	/// Base field contract: a label, the current value, and validation that may replace the value.
	/// </summary>
	public interface IField
	{
		string Message
		{
			get;
		}

		object Value
		{
			get;
		}

		bool Validate(ref object value, out string errorMessage);
	}
}
