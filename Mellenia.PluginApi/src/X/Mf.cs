using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mono.Addins;
using Mono.Addins.Description;
using Mono.Addins.Setup;
using System.Threading;
using System.IO;
using Mellenia.PluginApi;
using Mellenia.PluginApi.Options;
using Mellenia.PluginApi.SerialPorts;
using System.Linq;
using System.Collections.ObjectModel;

namespace X
{
	internal static partial class m
	{
		private static bool videFound;
		private static bool clearAddins;
		private static volatile int firstRun;
		private static volatile bool videPresent;
		private static Dictionary<string, TestEndPoint> endpoints;
		private static Dictionary<string, TypeExtensionNode<TestNodeAttribute>> nodeTypes;
		private static Dictionary<Type, string> nodeNames;
		private static ReadOnlyCollection<TestAddItemProperties> addItemTypes;
		private static string videPath;
		private static SetupService setupService;
		private static object osBasicLock = new object();

		public static void YW ()
		{
			videPresent = false;
			Yt ();
		}

		public static void Yt ()
		{
			clearAddins = true;
			LoadEndPoints ();
			LoadNodeTypes ();
		}

		public static void F (int state)
		{
			var worker = new sj ();
			worker.j = state;
			TestNodeAttribute.Y (ref firstRun, 951, 914);
			var thd = new Thread (new ThreadStart (worker.YW));
			thd.Start ();
		}

		static void PrepareFolders (string configPath, string addinsPath, string databasePath)
		{
			try {
				PacketSerialReceiver.Y (addinsPath, 156, 225);
			} catch {
			}
			try {
				PacketSerialReceiver.Y (configPath, 862, 803);
				DirectoryInfo folder = new DirectoryInfo (configPath);
				CheckBoxField.Y (folder, TestNode.i (folder, 126, 84) | FileAttributes.Hidden, 264, 382);
			} catch {
			}
			try {
				PacketSerialReceiver.Y (databasePath, 691, 718);
				new DirectoryInfo (databasePath).Attributes |= FileAttributes.Hidden;
			} catch {
			}
		}

		static void EnsureAddinsInitialized ()
		{
			// The loop runs at most once per process, because videFound is set only after
			// AddinManager.Initialize returns without throwing.
			while (!videFound) {
				string videFolderP = TestNodeAttribute.i (TestNodeAttribute.i (TestPluginAttribute.m (Environment.SpecialFolder.ApplicationData, 104, 106), PacketSerialHelper.m (505479876), 874, 889), PacketSerialHelper.m (505479879), 634, 617);
				videPath = TestNodeAttribute.i (videFolderP, PacketSerialHelper.m (505479878), 787, 768);
				string localAddinsPath = TestNodeAttribute.i (videFolderP, PacketSerialHelper.m (505479881), 776, 795);
				string configAddinsPath = TestNodeAttribute.i (videFolderP, PacketSerialHelper.m (505479880), 860, 847);

				// Folders are created before the add-in manager is initialized so its paths
				// already exist; each folder step swallows its own failure so one bad path does
				// not block the others.
				PrepareFolders (localAddinsPath, videPath, configAddinsPath);
				AddinManager.Initialize (localAddinsPath, videPath, configAddinsPath);
				videFound = true;
			}
			// The registry is rescanned only when clearAddins is set, and the flag is reset after
			// one update.
			while (clearAddins) {
				AddinManager.Registry.Update ();
				clearAddins = false;
			}
		}

		static void LoadEndPoints ()
		{
			EnsureAddinsInitialized ();
			var newEndPoints = new Dictionary<string, TestEndPoint> ();
			// When two plugins expose endpoints with the same name, the first one enumerated wins
			// and later ones are dropped silently.
			foreach (var endpoint in AddinManager.GetExtensionObjects<ITestPlugin> (true).SelectMany (GetEndPoints)) {
				if (!newEndPoints.ContainsKey (endpoint.Name)) {
					newEndPoints [endpoint.Name] = endpoint;
				}
			}
			// The new dictionary is built fully before being assigned, so readers see either the
			// old set or the complete new one, never a partial one.
			endpoints = newEndPoints;
		}

		static void LoadNodeTypes ()
		{
			EnsureAddinsInitialized ();

			var newNodeTypes = new Dictionary<string, TypeExtensionNode<TestNodeAttribute>> ();
			var newTypeNames = new Dictionary<Type, string> ();
			var newAddItemTypes = new List<TestAddItemProperties> ();

			foreach (var extNode in AddinManager.GetExtensionNodes<TypeExtensionNode<TestNodeAttribute>> (TestPlugin.i (typeof(ITestNode).TypeHandle, 809, 857))) {
				// Node types with a null or empty XmlName are skipped.
				if (!PluginHelper.m (extNode.Data.XmlName, 576, 592)) {
					// A node is registered only if both its XML name and its type are unused; the
					// first node enumerated wins on either kind of duplicate.
					if (!newNodeTypes.ContainsKey (extNode.Data.XmlName)) {
						if (!newTypeNames.ContainsKey (FilenameField.Y (extNode, 825, 880))) {
							newNodeTypes [extNode.Data.XmlName] = extNode;
							newTypeNames [FilenameField.Y (extNode, 4, 77)] = extNode.Data.XmlName;
							object[] attributes = PacketSerialSender.Y (FilenameField.Y (extNode, 93, 20), TestPlugin.i (typeof(TestAddMenuItemAttribute).TypeHandle, 117, 5), false, 630, 591);
							foreach (var attribute in attributes) {
								newAddItemTypes.Add (new TestAddItemProperties {
									Type = FilenameField.Y (extNode, 249, 176),
									Attribute = (TestAddMenuItemAttribute)attribute
								});
							}
						}
					}
				}
			}

			// All three lookups are replaced together after the scan, keeping nodeTypes and
			// nodeNames as inverse maps of each other.
			nodeTypes = newNodeTypes;
			nodeNames = newTypeNames;
			addItemTypes = new ReadOnlyCollection<TestAddItemProperties> (newAddItemTypes);
		}

		public static bool ii ()
		{
			// A null addItemTypes means node types have not been loaded yet.
			return addItemTypes == null;
		}

		public static SetupService av {
			get {
				EnsureAddinsInitialized ();
				return setupService ?? (setupService = new SetupService (AddinManager.Registry));
			}
		}

		public static object aw {
			get { return osBasicLock; }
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
			get { return endpoints != null ? endpoints.Values : Enumerable.Empty<TestEndPoint> (); }
		}

		public static IEnumerable<TestAddItemProperties> AddItemTypes {
			get { return addItemTypes ?? Enumerable.Empty<TestAddItemProperties> (); }
		}
		#endregion

		private sealed partial class sj
		{
			public int j;

			public void YW ()
			{
				LoadEndPoints ();
				LoadNodeTypes ();
			}
		}

		public struct TestAddItemProperties
		{
			public Type Type;
			public TestAddMenuItemAttribute Attribute;
		}
	}
}
