using System;
using System.Linq;
using System.Xml.Linq;
using Mellenia.PluginApi;
using PidController;
using Xunit;

namespace Mellenia.Tests
{
	public class PidTests
	{
		[Fact]
		public void LoaderListsPidNodeTypeAndEndPoints ()
		{
			AddinLoader.LoadAddins ();
			Assert.Equal (typeof (PidNode), TestNodeLoader.GetTypeFromName ("PIDSample"));
			Assert.Equal ("PIDSample", typeof (PidNode).GetNodeName ());
			var item = AddinLoader.AddItemTypes.Single (i => i.Type == typeof (PidNode));
			Assert.Equal (new[] { "Control", "PID" }, item.Attribute.GetDescriptionParts ());
			foreach (var name in new[] { "pidx_Command", "pidx_Measurement", "pidx_Setpoint" })
				Assert.NotNull (AddinLoader.GetEndPoint (name));
		}

		[Fact]
		public void ComputesClampsResetsAndRoundTrips ()
		{
			var node = new PidNode { Environment = new FakeEnvironment { DeltaT = 0.1 }, Ki = 0.5, Kd = 0.2 };
			node.ProvideValue (PidEndPoints.Setpoint, 5);
			node.ProvideValue (PidEndPoints.Measurement, 3);
			node.Compute ();
			Assert.Equal (2.1, node.QueryValue (PidEndPoints.Command), 9);
			node.ProvideValue (PidEndPoints.Measurement, 4);
			node.Compute ();
			Assert.Equal (-0.85, node.QueryValue (PidEndPoints.Command), 9);

			node.Reset ();
			node.Ki = 100;
			node.IntegralMaximum = 3;
			node.ProvideValue (PidEndPoints.Setpoint, 5);
			node.ProvideValue (PidEndPoints.Measurement, 4);
			node.Compute ();
			Assert.Equal (1 + 3, node.QueryValue (PidEndPoints.Command), 9);

			var element = new XElement ("n");
			node.Serialize (element);
			var copy = new PidNode ();
			copy.Deserialize (element);
			Assert.Equal (new[] { 1, 100, 0.2, -10, 3 }, new[] { copy.Kp, copy.Ki, copy.Kd, copy.IntegralMinimum, copy.IntegralMaximum });
			Assert.ThrowsAny<Exception> (() => copy.Deserialize (new XElement ("n")));
		}

		[Fact]
		public void OptionsDialogAppliesThroughHistory ()
		{
			var node = new PidNode ();
			var gui = new FakeGui { Answers = new object[] { "2", "0.5", "0.1", "-5", "5" } };
			node.ShowOptions (gui);
			Assert.Equal (new[] { 2, 0.5, 0.1, -5, 5 }, new[] { node.Kp, node.Ki, node.Kd, node.IntegralMinimum, node.IntegralMaximum });
			Assert.Equal ("Kp 2, Ki 0.5, Kd 0.1", node.Description.ElementAt (1));
			gui.history.UndoAll ();
			Assert.Equal (new[] { 1, 0, 0, -10, 10.0 }, new[] { node.Kp, node.Ki, node.Kd, node.IntegralMinimum, node.IntegralMaximum });
			gui.Answers = new object[] { "x", "0", "0", "0", "0" };
			Assert.Throws<ArgumentException> (() => node.ShowOptions (gui));
			gui.Answers = null;
			node.ShowOptions (gui);
			Assert.Equal (1, node.Kp);
		}
	}
}
