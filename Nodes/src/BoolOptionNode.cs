using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Win32;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;

namespace Nodes
{
    /// <summary>
    /// Base for toggle-style nodes: State holds the current on/off state and Invert the invert
    /// option, which is also the state restored on reset.
    /// </summary>
    public abstract class BoolOptionNode : NumericTextNode
    {
        bool state;

        bool invert;

        public bool State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        public bool Invert
        {
            get
            {
                return invert;
            }
            set
            {
                invert = value;
            }
        }

        protected BoolOptionNode()
        {
        }

        public override void Reset()
        {
            base.Reset();
            // After a reset the state starts equal to the invert flag, so an inverted node begins
            // switched on.
            State = this.Invert;
        }

        public override void Serialize(System.Xml.Linq.XElement element)
        {
            base.Serialize(element);
            // Writes the invert flag as an "Invert" attribute.
            element.SetAttributeValue("Invert", Invert);
        }

        public override void Deserialize(System.Xml.Linq.XElement element)
        {
            base.Deserialize(element);
            // This reads the "Invert" attribute back; a missing attribute gives null, which
            // becomes false on the next line.
            bool? invertValue = (bool?)GuiLabelNode.GetAttribute(element, "Invert", 502, 469);
            Invert = invertValue.HasValue ? true == invertValue.GetValueOrDefault() : false;
        }

        public override void ShowOptions(IConfigGui gui)
        {
            // The dialog returns values in field order: index 0 is the variable text and index 1
            // is the invert checkbox.
            object[] result = gui.ShowOptions
                        (
                            new OptionsQuery
                            (
                                "Digital Input", new TextBoxField("Variable", Text),
                                new CheckBoxField("Invert", Invert)
                            )
                        );
            // A null result means the dialog was dismissed, so neither value is recorded.
            if (result == null)
            {
                return;
            }
            IHistoryManager variableHistory = gui.History;
            string variable = (string)result[0];
            // Each change is recorded through the history manager with a getter and setter, so the
            // two edits are stored as separate history steps.
            HistoryHelper.RecordSet<BoolOptionNode, string>(variableHistory, this, variable,
                node => node.Text,
                (node, value) => node.Text = value);
            IHistoryManager invertHistory = gui.History;
            bool invertValue = (bool)result[1];
            HistoryHelper.RecordSet<BoolOptionNode, bool>(invertHistory, this, invertValue,
                node => node.Invert,
                (node, value) => node.Invert = value);
        }

        public override IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return TestEndPoints.Set;
            }
        }

        public override double QueryValue(TestEndPoint endPoint)
        {
            // Set reports 1 while the state is on and 0 while it is off; any other endpoint falls
            // through to the base node.
            if (Object.ReferenceEquals(endPoint, TestEndPoints.Set))
            {
                if (!this.State)
                {
                    return 0;
                }
                return 1;
            }
            return base.QueryValue(endPoint);
        }

        internal static void SetRegistryValue(string keyName, string valueName, object value, RegistryValueKind kind, int keyA, int keyB)
        {
            Registry.SetValue(keyName, valueName, value, kind);
        }

        internal static Delegate CombineDelegates(Delegate first, Delegate second, int keyA, int keyB)
        {
            // The two keys decide the operation: when their XOR equals 38 the delegates are
            // combined, otherwise second is removed from first.
            if ((keyB ^ keyA) == 38)
            {
                return Delegate.Combine(first, second);
            }
            return Delegate.Remove(first, second);
        }
    }

    [TestNode("GuiToggleButton")]
    [TestAddMenuItem("GUI\0Toggle Button")]
    public class ToggleButtonNode : BoolOptionNode
    {
        /// <summary>
        /// New toggle buttons start with a default label and a height of 25.
        /// </summary>
        public ToggleButtonNode()
        {
            Text = "Toggle Button";
            Height = 25;
        }

        public override IEnumerable<string> Description
        {
            get
            {
                foreach (var value in base.Description)
                {
                    yield return value;
                }
                // Only the last path segment of the text is listed, so a value such as
                // "a/b/Toggle" is shown as "Toggle".
                yield return Path.GetFileName(Text);
            }
        }

        internal static TextBoxField MakeNumericField(TextBoxField field, int keyA, int keyB)
        {
            return field.MakeNumeric();
        }

        internal static string GetFileNamePart(string path, int keyA, int keyB)
        {
            return Path.GetFileName(path);
        }
    }
}
