using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as example/ does, each start as a new process would find it: the game's statics
/// at their initial values and the save in the test's own folder.
/// </summary>
static class Play
{
	public static string folder;
	public static readonly List<string> log = new List<string>();

	public static GameState Game { get { return GameState.instance; } }

	public static void Fresh()
	{
		folder = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		StoreStandIn.Reset();
		Start();
	}

	// Starts again on the same save, as a player who closed the game and opened it again.
	public static void Start()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
		Player.Reset();
		foreach (KeyValuePair<FieldInfo, object> initial in initialStatics) {
			initial.Key.SetValue(null, Copy(initial.Value));
		}
		// The same balls and spot places on every run.
		UnityEngine.Random.InitState(7);
		log.Clear();
		Application.logMessageReceived += (message, stackTrace, type) => log.Add(type + ": " + message);
		Player.Load(Scene.Build);
	}

	// The game's statics as the program starts with them, taken when the test assembly loads.
	static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

	[ModuleInitializer]
	internal static void TakeInitialStatics()
	{
		foreach (Type type in typeof(GameState).Assembly.GetTypes()) {
			if (type.ContainsGenericParameters) {
				continue;
			}
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!field.IsLiteral && !field.IsInitOnly) {
					initialStatics[field] = Copy(field.GetValue(null));
				}
			}
		}
	}

	// Arrays and collections are copied, so that what a run changes in them is not kept.
	static object Copy(object value)
	{
		if (value is Array array) {
			return array.Clone();
		}
		if (value != null && value.GetType().IsGenericType && value is IEnumerable) {
			return Activator.CreateInstance(value.GetType(), value);
		}
		return value;
	}

	public static string Do(params string[] commands)
	{
		StringBuilder output = new StringBuilder();
		foreach (string command in commands) {
			output.Append(Player.Command(command));
		}
		return output.ToString();
	}

	// A fresh start up to level 1: the consent popup accepted.
	public static void FreshToLevel1()
	{
		Fresh();
		Do("wait 1", "click GDPRAcceptButton", "click GDPROKButton", "wait 2");
	}

	// Changes the save while the game is closed.
	public static void EditSave(Action<GameStorage> change)
	{
		string path = Path.Combine(folder, "game.json");
		GameStorage storage = File.Exists(path) ? JsonUtility.FromJson<GameStorage>(File.ReadAllText(path)) : new GameStorage();
		change(storage);
		File.WriteAllText(path, JsonUtility.ToJson(storage));
	}

	public static void NoExceptions()
	{
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}
}
