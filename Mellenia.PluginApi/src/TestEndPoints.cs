/*
 * Builds a fixed catalogue of TestEndPoint objects as public static readonly fields. Each field
 * comes from one call to TestEndPoint.New, which receives the results of PacketSerialHelper.O and
 * PacketSerialHelper.m for a pair of integer arguments. The static field initializers set all
 * fields in declaration order when the runtime initializes the type, and the fields cannot be
 * reassigned afterwards. Logs then gathers the nine Log entries, in order, into a read-only list,
 * which is why it is declared last. The class holds no instance state, so every caller shares the
 * same endpoint objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mellenia.PluginApi.SerialPorts;

namespace Mellenia.PluginApi
{
	/// <summary>
	/// List of all TestEndPoints.
	/// </summary>
	public class TestEndPoints
	{
		/// <summary>
		/// TestEndPoint definition of Motor 1.
		/// </summary>
		/// <value>The motor1.</value>
		public static readonly TestEndPoint Motor1 = TestEndPoint.New(PacketSerialHelper.O(45447524), PacketSerialHelper.m(505479883));
		/// <summary>
		/// Like Motor1 and every field below, Motor2 is assigned once during type initialization,
		/// and every later read returns that same reference. The readonly modifier only stops the
		/// field from being reassigned. It does not by itself make the TestEndPoint it points to
		/// unchangeable.
		/// </summary>
		public static readonly TestEndPoint Motor2 = TestEndPoint.New(PacketSerialHelper.O(45447527), PacketSerialHelper.m(505479882));
		/// <summary>
		/// If TestEndPoint.New or either PacketSerialHelper call throws while any initializer in
		/// this class runs, the whole type initializer fails, not just this field. The first access
		/// to any member then raises TypeInitializationException, and every later access keeps
		/// failing for the rest of the application domain.
		/// </summary>
		public static readonly TestEndPoint Throttle = TestEndPoint.New(PacketSerialHelper.O(45447526), PacketSerialHelper.m(505479885));
		public static readonly TestEndPoint Turning = TestEndPoint.New(PacketSerialHelper.O(45447529), PacketSerialHelper.m(505479884));
		/// <summary>
		/// Value, Value1 and Value2 are separate fields, each built by its own call to
		/// TestEndPoint.New with its own argument pair. Unlike the Log fields, no list in this
		/// class groups them.
		/// </summary>
		public static readonly TestEndPoint Value = TestEndPoint.New(PacketSerialHelper.O(45447528), PacketSerialHelper.m(505479887));
		public static readonly TestEndPoint Value1 = TestEndPoint.New(PacketSerialHelper.O(45447531), PacketSerialHelper.m(505479886));
		public static readonly TestEndPoint Value2 = TestEndPoint.New(PacketSerialHelper.O(45447530), PacketSerialHelper.m(505479889));
		public static readonly TestEndPoint Control = TestEndPoint.New(PacketSerialHelper.O(45447533), PacketSerialHelper.m(505479888));
		public static readonly TestEndPoint Input = TestEndPoint.New(PacketSerialHelper.O(45447532), PacketSerialHelper.m(505479891));
		public static readonly TestEndPoint Input1 = TestEndPoint.New(PacketSerialHelper.O(45447535), PacketSerialHelper.m(505479890));
		public static readonly TestEndPoint Input2 = TestEndPoint.New(PacketSerialHelper.O(45447534), PacketSerialHelper.m(505479893));
		public static readonly TestEndPoint Enable = TestEndPoint.New(PacketSerialHelper.O(45447537), PacketSerialHelper.m(505479892));
		public static readonly TestEndPoint Reset = TestEndPoint.New(PacketSerialHelper.O(45447536), PacketSerialHelper.m(505479895));
		public static readonly TestEndPoint Period = TestEndPoint.New(PacketSerialHelper.O(45447539), PacketSerialHelper.m(505479894));
		public static readonly TestEndPoint Amplitude = TestEndPoint.New(PacketSerialHelper.O(45447538), PacketSerialHelper.m(505479897));
		public static readonly TestEndPoint Frequency = TestEndPoint.New(PacketSerialHelper.O(45447541), PacketSerialHelper.m(505479896));
		public static readonly TestEndPoint Phase = TestEndPoint.New(PacketSerialHelper.O(45447540), PacketSerialHelper.m(505479899));
		public static readonly TestEndPoint DutyCycle = TestEndPoint.New(PacketSerialHelper.O(45447543), PacketSerialHelper.m(505479898));
		public static readonly TestEndPoint Become0 = TestEndPoint.New(PacketSerialHelper.O(45447542), PacketSerialHelper.m(505479901));
		public static readonly TestEndPoint Become1 = TestEndPoint.New(PacketSerialHelper.O(45447545), PacketSerialHelper.m(505479900));
		public static readonly TestEndPoint Text = TestEndPoint.New(PacketSerialHelper.O(45447544), PacketSerialHelper.m(505479903));
		public static readonly TestEndPoint LeftRight = TestEndPoint.New(PacketSerialHelper.O(45447547), PacketSerialHelper.m(505479902));
		public static readonly TestEndPoint UpDown = TestEndPoint.New(PacketSerialHelper.O(45447546), PacketSerialHelper.m(505479905));
		/// <summary>
		/// X, Y, Z and W are single-letter field names kept as declared. Outside this class they
		/// are reached as TestEndPoints.X and so on, or through a using static directive.
		/// </summary>
		public static readonly TestEndPoint X = TestEndPoint.New(PacketSerialHelper.O(45447549), PacketSerialHelper.m(505479904));
		public static readonly TestEndPoint Y = TestEndPoint.New(PacketSerialHelper.O(45447548), PacketSerialHelper.m(505479907));
		public static readonly TestEndPoint Z = TestEndPoint.New(PacketSerialHelper.O(45447551), PacketSerialHelper.m(505479906));
		public static readonly TestEndPoint W = TestEndPoint.New(PacketSerialHelper.O(45447550), PacketSerialHelper.m(505479909));
		/// <summary>
		/// The Hat fields follow the same pattern as the rest: one New call each, with nothing in
		/// this class pairing the X and Y entries together.
		/// </summary>
		public static readonly TestEndPoint Hat1X = TestEndPoint.New(PacketSerialHelper.O(45447489), PacketSerialHelper.m(505479908));
		public static readonly TestEndPoint Hat1Y = TestEndPoint.New(PacketSerialHelper.O(45447488), PacketSerialHelper.m(505479911));
		public static readonly TestEndPoint Hat2X = TestEndPoint.New(PacketSerialHelper.O(45447491), PacketSerialHelper.m(505479910));
		public static readonly TestEndPoint Hat2Y = TestEndPoint.New(PacketSerialHelper.O(45447490), PacketSerialHelper.m(505479913));
		public static readonly TestEndPoint Integer = TestEndPoint.New(PacketSerialHelper.O(45447493), PacketSerialHelper.m(505479912));
		public static readonly TestEndPoint Fraction = TestEndPoint.New(PacketSerialHelper.O(45447492), PacketSerialHelper.m(505479915));
		public static readonly TestEndPoint Output = TestEndPoint.New(PacketSerialHelper.O(45447495), PacketSerialHelper.m(505479914));
		public static readonly TestEndPoint Result = TestEndPoint.New(PacketSerialHelper.O(45447494), PacketSerialHelper.m(505479917));
		public static readonly TestEndPoint Edge = TestEndPoint.New(PacketSerialHelper.O(45447497), PacketSerialHelper.m(505479916));
		public static readonly TestEndPoint Level = TestEndPoint.New(PacketSerialHelper.O(45447496), PacketSerialHelper.m(505479919));
		public static readonly TestEndPoint CountUp = TestEndPoint.New(PacketSerialHelper.O(45447499), PacketSerialHelper.m(505479918));
		public static readonly TestEndPoint CountDown = TestEndPoint.New(PacketSerialHelper.O(45447498), PacketSerialHelper.m(505479921));
		public static readonly TestEndPoint Byte = TestEndPoint.New(PacketSerialHelper.O(45447501), PacketSerialHelper.m(505479920));
		/// <summary>
		/// The Bit fields are declared from Bit8 down to Bit1, so Bit8 is initialized first. No
		/// code in this class depends on that order, and these fields are not collected into an
		/// indexed list. Mapping a bit number to a field therefore has to be written by name.
		/// </summary>
		public static readonly TestEndPoint Bit8 = TestEndPoint.New(PacketSerialHelper.O(45447500), PacketSerialHelper.m(505479923));
		public static readonly TestEndPoint Bit7 = TestEndPoint.New(PacketSerialHelper.O(45447503), PacketSerialHelper.m(505479922));
		public static readonly TestEndPoint Bit6 = TestEndPoint.New(PacketSerialHelper.O(45447502), PacketSerialHelper.m(505479925));
		public static readonly TestEndPoint Bit5 = TestEndPoint.New(PacketSerialHelper.O(45447505), PacketSerialHelper.m(505479924));
		public static readonly TestEndPoint Bit4 = TestEndPoint.New(PacketSerialHelper.O(45447504), PacketSerialHelper.m(505479927));
		public static readonly TestEndPoint Bit3 = TestEndPoint.New(PacketSerialHelper.O(45447507), PacketSerialHelper.m(505479926));
		public static readonly TestEndPoint Bit2 = TestEndPoint.New(PacketSerialHelper.O(45447506), PacketSerialHelper.m(505479929));
		public static readonly TestEndPoint Bit1 = TestEndPoint.New(PacketSerialHelper.O(45447509), PacketSerialHelper.m(505479928));
		/// <summary>
		/// The Button fields likewise run from Button12 down to Button1 in declaration order. Only
		/// initialization order follows from this, and nothing in this class relies on it.
		/// </summary>
		public static readonly TestEndPoint Button12 = TestEndPoint.New(PacketSerialHelper.O(45447508), PacketSerialHelper.m(505479931));
		public static readonly TestEndPoint Button11 = TestEndPoint.New(PacketSerialHelper.O(45447511), PacketSerialHelper.m(505479930));
		public static readonly TestEndPoint Button10 = TestEndPoint.New(PacketSerialHelper.O(45447510), PacketSerialHelper.m(505479933));
		public static readonly TestEndPoint Button9 = TestEndPoint.New(PacketSerialHelper.O(45447513), PacketSerialHelper.m(505479932));
		public static readonly TestEndPoint Button8 = TestEndPoint.New(PacketSerialHelper.O(45447512), PacketSerialHelper.m(505479935));
		public static readonly TestEndPoint Button7 = TestEndPoint.New(PacketSerialHelper.O(45447515), PacketSerialHelper.m(505479934));
		public static readonly TestEndPoint Button6 = TestEndPoint.New(PacketSerialHelper.O(45447514), PacketSerialHelper.m(505479809));
		public static readonly TestEndPoint Button5 = TestEndPoint.New(PacketSerialHelper.O(45447517), PacketSerialHelper.m(505479808));
		public static readonly TestEndPoint Button4 = TestEndPoint.New(PacketSerialHelper.O(45447516), PacketSerialHelper.m(505479811));
		public static readonly TestEndPoint Button3 = TestEndPoint.New(PacketSerialHelper.O(45447519), PacketSerialHelper.m(505479810));
		public static readonly TestEndPoint Button2 = TestEndPoint.New(PacketSerialHelper.O(45447518), PacketSerialHelper.m(505479813));
		public static readonly TestEndPoint Button1 = TestEndPoint.New(PacketSerialHelper.O(45447457), PacketSerialHelper.m(505479812));
		public static readonly TestEndPoint Position = TestEndPoint.New(PacketSerialHelper.O(45447456), PacketSerialHelper.m(505479815));
		public static readonly TestEndPoint L = TestEndPoint.New(PacketSerialHelper.O(45447459), PacketSerialHelper.m(505479814));
		public static readonly TestEndPoint R = TestEndPoint.New(PacketSerialHelper.O(45447458), PacketSerialHelper.m(505479817));
		public static readonly TestEndPoint Set = TestEndPoint.New(PacketSerialHelper.O(45447461), PacketSerialHelper.m(505479816));
		public static readonly TestEndPoint Temperature1 = TestEndPoint.New(PacketSerialHelper.O(45447460), PacketSerialHelper.m(505479819));
		public static readonly TestEndPoint Temperature2 = TestEndPoint.New(PacketSerialHelper.O(45447463), PacketSerialHelper.m(505479818));
		public static readonly TestEndPoint BatteryVoltage = TestEndPoint.New(PacketSerialHelper.O(45447462), PacketSerialHelper.m(505479821));
		/// <summary>
		/// The Error fields are ordinary endpoints like the others. Nothing here groups them or
		/// marks them apart, so code that needs all of them must name each one.
		/// </summary>
		public static readonly TestEndPoint ErrorOvercurrent = TestEndPoint.New(PacketSerialHelper.O(45447465), PacketSerialHelper.m(505479820));
		public static readonly TestEndPoint ErrorOvertemperature = TestEndPoint.New(PacketSerialHelper.O(45447464), PacketSerialHelper.m(505479823));
		public static readonly TestEndPoint ErrorOvervoltage = TestEndPoint.New(PacketSerialHelper.O(45447467), PacketSerialHelper.m(505479822));
		public static readonly TestEndPoint ErrorUndervoltage = TestEndPoint.New(PacketSerialHelper.O(45447466), PacketSerialHelper.m(505479825));
		public static readonly TestEndPoint ErrorDeadband1 = TestEndPoint.New(PacketSerialHelper.O(45447469), PacketSerialHelper.m(505479824));
		public static readonly TestEndPoint ErrorDeadband2 = TestEndPoint.New(PacketSerialHelper.O(45447468), PacketSerialHelper.m(505479827));
		public static readonly TestEndPoint ErrorTimedOut = TestEndPoint.New(PacketSerialHelper.O(45447471), PacketSerialHelper.m(505479826));
		/// <summary>
		/// Log1 through Log9 must stay declared above Logs, because static initializers run top to
		/// bottom. If a Log field were moved below Logs, it would still hold null when the array is
		/// built. That null would then stay in the list permanently.
		/// </summary>
		public static readonly TestEndPoint Log1 = TestEndPoint.New(PacketSerialHelper.O(45447470), PacketSerialHelper.m(505479829));
		public static readonly TestEndPoint Log2 = TestEndPoint.New(PacketSerialHelper.O(45447473), PacketSerialHelper.m(505479828));
		public static readonly TestEndPoint Log3 = TestEndPoint.New(PacketSerialHelper.O(45447472), PacketSerialHelper.m(505479831));
		public static readonly TestEndPoint Log4 = TestEndPoint.New(PacketSerialHelper.O(45447475), PacketSerialHelper.m(505479830));
		public static readonly TestEndPoint Log5 = TestEndPoint.New(PacketSerialHelper.O(45447474), PacketSerialHelper.m(505479833));
		public static readonly TestEndPoint Log6 = TestEndPoint.New(PacketSerialHelper.O(45447477), PacketSerialHelper.m(505479832));
		public static readonly TestEndPoint Log7 = TestEndPoint.New(PacketSerialHelper.O(45447476), PacketSerialHelper.m(505479835));
		public static readonly TestEndPoint Log8 = TestEndPoint.New(PacketSerialHelper.O(45447479), PacketSerialHelper.m(505479834));
		/// <summary>
		/// Log9 is the last entry Logs captures. A new Log field needs both a declaration above
		/// Logs and an entry in its array, or the list stays at nine items.
		/// </summary>
		public static readonly TestEndPoint Log9 = TestEndPoint.New(PacketSerialHelper.O(45447478), PacketSerialHelper.m(505479837));

		/// <summary>
		/// Wraps a new array in a ReadOnlyCollection, so Count is 9, Logs[0] is Log1 and Logs[8] is
		/// Log9. Calling Add, Remove or Insert, or setting an item through the IList interface,
		/// throws NotSupportedException. The backing array is never exposed, so the list's contents
		/// cannot change after initialization.
		/// </summary>
		public static readonly IList<TestEndPoint> Logs = new ReadOnlyCollection<TestEndPoint>(
			new[] {Log1, Log2, Log3, Log4, Log5, Log6, Log7, Log8, Log9});
	}
}
