/*
 * Loads plugin add-ins through Mono.Addins and keeps static lookup tables of endpoints, node types
 * and add-menu entries. EnsureAddinsInitialized creates folders under the user's application data
 * folder and initializes AddinManager once. It then refreshes the registry when a load has asked
 * for it. LoadEndPoints and LoadNodeTypes each build new collections and only then assign them to
 * the static fields. The lookup members return null or empty results until a load has run, and
 * LoadAddinsInBackground runs the same two loads on a new thread.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mono.Addins;
using Mono.Addins.Description;
using Mono.Addins.Setup;
using System.Threading;
using System.IO;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;
using System.Linq;
using System.Collections.ObjectModel;

namespace Mellenia.PluginApi
{
	internal static partial class AddinLoader
	{
		/// <summary>
		/// Set only after AddinManager.Initialize returns, so a throwing Initialize is retried on
		/// the next call.
		/// </summary>
		private static bool addinsInitialized;
		private static bool clearAddins;
		private static volatile int firstRun;
		private static volatile bool addinsPresent;
		private static Dictionary<string, TestEndPoint> endpoints;
		private static Dictionary<string, TypeExtensionNode<TestNodeAttribute>> nodeTypes;
		private static Dictionary<Type, string> nodeNames;
		private static ReadOnlyCollection<TestAddItemProperties> addItemTypes;
		private static string addinsPath;
		private static SetupService setupService;
		private static object syncRoot = new object();

		public static void ReloadAddins ()
		{
			addinsPresent = false;
			LoadAddins ();
		}

		public static void LoadAddins ()
		{
			// Makes the next EnsureAddinsInitialized call run a registry Update before the
			// extensions are read.
			clearAddins = true;
			LoadEndPoints ();
			LoadNodeTypes ();
		}

		/// <summary>
		/// The started thread is not joined, so callers must check NodeTypesNotLoaded or accept
		/// empty lookups until it finishes.
		/// </summary>
		public static void LoadAddinsInBackground (int state)
		{
			var worker = new BackgroundLoader ();
			worker.state = state;
			Interlocked.Increment (ref firstRun);
			var thd = new Thread (new ThreadStart (worker.Load));
			thd.Start ();
		}

		/// <summary>
		/// Each folder has its own try block, so a failure on one folder does not stop the others;
		/// errors are swallowed and would surface later in AddinManager.Initialize. Only the config
		/// and database folders get the Hidden attribute.
		/// </summary>
		static void PrepareFolders (string configPath, string addinsPath, string databasePath)
		{
			try {
				Directory.CreateDirectory (addinsPath);
			} catch {
			}
			try {
				Directory.CreateDirectory (configPath);
				new DirectoryInfo (configPath).Attributes |= FileAttributes.Hidden;
			} catch {
			}
			try {
				Directory.CreateDirectory (databasePath);
				new DirectoryInfo (databasePath).Attributes |= FileAttributes.Hidden;
			} catch {
			}
		}

		static void EnsureAddinsInitialized ()
		{
			// The loop runs at most once per process, because addinsInitialized is set only after
			// AddinManager.Initialize returns without throwing.
			while (!addinsInitialized) {
				string appDataFolder = Path.Combine (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), PacketSerialHelper.m (505479876)), PacketSerialHelper.m (505479879));
				addinsPath = Path.Combine (appDataFolder, PacketSerialHelper.m (505479878));
				string configPath = Path.Combine (appDataFolder, PacketSerialHelper.m (505479881));
				string databasePath = Path.Combine (appDataFolder, PacketSerialHelper.m (505479880));

				PrepareFolders (configPath, addinsPath, databasePath);
				AddinManager.Initialize (configPath, addinsPath, databasePath);
				addinsInitialized = true;
			}
			// If Update throws, clearAddins stays true and the next call tries the update again.
			while (clearAddins) {
				AddinManager.Registry.Update ();
				clearAddins = false;
			}
		}

		static void LoadEndPoints ()
		{
			EnsureAddinsInitialized ();
			var newEndPoints = new Dictionary<string, TestEndPoint> ();
			// The first endpoint seen for a name wins; for example, if two plugins both expose
			// "X", only the one enumerated first is kept.
			foreach (var endpoint in AddinManager.GetExtensionObjects<ITestPlugin> (true).SelectMany (GetEndPoints)) {
				if (!newEndPoints.ContainsKey (endpoint.Name)) {
					newEndPoints [endpoint.Name] = endpoint;
				}
			}
			// Assigned only once the dictionary is complete, so readers see either the old set or
			// the whole new one.
			endpoints = newEndPoints;
		}

		static void LoadNodeTypes ()
		{
			EnsureAddinsInitialized ();

			var newNodeTypes = new Dictionary<string, TypeExtensionNode<TestNodeAttribute>> ();
			var newTypeNames = new Dictionary<Type, string> ();
			var newAddItemTypes = new List<TestAddItemProperties> ();

			// A node is kept only when its XmlName is non-empty and both that name and its Type
			// are new, which keeps nodeTypes and nodeNames exact inverses. Each
			// TestAddMenuItemAttribute declared directly on the type adds one entry, so a type
			// with two such attributes yields two menu entries.
			foreach (var extNode in AddinManager.GetExtensionNodes<TypeExtensionNode<TestNodeAttribute>> (typeof(ITestNode))) {
				if (!string.IsNullOrEmpty (extNode.Data.XmlName)) {
					if (!newNodeTypes.ContainsKey (extNode.Data.XmlName)) {
						if (!newTypeNames.ContainsKey (extNode.Type)) {
							newNodeTypes [extNode.Data.XmlName] = extNode;
							newTypeNames [extNode.Type] = extNode.Data.XmlName;
							object[] attributes = extNode.Type.GetCustomAttributes (typeof(TestAddMenuItemAttribute), false);
							foreach (var attribute in attributes) {
								newAddItemTypes.Add (new TestAddItemProperties {
									Type = extNode.Type,
									Attribute = (TestAddMenuItemAttribute)attribute
								});
							}
						}
					}
				}
			}

			nodeTypes = newNodeTypes;
			nodeNames = newTypeNames;
			addItemTypes = new ReadOnlyCollection<TestAddItemProperties> (newAddItemTypes);
		}

		/// <summary>
		/// Stays true until a LoadNodeTypes call has finished, because addItemTypes is the last
		/// field it assigns.
		/// </summary>
		public static bool NodeTypesNotLoaded ()
		{
			return addItemTypes == null;
		}

		public static SetupService SetupService {
			get {
				EnsureAddinsInitialized ();
				// Created on first access against the registry initialized just above, then
				// reused.
				return setupService ?? (setupService = new SetupService (AddinManager.Registry));
			}
		}

		public static object SyncRoot {
			get { return syncRoot; }
		}

		#region Core Lookups

		static IEnumerable<TestEndPoint> GetEndPoints (ITestPlugin plugin)
		{
			return plugin.AllEndPoints;
		}

		public static Type GetTypeFromName (string xmlName)
		{
			TypeExtensionNode<TestNodeAttribute> node;
			return nodeTypes != null && nodeTypes.TryGetValue (xmlName, out node) ? node.Type : null;
		}

		public static string GetNodeName (Type type)
		{
			string name;
			return nodeNames != null && nodeNames.TryGetValue (type, out name) ? name : null;
		}

		public static TestEndPoint GetEndPoint (string name)
		{
			TestEndPoint endPoint;
			return endpoints != null && endpoints.TryGetValue (name, out endPoint) ? endPoint : null;
		}

		public static IEnumerable<TestEndPoint> AllEndPoints {
			// Returns the value collection of whichever dictionary is current at the time of the
			// call.
			get { return endpoints != null ? endpoints.Values : Enumerable.Empty<TestEndPoint> (); }
		}

		public static IEnumerable<TestAddItemProperties> AddItemTypes {
			get { return addItemTypes ?? Enumerable.Empty<TestAddItemProperties> (); }
		}
		#endregion

		private sealed partial class BackgroundLoader
		{
			public int state;

			/// <summary>
			/// Same order as LoadAddins, but without setting clearAddins, so the registry is only
			/// updated if an earlier call asked for it.
			/// </summary>
			public void Load ()
			{
				LoadEndPoints ();
				LoadNodeTypes ();
			}
		}

		/// <summary>
		/// One entry per menu attribute, pairing the node type with that attribute.
		/// </summary>
		public struct TestAddItemProperties
		{
			public Type Type;
			public TestAddMenuItemAttribute Attribute;
		}
	}
}
