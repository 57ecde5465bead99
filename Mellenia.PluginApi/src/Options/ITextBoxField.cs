namespace Mellenia.PluginApi.Options
{
	/// <summary>
	/// A text input field whose RightAlign flag asks for right-aligned text.
	/// </summary>
	public interface ITextBoxField : IField
	{
		bool RightAlign
		{
			get;
		}
	}
}
