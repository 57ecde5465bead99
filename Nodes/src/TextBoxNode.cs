using System.Collections.Generic;
using Mellenia.PluginApi;

namespace Nodes
{
	[TestNode ("GuiTextBox")]
	[TestAddMenuItem ("GUI\0Text Box")]
	public class TextBoxNode : TextNodeBase
	{
		string text;
		
		public TextBoxNode()
		{
			Text = IntegratorNode2.DecodeSixthTable (1796000972);
		}
		
		public override void Reset ()
		{
			base.Reset ();
			// Clearing the text on reset means ShownText returns null until SetText is called again.
			text = null;
		}
		
		///<summary>
		///Sets the text shown in the text box.
		///</summary>
		///<param name="txt">
		///The text the plugin writer wants on the text box.
		///</param>
		public void SetText (string txt)
		{
			this.text = txt;
		}

		public override IEnumerable<TestEndPoint> AvailableOutput {
			get {
				yield return TestEndPoints.Value;
			}
		}

		public override double QueryValue (TestEndPoint endPoint)
		{
			if (endPoint == TestEndPoints.Value)
				return ParsedValue;
			return base.QueryValue (endPoint);
		}

		public override string ShownText
		{
			// ShownText returns the stored text itself, so it is null when no text has been set.
			get { return text; }
		}
	}
}
