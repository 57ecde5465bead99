/*
 * Declares the host dialog services that a node's options code calls: error, info and warning
 * boxes, file and serial-port pickers, a generic options form, a settable busy flag and the undo
 * history.
 */
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
namespace Mellenia.PluginApi
{
	public interface IConfigGui
	{
		bool Busy
		{
			get;
			set;
		}

		IHistoryManager History
		{
			get;
		}

		void Error(string message, string title);

		void Info(string message, string title);

		void NoOptions();

		void Warning(string message, string title);

		string ShowFileDialog(string defaultExtension, string filter, bool saving);

		SerialPortInfo ShowSerialPortDialog(SerialPortInfo portInfo, SerialPortDialogOptions options);

		object[] ShowOptions(OptionsQuery query);
	}
}
