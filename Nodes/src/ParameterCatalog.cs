using System;
using System.Linq;

namespace Nodes
{
	/// <summary>
	/// The device parameters a settings profile binds. Slot compares these by reference, so each
	/// parameter is this one object everywhere. Their names are the paths of a settings file.
	/// </summary>
	public static class ParameterCatalog
	{
		public static readonly TypedValue Unknown = TypedValue.Create("Unknown", typeof(CalibrationTable));
		public static readonly TypedValue Gain = TypedValue.Create("Gain", typeof(double));
		public static readonly TypedValue Offset = TypedValue.Create("Offset", typeof(double));
		public static readonly TypedValue Scale = TypedValue.Create("Scale", typeof(double));
		public static readonly TypedValue Limit = TypedValue.Create("Limit", typeof(double));
		public static readonly TypedValue Ratio = TypedValue.Create("Ratio", typeof(double));
		public static readonly TypedValue Threshold = TypedValue.Create("Threshold", typeof(double));
		public static readonly TypedValue Timeout = TypedValue.Create("Timeout", typeof(double));
		public static readonly TypedValue Speed = TypedValue.Create("Speed", typeof(double));
		public static readonly TypedValue Delay = TypedValue.Create("Delay", typeof(double));
		public static readonly TypedValue Ceiling = TypedValue.Create("Ceiling", typeof(double));
		public static readonly TypedValue Floor = TypedValue.Create("Floor", typeof(double));
		public static readonly TypedValue Minimum = TypedValue.Create("Minimum", typeof(double));
		public static readonly TypedValue Maximum = TypedValue.Create("Maximum", typeof(double));
		public static readonly TypedValue Step = TypedValue.Create("Step", typeof(double));
		public static readonly TypedValue Reference = TypedValue.Create("Reference", typeof(double));
		public static readonly TypedValue Tolerance = TypedValue.Create("Tolerance", typeof(double));
		public static readonly TypedValue Default = TypedValue.Create("Default", typeof(double));

		private static readonly TypedValue[] All =
		{
			Unknown, Gain, Offset, Scale, Limit, Ratio, Threshold, Timeout, Speed, Delay, Ceiling, Floor,
			Minimum, Maximum, Step, Reference, Tolerance, Default
		};

		/// <summary>
		/// The parameter stored under a settings-file path, or null when there is none.
		/// </summary>
		public static TypedValue Find(string path)
		{
			return All.FirstOrDefault(value => value.Name == path);
		}
	}
}
