/*
 * Loads Scene.Build into Host.Player, then runs it over the console.
 */
using System;

public static class Program {
	public static void Main() {
		Host.Player.Load(Scene.Build);
		Host.Player.Run(Console.In, Console.Out);
	}
}
