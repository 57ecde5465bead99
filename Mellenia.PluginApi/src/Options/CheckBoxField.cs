using System.IO;
namespace Mellenia.PluginApi.Options
{
    /// <summary>
    /// A field showing a checkbox.
    /// </summary>
    public class CheckBoxField : Field<bool>, ICheckBoxField
    {
        /// <summary>
        /// Default constructor. Inheritors can use it.
        /// </summary>
        public CheckBoxField()
        {
        }

        /// <summary>
        /// Instantiate a checkbox field.
        /// </summary>
        /// <param name="checkBoxText">The text next to the checkbox.</param>
        /// <param name="value">The checkbox's value.</param>
        public CheckBoxField(string checkBoxText, bool value)
        {
            // Goes through the property setters, so a subclass that overrides nothing still keeps
            // the text and value in the same backing fields the getters read.
            CheckBoxText = checkBoxText;
            Value = value;
        }

        /// <summary>
        /// Stays null until set, either by the two-argument constructor or by an inheritor using
        /// the default constructor.
        /// </summary>
        private string _checkBoxText;

        /// <summary>
        /// Gets or sets the text next to the checkbox.
        /// </summary>
        public string CheckBoxText
        {
            get { return _checkBoxText; }
            set { _checkBoxText = value; }
        }
    }
}
