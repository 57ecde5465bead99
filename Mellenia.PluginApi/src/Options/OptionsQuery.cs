using System.Collections.Generic;

namespace Mellenia.PluginApi.Options
{
    /// <summary>
    /// Use this with <see cref="IGuiQuery.ShowOptions"/> to prompt the user for
    /// information.
    /// </summary>
    public class OptionsQuery
    {
        private string _title;
        private ICollection<IField> _fields;

        /// <summary>
        /// Default constructor. <see cref="Fields"/> gets instantiated to a
        /// new list.
        /// </summary>
        public OptionsQuery()
        {
            // The list always exists, so callers can add to Fields without a null check.
            Fields = new List<IField>();
        }

        /// <summary>
        /// Instantiate, and use the specified title and fields. The
        /// <paramref name="fields"/> are added to a new <see cref="Fields"/> list.
        /// </summary>
        /// <param name="title">The dialog title.</param>
        /// <param name="fields">The fields to add to this options querying instance.</param>
        public OptionsQuery(string title, params IField[] fields)
            : this()
        {
            // Rejects a null params array, which happens when a caller passes null explicitly. No
            // fields, by contrast, gives an empty array.
            PluginHelper.CheckForNull(fields);
            Title = title;
            // Fields are kept in the order given, which is the order shown in the dialog.
            foreach (IField field in fields)
                Fields.Add(field);
        }

        /// <summary>
        /// Convenience method which creates a single text box field. The text
        /// box field has <see cref="Field{T}.Message"/>, 
        /// <see cref="TextBoxField.Text"/>, <see cref="TextBoxField.LimitMessage"/>,
        /// <see cref="TextBoxField.Minimum"/>, and <see cref="TextBoxField.Maximum"/>
        /// set according to the provided parameters. The resulting object
        /// has its <see cref="Title"/> set to <paramref name="title"/> and a
        /// single-item collection in <see cref="Fields"/>.
        /// </summary>
        /// <param name="title">The <see cref="Title"/> of the result.</param>
        /// <param name="message">The <see cref="Field{T}.Message"/> of the text box field.</param>
        /// <param name="value">The <see cref="TextBoxField.Text"/> property value of the text
        /// box field.</param>
        /// <param name="minimum">The <see cref="TextBoxField.Minimum"/> value of the text box
        /// field.</param>
        /// <param name="maximum">The <see cref="TextBoxField.Maximum"/> value of the text box
        /// field.</param>
        /// <param name="limitMessage">The <see cref="TextBoxField.LimitMessage"/> value
        /// of the text box field.</param>
        /// <returns>The created instance.</returns>
        public static OptionsQuery CreateNumeric(string title, string message, string value, double? minimum, double? maximum, string limitMessage)
        {
            // MakeNumeric is applied to the field before it is added, so the single field already
            // carries its limits and limit message.
            return new OptionsQuery(title, new TextBoxField()
            {
                Message = message,
                Value = value
            }.MakeNumeric(minimum, maximum, limitMessage));
        }

        /// <summary>
        /// Gets or sets the title of the options dialog.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// An ordered list of fields to show in the options dialog.
        /// </summary>
        public ICollection<IField> Fields
        {
            get { return _fields; }
            // The setter is private, so callers can change the contents of the list but cannot
            // replace the list itself.
            private set { _fields = value; }
        }
    }
}
