using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AboutDialogs;
using Mellenia.Core;
using Mellenia.PluginApi;
using Nodes;
using Xunit;
using static Mellenia.Tests.Reflect;

namespace Mellenia.Tests
{
	/// <summary>The main window's jobs, run under Xvfb through MainForm2 and the real classes.</summary>
	[Collection ("WinForms")]
	public class HostTests
	{
		static void Click (object form, string handler)
		{
			Call (form, handler, form, EventArgs.Empty);
		}

		/// <summary>Runs act on each newly opened form of the given type name while a modal loop runs.</summary>
		internal static Timer WhenShown (string typeName, Action<Form> act)
		{
			var timer = new Timer { Interval = 100 };
			var seen = new System.Collections.Generic.Dictionary<Form, int> ();
			timer.Tick += (s, e) => {
				foreach (Form f in Application.OpenForms.Cast<Form> ().ToArray ())
					if (f.GetType ().Name == typeName && f.Visible) {
						seen.TryGetValue (f, out int n);
						seen [f] = ++n;
						if (n == 3) // once it has settled
							act (f);
					}
			};
			timer.Start ();
			return timer;
		}

		static MainForm2 Open ()
		{
			var form = new MainForm2 ();
			form.Show ();
			return form;
		}

		[Fact]
		public void MainWindowOpensWithItsPartsAndExitUnbindsEachPage ()
		{
			var form = Open ();
			Assert.Equal (4, form.MainMenuStrip.Items.Count);
			Assert.Equal (5, Get<FlowLayoutPanel> (form, "toolbarPanel").Controls.Count);
			Assert.NotNull (Get<ProgressPanel> (form, "statusPanel"));
			var tabs = Get<TabControl> (form, "tabControl");
			Assert.Equal (new[] { typeof (MainForm), typeof (ComboSelection), typeof (OptionsForm) },
				tabs.TabPages.Cast<TabPage> ().Select (p => p.Controls [0].GetType ()));
			Assert.All (tabs.TabPages.Cast<TabPage> (), p => Assert.Same (form, ((BindableControl)p.Controls [0]).Profile));
			Assert.NotNull (form.TestEnvironment);
			Assert.Null (form.AppInfo.Path);

			var spies = new[] { new SpyPage (), new SpyPage () };
			form.GetType ().GetField ("bindableControls", Any).SetValue (form, spies);
			Click (form, "exitMenuItem_Click");
			Assert.True (form.IsDisposed);
			Assert.All (spies, p => Assert.Equal (1, p.Unbound));
			Application.DoEvents ();
		}

		class SpyPage : BindableControl
		{
			public int Unbound;

			internal override void OnUnbind ()
			{
				Unbound++;
			}
		}

		[Fact]
		public void UndoAndRedoAreEnabledOnlyWhileTheHistoryCanUndoOrRedo ()
		{
			using (var form = Open ()) {
				var undoItem = Get<ToolStripMenuItem> (form, "undoMenuItem");
				var redoButton = Get<Button> (form, "redoButton");
				HistoryManager.Instance.Reset ();
				Assert.False (undoItem.Enabled || Get<Button> (form, "undoButton").Enabled || redoButton.Enabled);
				Click (form, "undoButton_Click"); // nothing to undo: nothing happens
				int x = 0;
				HistoryManager.Instance.RecordAction (() => x = 1, () => x = 0);
				Assert.True (undoItem.Enabled && Get<Button> (form, "undoButton").Enabled);
				Assert.False (redoButton.Enabled);
				undoItem.PerformClick ();
				Assert.Equal (0, x);
				Assert.True (redoButton.Enabled && Get<ToolStripMenuItem> (form, "redoMenuItem").Enabled);
				Assert.False (undoItem.Enabled);
				Click (form, "redoButton_Click");
				Assert.Equal (1, x);
				Assert.False (redoButton.Enabled);
			}
		}

		[Fact]
		public void SavedFileJoinsTheRecentFilesAndItsEntryOpensIt ()
		{
			string path = Path.Combine (Path.GetTempPath (), "host-recent-" + Guid.NewGuid ().ToString ("N") + ".xml");
			using (var form = Open ()) {
				Call (form, "SaveAs", path);
				Assert.True (File.Exists (path));
				Assert.Equal (path, form.AppInfo.Path);
				Assert.Equal (path, AppSettings.Instance.RecentFiles [0]);

				Click (form, "newMenuItem_Click");
				Assert.Null (form.AppInfo.Path);
				var file = Get<ToolStripMenuItem> (form, "fileMenuItem");
				file.ShowDropDown ();
				var items = file.DropDownItems;
				int start = items.IndexOf (Get<ToolStripMenuItem> (form, "saveAsMenuItem")) + 1;
				Assert.IsType<ToolStripSeparator> (items [start]);
				Assert.Equal (AppSettings.Instance.RecentFiles.Count, items.Count - start - 3); // separator, entries, separator, Exit
				file.HideDropDown ();
				items [start + 1].PerformClick ();
				Assert.Equal (path, form.AppInfo.Path);

				// A file that cannot be read is reported and the document stays.
				File.WriteAllText (path, "not a settings file");
				Timer box = WhenShown ("MessageBoxForm", f => f.Close ());
				Click (form, "newMenuItem_Click");
				Call (form, "LoadFile", path);
				box.Stop ();
				Assert.Null (form.AppInfo.Path);
			}
			AppSettings.Instance.RecentFiles.Remove (path);
			File.Delete (path);
		}

		[Fact]
		public void DiagnosticsItemSetsTheFlagAndTheStatusPanelShowsEachState ()
		{
			bool flag = AppSettings.Instance.Enabled;
			try {
				using (var form = Open ()) {
					var item = Get<ToolStripMenuItem> (form, "diagnosticsMenuItem");
					Assert.Equal (!flag, item.Checked);
					ProgressForm.Diagnostics.State = ProgressForm.DiagnosticsState.Notice;
					item.Checked = false; // as CheckOnClick leaves it when the handler runs
					Click (form, "diagnosticsMenuItem_Click");
					Assert.True (AppSettings.Instance.Enabled);
					Assert.Equal (ProgressForm.DiagnosticsState.Hidden, ProgressForm.Diagnostics.State);
					item.Checked = true;
					Click (form, "diagnosticsMenuItem_Click");
					Assert.False (AppSettings.Instance.Enabled);
				}

				var panel = new ProgressPanel ();
				Action tick = () => Call (panel, "OnTimerTick", panel, EventArgs.Empty);
				Action ticks = () => { for (int i = 0; i < 10; i++) tick (); };
				ProgressForm.Diagnostics.Details = "details";
				ProgressForm.Diagnostics.State = ProgressForm.DiagnosticsState.Error;
				ticks ();
				Assert.Equal (120, panel.Height);
				Assert.True (Get<Button> (panel, "actionButton").Enabled && Get<Button> (panel, "closeButton").Enabled);
				Assert.Equal ("details", Get<TextBox> (panel, "detailsTextBox").Text);
				Click (panel, "OnActionButtonClick");
				Assert.Equal (ProgressForm.DiagnosticsState.Unknown, ProgressForm.Diagnostics.State); // the retry
				Assert.False (Get<Button> (panel, "actionButton").Enabled);
				ticks ();
				Assert.Equal (33, panel.Height);
				Click (panel, "OnCloseButtonClick");
				ticks ();
				Assert.Equal (0, panel.Height);

				ProgressForm.Diagnostics.State = ProgressForm.DiagnosticsState.Notice;
				ticks ();
				Assert.True (ProgressForm.Diagnostics.Enabled);
				Assert.Equal (33, panel.Height);
				AppSettings.Instance.Enabled = true; // the flag stops the polling
				ProgressForm.Diagnostics.State = ProgressForm.DiagnosticsState.Hidden;
				ticks ();
				Assert.Equal (33, panel.Height);
			} finally {
				AppSettings.Instance.Enabled = flag;
				ProgressForm.Diagnostics.State = ProgressForm.DiagnosticsState.Unknown;
			}
		}

		[Fact]
		public void HelpItemsShowTheVersionAndReportAFailedBrowser ()
		{
			using (var about = new AboutForm ())
				Assert.EndsWith (" 1.0", Get<Label> (about, "versionLabel").Text);
			// The address goes to the browser launcher (stubs/xdg-open on PATH); without one, the error box.
			string log = Path.GetTempFileName (), path = System.Environment.GetEnvironmentVariable ("PATH");
			System.Environment.SetEnvironmentVariable ("MELLENIA_BROWSER_LOG", log);
			int boxes = 0;
			Timer box = WhenShown ("MessageBoxForm", f => { boxes++; f.Close (); });
			try {
				using (var form = Open ()) {
					Click (form, "homepageMenuItem_Click");
					for (int i = 0; i < 50 && new FileInfo (log).Length == 0; i++)
						System.Threading.Thread.Sleep (100);
					Assert.StartsWith ("https://", File.ReadAllText (log));
					Assert.Equal (0, boxes);
					System.Environment.SetEnvironmentVariable ("PATH", "/nonexistent");
					Click (form, "homepageMenuItem_Click");
					Click (form, "collectMemoryMenuItem_Click");
					Click (form, "debugMenuItem_Click");
				}
			} finally {
				System.Environment.SetEnvironmentVariable ("PATH", path);
			}
			box.Stop ();
			Assert.Equal (1, boxes);
		}

		[Fact]
		public void AddinManagerOpensAndTheAddinsReloadWhenItCloses ()
		{
			AddinLoader.LoadAddins ();
			var before = AddinLoader.AddItemTypes;
			Assert.Contains (before, t => t.Type == typeof (MouseInputNode));
			Timer shown = WhenShown ("AddinManagerForm", f => f.Close ());
			using (var form = Open ())
				form.addinManagerMenuItem.PerformClick ();
			shown.Stop ();
			Assert.NotSame (before, AddinLoader.AddItemTypes);
			Assert.Contains (AddinLoader.AddItemTypes, t => t.Type == typeof (MouseInputNode));
		}

		static void AnswerFileDialog (Form f, string path)
		{
			var dialog = (FileDialog)f.GetType ().GetField ("owner", Any).GetValue (f);
			Func<string, object> field = name => typeof (FileDialog).GetField (name, Any).GetValue (dialog);
			if (path == null) {
				((Button)field ("cancelButton")).PerformClick ();
				return;
			}
			((ComboBox)field ("fileNameComboBox")).Text = path;
			((Button)field ("openSaveButton")).PerformClick ();
		}

		[Fact]
		public void FileDialogsAndTheNumericPromptGiveTheChoiceOrCancel ()
		{
			string path = Path.Combine (Path.GetTempPath (), "host-dialog.txt");
			File.WriteAllText (path, "");
			using (var form = Open ()) {
				string chosen;
				string answer = path;
				Timer t = WhenShown ("DialogForm", f => AnswerFileDialog (f, answer));
				Assert.True (MainForm2.ShowOpenFileDialog (form, "txt", "Text|*.txt", out chosen));
				Assert.Equal (path, chosen);
				answer = Path.Combine (Path.GetTempPath (), "host-dialog-new.txt");
				Assert.True (form.SaveFileWithDialog ("txt", "Text|*.txt", out chosen));
				Assert.Equal (answer, chosen);
				answer = null;
				Assert.False (MainForm2.ShowSaveFileDialog (form, "txt", "Text|*.txt", out chosen));
				Assert.Null (chosen);
				t.Stop ();

				double value;
				int step = 0, boxes = 0, settled = 0;
				Timer p = new Timer { Interval = 100 };
				p.Tick += (s, e) => {
					var box = Application.OpenForms.Cast<Form> ().FirstOrDefault (f => f.GetType ().Name == "MessageBoxForm" && f.Visible);
					if (box != null) { boxes++; box.Close (); settled = 0; return; }
					var options = Application.OpenForms.OfType<OptionsForm2> ().FirstOrDefault (f => f.Visible);
					if (options == null || ++settled < 3)
						return;
					settled = 0;
					var input = Get<Control[]> (options, "controls") [0];
					input.Text = new[] { "abc", "2", "0.5", "" } [step];
					// Clicked after the tick returns, so the timer runs on while a refusal box is up.
					var button = Get<Button> (options, step == 3 ? "btnCancel" : "btnOk");
					options.BeginInvoke ((Action)button.PerformClick);
					step++;
				};
				p.Start ();
				Assert.True (MainForm2.TryGetNumericOption (form, out value));
				Assert.Equal (0.5, value);
				Assert.Equal (2, boxes);
				Assert.False (MainForm2.TryGetNumericOption (form, out value));
				Assert.Equal (0, value);
				p.Stop ();
			}
			File.Delete (path);
		}
	}
}
