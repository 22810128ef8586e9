// The scenes that the engine would load from its scene files, built here from the game's own classes.
using GlobalScripts;
using UnityEngine;

public static class Scenes
{
	/// <summary>Fills the engine's scene table.</summary>
	public static void Register()
	{
		// Keys are the names Application.LoadLevel is given, and each value builds that scene from
		// nothing.
		Application.scenes["MainMenu"] = MainMenu;
		// The loading screen goes on to the scene that plays the chosen level.
		Application.scenes["Loading"] = () => Application.LoadLevel(GlobalInfo.levelnumber == 3 || GlobalInfo.levelnumber == 4 ? "BattleField5" : "BattleField4");
		// Battle keeps hidden waves only for the level it is given. So BattleField4 (levels 1, 2
		// and 5 by the loading screen) takes level 5's groups, and BattleField5 (levels 3 and 4)
		// takes level 3's.
		Application.scenes["BattleField4"] = () => Battle(5);
		Application.scenes["BattleField5"] = () => Battle(3);
	}

	/// <summary>Loads the scene now, as the end of a frame does.</summary>
	public static void Load(string name)
	{
		Application.LoadLevel(name);
		// A step of zero seconds carries out the load at once without letting game time pass.
		Engine.Step(0f);
	}

	static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

	/// <summary>
	/// The parent is set before the position, so at is taken as local to the parent. Setting the
	/// parent keeps the world position, and localPosition then overrides it.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true, string tag = "Untagged", Vector3 at = default)
	{
		var g = new GameObject(name) { tag = tag };
		g.SetActive(active);
		g.transform.parent = parent?.transform;
		g.transform.localPosition = at;
		g.transform.localRotation = Quaternion.identity;
		return g;
	}

	/// <summary>
	/// parent must not be null.
	/// </summary>
	static Transform T(string name, Transform parent, Vector3 at = default) => Obj(name, parent.gameObject, at: at).transform;

	/// <summary>A prefab: kept out of the scene until Instantiate clones it in. Effects and rounds remove themselves, wrecks stay.</summary>
	static GameObject Prefab(string name, string tag = "Untagged", bool stays = false)
	{
		var g = Obj(name, tag: tag);
		// The component is always added so that clones carry it; stays only turns it off.
		g.AddComponent<AutoDestruct>().enabled = !stays;
		// The constructor puts every object in the scene, so the prefab is taken out again.
		Engine.Remove(g);
		return g;
	}

	static void MainMenu()
	{
		var gui = Obj("GUIController").AddComponent<GUIController>();
		gui.MainMenu = Obj("MainMenu");
		gui.ExitMenu = Obj("ExitMenu", active: false);
		gui.LevelSelect = Obj("LevelSelect", active: false);
		gui.mainbg = Obj("mainbg");
		gui.mainbg1 = Obj("mainbg1", active: false);
		gui.soundt = Obj("soundt");
		gui.soundf = Obj("soundf");
		gui.musict = Obj("musict");
		gui.musicf = Obj("musicf", active: false);
		// Index i belongs to the button named i + 1.
		gui.lockImage = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			// GUIController.ClickLevel reads the level from the button's name.
			GameObject button = Obj((i + 1).ToString(), gui.LevelSelect);
			button.AddComponent<UIButton>();
			gui.lockImage[i] = Obj("lockImage" + (i + 1), button);
		}
	}

	static GameObject flame, enemyShell, wreck, bullet, death, gunHit;

	static void Battle(int waveLevel)
	{
		var gm = Obj("GameManager").AddComponent<GameManager>();
		// A box 1 high centred at -0.5 puts the ground's top at y = 0.
		Obj("Ground", at: V(0, -0.5f, 0)).AddComponent<Collider>().size = V(4000, 1, 4000);
		var controller = Obj("Controller");
		controller.AddComponent<TouchController>();
		Obj("Skidmarks").AddComponent<Skidmarks>();
		var cam = Obj("MainCamera", tag: "MainCamera");
		cam.AddComponent<Camera>();
		var follow = cam.AddComponent<SmoothFollow>();

		gm.Lisenter = Obj("Lisenter");
		gm.briefingcamera = Obj("briefingcamera");
		gm.briefingLabel = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			gm.briefingLabel[i] = Obj("briefingLabel" + (i + 1), gm.briefingcamera, false);
			gm.briefingLabel[i].AddComponent<AudioSource>();
		}
		GameObject ui = gm.mainNGUIcamera = Obj("mainNGUIcamera", active: false);
		gm.NGUIcamera = ui.AddComponent<Camera>();
		gm.ingame = Obj("ingame", ui);
		gm.firebutton = Obj("firebutton", gm.ingame).AddComponent<UISprite>();
		gm.tankfirebutton = Obj("tankfirebutton", gm.ingame);
		gm.gunfirebutton = Obj("gunfirebutton", gm.ingame, false);
		gm.tankshellimg = Obj("tankshellimg", gm.ingame, false);
		gm.gunshellimg = Obj("gunshellimg", gm.ingame);
		gm.zoominslightimg = Obj("zoominslightimg", gm.ingame);
		gm.zoomoutslightimg = Obj("zoomoutslightimg", gm.ingame, false);
		gm.myHealth = Obj("myHealth", gm.ingame).AddComponent<UISprite>();
		gm.timelabel = Obj("timelabel", gm.ingame).AddComponent<UILabel>();
		gm.slider = Obj("slider", gm.ingame).AddComponent<UISlider>();
		gm.slight = Obj("slight", ui, false);
		gm.missionCom = Obj("missionCom", ui, false);
		gm.complete = Obj("complete", ui, false);
		gm.missionFail = Obj("missionFail", ui, false);
		gm.pauseMenu = Obj("pauseMenu", ui, false);
		gm.ally = Obj("ally", active: false);
		gm.mytankdestroy = Prefab("MyTankWreck", stays: true);
		gm.mytankdestroypar = Prefab("MyTankWreckFire", stays: true);

		// The player tank stands on its pivot at the ground; its box reaches 2 up.
		var tank = gm.mytank = Obj("MyTank", tag: "Player", at: V(0, 1, 0));
		tank.AddComponent<Collider>().size = V(4, 2, 6);
		tank.AddComponent<Rigidbody>();
		tank.AddComponent<AudioSource>().enabled = false;
		tank.AddComponent<RadarSystem>().enabled = false;
		var my = tank.AddComponent<MyTankController>();
		var tc = tank.AddComponent<TurretController>();
		follow.target = tank.transform;
		my.touch = controller;
		my.crawlerMat = new Material();
		my.Turret = T("Turret", tank.transform, V(0, 1, 0));
		my.Carron = T("Carron", my.Turret, V(0, 0.3f, 1));
		my.carronSP = T("muzzle", my.Carron, V(0, 0, 3));
		my.gyroBase = T("gyroBase", my.Turret);
		my.gyro = T("gyro", my.Turret);
		my.gun_H = T("gun_H", my.Turret, V(0.5f, 0.8f, 0));
		my.gun_V = T("gun_V", my.gun_H);
		my.gun = T("gun", my.gun_V);
		my.camerapos = T("gunCameraMount", my.gun_V, V(0, 0.5f, -1));
		my.leftskidmark = T("leftskidmark", tank.transform, V(-1.5f, -0.8f, -2));
		my.rightskidmark = T("rightskidmark", tank.transform, V(1.5f, -0.8f, -2));
		tc.mytank = tank;
		tc.shellpos = my.carronSP.gameObject;
		tc.forceposition = my.Carron;
		tc.aaa = my.carronSP;
		tc.specialCameraPos = T("scopeCameraMount", my.Turret, V(0, 1, 0));
		tc.gunSpecialCameraPos = T("gunScopeCameraMount", my.gun_V, V(0, 0.3f, 0));
		tc.TankShellPrefab = Prefab("TankShell", "Shell");
		tc.TankShellParPrefab = Prefab("TankShellFlash");

		// Props near level 1's marker: a helicopter, a bullet hole facing the camera and a tree that falls.
		Obj("Helicopter", at: V(30, 25, 60)).AddComponent<HelideadBehaviour>().helipar = Prefab("HeliCrash", stays: true);
		Obj("Hole", at: V(-5, 2, 30)).AddComponent<HoleBehaviour>();
		Obj("Tree", Obj("TreeRoot", at: V(-15, 0, 15)), tag: "mobiletree", at: V(0, 3, 0)).AddComponent<CapsuleCollider>().size = V(1, 6, 1);

		// These must be set before the mission loop below, since EnemyTank and Soldier read them.
		flame = Prefab("EnemyFlash");
		enemyShell = Prefab("EnemyShell");
		wreck = Prefab("EnemyWreck", stays: true);
		bullet = Prefab("Bullet");
		death = Prefab("SoldierDeath");
		gunHit = Prefab("GunHit");

		// Each level's mission lies ahead of its marker; its first group shows with it, the rest are hidden waves.
		int[][] groups = { new[] { 3 }, new[] { 3 }, new[] { 11, 11, 11, 11 }, new[] { 3 }, new[] { 12, 11, 12, 12, 12 } };
		gm.MyTankPos = new GameObject[5];
		gm.Mission = new GameObject[5];
		gm.MissionNumber = new int[5];
		for (int l = 0; l < 5; l++)
		{
			// Levels lie 500 apart along x, so level 5's marker is at x = 2000.
			gm.MyTankPos[l] = Obj("MyTankPos" + (l + 1), at: V(l * 500, 1, 0));
			GameObject mission = gm.Mission[l] = Obj("Mission" + (l + 1), active: false, at: V(l * 500, 1, 0));
			// Every level needs at least one group; with exactly one, this array is empty.
			GameObject[] hidden = new GameObject[groups[l].Length - 1];
			for (int g = 0; g < groups[l].Length; g++)
			{
				// Group 0 is the mission itself. Hidden group g is named hiddenAi + g, kept at
				// index g - 1 and starts inactive.
				GameObject group = g == 0 ? mission : hidden[g - 1] = Obj("hiddenAi" + g, mission, false);
				for (int n = 0; n < groups[l][g]; n++)
				{
					// Integer division centres the row relative to the mission: 11 enemies go from
					// x = -40 to 40, and 12 from -48 to 40. Each group stands 20 further ahead,
					// the first at z = 100.
					Vector3 at = V((n - groups[l][g] / 2) * 8, 0, 100 + g * 20);
					// Numbers run on across a level's groups from 1, so MissionNumber ends as the
					// level's enemy count; level 3's last is 3_44.
					string name = (l + 1) + "_" + (gm.MissionNumber[l]++ + 1);
					if (n == 0)
						EnemyTank(mission, group, "Tank" + name, at);
					else
						Soldier(group, "Soldier" + name, at, n % 2 == 1);
				}
			}
			// Other levels' hidden groups stay in the scene but are not given to the manager.
			if (l + 1 == waveLevel)
				gm.hiddenAi = hidden;
		}
	}

	static void EnemyTank(GameObject mission, GameObject group, string name, Vector3 at)
	{
		var g = Obj(name, group, tag: "moveEnemyTank", at: at);
		// Faces -z, back toward the level's marker.
		g.transform.rotation = Quaternion.LookRotation(V(0, 0, -1));
		g.AddComponent<Collider>().size = V(4, 2, 6);
		var ai = g.AddComponent<MoveAiTank>();
		ai.Wheel = new[] { g.AddComponent<WheelCollider>(), g.AddComponent<WheelCollider>() };
		ai.wheels = new[] { T("wheelL", g.transform, V(-1.5f, -0.5f, 0)), T("wheelR", g.transform, V(1.5f, -0.5f, 0)) };
		ai.smoke = new[] { Obj("smoke", g, false), Obj("smoke", g, false) };
		ai.Turret = T("Turret", g.transform, V(0, 1, 0));
		ai.Carron = T("Carron", ai.Turret, V(0, 0.3f, 1));
		ai.carronSP = T("muzzle", ai.Carron, V(0, 0, 3));
		ai.gyroBase = T("gyroBase", ai.Turret);
		ai.gyro = T("gyro", ai.Turret);
		// The waypoints hang from the mission, not the tank, so they stay put while it moves: 30
		// and 50 back toward the marker.
		ai.wayPoints = new[] { T(name + "Waypoint1", mission.transform, at - V(0, 0, 30)), T(name + "Waypoint2", mission.transform, at - V(0, 0, 50)) };
		ai.AiTankShootFlame = flame;
		ai.AiTankShell = enemyShell;
		ai.destroyTank = wreck;
		Obj("health", g, at: V(0, 3, 0)).AddComponent<Renderer>().gameObject.AddComponent<MoveEnemyTankHealth>();
	}

	static void Soldier(GameObject group, string name, Vector3 at, bool moving)
	{
		var g = Obj(name, group, tag: "RPG", at: at);
		g.transform.rotation = Quaternion.LookRotation(V(0, 0, -1));
		g.AddComponent<Collider>().size = V(1, 2, 1);
		g.AddComponent<Animator>();
		g.AddComponent<AutoDestruct>().enabled = false;
		var s = g.AddComponent<TerroBehaviour>();
		s.isMove = moving;
		s.cannonSP = T("cannonSP", g.transform, V(0, 0.5f, 0.5f));
		s.bullet = bullet;
		s.Deathpar = death;
		s.armycarshellpar = gunHit;
		Obj("health", g, at: V(0, 2, 0)).AddComponent<Renderer>().gameObject.AddComponent<TargetRectDisplay>();
	}
}
