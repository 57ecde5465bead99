using System;

namespace Mellenia.PluginApi.Options
{
    /// <summary>
    /// Passed to <see cref="TextBoxField.Validating"/>, which enables you to peform your 
    /// own validation.
    /// </summary>
    public class ValidatingEventArgs : EventArgs
    {
        private string _errorMessage;
        private object _value;

        /// <summary>
        /// Instantiate.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        public ValidatingEventArgs(object value)
        {
            // Starts out with the raw value, so Validated() with no argument accepts it unchanged.
            Value = value;
        }

        /// <summary>
        /// The value was valid. This simply sets the <see cref="Value"/> property
        /// to the value that it already has.
        /// </summary>
        public void Validated()
        {
            Validated(Value);
        }

        /// <summary>
        /// The value was valid.
        /// </summary>
        /// <param name="newValue">The new <see cref="Value"/>.</param>
        public void Validated(object newValue)
        {
            // Once a failure is recorded, it takes precedence. Later calls to Validated cannot
            // overwrite Value.
            if (ErrorMessage != null)
                return;
            Value = newValue;
        }

        /// <summary>
        /// Cancels this instance. Use this when the value is not valid.
        /// </summary>
        /// <param name="errorMessage">The message to show. Shows a default
        /// message if <see langword="null"/>.</param>
        public void ValidationFailed(string errorMessage)
        {
            // Only the first failure message is kept.
            if (ErrorMessage != null)
                return;
            // A null message is replaced with a default, so ErrorMessage becomes non-null. This
            // non-null value is how the failed state is recorded.
            ErrorMessage = errorMessage ?? SerialPorts.PacketSerialHelper.m(505479873);
        }

        /// <summary>
        /// Gets the error message that is to be displayed.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { _errorMessage = value; }
        }

        /// <summary>
        /// Gets the validated value of the option.
        /// </summary>
        public object Value
        {
            get { return _value; }
            private set { _value = value; }
        }
    }
}
