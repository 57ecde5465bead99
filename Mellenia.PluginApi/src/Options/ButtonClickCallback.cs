/*
 * Handler for a button field click; it takes the current value and the GUI and returns an object.
 */
namespace Mellenia.PluginApi.Options
{
	public delegate object ButtonClickCallback(object value, IConfigGui gui);
}
