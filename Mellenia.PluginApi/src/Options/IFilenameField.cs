namespace Mellenia.PluginApi.Options
{
	/// <summary>
	/// A text box field that adds file dialog settings: extension, filter and save mode.
	/// </summary>
	public interface IFilenameField : ITextBoxField, IField
	{
		string DefaultExtension
		{
			get;
		}

		string Filter
		{
			get;
		}

		bool Saving
		{
			get;
		}
	}
}
