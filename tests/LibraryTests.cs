using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text;
using Telsatix.GameLibrary;
using Telsatix.GameLibrary.StreamFinders;
using UnityEngine;
using Xunit;
using Logger = Telsatix.GameLibrary.Logger;

// Test-only behaviours: SharedMonoBehaviour<T> and SingletonBehaviours keep one static per type,
// so each test uses its own.
public class FindProbe : MonoBehaviour { }
public class CreateProbe : MonoBehaviour { }
public class AssetProbe : MonoBehaviour { }
public class MissingAssetProbe : MonoBehaviour { }
public class SbProbe : SingletonBehaviour<SbProbe> { }
public class SerProbe : SerializedSingletonBehaviour<SerProbe> { }
public class FoundSingleton : MonoBehaviour, ISingletonBehaviour { }
public class MadeSingleton : MonoBehaviour, ISingletonBehaviour { }
public class PlainSingleton { }
public interface IProbe { }
public class ProbeBehaviour : MonoBehaviour, IProbe { }
public class HostBehaviour : MonoBehaviour { }

public class LibraryTests : GameTest
{
	// The base class deletes DataFolder at the end; these tests run no frame that would make it.
	public LibraryTests() { Directory.CreateDirectory(DataFolder); }

	// ---- logging

	static string Unique(string name) { return Guid.NewGuid().ToString("N") + "." + name; }

	static string Written(MemoryStream stream, StreamHandler handler)
	{
		// MemoryStream.ToArray still works once the stream is closed.
		handler.Close();
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	[Fact]
	public void LoggerWritesFormattedRecordsToItsStreamAndEveryAncestor()
	{
		string root = Guid.NewGuid().ToString("N");
		MemoryStream childOut = new MemoryStream(), parentOut = new MemoryStream(), topOut = new MemoryStream();
		StreamHandler child = new StreamHandler(childOut, new UTF8Encoding(false));
		StreamHandler parent = new StreamHandler(parentOut, new UTF8Encoding(false));
		StreamHandler top = new StreamHandler(topOut, new UTF8Encoding(false));
		// Only the middle handler has a formatter; the other two write the bare message.
		parent.formatter = r => r.levelName + "|" + r.loggerName + "|" + r.message;
		Logging.GetLogger(root + ".a.b").AddHandler(child);
		Logging.GetLogger(root + ".a").AddHandler(parent);
		Logging.GetLogger(root).AddHandler(top);
		// Level 25 gets a name, and an unnamed level prints as "Level 26".
		Logging.AddLevelName(25, "NOTICE");

		// GetLogger returns one shared logger per name, so the names here carry a GUID to stay
		// apart from other tests.
		Assert.Same(Logging.GetLogger(root + ".a.b"), Logging.GetLogger(root + ".a.b"));
		// With arguments the message is formatted; without them, braces pass through untouched.
		Logging.GetLogger(root + ".a.b").Log(25, "{0} + {1}", 1, 2);
		Logging.GetLogger(root + ".a.b").LogInfo("{plain}");
		// Logged at ".a", this reaches the parent and top handlers but not the child, because
		// records climb to ancestors only.
		Logging.GetLogger(root + ".a").LogError("mid");

		Assert.Equal("1 + 2\n{plain}\n", Written(childOut, child));
		Assert.Equal("NOTICE|" + root + ".a.b|1 + 2\nINFO|" + root + ".a.b|{plain}\nERROR|" + root + ".a|mid\n", Written(parentOut, parent));
		Assert.Equal("1 + 2\n{plain}\nmid\n", Written(topOut, top));
		Assert.Equal("Level 26", Logging.GetLevelName(26));
	}

	[Fact]
	public void LevelsAndFiltersDropRecordsAtLoggerAndHandler()
	{
		// A unique name keeps each test's logger to itself.
		string name = Unique("levels");
		MemoryStream stream = new MemoryStream();
		StreamHandler handler = new StreamHandler(stream, new UTF8Encoding(false));
		Logger logger = Logging.GetLogger(name);
		logger.AddHandler(handler);
		// Logger level 20 drops debug and handler level 30 drops info. The handler filter drops
		// level 40, and the logger filter drops "secret" until it is removed.
		logger.minLevel = 20;
		handler.minLevel = 30;
		LogFilter noSecret = r => !r.message.Contains("secret");
		logger.AddFilter(noSecret);
		handler.AddFilter(r => r.level != 40);

		logger.LogDebug("below logger");
		logger.LogInfo("below handler");
		logger.LogWarning("warning");
		logger.LogError("dropped by handler filter");
		logger.LogCritical("secret");
		logger.RemoveFilter(noSecret);
		logger.LogCritical("secret kept");
		int disabled = Logging.disabledLevel;
		try
		{
			// disabledLevel drops its own level too, so a warning at 30 is lost while critical
			// passes. Negative values are refused.
			Logging.disabledLevel = 30;
			logger.LogWarning("disabled at 30");
			logger.LogCritical("above disabled");
			Assert.Throws<AssertionException>(() => Logging.disabledLevel = -1);
		}
		finally
		{
			// Logging is static, so the old level must be restored even if an assertion fails.
			Logging.disabledLevel = disabled;
		}

		Assert.Equal("warning\nsecret kept\nabove disabled\n", Written(stream, handler));
	}

	[Fact]
	public void ARecordPassesOnlyWhenEveryFilterPassesIt()
	{
		MemoryStream stream = new MemoryStream();
		StreamHandler handler = new StreamHandler(stream, new UTF8Encoding(false));
		Logger logger = Logging.GetLogger(Unique("filters"));
		logger.AddHandler(handler);
		// Every filter on both the logger and the handler must pass; a single refusal drops the
		// record.
		LogFilter noNoise = r => !r.message.Contains("noise");
		logger.AddFilter(r => !r.message.Contains("secret"));
		logger.AddFilter(noNoise);
		handler.AddFilter(r => !r.message.Contains("hidden"));
		handler.AddFilter(r => !r.message.Contains("quiet"));

		foreach (string message in new[] { "a secret", "a noise", "hidden", "quiet", "plain" })
		{
			logger.LogWarning(message);
		}
		logger.RemoveFilter(noNoise);
		logger.LogWarning("noise again");

		Assert.Equal("plain\nnoise again\n", Written(stream, handler));
	}

	[Fact]
	public void FileHandlerWritesTheFileAndAppendKeepsIt()
	{
		string path = Path.Combine(DataFolder, "log.txt");
		Logger logger = Logging.GetLogger(Unique("file"));
		FileHandler first = new FileHandler(path, FileMode.Create, new UTF8Encoding(false));
		logger.AddHandler(first);
		logger.LogInfo("one");
		first.Close();
		logger.RemoveHandler(first);
		FileHandler second = new FileHandler(path, FileMode.Append, new UTF8Encoding(false));
		logger.AddHandler(second);
		logger.LogInfo("two");
		// Close after Dispose must not throw.
		second.Dispose();
		second.Close();

		Assert.Equal("one\ntwo\n", File.ReadAllText(path));
	}

	[Fact]
	public void UnityConsoleHandlerLogsByLevelBandAndNSLogHandlerWritesNothing()
	{
		List<string> console = new List<string>();
		Application.RegisterLogCallback((message, stack, type) => console.Add(type + ":" + message));
		Logger logger = Logging.GetLogger(Unique("console"));
		logger.AddHandler(new UnityConsoleHandler());
		// NSLogHandler adds nothing to the Unity console.
		logger.AddHandler(new NSLogHandler());

		logger.LogInfo("info");
		// Level 35 falls in the warning band, and an exception logs as an error carrying its
		// message.
		logger.Log(35, "custom");
		logger.LogError("error");
		logger.LogException(new InvalidOperationException(), "failed");

		Assert.Equal(new[] { "Log:info", "Warning:custom", "Error:error", "Error:failed" }, console);
	}

	// ---- stream finders

	static string ReadAll(Stream stream)
	{
		using (StreamReader reader = new StreamReader(stream)) return reader.ReadToEnd();
	}

	[Fact]
	public void FileStreamFinderWritesIntoNewFoldersReadsBackAndReadOnlyRefusesWrites()
	{
		IStreamFinder finder = new FileStreamFinder(DataFolder);
		// The missing folders a/b are created for the output file.
		using (StreamWriter writer = new StreamWriter(finder.FindOutputStream(Path.Combine("a", "b", "c.txt"))))
		{
			writer.Write("saved");
		}

		Assert.Equal("saved", ReadAll(finder.FindInputStream(Path.Combine("a", "b", "c.txt"))));
		// A missing file gives null, not an exception.
		Assert.Null(finder.FindInputStream("missing.txt"));
		IStreamFinder readOnly = new FileStreamFinder(DataFolder, true);
		// A read-only finder gives no output stream and creates no file, yet it still reads, with
		// '/' as the separator.
		Assert.Null(readOnly.FindOutputStream("new.txt"));
		Assert.False(File.Exists(Path.Combine(DataFolder, "new.txt")));
		Assert.Equal("saved", ReadAll(readOnly.FindInputStream("a/b/c.txt")));
		// A null root is refused at once.
		Assert.Throws<ArgumentNullException>(() => new FileStreamFinder(null));
	}

	[Fact]
	public void TextAssetStreamFinderReadsRegisteredAndResourceFilesAndRefusesWrites()
	{
		StandInHost.RegisterResource("texts/hello", new TextAsset("hello"));
		// "hello.txt" under "texts" reads the resource "texts/hello"; the extension is dropped.
		TextAssetStreamFinder finder = new TextAssetStreamFinder("texts");

		Assert.Equal("hello", ReadAll(finder.FindInputStream("hello.txt")));
		Assert.Null(finder.FindInputStream("missing.txt"));
		string resource = Path.Combine(AppContext.BaseDirectory, "Resources", "Message.txt");
		// Without a folder the finder reads from the resource root, byte for byte.
		Assert.Equal(File.ReadAllBytes(resource), ReadBytes(new TextAssetStreamFinder().FindInputStream("Message.txt")));
		Assert.Throws<NotSupportedException>(() => finder.FindOutputStream("hello.txt"));
	}

	static byte[] ReadBytes(Stream stream)
	{
		MemoryStream copy = new MemoryStream();
		stream.CopyTo(copy);
		return copy.ToArray();
	}

	[Fact]
	public void CombinedStreamFinderTakesTheFirstStreamAndAReadOnlyOneRefusesWritableFinders()
	{
		Directory.CreateDirectory(Path.Combine(DataFolder, "one"));
		Directory.CreateDirectory(Path.Combine(DataFolder, "two"));
		File.WriteAllText(Path.Combine(DataFolder, "one", "x.txt"), "one");
		File.WriteAllText(Path.Combine(DataFolder, "two", "x.txt"), "two");
		File.WriteAllText(Path.Combine(DataFolder, "two", "y.txt"), "two y");
		StandInHost.RegisterResource("z", new TextAsset("asset z"));

		CombinedStreamFinder readOnly = new CombinedStreamFinder(true);
		readOnly.AddFinder(new FileStreamFinder(Path.Combine(DataFolder, "one"), true));
		readOnly.AddFinder(new FileStreamFinder(Path.Combine(DataFolder, "two"), true));
		readOnly.AddFinder(new TextAssetStreamFinder());
		// A read-only combined finder refuses a writable member.
		Assert.Throws<InvalidOperationException>(() => readOnly.AddFinder(new FileStreamFinder(DataFolder)));

		// The first finder holding a name wins, later ones fill the gaps, and a name found nowhere
		// gives null.
		Assert.Equal("one", ReadAll(readOnly.FindInputStream("x.txt")));
		Assert.Equal("two y", ReadAll(readOnly.FindInputStream("y.txt")));
		Assert.Equal("asset z", ReadAll(readOnly.FindInputStream("z.txt")));
		Assert.Null(readOnly.FindInputStream("none.txt"));

		CombinedStreamFinder writable = new CombinedStreamFinder(false);
		// Output skips the read-only "one" and goes to "two", the first finder that yields a
		// stream.
		writable.AddFinder(new FileStreamFinder(Path.Combine(DataFolder, "one"), true));
		writable.AddFinder(new FileStreamFinder(Path.Combine(DataFolder, "two")));
		writable.FindOutputStream("w.txt").Dispose();
		Assert.True(File.Exists(Path.Combine(DataFolder, "two", "w.txt")));
		Assert.False(File.Exists(Path.Combine(DataFolder, "one", "w.txt")));
	}

	// ---- library helpers

	[Fact]
	public void ContractThrowsOnlyWhenTheConditionFails()
	{
		int built = 0;
		// The message builder runs only on failure.
		Contract.Assert(true, () => { built++; return "lazy"; });
		Assert.Equal(0, built);
		Assert.Equal("lazy", Assert.Throws<AssertionException>(() => Contract.Assert(false, () => { built++; return "lazy"; })).Message);
		Assert.Equal("plain", Assert.Throws<AssertionException>(() => Contract.Assert(false, "plain")).Message);
		Assert.Throws<AssertionException>(() => Contract.Assert(false));

		Contract.AssertEqual("a", "a");
		Contract.AssertEqual(new object[0].Length, 0);
		Assert.Equal("AssertEqual failed: 1 != 2.", Assert.Throws<AssertionException>(() => Contract.AssertEqual(1, 2)).Message);
		Contract.AssertNotEqual(1, 2);
		Assert.Throws<AssertionException>(() => Contract.AssertNotEqual("a", "a"));

		Contract.AssertGreater(2, 1);
		Assert.Throws<AssertionException>(() => Contract.AssertGreater(1, 1));
		Contract.AssertGreaterEqual(1, 1);
		Assert.Throws<AssertionException>(() => Contract.AssertGreaterEqual(0, 1));
		Contract.AssertLess(1, 2);
		Assert.Throws<AssertionException>(() => Contract.AssertLess(2, 2));
		Contract.AssertLessEqual(2, 2);
		Assert.Throws<AssertionException>(() => Contract.AssertLessEqual(3, 2));

		Contract.AssertNull<string>(null);
		Assert.Throws<AssertionException>(() => Contract.AssertNull("x"));
		Contract.AssertNotNull("x");
		// AssertNull refuses GameObject, since Unity objects go through UnityAssertNull.
		// AssertNotNull fails for a live one too.
		Assert.Equal("Use UnityAssertNull instead.", Assert.Throws<AssertionException>(() => Contract.AssertNull<GameObject>(null)).Message);
		Assert.Throws<AssertionException>(() => Contract.AssertNotNull(new GameObject("live")));

		GameObject doomed = new GameObject("doomed");
		Contract.UnityAssertNotNull(doomed);
		Assert.Throws<AssertionException>(() => Contract.UnityAssertNull(doomed));
		// The variable still holds the destroyed object, yet UnityAssertNull now passes and
		// UnityAssertNotNull fails.
		UnityEngine.Object.DestroyImmediate(doomed);
		Contract.UnityAssertNull(doomed);
		Assert.Throws<AssertionException>(() => Contract.UnityAssertNotNull(doomed));

		Assert.Equal("value", Assert.Throws<ArgumentNullException>(() => Contract.AssertArgumentNotNull<string>(null, "value")).ParamName);
	}

	[Fact]
	public void DictionaryHelperAddsMissingValuesOnceAndKeepsExistingOnes()
	{
		Dictionary<string, List<int>> dict = new Dictionary<string, List<int>>();
		int made = 0;
		// Reading a missing key gives null and adds nothing.
		Assert.Null(DictionaryHelper.GetValueOrDefault(dict, "a"));
		Assert.False(dict.ContainsKey("a"));

		// The factory runs only when the key is missing, so it runs once across these two calls.
		List<int> first = dict.GetValueOrAddDefault("a", () => { made++; return new List<int>(); });
		Assert.Same(first, dict.GetValueOrAddDefault("a", () => { made++; return new List<int>(); }));
		Assert.Equal(1, made);
		Assert.Same(first, DictionaryHelper.GetValueOrDefault(dict, "a"));
		// With no factory, a new list is made and stored.
		Assert.NotNull(dict.GetValueOrAddDefault("b"));
		Assert.Same(dict["b"], dict.GetValueOrAddDefault("b"));

		// An existing value is kept and the factory is not called.
		dict.EnsureValue("a", () => { made++; return null; });
		Assert.Same(first, dict["a"]);
		Assert.Equal(1, made);
		dict.EnsureValue("c", () => new List<int> { 7 });
		Assert.Equal(7, dict["c"][0]);
	}

	[Fact]
	public void TypeHelperFindsQualifiedNamesAndCachesMisses()
	{
		Assert.Same(typeof(Contract), TypeHelper.GetType("Telsatix.GameLibrary.Contract"));
		Assert.Same(typeof(Circle), TypeHelper.GetType("Circle"));
		// Names must be fully qualified; "Contract" alone is not found.
		Assert.Null(TypeHelper.GetType("Contract"));

		string name = "Probe" + Guid.NewGuid().ToString("N") + ".Late";
		// A miss is remembered: once the type exists, GetTypeImpl finds it, but GetType still
		// gives null.
		Assert.Null(TypeHelper.GetType(name));
		AssemblyBuilder assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Late" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Run);
		Type late = assembly.DefineDynamicModule("Late").DefineType(name, TypeAttributes.Public).CreateType();
		Assert.Same(late, TypeHelper.GetTypeImpl(name));
		Assert.Null(TypeHelper.GetType(name));
	}

	class Subscriber
	{
		readonly List<string> log;
		readonly string tag;
		public Subscriber(List<string> log, string tag) { this.log = log; this.tag = tag; }
		public void Hit(int value) { log.Add(tag + value); }
	}

	/// <summary>
	/// Not inlined, so gone is unreachable once this returns and can be collected.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static void AddShortLived(WeakAction<int> action, List<string> log)
	{
		Subscriber gone = new Subscriber(log, "gone");
		action.Add(gone, gone.Hit);
	}

	static int staticHits;
	static void StaticHit(int value) { staticHits++; }

	/// <summary>
	/// The closure is registered against subscriber, and the test expects it to be called while
	/// subscriber lives.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static void AddClosure(WeakAction<int> action, object subscriber, List<string> log)
	{
		action.Add(subscriber, v => log.Add("closure" + v));
	}

	[Fact]
	public void WeakActionCallsLiveSubscribersAndDropsCollectedOnes()
	{
		List<string> log = new List<string>();
		WeakAction<int> action = new WeakAction<int>();
		Subscriber live = new Subscriber(log, "live");
		action.Add(live, live.Hit);
		AddShortLived(action, log);
		AddClosure(action, live, log);

		// Two collections, with finalizers run between them, give the short-lived subscriber time
		// to go.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		action.Invoke(1);
		Assert.Equal(new[] { "live1", "closure1" }, log);
		// Invoke drops the collected entry and leaves live's two.
		Assert.Equal(2, Get<System.Collections.ICollection>(action, "entries").Count);

		Assert.True(action.Remove(live, live.Hit));
		// A second Remove of the same pair finds nothing.
		Assert.False(action.Remove(live, live.Hit));
		action.Invoke(2);
		Assert.Equal(new[] { "live1", "closure1", "closure2" }, log);

		// A static method has no target; it is removed like any other handler.
		action.Add(live, StaticHit);
		Assert.True(action.Remove(live, StaticHit));
		action.Invoke(3);
		// StaticHit never ran.
		Assert.Equal(0, staticHits);
		// Keeps live reachable until here so its entries stay.
		GC.KeepAlive(live);
	}

	[Fact]
	public void SafeInvokeSkipsANullHandlerAndCallsAGivenOne()
	{
		EventHandler none = null;
		none.SafeInvoke(this, EventArgs.Empty);
		EventHandler<EventArgs> noneTyped = null;
		noneTyped.SafeInvoke(this, EventArgs.Empty);
		object sender = null;
		EventHandler<EventArgs> handler = (s, e) => sender = s;
		handler.SafeInvoke(this, EventArgs.Empty);
		Assert.Same(this, sender);
	}

	[Fact]
	public void AttachChildKeepsOrResetsLocalValuesAndResetWins()
	{
		Transform parent = new GameObject("parent").transform;
		parent.position = new Vector3(10, 0, 0);
		parent.localScale = new Vector3(2, 2, 2);
		parent.rotation = Quaternion.Euler(0, 0, 90);
		Transform Child()
		{
			Transform t = new GameObject("child").transform;
			t.position = new Vector3(1, 2, 3);
			t.rotation = Quaternion.Euler(0, 0, 30);
			t.localScale = new Vector3(3, 3, 3);
			return t;
		}

		Transform worldKept = Child();
		// By default the world position is kept, so the child stays at (1, 2, 3).
		parent.AttachChild(worldKept);
		Assert.Same(parent, worldKept.parent);
		Assert.True((worldKept.position - new Vector3(1, 2, 3)).magnitude < 1e-3f);

		Transform kept = Child();
		// The keep flags carry the old values over as local ones.
		parent.AttachChild(kept, AttachChildOptions.KeepLocalPosition | AttachChildOptions.KeepLocalRotation | AttachChildOptions.KeepLocalScale);
		Assert.Equal(new Vector3(1, 2, 3), kept.localPosition);
		Assert.True(Quaternion.Euler(0, 0, 30) == kept.localRotation);
		Assert.Equal(new Vector3(3, 3, 3), kept.localScale);

		Transform reset = Child();
		// ResetLocalTransform wins over the keep flags.
		parent.AttachChild(reset, AttachChildOptions.ResetLocalTransform | AttachChildOptions.KeepLocalPosition | AttachChildOptions.KeepLocalScale);
		Assert.Equal(Vector3.zero, reset.localPosition);
		Assert.True(Quaternion.identity == reset.localRotation);
		Assert.Equal(Vector3.one, reset.localScale);
	}

	[Fact]
	public void GetChildrenIsDepthFirstAndGameObjectFindSearchesTheTree()
	{
		GameObject root = new GameObject("root");
		GameObject Child(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
		GameObject a = Child("a", root);
		Child("a1", a);
		GameObject a2 = Child("a2", a);
		Child("a2x", a2);
		Child("b", root);

		// The walk is depth first and leaves the root itself out.
		Assert.Equal(new[] { "a", "a1", "a2", "a2x", "b" }, root.transform.GetChildren().Select(t => t.name));
		Assert.Same(a2.transform.GetChild(0).gameObject, UnityUtility.GameObjectFind(root, "a2x"));
		// GameObjectFind checks the start object too, and searches only below it.
		Assert.Same(root, UnityUtility.GameObjectFind(root, "root"));
		Assert.Null(UnityUtility.GameObjectFind(a, "b"));
	}

	[Fact]
	public void WaitFramesAndWaitTimerCallBackWhenDue()
	{
		HostBehaviour host = new GameObject("host").AddComponent<HostBehaviour>();
		List<string> calls = new List<string>();
		// A wait of zero frames calls back at once.
		UnityUtility.WaitFrames(host, 0, () => calls.Add("now"));
		Assert.Equal(new[] { "now" }, calls);

		UnityUtility.WaitFrames(host, 2, () => calls.Add("frames"));
		UnityUtility.WaitTimer(host, 0.5f, () => calls.Add("timer"));
		// The frame wait fires on the second frame. The 0.5 s timer has not fired after 27 frames
		// but has after 37.
		Frames(1);
		Assert.Single(calls);
		Frames(1);
		Assert.Equal(new[] { "now", "frames" }, calls);
		Frames(25);
		Assert.Equal(2, calls.Count);
		Frames(10);
		Assert.Equal(new[] { "now", "frames", "timer" }, calls);
	}

	[Fact]
	public void InterfacesAndAssetsAreLookedUp()
	{
		GameObject go = new GameObject("probe");
		go.AddComponent<HostBehaviour>();
		ProbeBehaviour probe = go.AddComponent<ProbeBehaviour>();
		Assert.Same(probe, UnityUtility.GetInterface<IProbe>(go));
		// The interface is found although another component comes first, and a missing one gives
		// null.
		Assert.Same(probe, UnityUtility.FindInterface<IProbe>(go));
		Assert.Null(UnityUtility.FindInterface<IDisposable>(go));
		Assert.Null(UnityUtility.GetInterface<IDisposable>(go));

		Assert.NotNull(UnityUtility.LoadAsset<GameObject>("Ball", true));
		// Without the flag a missing asset gives null; with it, an exception.
		Assert.Null(UnityUtility.LoadAsset<GameObject>("NoSuchAsset"));
		Assert.Throws<InvalidOperationException>(() => UnityUtility.LoadAsset<GameObject>("NoSuchAsset", true));
	}

	[Fact]
	public void RandomPointWithinStaysInTheScaledRotatedBox()
	{
		GameObject go = new GameObject("box");
		go.transform.position = new Vector3(10, 0, 0);
		go.transform.localScale = new Vector3(2, 4, 1);
		go.transform.rotation = Quaternion.Euler(0, 0, 90);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(2, 2, 2);

		Vector3[] points = Enumerable.Range(0, 300).Select(i => box.RandomPointWithin()).ToArray();
		// Half extents (2, 4, 1) turned 90 degrees about z: x spans 10 ± 4, y ± 2.
		Assert.All(points, p => Assert.True(Mathf.Abs(p.x - 10) <= 4.001f && Mathf.Abs(p.y) <= 2.001f && Mathf.Abs(p.z) <= 1.001f, p.ToString()));
		// Points beyond 2.5 in x and 1.2 in y show that the scale-4 axis really lies along x.
		Assert.Contains(points, p => Mathf.Abs(p.x - 10) > 2.5f);
		Assert.Contains(points, p => Mathf.Abs(p.y) > 1.2f);

		// The centre (1, 0, 0), scaled to (2, 0, 0) and turned, moves the box 2 up.
		box.center = new Vector3(1, 0, 0);
		points = Enumerable.Range(0, 300).Select(i => box.RandomPointWithin()).ToArray();
		Assert.All(points, p => Assert.True(Mathf.Abs(p.x - 10) <= 4.001f && Mathf.Abs(p.y - 2) <= 2.001f, p.ToString()));
		Assert.Contains(points, p => p.y > 2.5f);
	}

	// ---- shared singletons

	[Fact]
	public void SharedMonoBehaviourFindsCreatesAndInstantiatesOnce()
	{
		// With nothing in the scene, Find logs an error and returns null.
		Assert.Null(SharedMonoBehaviour<FindProbe>.Find());
		Assert.Contains(Errors, e => e.Contains("FindProbe") && e.Contains("not found"));
		FindProbe found = new GameObject("found").AddComponent<FindProbe>();
		Assert.Same(found, SharedMonoBehaviour<FindProbe>.Find());

		// Create names its object "<type> (Shared)" and returns that same one afterwards, keeping
		// a single instance.
		CreateProbe created = SharedMonoBehaviour<CreateProbe>.Create();
		Assert.Equal("CreateProbe (Shared)", created.gameObject.name);
		Assert.Same(created, SharedMonoBehaviour<CreateProbe>.Create());
		Assert.Same(created, SharedMonoBehaviour<CreateProbe>.Find());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<CreateProbe>());

		GameObject prefab = StandInHost.CreatePrefab("AssetPrefab");
		prefab.AddComponent<AssetProbe>();
		StandInHost.RegisterResource("Probes/Asset", prefab);
		// The result is a copy of the prefab. Later calls return it without loading from the new
		// path, and a missing asset throws.
		AssetProbe instance = SharedMonoBehaviour<AssetProbe>.InstantiateFromAsset("Probes/Asset");
		Assert.NotSame(prefab, instance.gameObject);
		Assert.Equal("AssetProbe (Shared)", instance.gameObject.name);
		Assert.Same(instance, SharedMonoBehaviour<AssetProbe>.InstantiateFromAsset(() => "elsewhere"));
		Assert.Throws<InvalidOperationException>(() => SharedMonoBehaviour<MissingAssetProbe>.InstantiateFromAsset("Probes/None"));
	}

	[Fact]
	public void SingletonBehavioursAreMadeOrLoadedOnce()
	{
		// Made on first use and named "[Singleton] SbProbe".
		SbProbe made = SbProbe.sharedInstance;
		Assert.Equal("[Singleton] SbProbe", made.gameObject.name);
		Assert.Same(made, SbProbe.sharedInstance);

		GameObject prefab = StandInHost.CreatePrefab("SerPrefab");
		prefab.AddComponent<SerProbe>();
		// Loaded from "Singletons/" plus the type name.
		StandInHost.RegisterResource("Singletons/SerProbe", prefab);
		SerProbe loaded = SerProbe.sharedInstance;
		Assert.NotSame(prefab, loaded.gameObject);
		Assert.Same(loaded, SerProbe.sharedInstance);

		Assert.NotNull(Telsatix.GameLibrary.Singleton<PlainSingleton>.sharedInstance);
		Assert.Same(Telsatix.GameLibrary.Singleton<PlainSingleton>.sharedInstance, Telsatix.GameLibrary.Singleton<PlainSingleton>.sharedInstance);
	}

	[Fact]
	public void SingletonBehavioursFindsUnderRootsOrCreates()
	{
		GameObject root = new GameObject("root");
		GameObject hidden = new GameObject("hidden");
		hidden.transform.parent = root.transform;
		FoundSingleton inScene = hidden.AddComponent<FoundSingleton>();
		// Found under a root even while inactive.
		hidden.SetActive(false);
		Assert.Same(inScene, SingletonBehaviours.GetSharedInstance<FoundSingleton>());
		Assert.Same(inScene, SingletonBehaviours.GetSharedInstance<FoundSingleton>());
		// Destroyed while still held: made again all the same.
		UnityEngine.Object.Destroy(root);
		Frames(1);
		Assert.True(SingletonBehaviours.GetSharedInstance<FoundSingleton>());

		// Not inlined, so no local keeps the destroyed singleton. A new one is then made with a
		// new id and kept.
		int first = MakeAndDestroySingleton();
		Frames(1);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		MadeSingleton again = SingletonBehaviours.GetSharedInstance<MadeSingleton>();
		Assert.True(again);
		Assert.NotEqual(first, again.GetInstanceID());
		Assert.Same(again, SingletonBehaviours.GetSharedInstance<MadeSingleton>());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static int MakeAndDestroySingleton()
	{
		MadeSingleton made = SingletonBehaviours.GetSharedInstance<MadeSingleton>();
		Assert.Equal("[Singleton] MadeSingleton", made.gameObject.name);
		Assert.Same(made, SingletonBehaviours.GetSharedInstance<MadeSingleton>());
		UnityEngine.Object.Destroy(made.gameObject);
		return made.GetInstanceID();
	}

	// ---- object pool

	ObjectCache Cache(int size, bool withPrefab = true)
	{
		ObjectCache cache = new GameObject("cache").AddComponent<ObjectCache>();
		// Sets the private fields, with a prefab unless told otherwise.
		Set(cache, "_cacheSize", size);
		if (withPrefab)
		{
			GameObject prefab = StandInHost.CreatePrefab("Pooled");
			prefab.AddComponent<HostBehaviour>();
			Set(cache, "prefab", prefab);
		}
		return cache;
	}

	[Fact]
	public void ObjectCacheHandsOutReturnsAndFreesCopies()
	{
		ObjectCache cache = Cache(3);
		int cachedAtFinish = -1;
		// Filling runs over frames; the callback sees all three copies, all inactive.
		cache.InstantiateCache(() => cachedAtFinish = cache.GetComponentsInChildren<HostBehaviour>(true).Length);
		Assert.True(RunUntil(() => cachedAtFinish >= 0, 1f));
		Assert.Equal(3, cachedAtFinish);
		Assert.All(cache.GetComponentsInChildren<HostBehaviour>(true), h => Assert.False(h.gameObject.activeSelf));

		GameObject a = cache.GetObject();
		GameObject b = cache.GetObject();
		Assert.NotSame(a, b);
		Assert.True(a.activeSelf);
		// ReturnObject brings the copy back under the cache and deactivates it, and the last one
		// returned is the next handed out.
		a.transform.parent = null;
		cache.ReturnObject(a);
		Assert.False(a.activeSelf);
		Assert.Same(cache.transform, a.transform.parent);
		Assert.Same(a, cache.GetObject());

		cache.ReturnObject(a);
		cache.ReturnObject(b);
		// A third free copy fills the size-3 cache, so the extra one is destroyed next frame while
		// a and b stay.
		GameObject extra = (GameObject)UnityEngine.Object.Instantiate(StandInHost.CreatePrefab("Extra"));
		cache.ReturnObject(extra);
		Frames(1);
		Assert.False(extra);
		Assert.True(a && b);

		// FreeMemory destroys every cached copy.
		cache.FreeMemory();
		Frames(1);
		Assert.False(a);
		Assert.False(b);
		Assert.Empty(cache.GetComponentsInChildren<HostBehaviour>(true));
		Assert.Empty(Errors);
	}

	[Fact]
	public void AfterFreeMemoryTheCacheIsEmptyAndTopsUpAgain()
	{
		ObjectCache cache = Cache(3);
		cache.InstantiateCache();
		Assert.True(RunUntil(() => cache.GetComponentsInChildren<HostBehaviour>(true).Length == 3, 1f));
		cache.FreeMemory();
		Frames(1);

		// After FreeMemory, GetObject still makes a live copy.
		GameObject fresh = cache.GetObject();
		Assert.True(fresh && fresh.activeSelf);
		Assert.Empty(Errors);
	}

	[Fact]
	public void ObjectCacheTopsUpWhenEmptyAndRefusesBadSetups()
	{
		ObjectCache cache = Cache(2);
		// Without InstantiateCache the cache tops up on demand, even past its size of 2.
		GameObject first = cache.GetObject();
		Assert.True(first && first.activeSelf);
		Assert.NotNull(cache.GetObject());
		Assert.NotNull(cache.GetObject());

		// A size of 0 and a missing prefab are logged as errors, and returning an object without a
		// prefab throws.
		Cache(0).InstantiateCache();
		Assert.Contains(Errors, e => e.Contains("cache-size == 0"));
		Cache(2, false).InstantiateCache();
		Assert.Contains(Errors, e => e.Contains("without setting a prefab"));
		Assert.Throws<Exception>(() => Cache(2, false).ReturnObject(new GameObject("stray")));
	}

	// ---- transform animation

	[Fact]
	public void AnimateTransformReachesBothTargetsThenFinishesOnce()
	{
		AnimateTransform anim = new GameObject("anim").AddComponent<AnimateTransform>();
		int finished = 0;
		anim.FinishedAnimation += (s, e) => finished++;
		// The move starts at once and the resize after 0.5 s. FinishedAnimation fires once, when
		// both are done.
		anim.BeginMove(new Vector3(100, 0, 0), 0f, sqr => 2f);
		anim.BeginResize(new Vector3(5, 5, 5), 0.5f, sqr => 2f);

		// After 15 frames only the move is done, and the scale is untouched.
		Frames(15);
		Assert.True((anim.transform.position - new Vector3(100, 0, 0)).sqrMagnitude <= 1f);
		Assert.Equal(0, finished);
		Assert.Equal(Vector3.one, anim.transform.localScale);
		Frames(40);
		Assert.True((anim.transform.localScale - new Vector3(5, 5, 5)).sqrMagnitude <= 1f);
		Assert.Equal(1, finished);

		// Cancelled mid-move, there is no finish event, even from the handler added now, and the
		// object stops short of zero.
		anim.BeginMove(Vector3.zero, 0f, sqr => 2f);
		anim.FinishedAnimation += (s, e) => finished += 10;
		Frames(2);
		anim.CancelAnimation();
		Frames(20);
		Assert.Equal(1, finished);
		Assert.True(anim.transform.position.x > 10f);
	}

	[Fact]
	public void AfterACancelledResizeAMoveAloneFinishes()
	{
		AnimateTransform anim = new GameObject("anim").AddComponent<AnimateTransform>();
		// A cancelled resize does not keep a later move from finishing.
		anim.BeginResize(new Vector3(5, 5, 5), 0f, sqr => 2f);
		Frames(2);
		anim.CancelAnimation();

		int finished = 0;
		anim.FinishedAnimation += (s, e) => finished++;
		anim.BeginMove(new Vector3(100, 0, 0), 0f, sqr => 2f);
		Frames(20);
		Assert.Equal(1, finished);
	}
}
