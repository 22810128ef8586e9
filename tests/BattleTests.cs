/*
 * Plays battle levels end to end through the game's own messages. Each test picks a level with
 * Battle, which runs the loading screen into the briefing. It then sends the button messages to
 * the GameManager object, advances simulated time in fixed steps and checks what is shown, the
 * timer label, the progress saved under "TankFury", the ad requests and the loaded scene. Win and
 * AssertReplays build on KillShown, so a whole level can be won and replayed in a few calls.
 */
using System.Linq;
using GlobalScripts;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	/// <summary>Brings every enemy that is shown to zero health.</summary>
	static void KillShown()
	{
		// Only active objects tagged moveEnemyTank or RPG are hit, so hidden groups stay untouched
		// until they are revealed. The list is copied first because handling a message can change
		// Engine.objects mid-loop.
		foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy && (g.tag == "moveEnemyTank" || g.tag == "RPG")).ToList())
			g.SendMessage("HealthFunc", 100f);
		// One frame lets the game react to the deaths, for example by lowering
		// GameManager.childcount and revealing the next hidden group.
		Engine.Step(1f / 60f);
	}

	/// <summary>Wins the level: skips the briefing, kills every enemy and waits out the 5 seconds.</summary>
	static void Win(int level)
	{
		Battle(level);
		Send("GameManager", "Skip");
		// Each pass kills only the enemies shown at that moment; groups revealed by those kills
		// fall on later passes.
		while (GameManager.childcount > 0)
			KillShown();
		// The end panel appears between 4.9 and 5.1 seconds after the last kill, so 5.1 clears
		// that delay.
		Wait(5.1f);
	}

	static void AssertReplays(int level, string scene)
	{
		Send("GameManager", "Replay");
		// A zero-length step lets the requested scene load take effect without moving the clock.
		Engine.Step(0f);
		Assert.Equal(level, GlobalInfo.levelnumber);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	static void WaitLong(int seconds)
	{
		// Four quarter-second steps per second, so WaitLong(168) takes 672 steps, where Wait would
		// take 10,080 frames.
		for (int i = 0; i < seconds * 4; i++)
			Engine.Step(0.25f);
	}

	[Fact]
	public void TheMissionStartsWithItsBriefingAndTheControlsFollowIt()
	{
		Battle(1);
		Assert.True(Shown("briefingLabel1") && Shown("Mission1") && Shown("ally"));
		Assert.False(Shown("Mission2"));
		Assert.Equal(3, GameManager.childcount);
		Assert.Equal("03:00", Obj("timelabel").GetComponent<UILabel>().text);
		Assert.Equal(Obj("MyTankPos1").transform.position, Obj("MyTank").transform.position);
		Assert.False(Shown("Controller"));
		Send("GameManager", "DisableSound");
		Assert.False(Obj("briefingLabel1").GetComponent<AudioSource>().enabled);
		// Control passes to the player between 15.9 and 16 seconds into the briefing.
		Wait(15.9f);
		Assert.False(Shown("Controller"));
		Wait(0.1f);
		Assert.False(Shown("briefingcamera"));
		Assert.True(Shown("Controller") && Shown("mainNGUIcamera"));
		Assert.True(Obj("MyTank").GetComponent<RadarSystem>().enabled);
		Assert.True(Obj("MyTank").GetComponent<AudioSource>().enabled);

		// Levels do not map one to one onto scenes: level 4 loads BattleField5, while levels 1, 2
		// and 5 load BattleField4.
		Battle(4);
		Assert.Equal("BattleField5", Application.loadedLevelName);
		Assert.True(Shown("Mission4"));
		Assert.False(Shown("ally"));
		Assert.Equal("06:00", Obj("timelabel").GetComponent<UILabel>().text);
		Assert.Equal(Obj("MyTankPos4").transform.position, Obj("MyTank").transform.position);
		// Escape during the briefing starts the mission rather than pausing it.
		Press(KeyCode.Escape);
		Assert.True(Manager.isstart);
		Assert.True(Shown("Controller"));
	}

	[Fact]
	public void TheTimerCountsDownOnceTheBriefingEndsAndTurnsRed()
	{
		Battle(1);
		Wait(1f);
		Assert.Equal("03:00", Obj("timelabel").GetComponent<UILabel>().text);
		Send("GameManager", "Skip");
		Wait(1.1f);
		// Worked: 1.1 seconds after the skip, the label reads 02:58. Then 168 more seconds bring
		// it to 00:10, since 178 − 168 = 10.
		Assert.Equal("02:58", Obj("timelabel").GetComponent<UILabel>().text);
		WaitLong(168);
		Assert.Equal("00:10", Obj("timelabel").GetComponent<UILabel>().text);
		Assert.NotEqual(Color.red, Obj("timelabel").GetComponent<UILabel>().gradientTop);
		// The label turns red only from 00:09 on.
		Wait(1f);
		Assert.Equal("00:09", Obj("timelabel").GetComponent<UILabel>().text);
		Assert.Equal(Color.red, Obj("timelabel").GetComponent<UILabel>().gradientTop);
	}

	[Fact]
	public void RunningOutOfTimeFailsTheMission()
	{
		Battle(1);
		Send("GameManager", "Skip");
		// 181 seconds pass the 3:00 limit by one second; the fail panel follows 3 seconds later.
		WaitLong(181);
		Assert.True(GlobalInfo.isEnd);
		Assert.Equal("00:00", Obj("timelabel").GetComponent<UILabel>().text);
		Wait(3f);
		Assert.True(Shown("missionFail"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("ad 3", LastAd);
	}

	[Fact]
	public void TheCannonFiresOnlyOnceTheFireButtonHasDrained()
	{
		Battle(1);
		Send("GameManager", "Skip");
		UISprite fire = Obj("firebutton").GetComponent<UISprite>();
		// A full fill means the reload is still running, so TankShoot is ignored until the fill
		// drains to zero, which takes 0.6 seconds.
		fire.fillAmount = 1f;
		Engine.Step(1f / 60f);
		Send("GameManager", "TankShoot");
		Engine.Step(1f / 60f);
		Assert.Null(Obj("TankShell(Clone)"));
		Wait(0.6f);
		Assert.Equal(0f, fire.fillAmount);
		Send("GameManager", "TankShoot");
		Assert.Equal(1f, fire.fillAmount);
		Engine.Step(1f / 60f);
		Vector3 muzzle = Obj("muzzle").transform.position;
		Assert.True(Vector3.Distance(muzzle, Obj("TankShell(Clone)").transform.position) < 0.01f);
		Assert.Equal("Shell", Obj("TankShell(Clone)").tag);
		Assert.NotNull(Obj("TankShellFlash(Clone)"));
		// The recoil gives the rigidbody a force component below −150,000 along the tank's forward
		// axis.
		Assert.True(Vector3.Dot(Obj("MyTank").GetComponent<Rigidbody>().force, Obj("MyTank").transform.forward) < -150000f);
	}

	[Fact]
	public void TheWeaponButtonSwitchesBetweenCannonAndMachineGun()
	{
		Battle(1);
		Send("GameManager", "ClickCameraTrans");
		Assert.True(GlobalInfo.cameraTrans);
		Assert.True(Shown("gunfirebutton") && Shown("tankshellimg"));
		Assert.False(Shown("tankfirebutton") || Shown("gunshellimg"));
		Send("GameManager", "BulletShootPress");
		// isgunshell stays set only while the button is held.
		Assert.True(GlobalInfo.isgunshell);
		Send("GameManager", "BulletShootRelease");
		Assert.False(GlobalInfo.isgunshell);
		Send("GameManager", "ClickCameraTrans");
		Assert.True(Shown("tankfirebutton") && Shown("gunshellimg"));
		Assert.False(Shown("gunfirebutton") || Shown("tankshellimg"));
	}

	[Fact]
	public void TheScopeZoomsWithTheSliderAndClosingZoomsBackOut()
	{
		Battle(1);
		Send("GameManager", "Skip");
		Send("GameManager", "sight");
		Assert.True(Shown("zoomoutslightimg"));
		Assert.False(Shown("zoominslightimg"));
		// Worked: a slider value of 0 gives a field of view of 10 and 0.5 gives 35. This fits 10 +
		// 50 × value, which gives 60 at 1, the value restored when the scope closes.
		Obj("slider").GetComponent<UISlider>().value = 0f;
		Engine.Step(1f / 60f);
		Assert.True(Shown("slight"));
		Assert.Equal(10f, Camera.main.fieldOfView);
		Assert.Equal("scopeCameraMount", Camera.main.transform.parent.name);
		Obj("slider").GetComponent<UISlider>().value = 0.5f;
		Engine.Step(1f / 60f);
		Assert.Equal(35f, Camera.main.fieldOfView);
		Send("GameManager", "ClickCameraTrans");
		Engine.Step(1f / 60f);
		Assert.Equal("gunScopeCameraMount", Camera.main.transform.parent.name);

		Send("GameManager", "sight");
		Engine.Step(1f / 60f);
		Assert.False(Shown("slight"));
		Assert.True(Shown("zoominslightimg"));
		Assert.Equal(1f, Obj("slider").GetComponent<UISlider>().value);
		Assert.Equal(60f, Camera.main.fieldOfView);
	}

	[Fact]
	public void PauseStopsTimeUntilResumeAndHomeLoadsTheMenu()
	{
		Battle(1);
		Send("GameManager", "Skip");
		Press(KeyCode.Escape);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("ad 2", LastAd);
		Assert.True(Shown("pauseMenu"));
		Assert.False(Shown("ingame") || Shown("Controller"));
		string time = Obj("timelabel").GetComponent<UILabel>().text;
		// With time stopped, the label does not change over two seconds of frames.
		Wait(2f);
		Assert.Equal(time, Obj("timelabel").GetComponent<UILabel>().text);
		Send("GameManager", "Resume");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("pauseMenu"));
		Assert.True(Shown("ingame") && Shown("Controller"));
		Send("GameManager", "Pause");
		Send("GameManager", "returnHome");
		Engine.Step(0f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// Worked for level 3: killing the shown enemies leaves 33 and reveals group 0, then 22, then
	/// 11, and the final kill leaves none.
	/// </summary>
	[Theory]
	[InlineData(3, new[] { 33, 22, 11 })]
	[InlineData(5, new[] { 47, 36, 24, 12 })]
	public void HiddenGroupsJoinAtTheirCounts(int level, int[] counts)
	{
		Battle(level);
		Send("GameManager", "Skip");
		for (int wave = 0; wave < counts.Length; wave++)
		{
			Assert.False(Manager.hiddenAi[wave].activeSelf);
			KillShown();
			Assert.Equal(counts[wave], GameManager.childcount);
			Assert.True(Manager.hiddenAi[wave].activeSelf);
		}
		KillShown();
		Assert.Equal(0, GameManager.childcount);
	}

	[Fact]
	public void WinningSavesProgressAndNextLevelOrReplayFollow()
	{
		// Progress is already 3, so winning level 1 keeps it at 3 rather than lowering it.
		PlayerPrefs.SetInt("TankFury", 3);
		Battle(1);
		Send("GameManager", "Skip");
		KillShown();
		Wait(4.9f);
		Assert.False(Shown("missionCom"));
		Wait(0.2f);
		Assert.True(Shown("missionCom"));
		Assert.Equal("ad 3", LastAd);
		Assert.Equal(3, PlayerPrefs.GetInt("TankFury"));
		AssertReplays(1, "BattleField4");

		Win(4);
		Assert.Equal(4, PlayerPrefs.GetInt("TankFury"));
		Send("GameManager", "NextLevel");
		Engine.Step(0f);
		Assert.Equal(5, GlobalInfo.levelnumber);
		Assert.Equal("BattleField4", Application.loadedLevelName);

		// Win sets the level back to 4, so this replay reloads BattleField5.
		Win(4);
		AssertReplays(4, "BattleField5");
	}

	[Fact]
	public void WinningTheLastLevelShowsTheCampaignAndReplaysIt()
	{
		Win(5);
		Assert.True(Shown("complete"));
		Assert.False(Shown("missionCom"));
		// The level stays at 5, and 5 is saved as cleared.
		Assert.Equal(5, PlayerPrefs.GetInt("TankFury"));
		AssertReplays(5, "BattleField4");
	}

	[Fact]
	public void LosingLeavesAWreckAndStopsTime()
	{
		Battle(2);
		Send("GameManager", "Skip");
		// Health is zeroed directly; two frames let the game swap the tank for a wreck.
		Obj("MyTank").GetComponent<MyTankController>().mytankHealth = 0f;
		Engine.Step(1f / 60f);
		Engine.Step(1f / 60f);
		Assert.False(Shown("Controller") || Shown("ingame") || Shown("MyTank"));
		Assert.NotNull(Obj("MyTankWreck(Clone)"));
		Assert.True(Time.timeScale < 1f);
		Assert.False(Shown("missionFail"));
		Wait(3f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("missionFail"));
		Assert.Equal("ad 3", LastAd);
		// Only one wreck exists, although the health stayed at zero over many frames.
		Assert.Single(Engine.objects, g => g.name == "MyTankWreck(Clone)");
		AssertReplays(2, "BattleField4");
	}

	[Fact]
	public void EscapeAfterTheBattleEndsLoadsTheMenu()
	{
		Battle(1);
		Send("GameManager", "Skip");
		KillShown();
		// With every enemy dead, Escape loads the menu instead of pausing.
		Press(KeyCode.Escape);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
