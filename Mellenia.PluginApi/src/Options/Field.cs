namespace Mellenia.PluginApi.Options
{
    /// <summary>
    /// Base type for all fields.
    /// </summary>
    public class Field<T> : IField
    {
        /// <summary>
        /// Validation that enforces a minimum level of correctness.
        /// </summary>
        /// <param name="value">The value to validate. If the value checks
        /// out, then set it to the validated value. This validated value
        /// should be the correct type as chosen by the implementation
        /// of the Field type.</param>
        /// <param name="errorMessage">The error message to show if the
        /// value is not valid.</param>
        /// <returns><see langword="true"/> if the input value
        /// is valid and converted.</returns>
        public virtual bool Validate(ref object value, out string errorMessage)
        {
            // The base accepts any value and leaves it unchanged. Subclasses override this to
            // reject a value or convert it.
            errorMessage = null;
            return true;
        }

        private string _message;
        /// <summary>
        /// Gets or sets the message that appears over the field.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private T _value;
        /// <summary>
        /// Gets or sets the value of the field. Corresponds to
        /// <see cref="IField.Value"/>.
        /// </summary>
        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// The non-generic view for code that handles fields of mixed types. It is read-only, so
        /// setting a value needs the typed property.
        /// </summary>
        object IField.Value
        {
            // For a value type T, such as bool, the value is boxed on each read.
            get { return Value; }
        }
    }
}
