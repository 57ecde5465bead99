using System.Globalization;
using System.Resources;

namespace Nodes.Properties
{
	/// <summary>
	/// The strings of Resources.resx.
	/// </summary>
	internal static class Resources
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
					resourceManager = new ResourceManager("Nodes.Properties.Resources", typeof(Resources).Assembly);
				return resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static string SawtoothPulseGenerator_Fname => ResourceManager.GetString("SawtoothPulseGenerator_Fname", Culture);
		internal static string Timer_CompileSettings_duration => ResourceManager.GetString("Timer_CompileSettings_duration", Culture);
		internal static string Timer_Settings => ResourceManager.GetString("Timer_Settings", Culture);
		internal static string Scale => ResourceManager.GetString("Scale", Culture);
		internal static string Generator_Status_Description => ResourceManager.GetString("Generator_Status_Description", Culture);
		internal static string Generator_Status_Description_Period => ResourceManager.GetString("Generator_Status_Description_Period", Culture);
	}
}
