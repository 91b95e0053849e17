/*
 * Exercises game logic through xUnit tests, each class building only the Unity objects it needs
 * and then checking the result of one call, one coroutine step or one network round trip. The
 * serialization tests write one component's state with a Mirror NetworkWriter and read it into a
 * second instance. They then check that the reader consumed every byte, so field order and count
 * must match on both sides. Tests that replace shared static state (the engine random source,
 * Console.Error, static relay settings) put it back in finally blocks or reset it per row. The
 * data rows hold the worked inputs and the expected outputs.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameMode = NetworkedGameManagerScript.GameMode;
using Object = UnityEngine.Object;

public class MasterServerClientTests : EngineTest
{
	/// <summary>
	/// The rows cover four shapes: an object with a servers array, a bare array, a servers field
	/// holding one object, and a lone object with surrounding whitespace. HTML, an empty object and
	/// empty text must give an empty list rather than throw.
	/// </summary>
	[Theory]
	[InlineData("{\"servers\":[{\"ip\":\"h1\",\"port\":1,\"name\":\"A\"},{\"ip\":\"h2\",\"port\":2,\"name\":\"B\"}]}", 2)]
	[InlineData("[{\"ip\":\"h1\",\"port\":1,\"name\":\"A\",\"players\":3}]", 1)]
	[InlineData("{\"servers\":{\"ip\":\"h1\",\"port\":1,\"name\":\"A\"}}", 1)]
	[InlineData(" {\"ip\":\"h1\",\"port\":1,\"name\":\"A\",\"inGame\":true} ", 1)]
	[InlineData("<html>502 Bad Gateway</html>", 0)]
	[InlineData("{}", 0)]
	[InlineData("", 0)]
	public void ParseServerList_FourShapesAndGarbage(string json, int count)
	{
		List<MasterServerClient.ServerInfo> list = MasterServerClient.ParseServerList(json);
		Assert.Equal(count, list.Count);
		// The first entry is checked only when the list has one, so index 0 exists; extra fields
		// such as players or inGame must not disturb ip, port and name.
		if (count > 0) Assert.Equal(("h1", 1, "A"), (list[0].ip, list[0].port, list[0].name));
	}
}

public class RelayRuntimeTests : EngineTest
{
	[Fact]
	public void EnsureNumericRoom_KeepsRoomNumbers()
	{
		Assert.Equal("4242", RelayRuntime.EnsureNumericRoom("4242"));
	}

	/// <summary>
	/// 65536 is one past the range asserted below, so it counts as ordinary text. Calling twice
	/// shows that the same input always maps to the same room.
	/// </summary>
	[Theory]
	[InlineData("lobby")]
	[InlineData("65536")]
	public void EnsureNumericRoom_OtherTextGivesAStableRoom(string input)
	{
		string room = RelayRuntime.EnsureNumericRoom(input);
		Assert.InRange(int.Parse(room), 1, 65535);
		Assert.Equal(room, RelayRuntime.EnsureNumericRoom(input));
	}

	/// <summary>
	/// A port suffix is split off, and a missing suffix keeps the old port. Whitespace is trimmed
	/// and port 0 is rejected, so 1234 stays. Empty input keeps both old values, and "::1" stays
	/// whole instead of being cut at a colon.
	/// </summary>
	[Theory]
	[InlineData("relay.test:9000", "relay.test", 9000)]
	[InlineData("relay.test", "relay.test", 1234)]
	[InlineData(" relay.test:0 ", "relay.test", 1234)]
	[InlineData("", "old.test", 1234)]
	[InlineData("::1", "::1", 1234)]
	public void ConfigureFromInput_HostAndOptionalPort(string input, string host, int port)
	{
		// The relay settings are static, so each row first seeds known old values. This is what
		// lets the rows show which inputs leave them unchanged.
		RelayRuntime.RelayHost = "old.test";
		RelayRuntime.RelayPort = 1234;
		RelayRuntime.ConfigureFromInput(input);
		Assert.Equal((host, port), (RelayRuntime.RelayHost, RelayRuntime.RelayPort));
	}
}

public class SyncVarSerializationTests : EngineTest
{
	/// <summary>
	/// The component is added to an inactive GameObject, so Unity does not run Awake or Start on it
	/// while the test sets fields.
	/// </summary>
	static NetworkedGameManagerScript Manager()
	{
		var go = new GameObject("Manager");
		go.SetActive(false);
		return go.AddComponent<NetworkedGameManagerScript>();
	}

	/// <summary>
	/// Runs the component's own OnSerialize into a pooled writer and wraps the written bytes in a
	/// reader. With initial true the full state is written; with false only the dirty fields are.
	/// </summary>
	static NetworkReader Serialize(NetworkBehaviour from, bool initial)
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		from.OnSerialize(writer, initial);
		return new NetworkReader(writer.ToArray());
	}

	[Fact]
	public void GameManager_InitialStateThenOneDirtyBit()
	{
		// The settings menu instance must exist before deserializing, because the incoming message
		// of the day is checked against its motd text below.
		MenuCanvasServerSettingsScript.inst = Make<MenuCanvasServerSettingsScript>(false);
		NetworkedGameManagerScript a = Manager(), b = Manager(), c = Manager();
		// Negative values such as -5 and -255 show that signed fields keep their sign through the
		// wire format.
		a.NetworkGameHasStarted = true; a.NetworkRandomGenerationSeed = 987654; a.NetworkcurrentGameMode = GameMode.Hardcore;
		a.Networkgamemod = NetworkedGameManagerScript.GameModificator.Mist; a.NetworkDocumentsCollected = 4; a.NetworkRestartInterval = -5;
		a.NetworkForceStartInterval = -255; a.NetworkSessionGame = true; a.NetworkMessageOfTheDay = "Welcome"; a.NetworkMapSize = 96;
		a.ClassInfo[1] = false;
		NetworkReader reader = Serialize(a, true);
		b.OnDeserialize(reader, true);
		// Position equal to Length proves the reader took exactly the bytes the writer produced. A
		// field missing on either side would leave bytes unread or read past the end.
		Assert.Equal(reader.Length, reader.Position);
		Assert.Equal((true, 987654, GameMode.Hardcore, NetworkedGameManagerScript.GameModificator.Mist, 4, -5, -255, true, "Welcome", 96, false),
			(b.GameHasStarted, b.RandomGenerationSeed, b.currentGameMode, b.gamemod, b.DocumentsCollected, b.RestartInterval, b.ForceStartInterval,
			b.SessionGame, b.MessageOfTheDay, b.MapSize, b.ClassInfo[1]));
		Assert.Equal("Welcome", MenuCanvasServerSettingsScript.inst.motd.text);

		// c is fresh and has only MapSize set, so its delta holds a single dirty field. b must
		// keep the message, seed and interval from the initial sync.
		c.NetworkMapSize = 64;
		reader = Serialize(c, false);
		b.OnDeserialize(reader, false);
		Assert.Equal(reader.Length, reader.Position);
		Assert.Equal((64, "Welcome", 987654, -5), (b.MapSize, b.MessageOfTheDay, b.RandomGenerationSeed, b.RestartInterval));
	}

	[Fact]
	public void Door_InitialStateThenOneDirtyBit()
	{
		Make<CustomAudioSourceScript>();
		var prefab = (GameObject)Resources.Load("Door");
		DoorScript a = Object.Instantiate(prefab).GetComponent<DoorScript>(), b = Object.Instantiate(prefab).GetComponent<DoorScript>(),
			c = Object.Instantiate(prefab).GetComponent<DoorScript>();
		// DoorHealth is a float field, hence 575f in the expected tuple.
		a.NetworkDoorHealth = 575; a.NetworkisOpened = true; a.NetworkPasscode = 4321; a.NetworkClearanceLevel = 3; a.NetworkDoorName = "ab12";
		NetworkReader reader = Serialize(a, true);
		b.OnDeserialize(reader, true);
		Assert.Equal(reader.Length, reader.Position);
		Assert.Equal((575f, true, 4321, 3, "ab12"), (b.DoorHealth, b.isOpened, b.Passcode, b.ClearanceLevel, b.DoorName));
		// Receiving the clearance level also rewrites the first levelInfo label with that number
		// as text.
		Assert.Equal("3", Get<Text[]>(b, "levelInfo")[0].text);

		c.NetworkPasscode = 99;
		reader = Serialize(c, false);
		b.OnDeserialize(reader, false);
		Assert.Equal(reader.Length, reader.Position);
		Assert.Equal((99, "ab12", true, 575f), (b.Passcode, b.DoorName, b.isOpened, b.DoorHealth));
	}
}

public class GeneratedNetworkCodeTests : EngineTest
{
	/// <summary>
	/// The null row passes only if null comes back as null and not as an empty array, so the length
	/// encoding must keep the two apart. 300 and int.MinValue probe the integer encoding beyond
	/// small values.
	/// </summary>
	public static IEnumerable<object[]> Arrays => new[]
	{
		new object[] { null, null }, new object[] { new bool[0], new int[0] }, new object[] { new[] { true, false, true }, new[] { 0, -1, 300, int.MinValue } }
	};

	[Theory]
	[MemberData(nameof(Arrays))]
	public void Arrays_RoundTrip(bool[] bools, int[] ints)
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		GeneratedNetworkCode._WriteArrayBoolean_None(writer, bools);
		GeneratedNetworkCode._WriteArrayInt32_None(writer, ints);
		var reader = new NetworkReader(writer.ToArray());
		Assert.Equal(bools, GeneratedNetworkCode._ReadArrayBoolean_None(reader));
		Assert.Equal(ints, GeneratedNetworkCode._ReadArrayInt32_None(reader));
		// Both arrays share one buffer, so each reader must stop exactly at its own end for the
		// second read and this check to succeed.
		Assert.Equal(reader.Length, reader.Position);
	}

	[Fact]
	public void LengthPastTheData_Throws()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		// The length of 5 promises five elements but only one bool follows. Both readers must
		// throw EndOfStreamException instead of returning a short array.
		writer.WritePackedInt32(5);
		writer.Write(true);
		Assert.Throws<EndOfStreamException>(() => GeneratedNetworkCode._ReadArrayBoolean_None(new NetworkReader(writer.ToArray())));
		Assert.Throws<EndOfStreamException>(() => GeneratedNetworkCode._ReadArrayInt32_None(new NetworkReader(writer.ToArray())));
	}
}

public class ReadyAndStartTests : EngineTest
{
	/// <summary>Rolls the top of every range, so a modifier roll past LightenUp shows.</summary>
	sealed class TopRoll : System.Random
	{
		/// <summary>
		/// The upper bound is exclusive, so max - 1 is the largest value a call can return.
		/// </summary>
		public override int Next(int min, int max) => max - 1;
	}

	/// <summary>
	/// With modificators on and every player ready, the start path rolls a modificator, and the top
	/// roll yields LightenUp. One player not ready leaves gamemod at Nothing.
	/// </summary>
	[Theory]
	[InlineData(new[] { true, true }, true)]
	[InlineData(new[] { true, false }, false)]
	public void OnPlayerChangedReady_StartsOnlyWhenAllAreReady(bool[] ready, bool starts)
	{
		Menu("Ann");
		var go = new GameObject("Manager");
		go.SetActive(false);
		var manager = go.AddComponent<NetworkedGameManagerScript>();
		NetworkedGameManagerScript._instance = manager;
		manager.GameModificators = true;
		foreach (bool r in ready) new GameObject("LobbyPlayer").AddComponent<LobbyPlayerScript>().ReadyToBegin = r;
		// The private static rng field of Random is swapped for TopRoll and restored in finally,
		// so later tests get the engine's own generator back.
		FieldInfo rng = typeof(Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static);
		object engineRandom = rng.GetValue(null);
		rng.SetValue(null, new TopRoll());
		try
		{
			Net.OnPlayerChangedReady();
			// The condition is always false, so this call can only end through its 1.5 limit.
			SimUntil(() => false, 1.5f);
		}
		finally { rng.SetValue(null, engineRandom); }
		Assert.Equal(starts ? NetworkedGameManagerScript.GameModificator.LightenUp : NetworkedGameManagerScript.GameModificator.Nothing, manager.gamemod);
	}
}

public class ApplySettingsTests : EngineTest
{
	/// <summary>
	/// A restart value of 14 maps to -5, a docs value of 0 maps to -5, and a force value of 29 maps
	/// to -255. Docs 26 becomes 200, while 20, 10 and the third row's 13, 25 and 28 pass through
	/// unchanged.
	/// </summary>
	[Theory]
	[InlineData(14, 0, 29, -5, -5, -255)]
	[InlineData(20, 26, 10, 20, 200, 10)]
	[InlineData(13, 25, 28, 13, 25, 28)]
	public void CmdApplySettings_MapsSliderEnds(int restart, int docs, int force, int wantRestart, int wantDocs, int wantForce)
	{
		Menu("Ann");
		var go = new GameObject("Manager");
		go.SetActive(false);
		var m = go.AddComponent<NetworkedGameManagerScript>();
		m.CmdApplySettings(180, new bool[4], new bool[7], false, true, false, false, false, false, false, false, false, 7, "motd", false, 32,
			restart, false, false, docs, force, 0);
		Assert.Equal((wantRestart, wantDocs, wantForce), (m.RestartInterval, m.DocsAmount, m.ForceStartInterval));
		// The force start timer is set to the same mapped value, including the -255 case.
		Assert.Equal((float)wantForce, Get<float>(m, "forceStartServerTimer"));
	}
}

public class ScoreThresholdTests : EngineTest
{
	/// <summary>
	/// A rank is reached only above its threshold: 4000 is still Sgt. and 4001 is 2Lt.; 17000 stays
	/// 2Lt.; 100000 stays Ltc. and 100001 is Col.
	/// </summary>
	[Theory]
	[InlineData(4000, "Sgt.")]
	[InlineData(4001, "2Lt.")]
	[InlineData(17000, "2Lt.")]
	[InlineData(17001, "Lt.")]
	[InlineData(25001, "Cpt.")]
	[InlineData(38001, "Maj.")]
	[InlineData(60001, "Ltc.")]
	[InlineData(100000, "Ltc.")]
	[InlineData(100001, "Col.")]
	public void GetRandomName_RankByTotal(int total, string rank)
	{
		MenuCanvasUnlockablesScript.ScoreTotal = total;
		Assert.StartsWith(rank + " ", LobbyPlayerScript.GetRandomName());
		// The false variant carries no rank abbreviation, so no period appears.
		Assert.DoesNotContain(".", LobbyPlayerScript.GetRandomName(false));
	}

	[Theory]
	[InlineData(4000, 12540)]
	[InlineData(4001, 12541)]
	[InlineData(17001, 0)]
	[InlineData(25001, 0)]
	[InlineData(38001, 0)]
	[InlineData(60001, 0)]
	[InlineData(100000, 0)]
	[InlineData(100001, 0)]
	public void Unlockables_ByScore(int total, int best)
	{
		MenuCanvasUnlockablesScript.ScoreTotal = total;
		MenuCanvasUnlockablesScript.HighestScore = best;
		var un = Menu("Ann").GetComponent<MenuCanvasUnlockablesScript>();
		var thresholds = new Dictionary<string, int>
		{
			["customNicknameColor"] = 4000, ["RainbowNickname"] = 17000, ["extraLife"] = 17000, ["NoRespawnDelay"] = 25000, ["NvgForAllClasses"] = 25000,
			["ExtraTraining"] = 38000, ["DiscoLight"] = 38000, ["MedicFirstAids"] = 60000, ["SeekerManual"] = 60000,
			["ReconRevolver"] = 100000, ["MedicShotgunDB"] = 100000, ["RiflemanLMG"] = 100000,
		};
		// Each control must be interactable exactly when the total is strictly above its
		// threshold; 4000 keeps customNicknameColor locked and 4001 unlocks it. The key is passed
		// as the message to name a failing control.
		foreach (var t in thresholds) Assert.True(Get<Selectable>(un, t.Key).interactable == total > t.Value, t.Key);
		// Sunglasses follows HighestScore instead of the total: 12540 stays locked and 12541
		// unlocks it.
		Assert.Equal(best > 12540, Get<Toggle>(un, "Sunglasses").interactable);
	}
}

public class GameTimerTests : EngineTest
{
	/// <summary>
	/// DemoSquad counts 5 down to 4; at 1 it resets to 300 and enters phase 1. Hardcore at 1 goes
	/// to 60 in phase 1, then to 180 in phase 2, then to 0 in phase 3, where it stays. LastStand
	/// and DocumentFetch keep the timer, and DocumentFetchPlus with one document turns 5 into 6.
	/// </summary>
	[Theory]
	[InlineData(GameMode.DemoSquad, 0, 5, 0, 4, 0)]
	[InlineData(GameMode.DemoSquad, 0, 1, 0, 300, 1)]
	[InlineData(GameMode.Hardcore, 0, 1, 0, 60, 1)]
	[InlineData(GameMode.Hardcore, 1, 1, 0, 180, 2)]
	[InlineData(GameMode.Hardcore, 2, 1, 0, 0, 3)]
	[InlineData(GameMode.Hardcore, 3, 0, 0, 0, 3)]
	[InlineData(GameMode.LastStand, 0, 7, 0, 7, 0)]
	[InlineData(GameMode.DocumentFetch, 0, 5, 0, 5, 0)]
	[InlineData(GameMode.DocumentFetchPlus, 0, 5, 1, 6, 0)]
	public void GameTimerTick_OneSecondPerMode(GameMode mode, int phase, int timer, int docs, int wantTimer, int wantPhase)
	{
		var effects = Make<LocalEffectsScript>();
		Get<GameObject>(effects, "elevatorBarrier").SetActive(false);
		var go = new GameObject("Manager");
		go.SetActive(false);
		var m = go.AddComponent<NetworkedGameManagerScript>();
		m.currentGameMode = mode;
		m.GameTimer = timer;
		m.DocumentsCollected = docs;
		Set(m, "gamePhase", phase);
		// MoveNext runs the coroutine only up to its first yield, so exactly one tick is applied.
		m.GameTimerTick().MoveNext();
		Assert.Equal((wantTimer, wantPhase), (m.GameTimer, Get<int>(m, "gamePhase")));
		// The barrier starts inactive and is expected to be active only after a tick from phase 0.
		if (mode == GameMode.Hardcore && phase != 3) Assert.Equal(phase == 0, Get<GameObject>(effects, "elevatorBarrier").activeSelf);
	}
}

public class EndDoorTests : EngineTest
{
	[Fact]
	public void FourDoors_PairUpWithOthers()
	{
		// Standard error is captured so that exceptions logged during frames can be checked
		// afterwards; it is restored in finally.
		TextWriter errors = System.Console.Error, log = new StringWriter();
		System.Console.SetError(log);
		try
		{
			for (int round = 0; round < 5; round++)
			{
				// The pairing dictionary is static, so it is cleared each round to keep earlier
				// pairs from satisfying the check.
				EndDoorScript.endDoorDict.Clear();
				EndDoorScript[] doors = { Make<EndDoorScript>(), Make<EndDoorScript>(), Make<EndDoorScript>(), Make<EndDoorScript>() };
				EngineLoop.Frame();
				// Every door must map to a different door that maps back to it, so the pairing is
				// symmetric with no self-pairs.
				Assert.All(doors, d => Assert.True(EndDoorScript.endDoorDict.TryGetValue(d, out EndDoorScript other) && other != d && EndDoorScript.endDoorDict[other] == d));
				foreach (EndDoorScript d in doors) Object.Destroy(d.gameObject);
				// A frame after Destroy lets destruction complete before the next of the five
				// rounds builds new doors.
				EngineLoop.Frame();
			}
		}
		finally { System.Console.SetError(errors); }
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
