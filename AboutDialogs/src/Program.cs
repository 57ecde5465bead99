using System;
using System.Windows.Forms;
using AboutDialogs;
using Mellenia.PluginApi;

namespace Mellenia.Core
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Initialises the add-ins from the program folder and loads the end point and
			// node-type tables before any window asks for them.
			AddinLoader.LoadAddins();
			Application.Run(new MainForm2());
		}
	}
}
