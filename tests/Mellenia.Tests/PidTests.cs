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
			X.m.Yt ();
			Assert.Equal (typeof (PidNode), TestNodeLoader.GetTypeFromName ("PIDSample"));
			Assert.Equal ("PIDSample", typeof (PidNode).GetNodeName ());
			var item = X.m.AddItemTypes.Single (i => i.Type == typeof (PidNode));
			Assert.Equal (new[] { "Control", "PID" }, item.Attribute.GetDescriptionParts ());
			foreach (var name in new[] { "pidx_Command", "pidx_Measurement", "pidx_Setpoint" })
				Assert.NotNull (X.m.GetEndPoint (name));
		}
	}
}
