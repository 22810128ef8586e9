/*
 * Loads the MainMenu scene and checks how the GUIController answers button messages: sound toggles
 * and volume, level locks derived from saved progress, the timed level select, the exit dialog,
 * outside links and ad requests. The checks read the shown state of named objects and the request
 * lists that GameTest clears before each test.
 */
using GlobalScripts;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	[Fact]
	public void OpeningTheMenuShowsTheSoundSettingAndAsksForAds()
	{
		Load("MainMenu");
		Assert.True(Shown("soundt"));
		Assert.False(Shown("soundf"));
		Assert.Equal(1f, AudioListener.volume);
		// Loading the menu makes exactly these two ad requests, in this order.
		Assert.Equal(new[] { "banner shown", "ad 0" }, ConsoliAds.Instance.requests);

		// The sound setting is read on load, so the next load shows the off toggle and mutes the
		// volume.
		GlobalInfo.isSound = false;
		Load("MainMenu");
		Assert.True(Shown("soundf"));
		Assert.Equal(0f, AudioListener.volume);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(2)]
	public void SavedProgressUnlocksTheLevelsUpToIt(int saved)
	{
		if (saved > 0)
			PlayerPrefs.SetInt("TankFury", saved);
		Load("MainMenu");
		for (int level = 1; level <= 5; level++)
			Assert.Equal(level > saved + 1, Shown("lockImage" + level));
	}

	[Fact]
	public void PlayShowsTheLoadingBackgroundThenTheLevelSelect()
	{
		Load("MainMenu");
		Send("GUIController", "ClickPlay");
		Assert.False(Shown("MainMenu"));
		Assert.False(Shown("mainbg"));
		Assert.True(Shown("mainbg1"));
		Assert.Equal("ad 1", LastAd);
		// The level select appears between 4.9 and 5 seconds after Play.
		Wait(4.9f);
		Assert.False(Shown("LevelSelect"));
		Wait(0.1f);
		Assert.True(Shown("LevelSelect"));
		Assert.True(Shown("mainbg"));
		Assert.False(Shown("mainbg1"));
	}

	[Fact]
	public void AnUnlockedLevelLoadsAndALockedOneDoesNot()
	{
		PlayerPrefs.SetInt("TankFury", 1);
		Load("MainMenu");
		Send("GUIController", "ClickPlay");
		Wait(5f);
		// With progress 1, level 3 is locked and nothing loads, while level 2 (progress + 1) is
		// open.
		Send("GUIController", "ClickLevel", Obj("3").GetComponent<UIButton>());
		Engine.Step(0f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(Shown("LevelSelect"));

		Send("GUIController", "ClickLevel", Obj("2").GetComponent<UIButton>());
		Assert.Equal("banner hidden", LastAd);
		Engine.Step(0f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.Equal(2, GlobalInfo.levelnumber);
		// The Loading scene moves on to the level's scene on the next zero-length step.
		Engine.Step(0f);
		Assert.Equal("BattleField4", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeOrExitAsksAndYesQuitsNoAndBackReturn()
	{
		Load("MainMenu");
		Press(KeyCode.Escape);
		Assert.True(Shown("ExitMenu"));
		Assert.False(Shown("MainMenu"));
		Send("GUIController", "ClickNo");
		Assert.False(Shown("ExitMenu"));
		Assert.True(Shown("MainMenu"));

		Send("GUIController", "ClickPlay");
		Wait(5f);
		Send("GUIController", "ClickBack");
		Assert.False(Shown("LevelSelect"));
		Assert.True(Shown("MainMenu"));

		Send("GUIController", "ClickExit");
		Assert.True(Shown("ExitMenu"));
		Assert.False(Application.quitRequested);
		Send("GUIController", "ClickYes");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void SoundButtonFlipsTheSettingTogglesAndVolume()
	{
		Load("MainMenu");
		Send("GUIController", "ClickSound");
		Assert.False(GlobalInfo.isSound);
		Assert.True(Shown("soundf"));
		Assert.False(Shown("soundt"));
		Assert.Equal(0f, AudioListener.volume);
		Send("GUIController", "ClickSound");
		Assert.True(GlobalInfo.isSound);
		Assert.True(Shown("soundt"));
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void MoreRateAndPrivacyOpenTheirAddresses()
	{
		Load("MainMenu");
		Send("GUIController", "ClickMore");
		Send("GUIController", "ClickRate");
		Send("GUIController", "PrivacyPolicy");
		Assert.Equal(3, Application.urls.Count);
		Assert.Contains("privacy-policy", Application.urls[2]);
		Assert.NotEqual(Application.urls[0], Application.urls[1]);
	}
}
