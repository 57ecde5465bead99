using Mellenia.PluginApi;
using Mono.Addins.Setup;

/// <summary>
/// The program's add-ins, over AddinLoader: the lock add-in changes run under, the setup
/// service of the add-in manager, and the reload after add-ins change.
/// </summary>
public sealed class ApplicationContext
{
	public static ApplicationContext Current { get; } = new ApplicationContext();

	public object GetSyncRoot()
	{
		return AddinLoader.SyncRoot;
	}

	public SetupService GetSetupService()
	{
		return AddinLoader.SetupService;
	}

	/// <summary>
	/// Rescans the add-ins and reloads the end point and node-type tables.
	/// </summary>
	public void ReloadAddins()
	{
		AddinLoader.ReloadAddins();
	}
}
