// The game's host: loads the main menu, then reads commands from standard input, one a line, runs them
// as taps, keys and contacts, and prints what a player would see change. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	static Dictionary<string, string> seen = new Dictionary<string, string>();
	static int loads;
	static int ads, urls, progress;

	public static void Main()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		Application.LoadLevel("MainMenu");
		Frame();
		Frame();
		Show();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] cmd = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (cmd.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			try
			{
				Run(cmd);
			}
			catch (Exception e)
			{
				Console.WriteLine("  ? " + e.Message);
			}
			Show();
		}
	}

	static void Run(string[] cmd)
	{
		switch (cmd[0])
		{
			case "wait":
				for (int i = (int)Math.Round(float.Parse(cmd[1]) * 60); i > 0 && !Application.quitRequested; i--)
					Frame();
				break;
			case "key":
				Input.Press(Enum.Parse<KeyCode>(cmd[1]));
				Frame();
				break;
			case "axis":
				Input.axes[string.Join(" ", cmd[1..^1])] = float.Parse(cmd[^1]);
				break;
			case "mouse":
				Input.mousePosition = new Vector3(float.Parse(cmd[1]), float.Parse(cmd[2]));
				break;
			case "send":
				Send(Find(cmd[1]), cmd[2], cmd.Length > 3 ? cmd[3] : null);
				break;
			case "hit":
				Hit(Find(cmd[1]), cmd[2]);
				break;
			default:
				throw new ArgumentException("unknown command " + cmd[0]);
		}
	}

	static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no object named " + name);

	/// <summary>What a tapped button does: sends the method, with a number or with the named object's component
	/// that the method takes. A public field of that name is set instead, as the engine's inspector would.</summary>
	static void Send(GameObject target, string method, string arg)
	{
		foreach (Component c in target.components)
		{
			var m = c is MonoBehaviour ? Engine.Method(c.GetType(), method) : null;
			if (m != null)
			{
				Type type = arg == null ? null : m.GetParameters()[0].ParameterType;
				object value = type == null ? null : typeof(Component).IsAssignableFrom(type) ? Find(arg).GetComponent(type) : float.Parse(arg);
				target.SendMessage(method, value);
				return;
			}
			if (c.GetType().GetField(method) is var f && f != null && arg != null)
			{
				f.SetValue(c, float.Parse(arg));
				return;
			}
		}
		throw new ArgumentException(target.name + " has no " + method);
	}

	/// <summary>Other touches the target, as the physics reports it; other names an object, or else the tag of a new one.</summary>
	static void Hit(GameObject target, string other)
	{
		GameObject o = GameObject.Find(other);
		if (o == null)
		{
			o = new GameObject(other) { tag = other };
			Engine.Remove(o);
		}
		Collider c = o.GetComponent<Collider>() ?? o.AddComponent<Collider>();
		target.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnCollisionEnter", new Collision { gameObject = o }, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Runs a frame; a new scene is reported and becomes the state that later changes are told against.</summary>
	static void Frame()
	{
		Engine.Step(1f / 60f);
		if (Application.levelsLoaded != loads)
		{
			Events();
			loads = Application.levelsLoaded;
			keys.Clear();
			Console.WriteLine($"  scene loaded: {Application.loadedLevelName}, showing {string.Join(", ", Engine.objects.Where(g => g.transform.parent == null && g.activeSelf).Select(g => g.name))}");
			seen = Snapshot();
		}
	}

	static void Events()
	{
		foreach (string ad in ConsoliAds.Instance.requests.Skip(ads))
			Console.WriteLine("  ads: " + ad);
		ads = ConsoliAds.Instance.requests.Count;
		foreach (string url in Application.urls.Skip(urls))
			Console.WriteLine("  opened: " + url);
		urls = Application.urls.Count;
		if (PlayerPrefs.GetInt("TankFury") != progress)
			Console.WriteLine("  saved progress: " + (progress = PlayerPrefs.GetInt("TankFury")));
	}

	static void Show()
	{
		Events();
		var now = Snapshot();
		foreach (var p in now)
			if (!seen.TryGetValue(p.Key, out string was) || was != p.Value)
				Console.WriteLine($"  {p.Key}: {p.Value}");
		foreach (var p in seen)
			if (!now.ContainsKey(p.Key) && !p.Key.Contains(' '))
				Console.WriteLine($"  {p.Key}: gone");
		seen = now;
		if (Application.quitRequested)
			Console.WriteLine("  quit");
	}

	static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	static readonly Dictionary<GameObject, string> keys = new Dictionary<GameObject, string>();
	/// <summary>An object is told by the path it had when first seen, wherever it is moved to.</summary>
	static string Key(GameObject g) => keys.TryGetValue(g, out string k) ? k : keys[g] = Path(g.transform);

	/// <summary>What the player can see: objects shown or hidden, widgets, parts' poses, and the game's counters.</summary>
	static Dictionary<string, string> Snapshot()
	{
		var s = new Dictionary<string, string>
		{
			["enemies left"] = GameManager.childcount.ToString(),
			["time scale"] = Time.timeScale.ToString("0.##"),
			["volume"] = AudioListener.volume.ToString(),
			["drawn"] = string.Join(" ", GUI.draws.Select(d => d.texture?.name + " " + d.rect)),
		};
		foreach (var same in Engine.objects.GroupBy(Key))
		{
			int shown = same.Count(g => g.activeSelf);
			s[same.Key] = same.Count() > 1 ? $"{shown} of {same.Count()} shown" : shown == 1 ? "shown" : "hidden";
			if (same.Count() > 1)
				continue;
			Transform t = same.First().transform;
			Vector3 f = t.localRotation * Vector3.forward;
			s[same.Key + " pose"] = $"at {t.localPosition} heading {Math.Atan2(f.x, f.z) * 180 / Math.PI:0.#} pitch {Math.Asin(Math.Clamp(f.y, -1, 1)) * 180 / Math.PI:0.#}";
			foreach (Component c in t.gameObject.components)
			{
				string key = same.Key + " " + c.GetType().Name;
				if (c is Behaviour && !(c is MonoBehaviour) || c is SmoothFollow || c is RadarSystem || c is AutoDestruct)
					s[key] = ((Behaviour)c).enabled ? "on" : "off";
				switch (c)
				{
					case UILabel l: s[key] = l.text + (l.gradientTop.g == 0f ? " (red)" : ""); break;
					case UISprite sp: s[key] = sp.fillAmount.ToString("0.##"); break;
					case UISlider sl: s[key] = sl.value.ToString("0.##"); break;
					case Camera cam: s[key] += $", fov {cam.fieldOfView:0.#}, on {(t.parent == null ? "nothing" : t.parent.name)}"; break;
					case Animator a: s[key] = string.Join(" ", new[] { "IsForward", "IsCrouch", "IsDeath" }.Where(a.GetBool)); break;
					case Renderer r: s[key] = $"{t.localScale.x:0.##} wide{(r.material.color.g == 0f ? ", red" : "")}"; break;
					case Rigidbody body: s[key] = "force " + body.force; break;
					case Skidmarks marks: s[key] = marks.laid + " laid"; break;
					case MoveAiTank ai: s[key] = "health " + ai.pd; break;
					case TerroBehaviour soldier: s[key] = "health " + soldier.GermanSoldierHealth; break;
					case MyTankController my: s[key] = $"health {my.mytankHealth}, track offset {my.crawlerMat.mainTextureOffset.x:0.##}"; break;
				}
			}
		}
		return s;
	}
}
