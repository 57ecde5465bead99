using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Mono.Addins;
using Mono.Addins.Setup;

namespace Mellenia.Core
{
	/// <summary>
	/// The modal progress window that add-in operations run under, and the nested names the
	/// windows use for its status sink, the diagnostics state and a few proxies.
	/// </summary>
	public class ProgressForm : Form
	{
		private Label messageLabel;
		private ProgressBar progressBar;

		public ProgressForm()
		{
			messageLabel = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleLeft };
			progressBar = new ProgressBar { Dock = DockStyle.Top, Minimum = 0, Maximum = 100 };
			Controls.Add(progressBar);
			Controls.Add(messageLabel);
			ClientSize = new Size(360, 72);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Shows the window while work runs on the UI thread once the window is up; an exception
		/// from work reaches the caller after the window has closed.
		/// </summary>
		public static void Display(IWin32Window owner, Action<IProgressReporter, Action> work)
		{
			using (ProgressForm form = new ProgressForm())
			{
				ExceptionDispatchInfo error = null;
				form.Shown += delegate
				{
					form.Refresh();
					try
					{
						work(new Reporter { form = form }, form.Close);
					}
					catch (Exception e)
					{
						error = ExceptionDispatchInfo.Capture(e);
					}
					form.Close();
				};
				form.ShowDialog(owner);
				if (error != null)
				{
					error.Throw();
				}
			}
		}

		private sealed class Reporter : IProgressReporter
		{
			public ProgressForm form;

			public void SetMessage(string message)
			{
				form.messageLabel.Text = message;
				form.messageLabel.Refresh();
			}

			public void SetProgress(float progress)
			{
				form.progressBar.Value = Math.Max(0, Math.Min(100, (int)(progress * 100)));
				form.progressBar.Refresh();
			}
		}

		// The two integer arguments are ignored.
		internal static void SetMargin(Control control, Padding padding, int key1, int key2)
		{
			control.Margin = padding;
		}

		// The two integer arguments are ignored.
		internal static AddinRegistry GetRegistry(SetupService service, int key1, int key2)
		{
			return service.Registry;
		}

		public interface IProgressReporter
		{
			void SetMessage(string message);

			void SetProgress(float progress);
		}

		/// <summary>
		/// The states of the diagnostics the status panel shows. Unknown must stay 0: the panel's
		/// stored state starts there.
		/// </summary>
		public enum DiagnosticsState
		{
			Unknown,
			Hidden,
			Closed,
			Error,
			Notice
		}

		/// <summary>
		/// The diagnostics the status panel polls: its state, the status text shown in Unknown,
		/// the details shown in Error, the retry of the Error state's action button, and the
		/// switch the Notice state and the Tools menu turn on and off.
		/// </summary>
		public static class Diagnostics
		{
			public static DiagnosticsState State { get; set; }

			public static string Status { get; set; }

			public static string Details { get; set; }

			public static bool Enabled { get; private set; }

			public static string GetStatus()
			{
				return Status;
			}

			/// <summary>
			/// The retry: the state goes back to Unknown until the diagnostics report again.
			/// </summary>
			public static void Retry()
			{
				State = DiagnosticsState.Unknown;
			}

			/// <summary>
			/// Switched off, the diagnostics report nothing more and the panel hides.
			/// </summary>
			public static void SetEnabled(bool enabled)
			{
				Enabled = enabled;
				if (!enabled)
				{
					State = DiagnosticsState.Hidden;
				}
			}
		}

		internal sealed class UiDispatcher
		{
			// The two integer arguments are ignored.
			internal static string GetPageName(int index, int key1, int key2)
			{
				return Nodes.JoystickTable.GetName(index);
			}

			// The two integer arguments are ignored.
			internal static MouseButtons GetButton(MouseEventArgs e, int key1, int key2)
			{
				return e.Button;
			}

			// The two integer arguments are ignored.
			internal static Size GetGlyphSize(Graphics graphics, System.Windows.Forms.VisualStyles.CheckBoxState state, int key1, int key2)
			{
				return CheckBoxRenderer.GetGlyphSize(graphics, state);
			}

			// The two integer arguments are ignored.
			internal static void SetAppearance(CheckBox box, Appearance appearance, int key1, int key2)
			{
				box.Appearance = appearance;
			}

			// The two integer arguments are ignored.
			internal static void SetUseMnemonic(Label label, bool value, int key1, int key2)
			{
				label.UseMnemonic = value;
			}

			// The two integer arguments are ignored.
			internal static void SetMinimum(TrackBar trackBar, int value, int key1, int key2)
			{
				trackBar.Minimum = value;
			}
		}

		// The two integer arguments are ignored.
		internal static void FillCircle(Graphics graphics, Brush brush, float x, float y, float width, float height, int key1, int key2)
		{
			graphics.FillEllipse(brush, x, y, width, height);
		}

		// The two integer arguments are ignored.
		internal static System.Globalization.CultureInfo GetInvariantCulture(int key1, int key2)
		{
			return System.Globalization.CultureInfo.InvariantCulture;
		}

		// The two integer arguments are ignored.
		internal static void SetAutoUpgrade(FileDialog dialog, bool value, int key1, int key2)
		{
			dialog.AutoUpgradeEnabled = value;
		}

		internal sealed class StateChecker
		{
			// The two integer arguments are ignored.
			internal static Control.ControlCollection GetControls(Control control, int key1, int key2)
			{
				return control.Controls;
			}

			// The two integer arguments are ignored.
			internal static void SetFilter(FileDialog dialog, string filter, int key1, int key2)
			{
				dialog.Filter = filter;
			}
		}
	}
}
