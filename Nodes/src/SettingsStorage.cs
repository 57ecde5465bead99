/*
 * Reads and writes node settings as XML: a "mellenia" root carries a format version and a device
 * type, and a "nodeStates" child holds one "node" element for each setting, keyed by path and
 * device type. LoadDocument parses the file with DTDs prohibited, looks up the format through
 * ConverterRegistry, and turns each node's text into a value. SaveDocument writes the same layout
 * back. FormatValue and ParseNodeState are the paired converters, and both handle only double and
 * CalibrationTable values. A mouse node exposing static cursor coordinates and an abstract node
 * with an offset and a size, read from XML attributes, sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using Mellenia.PluginApi;

namespace Nodes
{
    public static partial class SettingsStorage
    {
        /// <summary>
        /// Every node is parsed before the format is checked, so a bad node value raises its own
        /// exception before "Unknown file format." can be thrown, and format is assigned in either
        /// case.
        /// </summary>
        public static PropertyBag LoadDocument(string path, out SettingsProfile format)
        {
            PropertyBag mapping;
            using (var str = new StreamReader(path))
            {
                mapping = new PropertyBag();

                XDocument xd;
                // With DTD processing prohibited and no resolver, a document that contains a DTD
                // raises an exception instead of being expanded.
                using (var xr = XmlReader.Create(str, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    xd = XDocument.Load(xr);
                var file = xd.Element("mellenia");

                // The explicit int conversions throw if either attribute is missing, and each int
                // is then narrowed to a byte.
                var version = new BytePair((byte)(int)file.Attribute("formatVersion"), (byte)(int)file.Attribute("type"));
                format = ConverterRegistry.FindConverter(version);

                foreach (var xe in file.Element("nodeStates").Elements("node"))
                {
                    // The path attribute is looked up in ParameterCatalog, and the parameter found
                    // there decides how the node text is parsed.
                    var nodePath = ParameterCatalog.Find((string)xe.Attribute("path"));
                    var deviceType = (int)xe.Attribute("deviceType");
                    var stateName = xe.Value;

                    mapping.Set(new Slot(nodePath, deviceType), ParseNodeState(nodePath, stateName));
                }

                if (format == null)
                    throw new IOException("Unknown file format.");
            }

            return mapping;
        }
        public static void SaveDocument(SettingsProfile format, PropertyBag map, string path)
        {
            XElement nodes = new XElement("nodeStates");

            // Each entry writes its key's Address.Name and Index as "path" and "deviceType", the
            // attributes LoadDocument reads back.
            foreach (KeyValuePair<Slot, object> entry in map)
            {
                var node = new XElement("node");
                node.SetAttributeValue("path", entry.Key.Address.Name);
                node.SetAttributeValue("deviceType", entry.Key.Index);

                node.Value = FormatValue(entry.Key.Address, entry.Value);
                nodes.Add(node);
            }
            var document = new XDocument();
            var seed = new XElement("mellenia");
            // Written as integers so that LoadDocument's int conversions can read them.
            seed.SetAttributeValue("formatVersion", (int)format.FormatVersion);
            seed.SetAttributeValue("type", (int)format.DeviceType);

            seed.Add(nodes);
            document.Add(seed);
            document.Save(path);
        }
        static string FormatValue(TypedValue node, object value)
        {
            // The branch follows the runtime type of value, and a null value throws at GetType.
            Type valueType = value.GetType();
            if (valueType == typeof(double))
            {
                double number = (double)value;
                // The invariant culture keeps the decimal separator fixed. For example, 0.5 is
                // written as "0.5" and never as "0,5"; "R" writes every digit the value needs to
                // read back the same.
                return number.ToString("R", CultureInfo.InvariantCulture);
            }
            else if (valueType == typeof(CalibrationTable))
            {
                CalibrationTable table = (CalibrationTable)value;
                return table.Serialize();
            }
            else
                throw new IOException("Unknown value type found in node while parsing.");
        }
        /// <summary>
        /// The inverse of FormatValue: the node's type picks the parser.
        /// </summary>
        static object ParseNodeState(TypedValue node, string text)
        {
            // This uses the parameter's declared type, so text written by FormatValue is read back
            // as the same type, with invariant-culture parsing matching the invariant-culture
            // output.
            if (node.Type == typeof(double))
                return double.Parse(text, CultureInfo.InvariantCulture);
            else if (node.Type == typeof(CalibrationTable))
                return CalibrationTable.FromString(text);
            else
                throw new IOException("Unknown value type found in node while parsing.");
        }
        /// <summary>
        /// The result is Math.Max of the two values, and NaN if either value is NaN; key1 and key2
        /// do not affect it.
        /// </summary>
        internal static double Larger(double first, double second, int key1, int key2)
        {
            return Math.Max(first, second);
        }
        internal static double? AttributeAsDouble(XAttribute attribute, int key1, int key2)
        {
            // A null attribute gives null, and text that is not a number throws a FormatException.
            return (double?)attribute;
        }
        internal static bool HandlesEqual(IntPtr first, IntPtr second, int key1, int key2)
        {
            return first == second;
        }
    }
    public static class ConverterRegistry
    {
        static ConverterRegistry()
        {
            // FindConverter takes the first entry whose Supports accepts the version, so when
            // several profiles accept the same version, the earlier one in this list wins.
            Converters = new ReadOnlyCollection<SettingsProfile>(new SettingsProfile[]
            {
                new SerialSensor(),
                new CurveProfile(),
                new ScaledCurveProfile(),
                new Sampler(),
                new ProtocolTypeB(),
                new ProtocolTypeA(),
                new LayoutDefaults()
            });
        }
        public static IList<SettingsProfile> Converters { get; private set; }
        public static SettingsProfile FindConverter(BytePair version)
        {
            // Returns null when no converter supports the version, which LoadDocument turns into
            // an IOException.
            return Enumerable.FirstOrDefault(Enumerable.Where(Converters, (converter) => { return converter.Supports(version); }));
        }
    }
    [TestAddMenuItem("Input Devices\0Mouse")]
    [TestNode("Mouse")]
    public class MouseInputNode : TestNode
    {
        /// <summary>
        /// These are static, so every MouseInputNode instance reports the same cursor position.
        /// </summary>
        public static double CursorX { get; set; }
        public static double CursorY { get; set; }

        /// <summary>
        /// The X and Y endpoints return the cursor coordinates, and any other endpoint falls
        /// through to the base node.
        /// </summary>
        public override double QueryValue(TestEndPoint endPoint)
        {
            if (endPoint == TestEndPoints.X)
                return CursorX;
            if (endPoint == TestEndPoints.Y)
                return CursorY;
            return base.QueryValue(endPoint);
        }
        public override IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return TestEndPoints.X;
                yield return TestEndPoints.Y;
            }
        }
        public override IEnumerable<String> Description
        {
            get
            {
                yield return PortUtilities.DecodeStringB(1081917178);
            }
        }
    }
    /// <summary>
    /// A node with an offset and a size, which start at 80 by 20.
    /// </summary>
    public abstract class SizedNode : TestNode
    {
        public SizedNode()
        {
            Width = 80;
            Height = 20;
        }
        /// <summary>
        /// The four attribute conversions throw if any attribute is missing, and base.Deserialize
        /// is not called.
        /// </summary>
        public override void Deserialize(XElement XmlElement)
        {
            OffsetX = (double)XmlElement.Attribute("polarityX");
            OffsetY = (double)XmlElement.Attribute("polarityY");
            Width = (double)XmlElement.Attribute("sensitivity");
            Height = (double)XmlElement.Attribute("deadZone");
        }
        /// <summary>
        /// A new Vector2 is built from Width and Height on each read.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                return new Vector2(Width, Height);
            }
        }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        /// <summary>
        /// The 15 minimum is only reported here; the Width setter does not clamp to it.
        /// </summary>
        public virtual double MinWidth
        {
            get { return 15; }
        }
        public double Width { get; set; }
        public virtual double MinHeight
        {
            get { return 15; }
        }
        public double Height { get; set; }
        /// <summary>
        /// The result is Math.Min of the two values; key1 and key2 do not affect it.
        /// </summary>
        internal static double Smaller(double first, double second, int key1, int key2)
        {
            return Math.Min(first, second);
        }
    }
}
