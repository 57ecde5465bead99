using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AboutDialogs;
using Mellenia.Core;
using Mellenia.PluginApi;
using Mono.Addins;
using SetupService = Mono.Addins.Setup.SetupService;
using Xunit;
using static Mellenia.Tests.Reflect;

namespace Mellenia.Tests
{
	/// <summary>The add-in manager through AddinManagerForm's own handlers. Jobs that change add-ins run on a
	/// fresh registry over a copy of the add-in root, so the program folder and the loader's registry stay as they are.</summary>
	[Collection ("WinForms")]
	public class AddinTests
	{
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
		static readonly Lazy<string> Repo = new Lazy<string> (() => {
			var run = Process.Start (new ProcessStartInfo ("bash", $"\"{Path.Combine (Bin, "../stubs/make-addin-repo.sh")}\" \"{Temp ("repo")}\"") {
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, EnvironmentVariables = { ["MELLENIA_BIN"] = Bin } });
			string url = run.StandardOutput.ReadToEnd ().Trim ().Split ('\n').Last ();
			run.WaitForExit ();
			Assert.Equal (0, run.ExitCode);
			return url;
		});

		static readonly string Root = Path.Combine (Path.GetTempPath (), "addin-tests-" + Process.GetCurrentProcess ().Id);

		static AddinTests ()
		{
			EventHandler clean = (s, e) => { if (Directory.Exists (Root)) Directory.Delete (Root, true); };
			AppDomain.CurrentDomain.ProcessExit += clean;
			AppDomain.CurrentDomain.DomainUnload += clean;
		}

		static string Temp (string name)
		{
			string dir = Path.Combine (Root, name);
			Directory.CreateDirectory (dir);
			return dir;
		}

		/// <summary>A registry of its own whose program folder holds only the add-in root.</summary>
		static SetupService FreshSetup ()
		{
			string app = Temp ("app" + Guid.NewGuid ().ToString ("N"));
			File.Copy (Path.Combine (Bin, "Mellenia.PluginApi.dll"), Path.Combine (app, "Mellenia.PluginApi.dll"));
			var registry = new AddinRegistry (Path.Combine (app, "registry"), app);
			registry.Update (null);
			return new SetupService (registry);
		}

		static void Click (AddinManagerForm form, string handler)
		{
			try {
				typeof (AddinManagerForm).GetMethod (handler, Any).Invoke (form, new object[] { form, EventArgs.Empty });
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}

		static ListView.ListViewItemCollection Items (AddinManagerForm form, string list)
		{
			return Get<ListView> (form, list).Items;
		}

		static void Select (AddinManagerForm form, string list, Func<ListViewItem, bool> which)
		{
			var view = Get<ListView> (form, list);
			Assert.NotEqual (IntPtr.Zero, view.Handle); // a list on a tab not yet shown keeps no selection until it has a window
			view.SelectedIndices.Clear ();
			view.Items.Cast<ListViewItem> ().First (which).Selected = true;
		}
		static Timer AnswerBoxes (Func<DialogResult> answer, Action<string> text = null)
		{
			return HostTests.WhenShown ("MessageBoxForm", f => { text?.Invoke (Get<string> (f, "msgbox_text")); f.DialogResult = answer (); });
		}

		static bool Listed (AddinManagerForm form, string list, string name)
		{
			return Items (form, list).Cast<ListViewItem> ().Any (i => i.Text.StartsWith (name));
		}

		[Fact]
		public void InstalledAddinsAreListedWithTheirDetails ()
		{
			using (var form = new AddinManagerForm (ApplicationContext.Current.GetSetupService ())) {
				var rows = Items (form, "installedListView").Cast<ListViewItem> ().ToList ();
				foreach (string name in new[] { "Nodes,1.0", "PidController,1.0" })
					Assert.Contains (rows, r => r.Text == name && r.SubItems [1].Text == "1.0" && r.Checked);
				// Add-ins of the program folder are not the user's: they cannot be uninstalled.
				Select (form, "installedListView", r => r.Text == "Nodes,1.0");
				Assert.False (Get<Button> (form, "uninstallButton").Enabled);
				Assert.Equal ("", Get<Label> (form, "addinDescriptionLabel").Text);
			}
		}

		[Fact]
		public void DisablingAnAddinTakesItsNodeTypesAwayUntilItIsEnabled ()
		{
			Func<bool> pidTypes = () => AddinLoader.AddItemTypes.Any (t => t.Type.Assembly.GetName ().Name == "PidController");
			AddinLoader.LoadAddins ();
			Assert.True (pidTypes ());
			try {
				using (var form = new AddinManagerForm (ApplicationContext.Current.GetSetupService ())) {
					form.Show ();
					var pid = Items (form, "installedListView").Cast<ListViewItem> ().First (i => i.Text == "PidController,1.0");
					pid.Checked = false;
					Assert.False (AddinManager.Registry.IsAddinEnabled ("PidController,1.0"));
					Assert.False (pidTypes ());
					Assert.Contains (AddinLoader.AddItemTypes, t => t.Type.Assembly.GetName ().Name == "Nodes");
					pid.Checked = true;
					Assert.True (pidTypes ());
				}
			} finally {
				AddinManager.Registry.EnableAddin ("PidController,1.0");
				AddinLoader.LoadAddins ();
			}
		}

		[Fact]
		public void AnAddinInstalledFromAFileIsUninstalledOnlyWhenConfirmed ()
		{
			SetupService setup = FreshSetup ();
			string package = Directory.GetFiles (new Uri (Repo.Value).LocalPath, "PidController*.mpack").Single ();
			using (var form = new AddinManagerForm (setup)) {
				form.Show ();
				string filter = null;
				var answer = DialogResult.No;
				using (AnswerBoxes (() => answer))
				using (HostTests.WhenShown ("DialogForm", f => {
					var dialog = (FileDialog)f.GetType ().GetField ("owner", Any).GetValue (f);
					Func<string, object> field = name => typeof (FileDialog).GetField (name, Any).GetValue (dialog);
					filter = dialog.Filter;
					((ComboBox)field ("fileNameComboBox")).Text = package;
					((Button)field ("openSaveButton")).PerformClick ();
				})) {
					Click (form, "OnInstallFromFileClick");
					Assert.Contains ("*.mpack", filter);
					Assert.True (Listed (form, "installedListView", "PidController"));
					string dll = setup.Registry.GetAddin ("PidController,1.0").AddinFile;
					Assert.StartsWith (setup.Registry.DefaultAddinsFolder, dll);

					Select (form, "installedListView", r => r.Text.StartsWith ("PidController"));
					Assert.True (Get<Button> (form, "uninstallButton").Enabled);
					Click (form, "OnUninstallClick");
					Assert.True (Listed (form, "installedListView", "PidController"));
					answer = DialogResult.Yes;
					Click (form, "OnUninstallClick");
					Assert.False (Listed (form, "installedListView", "PidController"));
					Assert.Null (setup.Registry.GetAddin ("PidController,1.0"));
					Assert.False (File.Exists (dll));
				}
			}
		}

		[Fact]
		public void RepositoriesAreAddedSwitchedRefreshedAndRemovedAndOfferAddinsToInstall ()
		{
			SetupService setup = FreshSetup ();
			using (var form = new AddinManagerForm (setup)) {
				form.Show ();
				string url = Repo.Value, error = null;
				var answer = DialogResult.OK;
				using (AnswerBoxes (() => answer, t => error = t))
				using (HostTests.WhenShown ("OptionsForm2", f => {
					Get<Control[]> (f, "controls") [0].Text = url;
					Get<Button> (f, "btnOk").PerformClick ();
				})) {
					Click (form, "OnAddRepositoryClick");
					var repository = Items (form, "repositoriesListView").Cast<ListViewItem> ().Single ();
					Assert.StartsWith (url, repository.SubItems [1].Text);
					Assert.True (repository.Checked);
					Assert.True (Listed (form, "availableListView", "Nodes") && Listed (form, "availableListView", "PidController"));

					// A repository switched off offers nothing until switched on again.
					repository.Checked = false;
					Assert.Empty (Items (form, "availableListView"));
					repository.Checked = true;
					Click (form, "OnReloadClick");
					Assert.Equal (2, Items (form, "availableListView").Count);

					Select (form, "availableListView", r => r.Text == "PidController");
					Click (form, "OnInstallClick");
					Assert.True (Items (form, "installedListView").Cast<ListViewItem> ().Single (r => r.Text.StartsWith ("PidController")).Checked);
					Assert.True (setup.Registry.IsAddinEnabled ("PidController,1.0"));
					Assert.False (Get<Button> (form, "installButton").Enabled);

					// A repository that cannot be read is reported, in a box.
					url = "file:///nonexistent/addin-repo";
					Click (form, "OnAddRepositoryClick");
					Assert.Contains ("nonexistent", error);

					answer = DialogResult.No;
					Select (form, "repositoriesListView", r => r.SubItems [1].Text.StartsWith (Repo.Value));
					int count = Items (form, "repositoriesListView").Count;
					Click (form, "OnRemoveRepositoryClick");
					Assert.Equal (count, Items (form, "repositoriesListView").Count);
					answer = DialogResult.Yes;
					Click (form, "OnRemoveRepositoryClick");
					Assert.Equal (count - 1, Items (form, "repositoriesListView").Count);
					Assert.DoesNotContain (setup.Repositories.GetRepositories (), r => r.Url.StartsWith (Repo.Value));
				}
			}
		}

		[Fact]
		public void ProgressWindowShowsTheProgressAndPassesTheErrorOn ()
		{
			string message = null;
			int percent = -1;
			var error = Assert.Throws<InvalidOperationException> (() => ProgressForm.Display (null, (reporter, done) => {
				reporter.SetMessage ("step");
				reporter.SetProgress (0.5f);
				var shown = Application.OpenForms.OfType<ProgressForm> ().Single (f => f.Visible);
				message = Get<Label> (shown, "messageLabel").Text;
				percent = Get<ProgressBar> (shown, "progressBar").Value;
				throw new InvalidOperationException ("failed");
			}));
			Assert.Equal (("step", 50, "failed"), (message, percent, error.Message));
			Assert.Empty (Application.OpenForms.OfType<ProgressForm> ());
		}
	}
}
