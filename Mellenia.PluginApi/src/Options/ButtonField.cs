using System;

namespace Mellenia.PluginApi.Options
{
	/// <summary>
	/// Button field.
	/// </summary>
	public class ButtonField : Field<object>, IButtonField
	{
		string buttonText;
		ButtonClickCallback buttonClickCallback;

		/// <summary>
		/// Raises when the button is clicked.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="gui">Gui.</param>
		public virtual object ButtonClick (object value, IConfigGui gui)
		{
			// With no callback set, the click leaves the field value unchanged and hands back the
			// same value it was given.
			if (ButtonClickCallback == null)
				return value;
			// The callback's return value becomes the field's new value, so a callback must return
			// the original value when it has nothing to change.
			return ButtonClickCallback (value, gui);
		}

		/// <summary>
		/// The text to display on the button.
		/// </summary>
		public string ButtonText
		{
			get
			{
				return buttonText;
			}
			set
			{
				buttonText = value;
			}
		}

		/// <summary>
		/// The callback to use when the button is clicked. Can be null.
		/// </summary>
		public ButtonClickCallback ButtonClickCallback
		{
			get
			{
				return buttonClickCallback;
			}
			set
			{
				buttonClickCallback = value;
			}
		}
	}
}
