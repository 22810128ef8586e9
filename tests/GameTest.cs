using System;
using System.IO;
using GlobalScripts;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh: nothing saved, sound on, nothing asked of the ads or the browser.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		Scenes.Register();
		Time.timeScale = 1f;
		GlobalInfo.isSound = true;
		ConsoliAds.Instance.requests.Clear();
		Application.urls.Clear();
		Application.quitRequested = false;
		Input.axes.Clear();
	}

	public void Dispose() => File.Delete(PlayerPrefs.path);

	/// <summary>Loads the scene as the example does, and runs its first frame.</summary>
	protected static void Load(string scene)
	{
		Scenes.Load(scene);
		Engine.Step(1f / 60f);
	}

	/// <summary>Chooses the level and loads it through the loading screen; the briefing is running.</summary>
	protected static void Battle(int level)
	{
		GlobalInfo.levelnumber = level;
		Load("Loading");
		Engine.Step(1f / 60f);
	}

	protected static void Wait(float seconds)
	{
		for (int i = (int)Math.Round(seconds * 60); i > 0; i--)
			Engine.Step(1f / 60f);
	}

	protected static void Press(KeyCode key)
	{
		Input.Press(key);
		Engine.Step(1f / 60f);
	}

	/// <summary>The scene's object of that name, shown or not.</summary>
	protected static GameObject Obj(string name) => Engine.objects.Find(g => g.name == name);
	protected static bool Shown(string name) => Obj(name).activeSelf;
	protected static void Send(string name, string method, object arg = null) => Obj(name).SendMessage(method, arg);
	protected static GameManager Manager => Obj("GameManager").GetComponent<GameManager>();
	protected static string LastAd => ConsoliAds.Instance.requests[^1];
}
