using System.IO;
using Mellenia.PluginApi.SerialPorts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Mellenia.PluginApi
{
    /// <summary>
    /// The base class for all test nodes.
    /// </summary>
    public abstract class TestNode : ITestNode
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TestNode()
        {
        }

        /// <summary>
        /// Set by the application before use. OpenSerialPort dereferences it without a check, so
        /// calling that method earlier throws.
        /// </summary>
        private ITestEnvironment _environment;
        /// <summary>
        /// Gets or sets the test environment. This is set automatically by
        /// the application.
        /// </summary>
        public ITestEnvironment Environment { get { return _environment; } set { _environment = value; } }

        /// <summary>
        /// HasInputWired dereferences this without a check, so the node must already belong to a
        /// graph.
        /// </summary>
        private ITestGraph _graph;
        /// <summary>
        /// Gets or sets the owning <see cref="ITestGraph"/>. This property is set
        /// automatically by the application.
        /// </summary>
        public ITestGraph Graph { get { return _graph; } set { _graph = value; } }

        /// <summary>
        /// Null means no error. Reset clears it, and OpenSerialPort sets or clears it on every
        /// call.
        /// </summary>
        private string _error;
        /// <summary>
        /// Gets or sets the test node's error in its simulation (maths).
        /// It is maintained by the test node itself.
        /// </summary>
        public string Error { get { return _error; } set { _error = value; } }

        /// <summary>
        /// Gets the test node's description. This is displayed in the header area
        /// of the test node in the graph.
        /// </summary>
        public abstract IEnumerable<string> Description { get; }

        /// <summary>
        /// Resets the node's state, as if it had not run the previous time.
        /// </summary>
        public virtual void Reset()
        {
            // Subclasses that override Reset should call the base so that a stale error from the
            // previous run does not carry over.
            Error = null;
        }

        /// <summary>
        /// Indicates that the test node has an output wired to the specified input
        /// end point.
        /// </summary>
        /// <param name="endPoint">The end point to check for.</param>
        /// <returns><see langword="true"/> if a wire is attached, <see langword="false"/>
        /// otherwise.</returns>
        protected bool HasInputWired(TestEndPoint endPoint)
        {
            // Delegates the wiring check to the owning graph, because a node does not track its
            // own wires.
            return Graph.NodeHasInputWired(this, endPoint);
        }
        
        private double _x, _y;
        /// <summary>
        /// Gets or sets the X coordinate of the test node in the graph window.
        /// This is maintained by the application.
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate of the test node in the graph window.
        /// This is maintained by the application.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// Opens a serial port for use by the test node, returning whether it
        /// was successful. If it fails, then an error message is placed in
        /// <see cref="Error"/>.
        /// </summary>
        /// <param name="portName">The name of the port to open.</param>
        /// <param name="baudRate">The baud rate to use.</param>
        /// <param name="protocol">The <see cref="SerialProtocol"/>
        /// to use.</param>
        /// <param name="port">The new port.</param>
        /// <returns><see langword="true"/> if successful.</returns>
        protected bool OpenSerialPort(string portName, int baudRate, SerialProtocol protocol,
            out ISerialPort port)
        {
            // The port comes from the environment, which arbitrates sharing between nodes. The
            // result code tells why a request was refused.
            OpenSerialPortResult result = Environment.OpenSerialPort(portName, baudRate, protocol,
                out port);
            switch (result)
            {
                case OpenSerialPortResult.OK:
                    // A successful open clears any earlier open error on this node.
                    Error = null;
                    return true;
                // Each failure kind gets its own message in Error. In every failure case the
                // method returns false, and the caller must not use the out port.
                case OpenSerialPortResult.Failed:
                    Error = SerialPorts.PacketSerialHelper.O(45447520);
                    return false;
                case OpenSerialPortResult.NotConfigured:
                    Error = SerialPorts.PacketSerialHelper.m(505479875);
                    return false;
                // Means the port is already in use with a different protocol.
                case OpenSerialPortResult.ProtocolConflict:
                    Error = SerialPorts.PacketSerialHelper.m(505479872);
                    return false;
                // Means the port is already in use with a different baud rate.
                case OpenSerialPortResult.BaudRateConflict:
                    Error = SerialPorts.PacketSerialHelper.O(45447521);
                    return false;
                // Catches any result value not listed above, so it is still reported as a failure
                // and never as success.
                default:
                    Error = SerialPorts.PacketSerialHelper.O(45447523);
                    return false;
            }
        }

        /// <summary>
        /// Prepares for a simulation.
        /// </summary>
        public virtual void Prepare()
        {
        }

        /// <summary>
        /// Queries the value on the specified input.
        /// </summary>
        /// <param name="endPoint">The input.</param>
        /// <returns>The queried value.</returns>
        public virtual double QueryValue(TestEndPoint endPoint)
        {
            // Nodes without inputs need not override this. Any queried input reads as zero.
            return 0;
        }

        /// <summary>
        /// Gets all available input end points for this node.
        /// </summary>
        public virtual IEnumerable<TestEndPoint> AvailableInput
        {
            // A node exposes no end points unless it overrides these properties.
            get { return Enumerable.Empty<TestEndPoint>(); }
        }

        /// <summary>
        /// Gets all available output end points for this node.
        /// </summary>
        public virtual IEnumerable<TestEndPoint> AvailableOutput
        {
            get { return Enumerable.Empty<TestEndPoint>(); }
        }

        /// <summary>
        /// Provides the specified value on the specified output. This method
        /// may be called many times when a simulation is running, more than
        /// once per call to <see cref="Output"/>.
        /// </summary>
        /// <param name="endPoint">The output.</param>
        /// <param name="value">The provided value.</param>
        public virtual void ProvideValue(TestEndPoint endPoint, double value)
        {
        }

        /// <summary>
        /// Performs computation for the current simulation step.
        /// </summary>
        public virtual void Compute()
        {
        }

        /// <summary>
        /// Performs output for the current simulation step.
        /// </summary>
        public virtual void Output()
        {
        }

        /// <summary>
        /// Deserializes configuration from the specified XML node.
        /// </summary>
        /// <param name="root">The root element.</param>
        public virtual void Deserialize(XElement root)
        {
        }

        /// <summary>
        /// Serializes configuration to the specified XML node.
        /// </summary>
        /// <param name="root">The root element.</param>
        public virtual void Serialize(XElement root)
        {
        }

        /// <summary>
        /// Shows the configuration. The node specifies the appropriate information
        /// to the GUI object.
        /// </summary>
        /// <param name="gui">The GUI object.</param>
        public virtual void ShowOptions(IConfigGui gui)
        {
            // The default tells the GUI that this node has nothing to configure. Nodes with
            // options override this without calling the base.
            gui.NoOptions();
        }

        /// <summary>
        /// Gets a description of the specified endpoint. This is displayed
        /// in the header area of the test node's line.
        /// </summary>
        /// <param name="endPoint">The endpoint.</param>
        /// <param name="input">Whether the test node's input is being described
        /// (<see langword="true"/>), or its output (<see langword="false"/>).</param>
        /// <returns>The endpoint description.</returns>
        public virtual string GetEndPointDescription(TestEndPoint endPoint, bool input)
        {
            // By default the same text is used for inputs and outputs. The input flag is there for
            // overrides that need to tell them apart.
            return endPoint.Description;
        }
    }
}
