using Mellenia.PluginApi.Options;
namespace Mellenia.PluginApi.Options
{
	/// <summary>
	/// A text box field that also carries a default extension, a filter and a save flag, matching
	/// the arguments of IConfigGui.ShowFileDialog.
	/// </summary>
	public class FilenameField : TextBoxField, IFilenameField, ITextBoxField, IField
	{
		private string defaultExtension;

		private string filter;

		private bool saving;

		public FilenameField()
		{
		}

		public FilenameField(string message, object value)
		{
			base.Message = message;
			// Null becomes an empty string, but a non-string value fails the cast, unlike
			// TextBoxField, which converts.
			Value = (string)(value ?? string.Empty);
		}

		public string DefaultExtension
		{
			get
			{
				return defaultExtension;
			}
			set
			{
				defaultExtension = value;
			}
		}

		public string Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
			}
		}

		public bool Saving
		{
			get
			{
				return saving;
			}
			set
			{
				saving = value;
			}
		}
	}
}
