using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
	/// <summary>
	/// Provides a base class for nodes that hold a text value.
	/// </summary>
	public abstract class TextNodeBase : SizedNodeBase
	{

		#region Properties

		/// <summary>
		/// Gets or sets text for the value.
		/// </summary>
		
		public String Text { get; set; }

		/// <summary>
		/// Gets the text to show, falling back to the <see cref="Text"/> property.
		/// </summary>
		public String DisplayText
		{
			// ShownText is checked first, so a subclass that overrides it takes precedence over the
			// stored text; the result is never null.
			get { return ShownText ?? Text ?? String.Empty; }
		}

		/// <summary>
		/// Gets a text that replaces the stored text while it is not null.
		/// </summary>
		public virtual String ShownText
		{
			get { return null; }
		}

		#endregion

		#region Text Properties

		/// <summary>
		/// Gets the stored text, unless it is empty.
		/// </summary>
		public override IEnumerable<String> Description
		{
			get
			{
				// An empty or null text yields nothing, so callers see an empty sequence rather
				// than a blank entry.
				if (!String.IsNullOrEmpty(Text))
					yield return Text;
			}
		}

		#endregion

		#region Value Properties

		/// <summary>
		/// Converts the text value to a <see cref="double" />, or zero if the
		/// text is not a number.
		/// </summary>
		public virtual double ParsedValue
		{
			get
			{
				double r;
				// Parses the displayed text, not the stored one, so an overriding ShownText feeds this
				// value; unparsable text gives 0.
				return Double.TryParse(DisplayText, out r) ? r : 0;
			}
		}

		#endregion

		#region Inherited Methods

		/// <inheritdoc />
		public override void Deserialize(XElement input)
		{
			base.Deserialize(input);

			// A missing attribute casts to null, which matches what Serialize omits for empty
			// text.
			Text = (String) input.Attribute("Text");
		}

		/// <inheritdoc />
		public override void Serialize(XElement output)
		{
			base.Serialize(output);

			// Empty text is not written, so it loads back as null rather than an empty string.
			if (!String.IsNullOrEmpty(this.Text))
				output.SetAttributeValue("Text", this.Text);
		}

		/// <inheritdoc />
		public override void ShowOptions(IConfigGui config)
		{
			var values = config.ShowOptions(
				new OptionsQuery("Options for variable", new IField[] {
					new TextBoxField("Text", Text)
				}));

			// A null result means the dialog was cancelled and nothing is changed.
			if (values != null)
			{
				// Recorded through history with getter and setter so the edit can be undone.
				config.History.RecordSet<TextNodeBase, String>(this, (String) values[0], o => o.Text, (o, v) => o.Text = v);
			}
		}

		#endregion

	}
}
