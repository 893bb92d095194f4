using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
		// Fields that start at their default value have no initializer, so they are cleared first.
		foreach (Type type in typeof(GameState).Assembly.GetTypes()) {
			if (type.ContainsGenericParameters) {
				continue;
			}
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!field.IsLiteral && !field.IsInitOnly) {
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			}
			if (type.TypeInitializer != null) {
				type.TypeInitializer.Invoke(null, null);
			}
		}
		log.Clear();
		Application.logMessageReceived += (message, stackTrace, type) => log.Add(type + ": " + message);
		Player.Load(Scene.Build);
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
