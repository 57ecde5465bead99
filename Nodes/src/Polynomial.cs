/*
 * Works only on Double values passed by value or by ref, with no arrays or shared state. Matrix
 * inversion overwrites its sixteen ref arguments with the inverse. On the cubic side,
 * ComputeCubicCoefficients turns four samples into power-form coefficients, EvaluateCubic computes
 * the polynomial at a point, and InterpolateCubic chains the two.
 */
using System;
namespace Nodes
{
	/// <summary>
	/// Static helpers for cubic interpolation and 4x4 matrix inversion.
	/// </summary>
	public static class Polynomial
	{
		/// <summary>
		/// Inverts by the adjugate: it expands the 24-term determinant, computes the sixteen 3x3
		/// cofactors, then sets each output mij to cofactor Cji divided by the determinant.
		/// Parameter mij is row i, column j. For example, a diagonal matrix 2, 4, 5, 10 becomes
		/// diagonal 0.5, 0.25, 0.2, 0.1.
		/// </summary>
		public static void InvertMatrix4(ref Double m00, ref Double m01, ref Double m02, ref Double m03, ref Double m10,
			ref Double m11, ref Double m12, ref Double m13, ref Double m20, ref Double m21, ref Double m22, ref Double m23,
			ref Double m30, ref Double m31, ref Double m32, ref Double m33)
		{
			Double det = m30 * m21 * m12 * m03 - m20 * m31 * m12 * m03 - m30 * m11 * m22 * m03 + m10 * m31 * m22 * m03 +
				m20 * m11 * m32 * m03 - m10 * m21 * m32 * m03 - m30 * m21 * m02 * m13 + m20 * m31 * m02 * m13 +
				m30 * m01 * m22 * m13 - m00 * m31 * m22 * m13 - m20 * m01 * m32 * m13 + m00 * m21 * m32 * m13 +
				m30 * m11 * m02 * m23 - m10 * m31 * m02 * m23 - m30 * m01 * m12 * m23 + m00 * m31 * m12 * m23 +
				m10 * m01 * m32 * m23 - m00 * m11 * m32 * m23 - m20 * m11 * m02 * m33 + m10 * m21 * m02 * m33 +
				m20 * m01 * m12 * m33 - m00 * m21 * m12 * m33 - m10 * m01 * m22 * m33 + m00 * m11 * m22 * m33;
			
			// All sixteen cofactors are computed from the original entries before any ref argument
			// is written. Writing an output earlier would feed already-inverted values into the
			// later cofactors.
			Double tmp00 = m21 * m32 * m13 - m31 * m22 * m13 + m31 * m12 * m23 - m11 * m32 * m23 - m21 * m12 * m33 + m11 * m22 * m33;
			Double tmp10 = m30 * m22 * m13 - m20 * m32 * m13 - m30 * m12 * m23 + m10 * m32 * m23 + m20 * m12 * m33 - m10 * m22 * m33;
			Double tmp20 = m20 * m31 * m13 - m30 * m21 * m13 + m30 * m11 * m23 - m10 * m31 * m23 - m20 * m11 * m33 + m10 * m21 * m33;
			Double tmp30 = m30 * m21 * m12 - m20 * m31 * m12 - m30 * m11 * m22 + m10 * m31 * m22 + m20 * m11 * m32 - m10 * m21 * m32;
			
			Double tmp01 = m31 * m22 * m03 - m21 * m32 * m03 - m31 * m02 * m23 + m01 * m32 * m23 + m21 * m02 * m33 - m01 * m22 * m33;
			Double tmp11 = m20 * m32 * m03 - m30 * m22 * m03 + m30 * m02 * m23 - m00 * m32 * m23 - m20 * m02 * m33 + m00 * m22 * m33;
			Double tmp21 = m30 * m21 * m03 - m20 * m31 * m03 - m30 * m01 * m23 + m00 * m31 * m23 + m20 * m01 * m33 - m00 * m21 * m33;
			Double tmp31 = m20 * m31 * m02 - m30 * m21 * m02 + m30 * m01 * m22 - m00 * m31 * m22 - m20 * m01 * m32 + m00 * m21 * m32;
			
			Double tmp02 = m11 * m32 * m03 - m31 * m12 * m03 + m31 * m02 * m13 - m01 * m32 * m13 - m11 * m02 * m33 + m01 * m12 * m33;
			Double tmp12 = m30 * m12 * m03 - m10 * m32 * m03 - m30 * m02 * m13 + m00 * m32 * m13 + m10 * m02 * m33 - m00 * m12 * m33;
			Double tmp22 = m10 * m31 * m03 - m30 * m11 * m03 + m30 * m01 * m13 - m00 * m31 * m13 - m10 * m01 * m33 + m00 * m11 * m33;
			Double tmp32 = m30 * m11 * m02 - m10 * m31 * m02 - m30 * m01 * m12 + m00 * m31 * m12 + m10 * m01 * m32 - m00 * m11 * m32;
			
			Double tmp03 = m21 * m12 * m03 - m11 * m22 * m03 - m21 * m02 * m13 + m01 * m22 * m13 + m11 * m02 * m23 - m01 * m12 * m23;
			Double tmp13 = m10 * m22 * m03 - m20 * m12 * m03 + m20 * m02 * m13 - m00 * m22 * m13 - m10 * m02 * m23 + m00 * m12 * m23;
			Double tmp23 = m20 * m11 * m03 - m10 * m21 * m03 - m20 * m01 * m13 + m00 * m21 * m13 + m10 * m01 * m23 - m00 * m11 * m23;
			Double tmp33 = m10 * m21 * m02 - m20 * m11 * m02 + m20 * m01 * m12 - m00 * m21 * m12 - m10 * m01 * m22 + m00 * m11 * m22;
			
			// A zero determinant does not throw. In double arithmetic 1.0/det becomes infinite,
			// and the outputs become infinite or NaN.
			det = 1.0 / det;
			m00 = tmp00 * det;
			m10 = tmp10 * det;
			m20 = tmp20 * det;
			m30 = tmp30 * det;
			
			m01 = tmp01 * det;
			m11 = tmp11 * det;
			m21 = tmp21 * det;
			m31 = tmp31 * det;
			
			m02 = tmp02 * det;
			m12 = tmp12 * det;
			m22 = tmp22 * det;
			m32 = tmp32 * det;
			
			m03 = tmp03 * det;
			m13 = tmp13 * det;
			m23 = tmp23 * det;
			m33 = tmp33 * det;
		}
		
		/// <summary>
		/// Fits the cubic a0 + a1 x + a2 x^2 + a3 x^3 that passes through p0, p1, p2 and p3 at x =
		/// 0, 1/3, 2/3 and 1. The c values are differences from p0, and the two inner ones are
		/// multiplied by 27. For example, samples of x^2 are 0, 1/9, 4/9 and 1, which give c1 = 1,
		/// c2 = 3, c3 = 12 and a = (0, 0, 1, 0).
		/// </summary>
		public static void ComputeCubicCoefficients(Double p0, Double p1, Double p2, Double p3, out Double a0, out Double a1, out Double a2, out Double a3)
		{
			Double c0, c1, c2, c3;
			
			c0 = p0;
			c1 = p3 - p0;
			c2 = 27.0 * (p1 - p0);
			c3 = 27.0 * (p2 - p0);
			
			a0 = c0;
			a1 = c1 + c2 / 3.0 - c3 / 6.0;
			a2 = -c1 * 9.0 / 2.0 - c2 * 5.0 / 6.0 + c3 * 2.0 / 3.0;
			a3 = c1 * 9.0 / 2.0 + c2 / 2.0 - c3 / 2.0;
		}

		/// <summary>
		/// d is the position on the 0..1 span used by ComputeCubicCoefficients. Values outside that
		/// span extrapolate the curve.
		/// </summary>
		public static Double EvaluateCubic(Double c0, Double c1, Double c2, Double c3, Double d)
		{
			return c0 + c1 * d + c2 * d * d + c3 * d * d * d;
		}
		
		/// <summary>
		/// The result is p0 at x = 0 and p3 at x = 1, and the curve passes through p1 at 1/3 and p2
		/// at 2/3. With the x^2 samples 0, 1/9, 4/9 and 1, x = 0.5 gives 0.25.
		/// </summary>
		public static Double InterpolateCubic(Double p0, Double p1, Double p2, Double p3, Double x)
		{
			Double c0, c1, c2, c3;
			
			ComputeCubicCoefficients(p0, p1, p2, p3, out c0, out c1, out c2, out c3);
			
			return EvaluateCubic(c0, c1, c2, c3, x);
		}
	}
}
