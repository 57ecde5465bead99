using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mellenia.PluginApi;

namespace Nodes
{
	/// <summary>
	/// Provides a base class for integrators, implementing functionality
	/// common to all implementations.
	/// </summary>
	public abstract class IntegratorNode : TestNode
	{

		#region Fields

		/// <summary>
		/// Stores the output value of the integrator.
		/// </summary>
		private Double _value;

		/// <summary>
		/// Stores the input value to the integrator.
		/// </summary>
		private Double _inputValue;

		#endregion

		#region Protected Members

		/// <summary>
		/// Computes the initial output value.
		/// </summary>
		/// <returns>
		/// An initial output value.
		/// </returns>
		protected virtual Double InitialValue()
		{
			return 0;
		}

		/// <summary>
		/// Performs an iteration of the integrator.
		/// </summary>
		/// <param name="inValue">
		/// Input value.
		/// </param>
		/// <param name="outValue">
		/// Last output value.
		/// </param>
		/// <param name="deltaT">
		/// Time difference since last iteration.
		/// </param>
		/// <returns>
		/// The new output value.
		/// </returns>
		protected abstract Double Integrate(Double inValue, Double outValue, Double deltaT);

		#endregion

		#region Inherited Methods

		/// <inheritdoc />
		public override void Reset()
		{
			base.Reset();

			_inputValue = 0;
			// Input is cleared before the initial output is computed, so an override starts from a
			// fresh state.
			_value = InitialValue();
		}

		/// <inheritdoc />
		public override void Compute()
		{
			base.Compute();

			// If delta-t is zero, we can't compute anything
			var deltaT = Environment.DeltaT;
			// Also skips negative steps; the output then keeps its last value.
			if (deltaT > Double.Epsilon)
			{
				// Uses the input stored by the last ProvideValue call, so values must be provided
				// before Compute runs for them to count in this step.
				_value = Integrate(_inputValue, _value, deltaT);
			}
		}

		/// <inheritdoc />
		public override double QueryValue(TestEndPoint ep)
		{
			// Any other end point is passed on to the base node.
			if (ep == TestEndPoints.Output)
				return _value;
			return base.QueryValue(ep);
		}

		/// <inheritdoc />
		public override void ProvideValue(TestEndPoint ep, double value)
		{
			base.ProvideValue(ep, value);

			if (ep == TestEndPoints.Input)
				this._inputValue = value;
		}

		/// <inheritdoc />
		public override IEnumerable<TestEndPoint> AvailableInput
		{
			get
			{
				yield return TestEndPoints.Input;
			}
		}
		
		/// <inheritdoc />
		public override IEnumerable<TestEndPoint> AvailableOutput
		{
			get
			{
				yield return TestEndPoints.Output;
			}
		}

		#endregion

	}
}
