namespace Mellenia.PluginApi.Options
{
	/// <summary>
	/// A field shown as a check box with its own label text.
	/// </summary>
	public interface ICheckBoxField : IField
	{
		string CheckBoxText
		{
			get;
		}
	}
}
