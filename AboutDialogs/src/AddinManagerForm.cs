/*
 * Runs the add-in manager dialog over a Mono.Addins SetupService, with tabs for installed add-ins,
 * add-ins available from repositories, and registered repositories. The constructor builds the
 * columns and fills the three lists in a set order. Each list is refilled through FillList, and
 * each Update*Controls method then sets button states and description text from the selected row's
 * Tag. User actions run through RunGuarded, or through RunWithProgress for long setup operations,
 * and only on success reload the application's add-ins and the affected lists. The internal static
 * helpers near the end each wrap a single property set, read, call or event subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Mono.Addins;
using Mono.Addins.Setup;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;
using Mellenia.Core;
using Nodes;

namespace AboutDialogs
{
	public partial class AddinManagerForm : Form
	{
		/// <summary>
		/// Static, so it is shared by every instance of this form in the process; it is set only
		/// after UpdateRepositories completes, so the automatic refresh on the Available tab
		/// happens at most once after a success, and again on a later visit if the update threw.
		/// </summary>
		static bool repositoriesRefreshed;
		/// <summary>
		/// Snapshot of the registry's add-ins taken by LoadInstalledAddins, including hidden ones;
		/// UpdateEntryControls reads it to tell whether a repository entry is already installed.
		/// </summary>
		Mono.Addins.Addin[] installedAddins;
		Mono.Addins.Setup.SetupService setupService;

		/// <summary>
		/// The call order matters: installedAddins must be loaded before LoadAvailableAddins,
		/// because UpdateEntryControls searches it whenever an entry is selected. LoadRepositories
		/// runs last and calls UpdateEntryControls again, because the Reload button's state depends
		/// on the repository list, which is still empty when LoadAvailableAddins first runs.
		/// </summary>
		public AddinManagerForm(SetupService setupService)
		{
			this.setupService = setupService;
			InitializeComponent();
			CreateColumns();
			LoadInstalledAddins();
			LoadAvailableAddins();
			LoadRepositories();
		}

		/// <summary>
		/// Multiplies a design-time width by a factor built from the form's auto-scale size, a
		/// width taken from it, the control font size and the constant 0.7272727, then floors the
		/// result; with a factor of 1.5, a width of 225 becomes 337.
		/// </summary>
		int ScaleColumnWidth(int value)
		{
			SizeF size = BusyConfigGui.GetAutoScaleSize(this, 95, 96);
			float factor = AboutForm.GetWidth(ref size, 17, 45) / BusyConfigGui.GetFontSize(ViewPanel.GetControlFont(this, 790, 807), 46, 51) / 0.7272727f;
			return (int)System.Math.Floor(value * factor);
		}

		/// <summary>
		/// Each block fills one list's headers: Add-in and Version for the installed list, Name,
		/// Version and Category for the available list, and Name and URL for the repository list.
		/// The cells built by GetAddinColumns, GetEntryColumns and GetRepositoryColumns must keep
		/// this column order.
		/// </summary>
		void CreateColumns()
		{
			{
				ListView.ColumnHeaderCollection columns = MainForm.GetColumnHeaders(installedListView, 11, 60);
				ColumnHeader nameHeader = new ColumnHeader();
				StringResources.SetHeaderText(nameHeader, "Add-in", 846, 883);
				AboutForm.SetColumnWidth(nameHeader, ScaleColumnWidth(225), 633, 565);
				ColumnHeader versionHeader = new ColumnHeader();
				StringResources.SetHeaderText(versionHeader, "Version", 65, 124);
				AboutForm.SetColumnWidth(versionHeader, ScaleColumnWidth(75), 710, 650);
				columns.AddRange(new ColumnHeader[] { nameHeader, versionHeader });
			}
			{
				ListView.ColumnHeaderCollection columns = MainForm.GetColumnHeaders(availableListView, 314, 269);
				ColumnHeader nameHeader = new ColumnHeader();
				StringResources.SetHeaderText(nameHeader, "Name", 836, 889);
				AboutForm.SetColumnWidth(nameHeader, ScaleColumnWidth(150), 456, 388);
				ColumnHeader urlHeader = new ColumnHeader();
				StringResources.SetHeaderText(urlHeader, "Version", 587, 630);
				AboutForm.SetColumnWidth(urlHeader, ScaleColumnWidth(75), 854, 794);
				ColumnHeader enabledHeader = new ColumnHeader();
				StringResources.SetHeaderText(enabledHeader, "Category", 196, 249);
				AboutForm.SetColumnWidth(enabledHeader, ScaleColumnWidth(75), 918, 986);
				columns.AddRange(new ColumnHeader[] { nameHeader, urlHeader, enabledHeader });
			}
			{
				MainForm.GetColumnHeaders(repositoriesListView, 872, 863).AddRange(new ColumnHeader[] {
					new ColumnHeader() {
						Text = "Name",
						Width = ScaleColumnWidth(150),
					},
					new ColumnHeader() {
						Text = "URL",
						Width = ScaleColumnWidth(150),
					},
				});
			}
		}

		/// <summary>
		/// Runs the action under a wait-cursor scope and turns any exception into an owned error
		/// message plus a console dump, returning false; callers refresh lists and reload add-ins
		/// only on true, so a failed operation leaves the display unchanged.
		/// </summary>
		bool RunGuarded(System.Action action)
		{
			try
			{
				using (WaitCursorScope.BeginWait(this))
				{
					action();
				}
				return true;
			}
			catch (Exception exception)
			{
				ControlHelpers.ShowOwnedMessage(this, EntryDialog.GetErrorMessage(exception, 921, 958), "Operation failed", 795, 876);
				Console.WriteLine(exception);
				return false;
			}
		}

		/// <summary>
		/// Shows the progress form and hands the action an adapter that forwards status calls to
		/// the form's reporter; exceptions escaping the display are caught by RunGuarded.
		/// </summary>
		bool RunWithProgress(System.Action<IProgressStatus> action)
		{
			return RunGuarded(() => ProgressForm.Display(this, (ProgressForm.IProgressReporter reporter, System.Action done) => action(new ProgressStatusAdapter() { statusTarget = reporter, owner = this })));
		}

		/// <summary>
		/// With MultiSelect off there is at most one selected item; with none, this returns
		/// default(T), which is null for the add-in, entry and repository types used here.
		/// </summary>
		static T GetSelectedTag<T>(ListView listView)
		{
			ListViewItem item = ControlHelpers.GetSelectedItems(listView, 574, 632).Cast<ListViewItem>().FirstOrDefault();
			if (item == null)
				return default(T);
			return (T)item.Tag;
		}

		/// <summary>
		/// Rebuilds a list while keeping the user's selection: the selected value is captured
		/// before Clear, and the first new item equal to it under EqualityComparer&lt;T&gt;.Default
		/// is reselected. If nothing matches, the first row is selected, and an empty list ends
		/// with no selection. For example, with the third row selected and the same value refilled
		/// at index 2, index 2 is selected again.
		/// </summary>
		static void FillList<T>(ListView listView, IEnumerable<T> values, Func<T, string[]> getColumns, Func<T, bool> isChecked)
		{
			EntryDialog.BeginListUpdate(listView, 888, 822);
			ListView.ListViewItemCollection items = AboutForm.GetItems(listView, 140, 229);
			ListView.SelectedIndexCollection selection = ViewPanel.GetSelectedIndices(listView, 703, 647);
			// Must be read before items.Clear(), which empties both the items and the selection.
			T selected = GetSelectedTag<T>(listView);
			items.Clear();
			foreach (T value in values)
			{
				ListViewItem item = new ListViewItem(getColumns(value));
				// Checked is set while the item is not yet in the list, so filling does not run
				// the ItemCheck handlers.
				item.Checked = isChecked(value);
				AboutForm.SetTag(item, value, 981, 951);
				items.Add(item);
				// The selection.Count == 0 test makes only the first matching item selected when
				// values contain duplicates.
				if (EqualityComparer<T>.Default.Equals(selected, value) && selection.Count == 0)
					selection.Add(items.Count - 1);
			}
			if (selection.Count == 0)
				if (items.Count > 0)
					selection.Add(0);
			// Closes the update bracket opened by BeginListUpdate at the top.
			listView.EndUpdate();
		}

		void LoadInstalledAddins()
		{
			// Hidden add-ins stay in installedAddins but are filtered from the view by
			// IsListedAddin, so the installed check still sees them.
			installedAddins = ControlPanel.GetAddins(ProgressForm.GetRegistry(setupService, 851, 822), 1007, 957);
			FillList<Mono.Addins.Addin>(installedListView, installedAddins.Where(IsListedAddin), GetAddinColumns, IsAddinActive);
			UpdateAddinControls();
		}

		Mono.Addins.Addin GetSelectedAddin()
		{
			return GetSelectedTag<Mono.Addins.Addin>(installedListView);
		}

		void UpdateAddinControls()
		{
			Mono.Addins.Addin addin = GetSelectedAddin();
			// Uninstall is enabled only for a selected add-in whose description passes
			// IsUninstallable; the uninstall handler relies on this to have a selection.
			SettingsForm.SetControlEnabled(uninstallButton, addin != null && ScaleSettingsPanel.IsUninstallable(OptionsForm.GetAddinDescription(addin, 783, 891), 135, 186), 392, 466);
			addinDescriptionLabel.Text = (addin == null) ? "No add-in selected" : (addin.Description.Description ?? "");
		}

		void SetAddinEnabled(string id, bool enabled)
		{
			{
				Mono.Addins.Addin addin = ScaleSettingsPanel.FindAddin(ProgressForm.GetRegistry(setupService, 165, 192), id, 467, 473);
				if (addin != null)
					addin.Enabled = enabled;
			}
		}

		void OnInstalledItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the check state changes, so the wanted state comes from the
			// new value, and the add-in comes from the item at the event's index.
			bool enabled = BindableControl.GetNewCheckState(e, 78, 59) == CheckState.Checked;
			Mono.Addins.Addin addin = (Mono.Addins.Addin)OptionsForm2.GetItemTag(AboutForm.GetItems(installedListView, 450, 427)[WaitCursorScope.GetIndex(e, 997, 976)], 20, 102);
			// When the add-in cannot be disabled or the registry update throws, restoring NewValue
			// to CurrentValue cancels the click, so the checkbox keeps showing the real state.
			if (OptionsForm.GetAddinDescription(addin, 91, 47).CanDisable && RunGuarded(() => SetAddinEnabled(WaitCursorScope.GetAddinId(addin, 294, 327), enabled)))
				global::ApplicationContext.Current.ReloadAddins();
			else
				e.NewValue = e.CurrentValue;
		}

		void OnInstalledSelectionChanged(object sender, EventArgs e)
		{
			UpdateAddinControls();
		}

		void OnUninstallClick(object sender, EventArgs e)
		{
			Mono.Addins.Addin addin = GetSelectedAddin();
			// The short-circuit && means the uninstall runs only after the user answers Yes, and
			// the lists reload only if it completed without an exception.
			if (ViewPanel.ShowMessage(this, "Uninstall " + addin.Name + "?", "Uninstall", MessageBoxButtons.YesNo, MessageBoxIcon.Question, 381, 402) == DialogResult.Yes && this.RunWithProgress(delegate(IProgressStatus status)
			{
				setupService.Uninstall(status, WaitCursorScope.GetAddinId(addin, 72, 41));
			}))
			{
				global::ApplicationContext.Current.ReloadAddins();
				LoadInstalledAddins();
				UpdateEntryControls();
			}
		}

		void OnInstallFromFileClick(object sender, EventArgs e)
		{
			string path;
			// Nothing happens if the open-file dialog is dismissed; otherwise the single chosen
			// .mpack path is installed.
			if (MainForm2.ShowOpenFileDialog(this, "mpack", "Add-in packages (*.mpack)|*.mpack", out path))
			{
				System.Action<IProgressStatus> action = delegate(IProgressStatus status)
				{
					EntryDialog.InstallAddin(setupService, status, new string[] { path }, 500, 491);
				};
				if (this.RunWithProgress(action))
				{
					global::ApplicationContext.Current.ReloadAddins();
					LoadInstalledAddins();
					UpdateEntryControls();
				}
			}
		}

		Mono.Addins.Setup.AddinRepositoryEntry GetSelectedEntry()
		{
			return GetSelectedTag<Mono.Addins.Setup.AddinRepositoryEntry>(availableListView);
		}

		void LoadAvailableAddins()
		{
			FillList<Mono.Addins.Setup.AddinRepositoryEntry>(availableListView, ControlPanel.GetAvailableAddins(ControlHelpers.GetRepositoryRegistry(setupService, 875, 871), 1023, 998), GetEntryColumns, IsEntryChecked);
			UpdateEntryControls();
		}

		void UpdateEntryControls()
		{
			Mono.Addins.Setup.AddinRepositoryEntry entry = GetSelectedEntry();
			// Compares the entry's add-in id with every installed add-in id, hidden ones included;
			// an installed entry disables Install and switches its text away from "Install".
			bool isinstalled = false;
			if (entry != null)
				isinstalled = (installedAddins.Any(delegate(Mono.Addins.Addin addin)
				{
					return WaitCursorScope.GetAddinId(addin, 639, 542) == entry.Addin.Id;
				}));
			// Reloading needs at least one registered repository, so the button follows the row
			// count of the repository list.
			SettingsForm.SetControlEnabled(reloadButton, AboutForm.GetItems(repositoriesListView, 1000, 897).Count > 0, 435, 489);
			SettingsForm.SetControlEnabled(installButton, entry != null && !isinstalled, 307, 361);
			SetControlText(installButton, isinstalled ? ItemPickerForm.DecodeCachedStringJ(2075527942) : "Install", 687, 682);
			entryDescriptionLabel.Text = (entry == null) ? "No repository selected" : (entry.Addin.Description ?? "Unknown");
		}

		void OnAvailableSelectionChanged(object sender, EventArgs e)
		{
			UpdateEntryControls();
		}

		void RefreshRepositories()
		{
			// Available add-ins are refilled only when the repository update completes without an
			// exception.
			if (this.RunWithProgress(UpdateRepositories))
				LoadAvailableAddins();
		}

		void OnReloadClick(object sender, EventArgs e)
		{
			RefreshRepositories();
		}

		void OnInstallClick(object sender, EventArgs e)
		{
			Mono.Addins.Setup.AddinRepositoryEntry entry = GetSelectedEntry();
			// After a successful install the add-in is explicitly enabled by id before the
			// application reloads add-ins; the installed list is then refilled so
			// UpdateEntryControls sees the new add-in and disables Install.
			if (this.RunWithProgress((IProgressStatus status) => ControlHelpers.InstallAddins(setupService, status, new Mono.Addins.Setup.AddinRepositoryEntry[] { entry }, 533, 537)))
			{
				this.SetAddinEnabled(entry.Addin.Id, true);
				global::ApplicationContext.Current.ReloadAddins();
				LoadInstalledAddins();
				UpdateEntryControls();
			}
		}

		Mono.Addins.Setup.AddinRepository GetSelectedRepository()
		{
			return GetSelectedTag<Mono.Addins.Setup.AddinRepository>(repositoriesListView);
		}

		void LoadRepositories()
		{
			FillList<Mono.Addins.Setup.AddinRepository>(repositoriesListView, WaitCursorScope.GetRepositories(ControlHelpers.GetRepositoryRegistry(setupService, 386, 398), 567, 611), GetRepositoryColumns, IsRepositoryEnabled);
			UpdateRepositoryControls();
			UpdateEntryControls();
		}

		void UpdateRepositoryControls()
		{
			Mono.Addins.Setup.AddinRepository repository = GetSelectedRepository();
			SettingsForm.SetControlEnabled(this.removeRepositoryButton, repository != null, 793, 835);
		}

		void OnRepositoryItemCheck(object sender, ItemCheckEventArgs e)
		{
			bool enabled = BindableControl.GetNewCheckState(e, 715, 702) == CheckState.Checked;
			Mono.Addins.Setup.AddinRepository repository = (Mono.Addins.Setup.AddinRepository)OptionsForm2.GetItemTag(AboutForm.GetItems(repositoriesListView, 974, 935)[WaitCursorScope.GetIndex(e, 165, 144)], 895, 781);
			// Repositories are switched on or off by URL, and only a successful change refills the
			// available list, whose contents depend on the enabled repositories.
			if (RunGuarded(() => ControlHelpers.GetRepositoryRegistry(setupService, 533, 537).SetRepositoryEnabled(repository.Url, enabled)))
				LoadAvailableAddins();
		}

		void OnRepositorySelectionChanged(object sender, EventArgs e)
		{
			UpdateRepositoryControls();
		}

		void OnAddRepositoryClick(object sender, EventArgs e)
		{
			{
				object[] values;
				// The query has a single text field, so values[0] is the typed URL; an empty URL
				// returns without registering.
				if (OptionsForm2.ShowOptions(new BusyConfigGui(this), new OptionsQuery("Install Repository", new IField[] { new TextBoxField("Repository URL", null) }), out values))
				{
					string url = (string)values[0];
					if (ScaleSettingsPanel.IsEmpty(url, 473, 502))
						return;
					{
						// Both lists are refilled after registration, because a new repository
						// adds a row to the repository tab and can add entries to the available
						// tab.
						if (this.RunWithProgress((IProgressStatus status) => ControlHelpers.GetRepositoryRegistry(setupService, 639, 627).RegisterRepository(status, url, true)))
						{
							{
								this.LoadRepositories();
								this.LoadAvailableAddins();
							}
						}
					}
				}
			}
		}

		void OnRemoveRepositoryClick(object sender, EventArgs e)
		{
			Mono.Addins.Setup.AddinRepository repository = GetSelectedRepository();
			// The repository is removed by URL only after the user confirms the warning, and the
			// lists reload only if the removal succeeded.
			if (ViewPanel.ShowMessage(this, "You are about to remove the currently selected repository. This will cause any add-ins that provide support for any currently installed add-ins to stop working until a new repository is added that does provide support. Do you wish to continue?", "Important notice", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, 506, 471) == DialogResult.Yes && this.RunGuarded(() => ControlHelpers.GetRepositoryRegistry(setupService, 639, 627).RemoveRepository(repository.Url)))
			{
				this.LoadRepositories();
				this.LoadAvailableAddins();
			}
		}

		void OnTabSelectedIndexChanged(object sender, EventArgs e)
		{
			{
				// Index 1 is the Available tab, given the order the tabs were added. The automatic
				// refresh runs only until one refresh has succeeded in this process, and is
				// skipped when the settings flag is set.
				if (WaitCursorScope.GetSelectedIndex(tabControl, 259, 375) == 1 && repositoriesRefreshed == false && !WaitCursorScope.IsFlagSet(AppSettings.Instance, 138, 180))
				{
					// With no repositories registered, a default one is registered first and the
					// repository list reloaded; the refresh below runs either way.
					if (WaitCursorScope.GetRepositories(ControlHelpers.GetRepositoryRegistry(setupService, 988, 976), 230, 178).Length == 0)
					{
						if (this.RunGuarded(RegisterDefaultRepository))
						{
							this.LoadRepositories();
						}
					}
					this.RefreshRepositories();
				}
			}
		}

		static bool IsListedAddin(Mono.Addins.Addin addin)
		{
			return !BusyConfigGui.IsHiddenAddin(OptionsForm.GetAddinDescription(addin, 730, 686), 544, 563);
		}

		static string[] GetAddinColumns(Mono.Addins.Addin addin)
		{
			// A name that is empty after TrimText, or null, shows as "Unknown"; otherwise the
			// untrimmed name is shown. A null version also shows as "Unknown".
			return new string[] {
			ScaleSettingsPanel.GetLength(ControlPanel.TrimText(SettingsForm.GetAddinName(addin, 243, 208) ?? "", 572, 623), 32, 45) == 0 ? "Unknown" : SettingsForm.GetAddinName(addin, 987, 1016),
			addin.Version ?? "Unknown"};
		}

		static bool IsAddinActive(Mono.Addins.Addin addin)
		{
			return MainForm.IsAddinEnabled(addin, 685, 732);
		}

		static string[] GetEntryColumns(Mono.Addins.Setup.AddinRepositoryEntry entry)
		{
			return new string[] {
			ScaleSettingsPanel.GetLength(ControlPanel.TrimText(entry.Addin.Name ?? "", 22, 69), 209, 220) == 0 ? "Unknown" : entry.Addin.Name,
			entry.Addin.Version ?? "Unknown",
			entry.Addin.Category ?? "Unknown"};
		}

		/// <summary>
		/// Available entries are never shown as checked; this only satisfies FillList's signature.
		/// </summary>
		static bool IsEntryChecked(Mono.Addins.Setup.AddinRepositoryEntry entry)
		{
			return false;
		}

		/// <summary>
		/// Sets repositoriesRefreshed only after UpdateAllRepositories returns, so an exception
		/// leaves the flag false and a later tab visit retries.
		/// </summary>
		void UpdateRepositories(Mono.Addins.IProgressStatus status)
		{
			GraphView.UpdateAllRepositories(ControlHelpers.GetRepositoryRegistry(setupService, 656, 668), status, 19, 42);
			repositoriesRefreshed = true;
		}

		/// <summary>
		/// Same fallback as the add-in columns: a blank or null name or a null URL is shown as
		/// "Unknown".
		/// </summary>
		static string[] GetRepositoryColumns(Mono.Addins.Setup.AddinRepository repository)
		{
			return new string[] {
			ScaleSettingsPanel.GetLength(ControlPanel.TrimText(repository.Name ?? "", 570, 617), 557, 544) == 0 ? "Unknown" : repository.Name,
			repository.Url ?? "Unknown"};
		}

		static bool IsRepositoryEnabled(Mono.Addins.Setup.AddinRepository repository)
		{
			return repository.Enabled;
		}
		
		/// <summary>
		/// Called only from the tab handler when no repositories exist; it registers with no
		/// progress status and passes false as the last argument.
		/// </summary>
		void RegisterDefaultRepository()
		{
			ControlHelpers.GetRepositoryRegistry(setupService, 98, 110).RegisterRepository(null, "http://monodevelop.com/Download/AddinRepository", false);
		}

		internal static void AddNode(NodeGraph graph, ITestNode node, int key1, int key2)
		{
			graph.AddNode(node);
		}

		/// <summary>
		/// Returns the environment's Port property, typed here as a NodeGraph.
		/// </summary>
		internal static NodeGraph GetGraph(SerialTestEnvironment environment, int key1, int key2)
		{
			return environment.Port;
		}

		internal static string FormatDouble(ref double value, string format, int key1, int key2)
		{
			return value.ToString(format);
		}

		internal static void SetControlText(Control control, string text, int key1, int key2)
		{
			control.Text = text;
		}

		internal static SizeType GetStyleSizeType(TableLayoutStyle style, int key1, int key2)
		{
			return style.SizeType;
		}

		/// <summary>
		/// The two key arguments choose the property: when key1 XOR key2 is 85 (for example 80 and
		/// 5), value becomes the tick frequency; any other pair sets the slider position.
		/// </summary>
		internal static void ConfigureTrackBar(TrackBar trackBar, int value, int key1, int key2)
		{
			if ((key2 ^ key1) == 85)
				trackBar.TickFrequency = value;
			else
				trackBar.Value = value;
		}

		internal static void SetTimerEnabled(Timer timer, bool enabled, int key1, int key2)
		{
			timer.Enabled = enabled;
		}

		/// <summary>
		/// When key1 XOR key2 is 68 this reports IsDisposed instead of Visible.
		/// </summary>
		internal static bool IsControlVisible(Control control, int key1, int key2)
		{
			if ((key2 ^ key1) == 68)
				return control.IsDisposed;
			return control.Visible;
		}

		internal static void BindComboSelection(ComboBox comboBox, EventHandler handler, int key1, int key2)
		{
			comboBox.SelectedIndexChanged += handler;
		}

		internal static Keys GetKeyCode(KeyEventArgs args, int key1, int key2)
		{
			return args.KeyCode;
		}

		internal static void BindTextChanged(Control control, EventHandler handler, int key1, int key2)
		{
			control.TextChanged += handler;
		}

		internal static void SetCancelFlag(CancelEventArgs args, bool cancel, int key1, int key2)
		{
			args.Cancel = cancel;
		}

		/// <summary>
		/// Picks blue when key1 XOR key2 is 66, otherwise dark turquoise.
		/// </summary>
		internal static Pen GetStatePen(int key1, int key2)
		{
			if ((key2 ^ key1) == 66)
				return Pens.Blue;
			return Pens.DarkTurquoise;
		}

		internal static void SetLabelAlignment(Label label, ContentAlignment alignment, int key1, int key2)
		{
			label.TextAlign = alignment;
		}

		internal static void ApplyEndPoint(EndPointBinding sink, TestEndPoint endPoint, int key1, int key2)
		{
			sink.FirstUsed = endPoint;
		}

		internal static Size GetImageSize(Image image, int key1, int key2)
		{
			return image.Size;
		}

		internal static void SetSelectedTab(TabControl tabControl, int index, int key1, int key2)
		{
			tabControl.SelectedIndex = index;
		}

		internal static void BindTabChanged(TabControl tabControl, EventHandler handler, int key1, int key2)
		{
			tabControl.SelectedIndexChanged += handler;
		}

		internal static void CloseSerialPort(SerialPort port, int key1, int key2)
		{
			port.Close();
		}

		internal static void SetPortName(SerialPortInfo info, string portName, int key1, int key2)
		{
			info.PortName = portName;
		}

		internal static void DrawLineSegment(Graphics graphics, Pen pen, int x1, int y1, int x2, int y2, int key1, int key2)
		{
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		internal static void SetTabVisualStyle(TabPage tabPage, bool useVisualStyleBackColor, int key1, int key2)
		{
			tabPage.UseVisualStyleBackColor = useVisualStyleBackColor;
		}

		/// <summary>
		/// Bridges the Mono.Addins progress interface to the progress form's reporter for one
		/// RunWithProgress call; both fields are set by its object initializer there.
		/// </summary>
		private sealed class ProgressStatusAdapter : Mono.Addins.IProgressStatus
		{
			public ProgressForm.IProgressReporter statusTarget;
			public IWin32Window owner;

			public void SetMessage(string message)
			{
				statusTarget.SetMessage(message);
			}

			public void SetProgress(double progress)
			{
				// The reporter takes a float, so the double progress is narrowed.
				statusTarget.SetProgress((float)progress);
			}

			public void Log(string message)
			{
				// Log and ReportWarning both go to SettingsForm.LogMessage, so warnings are not
				// shown to the user.
				SettingsForm.LogMessage(message, 468, 486);
			}

			public void ReportWarning(string message)
			{
				SettingsForm.LogMessage(message, 948, 902);
			}

			public void ReportError(string message, Exception exception)
			{
				// BadImageFormatException errors skip the message box; every other error is shown,
				// using the exception's message when the given text is empty. Every exception is
				// still written to the console.
				if (!(exception is BadImageFormatException))
					MessageBox.Show(owner, ScaleSettingsPanel.IsEmpty(message, 525, 546) ? EntryDialog.GetErrorMessage(exception, 662, 689) : message, ItemPickerForm.DecodeCachedStringC(318208046));
				Console.WriteLine(exception);
			}

			public void Cancel()
			{
				IsCanceled = true;
			}

			public bool IsCanceled { get; private set; }

			public int LogLevel
			{
				// A constant log level of 1 is reported to the setup service.
				get { return 1; }
			}
		}
	}
}
