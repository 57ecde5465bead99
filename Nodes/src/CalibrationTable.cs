/*
 * Keeps a calibration curve over a 256-entry table as an ordered list of segments, where each
 * segment owns the indices from its Start up to the next segment's Start, or up to TableSize for
 * the last one. Lookup helpers map table positions to segments, and ComputeSamples evaluates every
 * segment over its own range to rebuild the table. BuildCurve goes the other way: FitSegments
 * greedily covers sampled values with cubic, linear or constant pieces judged by R squared, and
 * symmetric data is fitted on one half and completed by mirroring. RebalanceSegments and
 * ExpandSegments cut an existing curve at index 128 and rebuild one half from the other. Serialize
 * and FromString turn the segment list into text and back.
 */
using System;
using System.Linq;

namespace Nodes {
    public class CalibrationTable {
        public const int TableSize = 256;
        public const int LastIndex = 255;

        /// <summary>
        /// Backing list for Segments; its order matters because every lookup derives a segment's
        /// end from the following segment's Start.
        /// </summary>
        private System.Collections.Generic.IList<CurveSegment> segments;
        /// <summary>
        /// The default curve has two four-point segments, one starting at 0 and one at 128; the
        /// first holds the negated points of the second in reverse order, so the lower half is a
        /// point reflection of the upper half.
        /// </summary>
        public CalibrationTable() {
            const double zero = 0.0;
            const double outer = 0.9803921568627451;
            const double middle = 0.5029944978318802;
            const double inner = 0.17641612084374586;

            var list = new System.Collections.Generic.List<CurveSegment> {
                new CurveSegment(0, new[] { -outer, -middle, -inner, -zero }),
                new CurveSegment(128, new[] { zero, inner, middle, outer })
            };

            Segments = list;
        }

        /// <summary>
        /// Start is the segment's first table index. Segments are expected in ascending order
        /// of that index.
        /// </summary>
        public static int GetOffset(System.Collections.Generic.IList<CurveSegment> segments, int index) {
            return segments[index].Start;
        }

        public int GetOffsetAt(int index) {
            return GetOffset(this.Segments, index);
        }

        public static int GetSegmentEnd(System.Collections.Generic.IList<CurveSegment> segments, int index) {
            // The last segment runs to TableSize; for the default table, index 0 ends at 128 and
            // index 1 ends at 256.
            return index + 1 >= segments.Count ? TableSize : GetOffset(segments, index + 1);
        }

        public int GetSegmentEndAt(int index) {
            return GetSegmentEnd(this.Segments, index);
        }

        /// <summary>
        /// Linear scan for the segment whose half-open range from Start up to its end holds the
        /// position; returns -1 when none does, e.g. for a negative position, one of 256 or more,
        /// or one before the first Start. In the default table, position 128 gives 1.
        /// </summary>
        public static int FindSegment(System.Collections.Generic.IList<CurveSegment> segments, int position) {
            for (var index = 0; index < segments.Count; index++) {
                if (position >= GetOffset(segments, index) && position < GetSegmentEnd(segments, index)) {
                    return index;
                }
            }

            return -1;
        }

        public int FindSegmentAt(int position) {
            return FindSegment(this.Segments, position);
        }

        /// <summary>
        /// Returns the stored segment itself when it already has count control points; otherwise
        /// builds a new segment with the same Start, Reversed and Mirrored flags and fills each of
        /// its count points by evaluating the old segment at that point's parameter.
        /// </summary>
        public CurveSegment Resample(int index, int count) {
            var segment = this.Segments[index];
            if (segment.ControlPoints.Length != count) {
                var created = new CurveSegment(segment.Start, new double[count]) {Reversed = segment.Reversed, Mirrored = segment.Mirrored};
                var result = created;

                for (var point = 0; point < result.ControlPoints.Length; point++) {
                    result.ControlPoints[point] = segment.Evaluate(result.ParameterAt(point));
                }

                return result;
            }

            return segment;
        }

        public static CurveSegment[] GetSegmentValues(System.Collections.Generic.IList<CurveSegment> segments, int index, int count) {
            // The segment's end index is passed to Subdivide; the rebalance methods treat a null
            // result as a request to keep the segment whole.
            return segments[index].Subdivide(count, GetSegmentEnd(segments, index));
        }

        public CurveSegment[] GetSegmentValuesAt(int index, int count) {
            return GetSegmentValues(this.Segments, index, count);
        }

        public double[] ComputeSamples() {
            // Indices before the first segment's Start belong to no segment and stay 0.
            var samples = new double[TableSize];

            for (var index = 0; index < this.Segments.Count; index++) {
                var begin = this.GetOffsetAt(index);
                var end = this.GetSegmentEndAt(index);

                for (var position = begin; position < end; position++) {
                    // Each segment is evaluated with its exclusive end index, so all positions of
                    // one segment share the same end.
                    samples[position] = this.Segments[index].EvaluateNormalized(position, end);
                }
            }

            return samples;
        }

        /// <summary>
        /// Calls model with offsets 0 to count-1 from start and returns 1 minus the residual sum of
        /// squares over the total sum of squares about mean. Any estimate outside the range -1 to
        /// 1, allowing a 0.00001 tolerance, makes it return false with rSquared 0, so fits that
        /// leave the value range are rejected. totalSum is zero only if every value equals the
        /// mean; FitSegments calls this only once a prefix holds two different values.
        /// </summary>
        private static bool TryComputeRSquared(double[] values, double mean, Func<int, double> model, int start, int count, out double rSquared) {
            double residualSum = 0, totalSum = 0;

            for (var index = 0; index < count; index++) {
                var estimate = model(index);

                if (estimate < -1.00001) {
                    rSquared = 0;
                    return false;
                }

                if (estimate > 1.00001) {
                    rSquared = 0;
                    return false;
                }

                var residual = values[start + index] - estimate;
                var deviation = values[start + index] - mean;
                residualSum += residual * residual;
                totalSum += deviation * deviation;
            }

            rSquared = (1 - residualSum / totalSum);

            return true;
        }

        /// <summary>
        /// evenDeviation adds SignedBinding.Absolute of the difference between each first-half
        /// value and its mirror from the other end, and oddDeviation does the same with their sum,
        /// so the first measures departure from symmetry about the centre and the second from
        /// antisymmetry. With an odd length the middle value is never compared; for {-1, 0, 1} the
        /// only pair is (-1, 1), with difference -2 and sum 0.
        /// </summary>
        public static void ComputeSymmetricSums(double[] values, out double evenDeviation, out double oddDeviation) {
            var half = values.Length / 2;

            double start;
            oddDeviation = start = 0;
            evenDeviation = start;
            for (var index = 0; index < half; index++) {
                evenDeviation = evenDeviation + SignedBinding.Absolute(values[index] - values[values.Length - index - 1], 17, 18);
                oddDeviation = oddDeviation + SignedBinding.Absolute(values[index] + values[values.Length - index - 1], 89, 90);
            }
        }

        /// <summary>
        /// Each segment writes its own text and the results are joined with a separator from
        /// IntegratorNode2.DecodeThirdTable; FromString reads text back by splitting on ';' and
        /// parsing each part.
        /// </summary>
        public string Serialize() {
            return OnOffPlugin.JoinWith(IntegratorNode2.DecodeThirdTable(2091148274), Segments.Select(segment => segment.Serialize()).ToArray(), 89, 32);
        }

        public static CalibrationTable FromString(string text) {
            var table = new CalibrationTable();
            // The constructor's two default segments are removed so the table holds only parsed
            // segments, in text order; nothing re-sorts them, and lookups expect ascending Start.
            table.Segments.Clear();

            foreach (var part in LimitNode.SplitText(text, new[] { ';' }, 161, 173)) {
                table.Segments.Add(CurveSegment.Parse(part));
            }
            return table;
        }

        /// <summary>
        /// Straight line evaluated at an offset from the start of the stretch being fitted.
        /// </summary>
        private sealed class LinearModel {
            public double Slope;

            public double Intercept;

            public double Evaluate(int position) {
                return this.Intercept + this.Slope * position;
            }
        }

        /// <summary>
        /// Cubic solved in FitSegments so that Coefficient k goes with the k-th power of the
        /// offset.
        /// </summary>
        private sealed class CubicModel {
            public double Coefficient0;

            public double Coefficient1;

            public double Coefficient2, Coefficient3;

            public double Evaluate(int position) {
                return Polynomial.EvaluateCubic(this.Coefficient0, this.Coefficient1, this.Coefficient2, this.Coefficient3, position);
            }
        }

        /// <summary>
        /// Splits the segment containing index 128 with GetSegmentValues, drops everything from the
        /// segment holding 128 onward, and rebuilds the upper half by mirroring the remaining lower
        /// half through AppendMirrored. Some segment must contain 128, otherwise FindSegment
        /// returns -1 and the indexing throws. The input list is copied, not changed.
        /// </summary>
        public static System.Collections.Generic.IList<CurveSegment> RebalanceSegments(System.Collections.Generic.IList<CurveSegment> segments, bool invert) {
            var list = new System.Collections.Generic.List<CurveSegment>(segments);

            var index = FindSegment(list, 128);
            var pieces = GetSegmentValues(list, index, 128);

            if (pieces == null) {
                pieces = new[] { list[index] };
            }

            list.RemoveAt(index);
            list.InsertRange(index, pieces);

            // Indices shifted after the insert, so the segment at 128 is looked up again before
            // cutting.
            index = FindSegment(list, 128);
            list.RemoveRange(index, list.Count - index);

            return AppendMirrored(list, invert);
        }

        /// <summary>
        /// Counterpart of RebalanceSegments: after the same split at 128 it keeps the segments from
        /// 128 on, drops those before, and rebuilds the lower half from the upper through
        /// PrependMirrored.
        /// </summary>
        public static System.Collections.Generic.IList<CurveSegment> ExpandSegments(System.Collections.Generic.IList<CurveSegment> segments, bool invert) {
            var list = new System.Collections.Generic.List<CurveSegment>(segments);

            var index = FindSegment(list, 128);
            var pieces = GetSegmentValues(list, index, 128) ?? new[] { list[index] };

            list.RemoveAt(index);
            list.InsertRange(index, pieces);

            index = FindSegment(list, 128);
            list.RemoveRange(0, index);

            return PrependMirrored(list, invert);
        }

        /// <summary>
        /// Walks the lower-half segments from last to first, appending for each a segment starting
        /// at TableSize minus its end, with points from GetTransformedPoints(true, invert); the
        /// last segment is taken to end at 128. E.g. segments at 0 and 64 give mirrored starts
        /// 256-128 = 128 and 256-64 = 192, so the result stays in ascending order.
        /// </summary>
        private static System.Collections.Generic.IList<CurveSegment> AppendMirrored(System.Collections.Generic.IList<CurveSegment> segments, bool invert) {
            var list = new System.Collections.Generic.List<CurveSegment>(segments);

            var index = segments.Count;
            while (index > 0) {
                var segment = segments[index - 1];

                int next;
                if (index != segments.Count) {
                    next = segments[index].Start;
                } else {
                    next = 128;
                }

                var end = next;

                list.Add(new CurveSegment(TableSize - end, segment.GetTransformedPoints(true, invert)));
                index--;
            }

            return list;
        }

        /// <summary>
        /// Same reflection for an upper half: the last segment ends at TableSize, and the mirrored
        /// copies are placed before the originals. E.g. segments at 128 and 200 yield mirrored
        /// starts 0 and 56, giving 0, 56, 128, 200.
        /// </summary>
        private static System.Collections.Generic.IList<CurveSegment> PrependMirrored(System.Collections.Generic.IList<CurveSegment> segments, bool invert) {
            var list = new System.Collections.Generic.List<CurveSegment>();
            var index = segments.Count;
            while (index > 0) {
                var segment = segments[index - 1];

                int end;
                if (index != segments.Count) {
                    end = segments[index].Start;
                } else {
                    end = TableSize;
                }

                list.Add(new CurveSegment(TableSize - end, segment.GetTransformedPoints(true, invert)));
                index--;
            }

            list.AddRange(segments);

            return list;
        }

        /// <summary>
        /// Fits the whole array when threshold is at least 0.9995 or both deviation sums exceed
        /// 0.5, meaning the data is close to neither symmetric nor antisymmetric. Otherwise only
        /// the second half is fitted and PrependMirrored builds the first, with invert set when the
        /// antisymmetric sum is the smaller. Mirrored starts are measured from TableSize, so they
        /// meet half only when values has TableSize entries.
        /// </summary>
        public static System.Collections.Generic.IList<CurveSegment> BuildCurve(double[] values, double threshold) {
            double evenDeviation, oddDeviation;
            ComputeSymmetricSums(values, out evenDeviation, out oddDeviation);

            if (threshold >= 0.9995 || (evenDeviation > 0.5 && oddDeviation > 0.5)) {
                return FitSegments(values, threshold, 0);
            }

            var invert = oddDeviation < evenDeviation;

            var half = values.Length / 2;
            var fitted = FitSegments(values, threshold, half);

            return PrependMirrored(fitted, invert);
        }

        public System.Collections.Generic.IList<CurveSegment> Segments {
            get {
                return segments;
            }
            private set {
                segments = value;
            }
        }

        /// <summary>
        /// Greedy cover of values from start to the end. At each position it tries every prefix
        /// length and keeps, separately for the line and the cubic, the longest prefix whose fit
        /// reaches threshold, then emits a cubic, linear or constant segment and moves past the
        /// covered points. Each position costs time quadratic in the remaining length.
        /// </summary>
        private static System.Collections.Generic.IList<CurveSegment> FitSegments(double[] values, double threshold, int start) {
            var segments = new System.Collections.Generic.List<CurveSegment>();

            var position = start;

            while (position < values.Length) {
                // runLength counts the leading values equal to values[position]; it is at least 1,
                // so the constant fallback always advances.
                var runLength = 1;

                var run = 0;
                while (run < values.Length - position) {
                    if (values[position + run] != values[position]) {
                        break;
                    }
                    runLength = run + 1;
                    run++;
                }

                var linearLength = 0;
                var linearFit = 0.0;
                var linearIntercept = 0.0;
                var linearSlope = 0.0;
                var cubicLength = 0;
                var cubicFit = 0.0;
                var cubic0 = 0.0;
                var cubic1 = 0.0;
                var cubic2 = 0.0;
                var cubic3 = 0.0;

                // powerSums[k] accumulates the sum of x^k for k 0 to 6 and momentSums[k] the sum
                // of value times x^k for k 0 to 3, with x the offset from position; these are the
                // sums the linear and cubic normal equations need.
                var powerSums = new double[7];
                var momentSums = new double[4];

                for (var index = 0; index < values.Length - position; index++) {
                    var count = index + 1;

                    double x = index;

                    var value = values[position + index];
                    var power = 1.0;
                    var moment = value;

                    for (var k = 0; k < powerSums.Length; k++) {
                        powerSums[k] += power;
                        power *= x;
                    }

                    for (var k = 0; k < momentSums.Length; k++) {
                        momentSums[k] += moment;
                        moment *= x;
                    }

                    var xMean = powerSums[1] / count;
                    var yMean = momentSums[0] / count;

                    // covariance and variance are both count times the sample values, so their
                    // ratio is still the least-squares slope.
                    var covariance = momentSums[1] - powerSums[1] * yMean;

                    var variance = powerSums[2] - powerSums[1] * xMean;
                    // Prefixes that are still one repeated value are left to the constant
                    // fallback; past the run at least two values differ, so the R squared
                    // denominator is non-zero and variance is positive.
                    if (count > runLength) {
                        if (variance > 0.0) {
                            var line = new LinearModel();
                            line.Slope = covariance / variance;
                            line.Intercept = yMean - line.Slope * xMean;

                            double lineFit;
                            if (TryComputeRSquared(values, yMean, line.Evaluate, position, count, out lineFit)) {
                                if (lineFit >= threshold) {
                                    linearFit = lineFit;
                                    linearLength = count;
                                    linearIntercept = line.Intercept;
                                    linearSlope = line.Slope;
                                }
                            }
                        }
                    }

                    if (count <= runLength) {
                        continue;
                    }

                    var cubic = new CubicModel();

                    // Entry aij is the sum of x^(i+j), the normal-equation matrix for a cubic; it
                    // is symmetric, so row and column naming is interchangeable.
                    var a00 = powerSums[0];
                    var a10 = powerSums[1];
                    var a20 = powerSums[2];
                    var a30 = powerSums[3];

                    var a01 = powerSums[1];
                    var a11 = powerSums[2];
                    var a21 = powerSums[3];
                    var a31 = powerSums[4];

                    var a02 = powerSums[2];
                    var a12 = powerSums[3];
                    var a22 = powerSums[4];
                    var a32 = powerSums[5];

                    var a03 = powerSums[3];
                    var a13 = powerSums[4];
                    var a23 = powerSums[5];
                    var a33 = powerSums[6];

                    // The sixteen entries are passed by reference, and the products below use them
                    // as the inverse matrix.
                    Polynomial.InvertMatrix4(ref a00, ref a01, ref a02, ref a03, ref a10, ref a11, ref a12, ref a13, ref a20, ref a21, ref a22, ref a23, ref a30, ref a31, ref a32, ref a33);

                    // Multiplying the inverse by the moment vector solves the normal equations for
                    // the four coefficients.
                    cubic.Coefficient0 = a00 * momentSums[0] + a10 * momentSums[1] + a20 * momentSums[2] + a30 * momentSums[3];
                    cubic.Coefficient1 = a01 * momentSums[0] + a11 * momentSums[1] + a21 * momentSums[2] + a31 * momentSums[3];
                    cubic.Coefficient2 = a02 * momentSums[0] + a12 * momentSums[1] + a22 * momentSums[2] + a32 * momentSums[3];
                    cubic.Coefficient3 = a03 * momentSums[0] + a13 * momentSums[1] + a23 * momentSums[2] + a33 * momentSums[3];

                    double curveFit;
                    if (TryComputeRSquared(values, yMean, cubic.Evaluate, position, count, out curveFit)) {
                        if (curveFit >= threshold) {
                            cubicFit = curveFit;
                            cubicLength = count;
                            cubic0 = cubic.Coefficient0;
                            cubic1 = cubic.Coefficient1;
                            cubic2 = cubic.Coefficient2;
                            cubic3 = cubic.Coefficient3;
                        }
                    }
                }

                // A cubic wins only when it covers more points than the line and fits strictly
                // better. It is stored as four control points sampled at 0, 1/3, 2/3 and all of
                // the last offset; for cubicLength 10 these are offsets 0, 3, 6 and 9.
                if (cubicLength > linearLength && cubicFit >= threshold && cubicFit > linearFit) {
                    var cubicLast = cubicLength - 1;

                    segments.Add(new CurveSegment(position, new[] {
                        Polynomial.EvaluateCubic(cubic0, cubic1, cubic2, cubic3, (0 / 3.0) * cubicLast),
                        Polynomial.EvaluateCubic(cubic0, cubic1, cubic2, cubic3, (1 / 3.0) * cubicLast),
                        Polynomial.EvaluateCubic(cubic0, cubic1, cubic2, cubic3, (2 / 3.0) * cubicLast),
                        Polynomial.EvaluateCubic(cubic0, cubic1, cubic2, cubic3, (3 / 3.0) * cubicLast)
                    }));

                    position += cubicLength;

                    continue;
                }

                if (linearLength > 0 && linearFit >= threshold) {
                    var linearLast = linearLength - 1;
                    // A line is stored by its two end values; for linearLength 5 these are the
                    // intercept and the intercept plus 4 times the slope.
                    segments.Add(new CurveSegment(position, new[] { linearIntercept, linearIntercept + linearSlope * linearLast }));

                    position += linearLength;

                    continue;
                }

                // No fit reached threshold, so a one-point segment covers the run of equal values.
                segments.Add(new CurveSegment(position, new[] { values[position] }));
                position += runLength;
            }

            return segments;
        }

        internal static int ReadHeaderInt(System.IO.BinaryReader reader, int keyA, int keyB) {
            // BinaryReader reads four bytes as a little-endian Int32 and advances the stream by
            // four.
            return reader.ReadInt32();
        }
    }
}
