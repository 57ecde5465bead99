/*
 * Defines a label node that starts with default text, takes a numeric input through its
 * NumericTextNode base, and lists its stored text as its description.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	/// <summary>
	/// Displays a simple label.
	/// </summary>
	[TestAddMenuItem("GUI\0Label")]
	[TestNode("GuiLabel")]
	public class GuiLabelNode : NumericTextNode
	{

		#region Public Methods

		/// <inheritdoc />
		public GuiLabelNode()
		{
			Text = "Hello World!";
		}

		#endregion

		#region Caption Properties

		/// <inheritdoc />
		public override IEnumerable<String> Description
		{
			get
			{
				// Unlike the base Description, this yields Text even when it is null or empty, so
				// exactly one entry is returned.
				yield return Text;
			}
		}

		#endregion

		internal static System.Globalization.CultureInfo GetInvariantCulture(int key1, int key2)
		{
			return System.Globalization.CultureInfo.InvariantCulture;
		}

		internal static System.Xml.Linq.XAttribute GetAttribute(System.Xml.Linq.XElement element, System.Xml.Linq.XName name, int key1, int key2)
		{
			return element.Attribute(name);
		}

	}
}
