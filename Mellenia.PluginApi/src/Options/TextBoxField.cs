/*
 * A string field whose validation runs through subscribers to its Validating event. Validate wraps
 * the raw value in a ValidatingEventArgs and hands it to the handlers. A non-null ErrorMessage
 * rejects the value; otherwise the args' value, which handlers may replace, goes back through the
 * ref parameter. MakeNumeric adds one such handler.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mellenia.PluginApi.Options;
namespace Mellenia.PluginApi.Options
{
	public class TextBoxField : Field<string>, ITextBoxField, IField
	{
		private EventHandler<ValidatingEventArgs> validating;

		private bool rightAlign;

		public event EventHandler<ValidatingEventArgs> Validating
		{
			// Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
			// calls cannot lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				validating = (EventHandler<ValidatingEventArgs>)Delegate.Combine(validating, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				validating = (EventHandler<ValidatingEventArgs>)Delegate.Remove(validating, value);
			}
		}

		public TextBoxField()
		{
		}

		public TextBoxField(string message, object value)
		{
			base.Message = message;
			Value = Convert.ToString(value ?? string.Empty);
		}

		public bool RightAlign
		{
			get
			{
				return rightAlign;
			}
			set
			{
				rightAlign = value;
			}
		}

		public TextBoxField MakeNumeric()
		{
			return MakeNumeric(null, null, null);
		}

		/// <summary>
		/// Adds a parsing handler that checks the optional bounds and right-aligns the field. For
		/// example, with bounds 0 and 10, "12" fails with limitMessage and "5" passes.
		/// </summary>
		public TextBoxField MakeNumeric(double? minimum, double? maximum, string limitMessage)
		{
			Validating += delegate(object sender, ValidatingEventArgs e)
			{
				string value = Convert.ToString(e.Value);
				// NaN parses but fails every comparison, so without this check it would slip past
				// both bounds.
				if (double.TryParse(value, out var result) && !double.IsNaN(result))
				{
					if (minimum.HasValue && result < minimum.Value)
					{
						e.ValidationFailed(limitMessage ?? string.Empty);
					}
					else if (maximum.HasValue && result > maximum.Value)
					{
						e.ValidationFailed(limitMessage ?? string.Empty);
					}
					else
					{
						e.Validated(result);
					}
				}
				else
				{
					e.ValidationFailed(string.Empty);
				}
			};
			RightAlign = true;
			return this;
		}

		public override bool Validate(ref object value, out string errorMessage)
		{
			// The delegate is copied to a local, so a concurrent unsubscribe cannot null it
			// between the check and the call.
			EventHandler<ValidatingEventArgs> eventHandler = validating;
			if (eventHandler != null)
			{
				ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
				eventHandler(this, validatingEventArgs);
				// Any non-null message, even an empty one, rejects the value and leaves the
				// caller's value untouched.
				if (validatingEventArgs.ErrorMessage != null)
				{
					errorMessage = validatingEventArgs.ErrorMessage;
					return false;
				}
				value = validatingEventArgs.Value;
			}
			errorMessage = null;
			return true;
		}
	}
}
