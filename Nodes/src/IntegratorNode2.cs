/*
 * An abstract integrator node accumulates a value over time steps. Each Compute adds DeltaT times
 * the subclass's Rate to the running integral and passes that sum through the subclass's
 * ApplyStep. Inputs arrive through ProvideValue: Enable pauses or resumes accumulation, and Reset,
 * while true, holds the integral at zero. The Position endpoint reports the integral.
 */
using System;
using Mellenia.PluginApi;
namespace Nodes;

public abstract class IntegratorNode2 : TestNode
{
	private double integral;

	private bool enabled = true;

	private bool resetHeld;

	public double Integral => integral;

	protected IntegratorNode2()
	{
	}

	protected abstract double ApplyStep(double value);

	protected abstract double Rate();

	public override void Reset()
	{
		// Besides zeroing the integral, this also clears a held reset and re-enables the node.
		base.Reset();
		enabled = true;
		resetHeld = false;
		integral = 0.0;
	}

	public override void Compute()
	{
		base.Compute();
		// A held reset takes precedence over Enable, so the integral stays zero on every step
		// until Reset turns false.
		if (resetHeld)
		{
			integral = 0.0;
			return;
		}
		if (!enabled)
		{
			return;
		}
		// For example, an integral of 2 with DeltaT 0.1 and Rate 5 passes 2.5 to ApplyStep, and
		// ApplyStep's result becomes the new integral.
		integral = this.ApplyStep(integral + base.Environment.DeltaT * this.Rate());
		enabled = true;
	}

	public override double QueryValue(TestEndPoint endPoint)
	{
		if (endPoint == TestEndPoints.Position)
		{
			return Integral;
		}
		return base.QueryValue(endPoint);
	}

	public override void ProvideValue(TestEndPoint endPoint, double value)
	{
		// The base class handles every endpoint first, including Enable and Reset.
		base.ProvideValue(endPoint, value);
		if (endPoint == TestEndPoints.Enable)
		{
			enabled = ConstantNode.IsGraphValueTrue(base.Graph, value, 838, 781);
			return;
		}
		if (endPoint == TestEndPoints.Reset)
		{
			resetHeld = PluginHelper.IsValueTrue(base.Graph, value);
		}
	}

	internal static object ReadRegistryValue(Microsoft.Win32.RegistryKey key, string name, object defaultValue, int key1, int key2)
	{
		return key.GetValue(name, defaultValue);
	}

	// The decoders of the seven string tables: each gives a token made from its id alone.
	internal static string DecodeFirstTable(int id) => "s" + id;

	internal static string DecodeSecondTable(int id) => "s" + id;

	internal static string DecodeThirdTable(int id) => "s" + id;

	internal static string DecodeFourthTable(int id) => "s" + id;

	internal static string DecodeFifthTable(int id) => "s" + id;

	internal static string DecodeSixthTable(int id) => "s" + id;

	internal static string DecodeSeventhTable(int id) => "s" + id;
}
