/*
 * Groups small helpers for the node graph. TextJoiner joins names after wrapping any that hold
 * operator characters in @ marks, and TypedValue holds a name, type and optional description that
 * can only be built through Create. EndPointBinding records a wire between two nodes' end points
 * and names it after its input end, using per-node numeric keys.
 */
using System;
using System.Linq;
using Mono.Addins;
using Mellenia.PluginApi;

namespace Nodes
{
    static class TextJoiner
    {
        /// <summary>
        /// Any of these characters in a name makes GuardReservedNames quote it.
        /// </summary>
        private static char[] operatorChars = @"-+/\*=?~".ToCharArray();

        public static string JoinTransformed(string[] names)
        {
            // The separator is the literal text "Mellenia.{0}"; it is not a format string. For
            // example, {"a","b-c"} gives "aMellenia.{0}@b-c@".
            return string.Join(@"Mellenia.{0}", names.Select(GuardReservedNames).ToArray());
        }

        static string GuardReservedNames(string name)
        {
            if (name.IndexOfAny(operatorChars) >= 0)
                return "@" + name.Replace("@", "@@") + "@";
            return name;
        }
    }

    public partial class TypedValue
    {
        public Type Type { get; private set; }
        public string Name { get; private set; }

        private string description;
        public string Description
        {
            get { return description; }
            private set { description = value; }
        }

        private TypedValue(string name, Type type, string description)
        {
            Name = name;
            Type = type;
            Description = description;
        }

        public static TypedValue Create(string name, Type type)
        {
            // Leaves Description null.
            return Create(name, type, null);
        }

        public static TypedValue Create(string name, Type type, string description)
        {
            return new TypedValue(name, type, description);
        }
    }

    public class EndPointBinding
    {
        ITestNode first;
        TestEndPoint firstUsed;
        ITestNode second;
        TestEndPoint secondUsed;

        public ITestNode First
        {
            get { return first; }
            set { first = value; }
        }

        public TestEndPoint FirstUsed
        {
            get { return firstUsed; }
            set { firstUsed = value; }
        }

        public ITestNode Second
        {
            get { return second; }
            set { second = value; }
        }

        public TestEndPoint SecondUsed
        {
            get { return secondUsed; }
            set { secondUsed = value; }
        }

        /// <summary>
        /// Names the input end (node and end point) the wire feeds, so a graph keeps one wire per
        /// input.
        /// </summary>
        public string Name
        {
            get { return NodeKey(second) + "." + (secondUsed == null ? "" : secondUsed.Name); }
        }

        /// <summary>
        /// Maps each node to a number without keeping the node alive, and the entry goes away once
        /// the node is collected.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ITestNode, object> nodeKeys =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ITestNode, object>();
        static int lastNodeKey;

        static string NodeKey(ITestNode node)
        {
            // The first lookup of a node takes the next counter value and later lookups return the
            // same one, so the first node seen gets "1" and a null node gives "". For example, a
            // second node keyed 1 with end point "In" gives a Name of "1.In".
            return node == null ? "" : nodeKeys.GetValue(node, n => System.Threading.Interlocked.Increment(ref lastNodeKey)).ToString();
        }
    }
}
