using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using PirateKings.StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
	/// <summary>Plays Unity's part: registers the scenes, loads scene 0 and runs frames, reading the player's input
	/// (tap NAME, hold NAME SECONDS, type TEXT, swipe X0 Y0 X1 Y1 [NAME], key KEYCODE, wait SECONDS, pause SECONDS, push ID, show, quit) from standard input.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Engine.DataPath = Environment.GetEnvironmentVariable("PK_DATA") ?? Path.Combine(Path.GetTempPath(), "PirateKings");
			if (Enum.TryParse(Environment.GetEnvironmentVariable("PK_PLATFORM"), out RuntimePlatform platform))
				Engine.Platform = platform;
			GooglePlayGames.PlayGamesPlatform.StandInPlayerId = Environment.GetEnvironmentVariable("PK_GOOGLE_PLAY_PLAYER");
			Facebook.Unity.FB.StandInUserId = Environment.GetEnvironmentVariable("PK_FACEBOOK_USER");
			JObject settings = JObject.Parse(File.ReadAllText(System.IO.Path.Combine(Resources.Root, "ConfigurationSettings.json")));
			var serverAddress = new Uri((string)settings["Configurables"]["ServersConfiguration"]["ServerAddress"]);
			GameServer started = null;
			try
			{
				started = GameServer.Start(serverAddress.Port);
			}
			catch (System.Net.HttpListenerException)
			{
				Console.WriteLine("[Host] a game server already answers at " + serverAddress + ": this player joins it");
			}
			using GameServer server = started;
			Scenes.Register();
			Engine.LoadScene(0, false);
			var commands = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
					commands.Add(line);
				commands.Add("quit");
			}) { IsBackground = true }.Start();
			float waitUntil = 0f;
			while (!Engine.QuitRequested)
			{
				if (_releaseAt > 0f && Engine.RealTime >= _releaseAt)
				{
					_releaseAt = 0f;
					Pointer.Release();
				}
				if (Engine.RealTime >= waitUntil && commands.TryTake(out string command))
					waitUntil = Execute(command.Trim());
				Engine.Frame();
				Thread.Sleep(15);
			}
			Console.Out.Flush();
			return 0;
		}

		private static float _releaseAt;

		private static float Execute(string command)
		{
			string[] parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string argument = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts.FirstOrDefault()?.ToLowerInvariant())
			{
				case null:
					break;
				case "tap":
					GameObject target = Scenes.Find(argument);
					if (target == null)
						Console.WriteLine("[Host] nothing active is named " + argument);
					else
						Pointer.Tap(target);
					break;
				case "hold":
					int space = argument.LastIndexOf(' ');
					float.TryParse(space < 0 ? "" : argument.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float held);
					GameObject pressed = space < 0 ? null : Scenes.Find(argument.Substring(0, space));
					if (pressed == null)
						Console.WriteLine("[Host] nothing active is named " + (space < 0 ? argument : argument.Substring(0, space)));
					else
					{
						Pointer.Press(pressed);
						return _releaseAt = Engine.RealTime + held;
					}
					break;
				case "type":
					Pointer.Type(argument);
					break;
				case "swipe":
					string[] swipe = argument.Split(' ', 5, StringSplitOptions.RemoveEmptyEntries);
					float[] points = swipe.Take(4)
						.Select(p => float.TryParse(p, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
					// The drag starts on the object named after the points, if any: there is no geometry to find it under the point.
					GameObject dragged = swipe.Length == 5 ? Scenes.Find(swipe[4].Trim()) : null;
					if (points.Length != 4 || points.Any(float.IsNaN))
						Console.WriteLine("[Host] swipe X0 Y0 X1 Y1 [NAME] (screen fractions from the bottom left; NAME: the object the drag starts on)");
					else if (swipe.Length == 5 && dragged == null)
						Console.WriteLine("[Host] nothing active is named " + swipe[4].Trim());
					else
						Pointer.Swipe(new Vector2(points[0], points[1]), new Vector2(points[2], points[3]), dragged);
					break;
				case "key":
					if (Enum.TryParse(argument, true, out KeyCode key))
						Input.PressKey(key);
					else
						Console.WriteLine("[Host] no key " + argument);
					break;
				case "wait":
					float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds);
					return Engine.RealTime + seconds;
				case "pause":
					// The player leaves the game for the seconds (Android's home key) and comes back: no frames meanwhile.
					float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float away);
					Engine.Pause(true);
					Thread.Sleep(TimeSpan.FromSeconds(away));
					Engine.Pause(false);
					break;
				case "push":
					// A push notification reaches the device, carrying its deep link's id as the push server sends it.
					Firebase.Messaging.FirebaseMessaging.Deliver(new System.Collections.Generic.Dictionary<string, string> { ["notificationData"] = new JObject { ["Id"] = argument }.ToString(Newtonsoft.Json.Formatting.None) });
					break;
				case "show":
					Scenes.Show(Console.Out);
					break;
				case "quit":
					Engine.Quit();
					break;
				default:
					Console.WriteLine("[Host] commands: tap NAME | hold NAME SECONDS | type TEXT | swipe X0 Y0 X1 Y1 [NAME] | key KEYCODE | wait SECONDS | pause SECONDS | push ID | show | quit");
					break;
			}
			return 0f;
		}
	}
}
