/*
 * Checks single units inside running battles: the player's tank, turret, crosshair and machine
 * gun; an enemy tank's route, aim and range; soldiers; trees; and a helicopter. Tests set
 * Input.axes, move objects by hand, send collision or damage messages directly, step frames and
 * then measure angles, distances and animator flags. Most tests go through Started, which skips
 * the briefing and runs one more frame so that units are already active.
 */
using System.Linq;
using GlobalScripts;
using UnityEngine;
using Xunit;

public class UnitsTests : GameTest
{
	static readonly float Frame = 1f / 60f;

	static MyTankController Player => Obj("MyTank").GetComponent<MyTankController>();
	static MoveAiTank EnemyTank => Obj("Tank1_1").GetComponent<MoveAiTank>();
	/// <summary>
	/// Single requires exactly one recorded draw, the crosshair.
	/// </summary>
	static Rect Crosshair => GUI.draws.Single().rect;

	static void DestroyAll(string name)
	{
		// The list is copied because Destroy can change Engine.objects.
		foreach (GameObject g in Engine.objects.Where(g => g.name == name).ToList())
			Object.Destroy(g);
	}

	static Transform HealthBar(GameObject owner) =>
		Engine.objects.Find(g => g.name == "health" && g.transform.parent == owner.transform).transform;

	/// <summary>Whether the enemy tank fires within 8 seconds, standing still.</summary>
	static bool TankFires()
	{
		// 80 steps of 0.1 seconds give the 8 seconds.
		for (int i = 0; i < 80; i++)
		{
			Engine.Step(0.1f);
			if (Obj("EnemyFlash(Clone)") != null)
				return true;
		}
		return false;
	}

	static void PlayerAt(float distance)
	{
		// The player sits 10 units to the side, so the real distance is √(100 + d²): about 65.8
		// for 65 and 125.4 for 125. Old flashes are cleared so that only new shots count.
		Obj("MyTank").transform.position = EnemyTank.transform.position + new Vector3(10, 0, -distance);
		DestroyAll("EnemyFlash(Clone)");
	}

	static void Started(int level = 1)
	{
		Battle(level);
		Send("GameManager", "Skip");
		Engine.Step(Frame);
	}

	[Fact]
	public void SteeringTurnsTheTankScrollsTheTracksAndLaysSkidMarks()
	{
		Started();
		Wait(0.5f);
		Skidmarks skid = Obj("Skidmarks").GetComponent<Skidmarks>();
		int n = skid.laid;
		// Each frame lays a left and a right mark. Each mark links back two places to its own
		// side's previous mark, so n − 2 points to n − 4.
		Skidmarks.Mark left = skid.marks[n - 2], right = skid.marks[n - 1];
		Assert.Equal(n - 4, left.lastIndex);
		Assert.Equal(n - 3, right.lastIndex);
		Assert.Equal(0f, left.position.y, 3);
		Assert.True(left.position.x < right.position.x);

		Input.axes["Horizontal"] = 1f;
		Input.axes["Vertical"] = 1f;
		Wait(1f);
		// Full steering turns the tank 30° in one second. The tracks scroll 1.2 per second, and
		// reversing runs them back, so −1.2 returns to −0.6 in half a second.
		Assert.Equal(30f, Vector3.Angle(Vector3.forward, Obj("MyTank").transform.forward), 0);
		Assert.Equal(-1.2f, Player.crawlerMat.mainTextureOffset.x, 2);
		Input.axes["Vertical"] = -1f;
		Wait(0.5f);
		Assert.Equal(-0.6f, Player.crawlerMat.mainTextureOffset.x, 2);

		// With no enemies counted, steering no longer turns the tank.
		GameManager.childcount = 0;
		Vector3 heading = Obj("MyTank").transform.forward;
		Wait(0.5f);
		Assert.Equal(0f, Vector3.Angle(heading, Obj("MyTank").transform.forward), 2);
	}

	[Fact]
	public void TheCrosshairFollowsTheMouseInTheUpperScreen()
	{
		Battle(1);
		Assert.Empty(GUI.draws);
		Send("GameManager", "Skip");
		Engine.Step(Frame);
		// Worked: the 256 × 86.4 crosshair is centred at (640, 180). Mouse X 10 moves it 50 pixels
		// in one frame. The centre is clamped at x 1260 and at y 720 / 2.3, about 313.
		Assert.Equal(new Rect(512, 136.8f, 256, 86.4f), Crosshair);
		Input.axes["Mouse X"] = 10f;
		Input.axes["Mouse Y"] = -1000f;
		Engine.Step(Frame);
		Assert.Equal(562f, Crosshair.x, 2);
		Assert.Equal(720 / 2.3f - 43.2f, Crosshair.y, 2);
		Input.axes["Mouse X"] = 1000f;
		Engine.Step(Frame);
		Assert.Equal(1260f - 128f, Crosshair.x, 2);
		Send("GameManager", "sight");
		Engine.Step(Frame);
		Assert.Empty(GUI.draws);
		Send("GameManager", "sight");
		Input.axes.Clear();
		Send("MyTank", "defaultTurret");
		Engine.Step(Frame);
		Assert.Equal(new Rect(512, 136.8f, 256, 86.4f), Crosshair);
	}

	[Fact]
	public void TheTurretAndBarrelTurnAtTheirRatesTowardALockedTarget()
	{
		Started();
		Transform turret = Player.Turret, barrel = Player.Carron;
		Input.axes["Mouse X"] = 1000f;
		Engine.Step(Frame);
		Input.axes.Clear();
		Vector3 before = turret.forward;
		Engine.Step(Frame);
		// Worked: 0.8 rad/s over one frame is 0.8 / 60 × 180 / π ≈ 0.764°, so the turret turns
		// between 0.7° and that per frame.
		Assert.InRange(Vector3.Angle(before, turret.forward), 0.7f, 0.8f * Frame * 180f / Mathf.PI + 0.001f);
		Wait(5f);
		// The barrel keeps within 20° of horizontal on the turret.
		Assert.InRange(Vector3.Angle(turret.up, barrel.forward), 70f - 0.01f, 110.01f);

		// A tank under the crosshair locks the aim on it; once it is retagged, the aim goes 800 out.
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(1260f, 720 - 720 / 4f));
		// Stopping the route keeps the tank where it is placed.
		EnemyTank.Isaitankway = false;
		EnemyTank.transform.position = ray.GetPoint(40f);
		Engine.Step(Frame);
		Vector3 toTank = EnemyTank.transform.position - Player.gyroBase.position;
		Assert.True(Vector3.Angle(Player.gyro.forward, new Vector3(toTank.x, 0, toTank.z)) < 2f);
		Obj("Tank1_1").tag = "Untagged";
		Engine.Step(Frame);
		Vector3 far = ray.GetPoint(800f) - Player.gyroBase.position;
		Assert.True(Vector3.Angle(Player.gyro.forward, new Vector3(far.x, 0, far.z)) < 1f);
	}

	[Fact]
	public void TheMachineGunTurnsWithinItsLimitsAndItsSightSpreadsWhileFiring()
	{
		Started();
		Send("GameManager", "ClickCameraTrans");
		Engine.Step(Frame);
		Assert.Equal("gunCameraMount", Camera.main.transform.parent.name);
		float rest = GUI.draws[0].rect.x;
		Input.axes["Mouse X"] = 100f;
		Input.axes["Mouse Y"] = 100f;
		Wait(1f);
		Transform tank = Obj("MyTank").transform;
		// Worked: the gun turns at most 90° to either side of the tank. Its vertical angle reaches
		// 30° one way and 10° the other.
		Assert.Equal(90f, Vector3.Angle(tank.forward, Player.gun_H.forward), 1);
		Assert.True(Vector3.Angle(tank.right, Player.gun_H.forward) < 1f);
		Assert.Equal(30f, Vector3.Angle(Player.gun_H.forward, Player.gun_V.forward), 1);
		Input.axes["Mouse X"] = -100f;
		Input.axes["Mouse Y"] = -100f;
		Wait(1f);
		Assert.True(Vector3.Angle(-tank.right, Player.gun_H.forward) < 1f);
		Assert.Equal(10f, Vector3.Angle(Player.gun_H.forward, Player.gun_V.forward), 1);

		Input.axes.Clear();
		Send("GameManager", "BulletShootPress");
		float widest = rest;
		for (int i = 0; i < 30; i++)
		{
			Engine.Step(Frame);
			// The left edge moves left as the sight spreads, so the smallest x marks the widest
			// spread.
			widest = System.Math.Min(widest, GUI.draws[0].rect.x);
		}
		Assert.True(widest < rest);
		Send("GameManager", "BulletShootRelease");
		Wait(0.2f);
		Assert.Equal(rest, GUI.draws[0].rect.x);
		// Releasing the trigger brings the sight back to rest and the gun to its neutral rotation.
		Assert.Equal(Quaternion.identity, Player.gun.localRotation);
	}

	/// <summary>
	/// Records the direction that the tank passes with the tree's RotationTree message.
	/// </summary>
	class Faller : MonoBehaviour
	{
		public Vector3 direction;
		void RotationTree(Vector3 away) => direction = away;
	}

	[Fact]
	public void DrivingIntoATreeFellsItAwayFromTheTank()
	{
		Started();
		GameObject tree = Obj("Tree");
		Faller faller = tree.AddComponent<Faller>();
		// The collision is sent as a message, with no physics involved.
		Send("MyTank", "OnCollisionEnter", new Collision { gameObject = tree });
		Assert.False(tree.GetComponent<CapsuleCollider>().enabled);
		Vector3 away = (Obj("TreeRoot").transform.position - Obj("MyTank").transform.position).normalized;
		Assert.Equal(0f, Vector3.Distance(away, faller.direction), 4);
	}

	[Fact]
	public void TheEnemyTankWaitsForTheBriefingThenDrivesItsRouteAndStops()
	{
		Battle(1);
		Vector3 start = EnemyTank.transform.position;
		Wait(2f);
		Assert.Equal(start, EnemyTank.transform.position);
		Send("GameManager", "Skip");
		Wait(1f);
		// The tank drives about 2 units in its first second, and then turns 50° per second, which
		// is 0.833° per frame.
		Assert.Equal(2f, Vector3.Distance(start, EnemyTank.transform.position), 1);

		EnemyTank.transform.rotation = Quaternion.LookRotation(Vector3.right);
		Vector3 heading = EnemyTank.transform.forward;
		Engine.Step(Frame);
		Assert.Equal(50f * Frame, Vector3.Angle(heading, EnemyTank.transform.forward), 2);

		// Moving the tank onto each waypoint in turn walks it through the route. After the last
		// waypoint the route ends, a soldier crouches, and the tank stays still.
		foreach (Transform point in EnemyTank.wayPoints)
		{
			Assert.True(EnemyTank.Isaitankway);
			EnemyTank.transform.position = point.position;
			Engine.Step(Frame);
		}
		Engine.Step(Frame);
		Assert.False(EnemyTank.Isaitankway);
		Assert.True(Obj("Soldier1_2").GetComponent<Animator>().GetBool("IsCrouch"));
		Vector3 stopped = EnemyTank.transform.position;
		Wait(1f);
		Assert.Equal(stopped, EnemyTank.transform.position);
	}

	[Fact]
	public void TheEnemyTankFiresAtThePlayerWithinItsRange()
	{
		Started();
		EnemyTank.Isaitankway = false;
		PlayerAt(65f);
		// The tank fires at 65 and not at 75 until it is hit. After that it also fires at 85 and
		// 119, though not at 125.
		Assert.True(TankFires());
		Vector3 toPlayer = Obj("MyTank").transform.position - Obj("EnemyShell(Clone)").transform.position;
		Assert.True(Vector3.Angle(Obj("EnemyShell(Clone)").transform.forward, toPlayer) < 3f);
		Vector3 aim = EnemyTank.Turret.forward;
		Assert.True(Vector3.Angle(new Vector3(aim.x, 0, aim.z), new Vector3(toPlayer.x, 0, toPlayer.z)) < 2f);

		PlayerAt(75f);
		Assert.False(TankFires());
		Send("Tank1_1", "HealthFunc", 10f);
		Assert.True(TankFires());
		Assert.True(GlobalInfo.isStartlauch);
		PlayerAt(85f);
		Assert.True(TankFires());
		PlayerAt(119f);
		Assert.True(TankFires());
		PlayerAt(125f);
		Assert.False(TankFires());
	}

	[Fact]
	public void AnEnemyTankIsKilledOnceAndLeavesAWreck()
	{
		Started();
		Transform bar = HealthBar(Obj("Tank1_1"));
		Send("Tank1_1", "HealthFunc", 60f);
		Engine.Step(Frame);
		Assert.True(EnemyTank.smoke[0].activeSelf && EnemyTank.smoke[1].activeSelf);
		// After 60 damage, the bar's x scale reads 4 and turns red, and the bar faces the player.
		Assert.Equal(4f, bar.localScale.x, 3);
		Assert.Equal(Color.red, bar.GetComponent<Renderer>().material.color);
		Vector3 toPlayer = Obj("MyTank").transform.position - bar.position;
		Assert.True(Vector3.Angle(bar.forward, toPlayer) < 1f);

		Send("Tank1_1", "HealthFunc", 40f);
		Send("Tank1_1", "HealthFunc", 40f);
		// Two lethal hits lower the count only once, from 3 to 2.
		Assert.Equal(2, GameManager.childcount);
		Engine.Step(Frame);
		Assert.False(Shown("Tank1_1"));
		Assert.NotNull(Obj("EnemyWreck(Clone)"));
	}

	static Animator Soldier(string name) => Obj(name).GetComponent<Animator>();

	static GameObject Round(string tag)
	{
		// Builds a bare tagged object with a Collider, which the trigger handlers take as a
		// hitting round.
		var round = new GameObject("round") { tag = tag };
		round.AddComponent<Collider>();
		return round;
	}

	[Fact]
	public void SoldiersWaitForTheBriefingThenAdvanceCrouchOrTurnAndFire()
	{
		Battle(1);
		Wait(3f);
		Assert.Null(Obj("Bullet(Clone)"));
		Assert.False(Soldier("Soldier1_2").GetBool("IsForward") || Soldier("Soldier1_3").GetBool("IsCrouch"));
		Send("GameManager", "Skip");
		Wait(3.1f);
		// About three seconds after the skip, one soldier advances while another crouches and
		// turns within 2° of the player. The newest bullet right of x = 4 flies at the player.
		Assert.True(Soldier("Soldier1_2").GetBool("IsForward"));
		Assert.True(Soldier("Soldier1_3").GetBool("IsCrouch"));
		Transform still = Obj("Soldier1_3").transform, player = Obj("MyTank").transform;
		Vector3 toPlayer = player.position - still.position;
		Assert.True(Vector3.Angle(still.forward, new Vector3(toPlayer.x, 0, toPlayer.z)) < 2f);
		GameObject aimed = Engine.objects.Last(g => g.name == "Bullet(Clone)" && g.transform.position.x > 4f);
		Assert.True(Vector3.Angle(aimed.transform.forward, player.position - aimed.transform.position) < 2f);

		GlobalInfo.isTankStop = true;
		Wait(3f);
		// Clearing the bullets means that any bullet later found left of x = 4 was fired after the
		// tank stopped.
		DestroyAll("Bullet(Clone)");
		Wait(2.1f);
		Assert.True(Soldier("Soldier1_2").GetBool("IsCrouch"));
		Assert.False(Soldier("Soldier1_2").GetBool("IsForward"));
		Assert.Contains(Engine.objects, g => g.name == "Bullet(Clone)" && g.transform.position.x < 4f);
	}

	[Fact]
	public void ASoldierDiesOnceByAnyHitAndIsRemovedAfterItsDelay()
	{
		Started(3);
		int left = GameManager.childcount;
		Collider tank = Obj("MyTank").GetComponent<Collider>();
		Send("Soldier3_2", "OnTriggerEnter", tank);
		// A second contact on a dead soldier lowers the count no further.
		Send("Soldier3_2", "OnTriggerEnter", tank);
		Assert.Equal(left - 1, GameManager.childcount);

		GameObject shell = Round("Shell");
		Send("Soldier3_3", "OnTriggerEnter", shell.GetComponent<Collider>());
		Assert.DoesNotContain(shell, Engine.objects);
		Assert.NotNull(Obj("SoldierDeath(Clone)"));
		GameObject again = Round("Shell");
		// Each round is destroyed on hit, even against an already dead soldier, but only one death
		// effect appears.
		Send("Soldier3_3", "OnTriggerEnter", again.GetComponent<Collider>());
		Assert.DoesNotContain(again, Engine.objects);
		Assert.Single(Engine.objects, g => g.name == "SoldierDeath(Clone)");

		GameObject round = Round("GunShell");
		Send("Soldier3_4", "OnTriggerEnter", round.GetComponent<Collider>());
		Assert.DoesNotContain(round, Engine.objects);
		Assert.NotNull(Obj("GunHit(Clone)"));
		Assert.Equal(left - 3, GameManager.childcount);

		Send("Soldier3_5", "HealthFunc", 60f);
		Engine.Step(Frame);
		Transform bar = HealthBar(Obj("Soldier3_5"));
		Assert.Equal(2f, bar.localScale.x, 3);
		Assert.Equal(Color.red, bar.GetComponent<Renderer>().material.color);
		Assert.True(Vector3.Angle(bar.forward, Obj("MyTank").transform.position - bar.position) < 1f);
		Send("Soldier3_5", "HealthFunc", 60f);
		Send("Soldier3_5", "HealthFunc", 60f);
		Assert.Equal(left - 4, GameManager.childcount);

		Engine.Step(Frame);
		Assert.True(Soldier("Soldier3_5").GetBool("IsDeath"));
		Assert.True(Obj("Soldier3_5").GetComponent<AutoDestruct>().enabled);
		// The body is removed between 2.9 and 3.1 seconds after the death frame.
		Wait(2.9f);
		Assert.NotNull(Obj("Soldier3_5"));
		Wait(0.2f);
		Assert.Null(Obj("Soldier3_5"));
	}

	[Fact]
	public void AHelicopterCrashesOnContactAndTheHoleFacesTheCamera()
	{
		Started();
		Vector3 at = Obj("Helicopter").transform.position;
		// Touching the ground removes the helicopter at once and leaves its crash effect in its
		// place.
		Send("Helicopter", "OnCollisionEnter", new Collision { gameObject = Obj("Ground") });
		Assert.Null(Obj("Helicopter"));
		Assert.Equal(at, Obj("HeliCrash(Clone)").transform.position);

		Input.axes["Horizontal"] = 1f;
		Wait(0.5f);
		Transform hole = Obj("Hole").transform;
		// The hole keeps facing the camera, within half a degree, while the tank turns.
		Assert.True(Vector3.Angle(hole.forward, Camera.main.transform.position - hole.position) < 0.5f);
	}
}
