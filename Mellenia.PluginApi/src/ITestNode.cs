/*
 * Declares the contract for graph node plugins: input and output endpoint lists, X/Y position, an
 * error string, value exchange through QueryValue and ProvideValue, the Reset, Prepare, Compute
 * and Output hooks, XML serialization, and an options dialog driven through IConfigGui.
 */
using System;
using System.Collections.Generic;
using Mellenia.PluginApi;
using Mellenia.PluginApi.SerialPorts;
using System.Xml.Linq;
using Mono.Addins;
namespace Mellenia.PluginApi
{
	/// <summary>
	/// Mono.Addins finds implementations through this extension point; each one is tagged with
	/// TestNodeAttribute, which carries its XmlName.
	/// </summary>
	[TypeExtensionPoint(ExtensionAttributeType = typeof(TestNodeAttribute))]
	public interface ITestNode
	{
		IEnumerable<TestEndPoint> AvailableInput
		{
			get;
		}

		IEnumerable<TestEndPoint> AvailableOutput
		{
			get;
		}

		IEnumerable<string> Description
		{
			get;
		}

		ITestEnvironment Environment
		{
			get;
			set;
		}

		ITestGraph Graph
		{
			get;
			set;
		}

		string Error
		{
			get;
		}

		double X
		{
			get;
			set;
		}

		double Y
		{
			get;
			set;
		}

		void Reset();

		void Prepare();

		double QueryValue(TestEndPoint endPoint);

		void ProvideValue(TestEndPoint endPoint, double value);

		void Compute();

		void Output();

		void Deserialize(XElement root);

		void Serialize(XElement root);

		void ShowOptions(IConfigGui gui);

		string GetEndPointDescription(TestEndPoint endPoint, bool input);
	}
}
