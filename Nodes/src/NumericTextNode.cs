using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mellenia.PluginApi;

namespace Nodes
{
	/// <summary>
	/// Stores a floating point value.
	/// </summary>
	public abstract class NumericTextNode : TextNodeBase
	{

		#region Properties

		/// <summary>
		/// Gets or sets the value received on the text end point.
		/// </summary>
		protected Double? ReceivedValue { get; set; }

		#endregion

		#region Public Methods

		/// <inheritdoc />
		public override void Reset()
		{
			base.Reset();

			// Clears the received number so ShownText returns null and the base text shows until a new
			// value arrives.
			ReceivedValue = null;
		}

		/// <inheritdoc />
		public override void ProvideValue(TestEndPoint ep, Double d)
		{
			base.ProvideValue(ep, d);

			// Only the Text end point updates the number; other end points are left to the base.
			if (ep == TestEndPoints.Text)
				ReceivedValue = d;
		}

		#endregion

		#region End Point Properties

		/// <inheritdoc />
		public override IEnumerable<TestEndPoint> AvailableInput
		{
			get
			{
				yield return TestEndPoints.Text;
			}
		}

		#endregion

		#region Text Properties

		/// <inheritdoc />
		public override String ShownText
		{
			// Hides the base text while a value is present, e.g. 2.5 shows as "2.500".
			get	{ return ReceivedValue == null ? null : ReceivedValue.Value.ToString("0.000"); }
		}

		#endregion

	}
}
