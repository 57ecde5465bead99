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
			((TextNodeBase)this).OffsetX = "Hello World!";
		}

		#endregion

		#region Caption Properties

		/// <inheritdoc />
		public override IEnumerable<String> Captions
		{
			get
			{
				// Casts to the base type because the Double? OffsetX here hides the string one.
				yield return ((TextNodeBase)this).OffsetX;
			}
		}

		#endregion

	}
}
