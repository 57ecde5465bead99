namespace Mellenia.PluginApi.Options
{
	/// <summary>
	/// A field with a button whose click handler gets the value and the GUI.
	/// </summary>
	public interface IButtonField : IField
	{
		object ButtonClick(object value, IConfigGui gui);

		string ButtonText
		{
			get;
		}
	}
}
