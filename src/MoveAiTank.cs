/*
 * Drives one enemy tank. It does nothing until GameManager.instance.isstart, then follows
 * wayPoints while it has route left and, when the player is in range, turns turret and barrel
 * toward the player and fires shells at random intervals. HealthFunc lowers pd and decrements
 * GameManager.childcount once when pd reaches zero, after which Update deactivates the tank and
 * spawns its wreck. The static GlobalInfo.isStartlauch links the tanks: once any damaged tank sets
 * it, every tank uses the longer firing range.
 */
using GlobalScripts;
using UnityEngine;

public class MoveAiTank : MonoBehaviour
{
	public WheelCollider[] Wheel;
	public GameObject mytank;

	public float pd = 100f;
	public Transform carronSP;
	public Transform Carron;
	public Transform Turret;
	public Transform gyroBase;
	public Transform gyro;
	
	private float shotTime;
	private Vector3 realAimPos;
	
	private Vector3 offset = Vector3.zero;
	
	public GameObject AiTankShootFlame;
	public GameObject AiTankShell;
	
	public GameObject destroyTank;
	
	
	private Vector3 currentWaypoint;
	public Transform[] wayPoints;
	private int currentIndex;
	
	private bool Isaitankshell;
	public GameObject[] smoke;
	
	
	public bool Isaitankway = true;
	public Transform[] wheels;
	
	
	void Start()
	{
		offset = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(0.3F, 0.6F), UnityEngine.Random.Range(-1.0f, 1.0f));
		if (mytank == null)
		{
			mytank = GameObject.FindGameObjectWithTag("Player");
		}
		foreach (var aWheel in Wheel)
		{
			// Infinite brake torque locks the wheel colliders; the tank moves by Translate, and
			// the wheels only spin for show.
			aWheel.brakeTorque = Mathf.Infinity;
		}
		if (wayPoints.Length != 0)
		{
			currentWaypoint = wayPoints[currentIndex].position;
		}
	}
	
	void Update()
	{
		float a = 0f;
		float b = 0f;
		
		if(!GameManager.instance.isstart)
		{
			return;
		}

		if (pd != 0f)
		{
			// The firing range is 70 for an undamaged tank and 80 for a damaged one, which also
			// sets isStartlauch; after that, every tank uses 120.
			if(GlobalInfo.isStartlauch)
			{
				if(Vector3.Distance(transform.position, mytank.transform.position) < 120f)
				{
					Isaitankshell = true;
				}
				else
				{
					Isaitankshell = false;
				}
			}
			else
			{
				if(pd == 100f)
				{
					if(Vector3.Distance(transform.position, mytank.transform.position) < 70f)
					{
						Isaitankshell = true;
					}
					else
					{
						Isaitankshell = false;
					}
				}
				else
				{
					GlobalInfo.isStartlauch = true;
					if(Vector3.Distance(transform.position, mytank.transform.position) < 80f)
					{
						Isaitankshell = true;
					}
					else
					{
						Isaitankshell = false;
					}
				}
				
			}


			
			if(Isaitankway)
				foreach(Transform wheel in wheels)
				{
				 	wheel.Rotate(250.0f * Time.deltaTime, 0, 0);
				}
			
			if(!Isaitankshell && !Isaitankway)
				return;
			
			if(Isaitankshell)
			{
				shotTime += Time.deltaTime;
				realAimPos = mytank.transform.position;

				//pitch
				Vector3 temp = Vector3.zero;
				temp=realAimPos-Turret.position;
				a=Vector3.Angle(Turret.up,temp);
				b=Vector3.Angle(Turret.up,carronSP.forward);
				// Clamping to 80–100 degrees from Turret.up keeps barrel pitch within 10 degrees
				// of the turret plane; steps are in radians, at most 0.5 per second.
				a=Mathf.Clamp(a,80,100);
				b = (a-b)*Mathf.Deg2Rad;
				float c =0.5f* Time.deltaTime;
				if(Mathf.Abs(b)>c)
				{b=Mathf.Sign(b)*c;}
				Carron.RotateAroundLocal(Vector3.right,b);

				//HORIZEN
				temp=realAimPos-gyroBase.position;
				// Places gyro on the turret's up axis, level with the target along that axis, so
				// its LookAt gives the bearing within the turret plane. The turret then turns at
				// most 0.3 radians per second, in the negative direction when the target lies more
				// than 90 degrees from Turret.right.
				a=Vector3.Angle(Turret.up,temp);
				a=temp.magnitude*Mathf.Cos(a*Mathf.Deg2Rad);
				temp=Turret.up*a;
				gyro.position = gyroBase.position + temp;
				gyro.LookAt(realAimPos, Turret.up);

				a=Vector3.Angle(Turret.forward,gyro.forward);
				a=a*Mathf.Deg2Rad;
				b = 0.3f* Time.deltaTime;
				if(a>b)
				{a=b;}
				b=Vector3.Angle(Turret.right,gyro.forward);
				if(b!=90)
				{
					if(b>90)
					{a=-a;}
					Turret.RotateAroundLocal(Vector3.up,a);
				}

				// The threshold is redrawn on every frame, so the gap between shots varies and is
				// not one fixed draw between 3 and 7 seconds.
				if (shotTime > UnityEngine.Random.Range(3.0f, 7.0f))
				{
					shotTime = 0.0f;
					Instantiate(AiTankShootFlame, carronSP.position, carronSP.rotation);
					GameObject temp2 = Instantiate(AiTankShell, carronSP.position, carronSP.rotation) as GameObject;
					temp2.transform.LookAt(mytank.transform.position + offset);
					
					
				}
				
				// The next shot's aim offset is rerolled each frame; above level 3 its height
				// range is lower.
				if(GlobalInfo.levelnumber > 3)
				{
					offset = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(0.3F, 0.7F), UnityEngine.Random.Range(-1.0f, 1.0f));
				}
				else
				{
					offset = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(0.5F, 1.0F), UnityEngine.Random.Range(-1.0f, 1.0f));
				}
				
				
				
				
			}
			
			
			
			if(Isaitankway)
			{
				// Moves 2 units per second and turns 50 degrees per second toward the waypoint,
				// flattened to the tank's own height.
				transform.Translate(transform.forward * Time.deltaTime * 2f, Space.World);
				Vector3 tp = new Vector3(currentWaypoint.x, transform.position.y, currentWaypoint.z);
				float angle = Vector3.Angle(transform.forward, (tp - transform.position).normalized);
				if (angle > Time.deltaTime * 50.0f)
				{
					if (Vector3.Angle(transform.right, (tp - transform.position).normalized) < 90)
					{
						transform.RotateAround(transform.position, transform.up, Time.deltaTime * 50.0f);
					}
					else
					{
						transform.RotateAround(transform.position, transform.up, -Time.deltaTime * 50.0f);
					}
				}
				
				// Arrival is measured to the unflattened waypoint; after the last one, the tank
				// stops moving for good and sets isTankStop.
				if (Vector3.Distance(transform.position, currentWaypoint) < 5.0f)
				{
					currentIndex++;
					if (currentIndex >= wayPoints.Length)
					{
						currentIndex = 0;
						Isaitankway = false;
						GlobalInfo.isTankStop = true;
					}
					else
						currentWaypoint = wayPoints[currentIndex].position;
				}
			}
			
			
			
		}
		else
		{
			// Deactivating stops Update, so the wreck spawns only once.
			gameObject.SetActive(false);
			Instantiate(destroyTank, transform.position + Vector3.up, transform.rotation);
		}

	}
	
	public void HealthFunc(float blood)
	{
		// This guard makes childcount drop only once per tank; for example, pd 100 hit for 60
		// leaves 40 and turns the smoke on.
		if(pd <= 0f)
			return;
		pd -= blood;
		if(pd <= 0)
		{
			pd = 0;
			GameManager.childcount--;
		}
		if(pd > 0f && pd < 50f)
		{
			smoke[0].SetActive(true);
			smoke[1].SetActive(true);
		}
	}
	
}
