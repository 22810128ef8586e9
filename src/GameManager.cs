/*
 * Runs one battle scene. Start reads GlobalInfo.levelnumber to enable that level's mission, timer
 * and briefing, and ActionCamera or Skip later hands control to the player by setting isstart.
 * Update then ticks the countdown, drains the main-gun reload meter and drives scope zoom. It also
 * checks three end states in order: no enemies left (childcount, lowered by MoveAiTank), own
 * health at zero, or GlobalInfo.isEnd. UI buttons call the public methods, which reach the tank
 * and AI scripts only through GlobalInfo flags, and the win, fail and pause panels lead to
 * NextLevel, Replay or returnHome, which load scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GlobalScripts;
public class GameManager : MonoBehaviour
{
	public GameObject Lisenter;
	
	public UISprite firebutton;
	public GameObject ally;
	
	public GameObject tankfirebutton;
	public GameObject gunfirebutton;
	
	public GameObject gunshellimg;
	public GameObject tankshellimg;
	/// <summary>
	/// True when the main gun has reloaded; TankShoot clears it and Update sets it again once
	/// firebutton's fill has drained to zero.
	/// </summary>
	private bool isshell;

	public UISprite myHealth;
	public GameObject mytank;

	public static int allycount;
	public GameObject[] Mission;
	
	public GameObject[] MyTankPos;
	
	public GameObject ingame;
	public GameObject missionCom;
	public GameObject complete;
	public GameObject missionFail;
	public GameObject pauseMenu;
	private GameObject Tcontroller;
	
	private int levelnumber;
	public UILabel timelabel;
	
	public GameObject mytankdestroy;
	public GameObject mytankdestroypar;
	
	/// <summary>
	/// Seconds left in the battle. Start sets it per level, it counts down only after isstart, and
	/// it is clamped to 0 when time runs out.
	/// </summary>
	private float secTime;
	
	public GameObject slight;
	public Camera NGUIcamera;
	public bool isslider;
	public UISlider slider;
	
	public GameObject mainNGUIcamera;
	public GameObject briefingcamera;
	
	/// <summary>
	/// Enemies still to destroy. Start loads it from MissionNumber, and each MoveAiTank lowers it
	/// once when destroyed, so zero means the level is won.
	/// </summary>
	public static int childcount = 0;
	public int[] MissionNumber;
	public GameObject zoominslightimg;
	public GameObject zoomoutslightimg;
	
	public bool isstart;
	/// <summary>
	/// Set in Start so MoveAiTank can read isstart without holding a reference.
	/// </summary>
	public static GameManager instance;
	/// <summary>
	/// Set once a win has advanced GlobalInfo.levelnumber, which tells Replay to step it back.
	/// </summary>
	private bool isnextlevel;


	void Start()
	{
		instance = this;
		
		if(GlobalInfo.isSound)
		{
			Lisenter.transform.position = mainNGUIcamera.transform.position;
		}
		
		// Time.timeScale is process-wide and GlobalInfo is static, so both keep the previous
		// scene's values, such as a timeScale of 0 left by a fail panel, until they are reset
		// here.
		Time.timeScale = 1f;
		GlobalInfo.isStartlauch = false;
		GlobalInfo.targetposdefault = true;
		GlobalInfo.istankaim = true;
		GlobalInfo.cameraTrans = false;
		GlobalInfo.cameraFlag = false;
		GlobalInfo.isPause = false;
		GlobalInfo.isEnd = false;
		GlobalInfo.isTankStop = false;
		GlobalInfo.isSuccess = false;
		// Keeps this scene's level even after a win increments GlobalInfo.levelnumber, so the
		// PlayerPrefs check sees the level just played.
		levelnumber = GlobalInfo.levelnumber;
		
		// Indexes by level minus one, so levelnumber must be 1 to 5 here and in the MyTankPos
		// lookups below.
		briefingLabel[levelnumber - 1].SetActive(true);
		
		Tcontroller = GameObject.Find("Controller");
		// Each level enables its mission root, loads the enemy count and sets the time limit (180,
		// 240, 300, 360 or 600 seconds), and it keeps the controller hidden while the briefing
		// plays; only level 1 also enables ally.
		if(levelnumber == 1)
		{
			Mission[0].SetActive(true);
			Tcontroller.SetActive(false);
			StartCoroutine(ActionCamera());
			
			ally.SetActive(true);
			childcount = MissionNumber[0];
			secTime = 180f;
		}
		else if(levelnumber == 2)
		{
			Mission[1].SetActive(true);
			childcount = MissionNumber[1];
			secTime = 240f;
			Tcontroller.SetActive(false);
			StartCoroutine(ActionCamera());
		}
		else if(levelnumber == 3)
		{
			Mission[2].SetActive(true);
			Tcontroller.SetActive(false);
			StartCoroutine(ActionCamera());
			
			childcount = MissionNumber[2];
			secTime = 300f;
		}
		else if(levelnumber == 4)
		{
			Mission[3].SetActive(true);
			Tcontroller.SetActive(false);
			StartCoroutine(ActionCamera());
			
			childcount = MissionNumber[3];
			secTime = 360f;
		}
		else if(levelnumber == 5)
		{
			Mission[4].SetActive(true);
			Tcontroller.SetActive(false);
			StartCoroutine(ActionCamera());
			
			childcount = MissionNumber[4];
			secTime = 600f;
		}
		
		
		// Places the player at the level's start marker and turns the main camera to match.
		mytank.transform.position = MyTankPos[GlobalInfo.levelnumber - 1].transform.position;
		mytank.transform.rotation = MyTankPos[GlobalInfo.levelnumber - 1].transform.rotation;
		Camera.main.transform.rotation = mytank.transform.rotation;
	}
	
	void Update()
	{

		// Escape goes to the main menu once the battle has ended by a win, a timeout or death;
		// otherwise it pauses a running battle or skips the briefing.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(childcount == 0 || secTime == 0f || myHealth.fillAmount == 0f)
				Application.LoadLevel("MainMenu");
			else
			{
				if(isstart)
					Pause();
				else
					Skip();
			}
		}

		
		
		
		// Levels 3 and 5 reveal hiddenAi groups as the enemy count reaches set values; for
		// example, on level 3 the second group appears when 22 enemies remain. The check repeats
		// every frame while the count equals that value, and it clears isTankStop each time.
		if(GlobalInfo.levelnumber == 3)
		{
			if(childcount == 33)
			{
				hiddenAi[0].SetActive(true);
				GlobalInfo.isTankStop = false;
			}
			else if(childcount == 22)
			{
				hiddenAi[1].SetActive(true);
				GlobalInfo.isTankStop = false;
			}
			else if(childcount == 11)
			{
				hiddenAi[2].SetActive(true);
				GlobalInfo.isTankStop = false;
			}
		}
		else if(GlobalInfo.levelnumber == 5)
		{
			if(childcount == 47)
			{
				hiddenAi[0].SetActive(true);
				GlobalInfo.isTankStop = false;
			}
			else if(childcount == 36)
			{
				hiddenAi[1].SetActive(true);
				GlobalInfo.isTankStop = false;
			}
			else if(childcount == 24)
			{
				hiddenAi[2].SetActive(true);
				GlobalInfo.isTankStop = false;
			}
			else if(childcount == 12)
			{
				hiddenAi[3].SetActive(true);
				GlobalInfo.isTankStop = false;
			}
		}
		
		
		
		// The meter drains 0.032 per frame, not per second, so a full meter empties in 32 frames
		// and then isshell re-arms the main gun.
		if(!isshell)
		{
			firebutton.fillAmount -= 0.032f;
			if(firebutton.fillAmount <= 0f)
			{
				firebutton.fillAmount = 0f;
				isshell = true;
			}
		}
		
		if(GlobalInfo.cameraFlag)
		{
			slight.SetActive(true);
			// Maps the slider onto the field of view: a value of 1 gives 60 degrees, 0.5 gives 35
			// and 0 gives 10.
			Camera.main.fieldOfView = 60f - 50f * (1f - slider.value);
		}
			
		
		else
		{
			slight.SetActive(false);
			// With the scope closed the view is fully zoomed out, and the slider is reset so the
			// scope opens that way next time.
			slider.value = 1f;
			Camera.main.fieldOfView = 60f;
		}
		
		// isslider records whether the pointer is over any collider under the NGUI camera; a
		// Raycast that hits nothing leaves hit.collider null.
		RaycastHit hit;
        Ray ray = NGUIcamera.ScreenPointToRay(Input.mousePosition);
        Physics.Raycast (ray, out hit, Mathf.Infinity);
        if (hit.collider == null)
        {
            isslider = false;
        }
        else
        {
            isslider = true;
        }
		
		// End states are checked in priority order, so a win still counts even when health has
		// also reached zero.
		if(childcount == 0)
		{
			ingame.SetActive(false);
			Tcontroller.SetActive(false);
			mytank.transform.GetComponent<RadarSystem>().enabled = false;
			GlobalInfo.cameraFlag = false;
			GlobalInfo.istankaim = false;
			GlobalInfo.istankshell = false;
			GlobalInfo.isgunshell = false;
			
			// After the last kill, completeTime delays the result by five seconds. The admobflag
			// block then runs once, and the return skips the timer and health updates on every
			// later frame.
			if(completeTime < 0f)
			{
                if (admobflag)
                {
                    if (GlobalInfo.isSound)
                    {
                        Lisenter.transform.position = mainNGUIcamera.transform.position;
                    }
                    // Advancing here makes NextLevel load the next level; after level 5 the value
                    // is capped back at 5 and the final complete panel shows instead.
                    GlobalInfo.levelnumber++;
                    if (GlobalInfo.levelnumber <= 5)
                    {			
                        missionCom.SetActive(true);
                    }
                    else
                    {
                        GlobalInfo.levelnumber = 5;
                        complete.SetActive(true);
                    }

                    // Stores the highest level beaten under TankFury; for example, winning level 2
                    // saves 2 if the stored value is lower.
                    if (levelnumber > PlayerPrefs.GetInt("TankFury"))
                    {
                        PlayerPrefs.SetInt("TankFury", levelnumber);
                    }
                    isnextlevel = true;

                    ConsoliAds.Instance.ShowAd(3);
                   
                    admobflag = false;
                }
                return;
			}
			else
			{
				completeTime -= Time.deltaTime;
			}
		}
		else if(myHealth.fillAmount == 0f)
		{
			ingame.SetActive(false);
			Tcontroller.SetActive(false);
			GlobalInfo.istankaim = false;
			GlobalInfo.istankshell = false;
			GlobalInfo.isgunshell = false;
			GlobalInfo.cameraFlag = false;
			GlobalInfo.isPause = true;
			
			mytank.transform.GetComponent<RadarSystem>().enabled = false;
			Camera.main.transform.parent = null;
			Camera.main.transform.GetComponent<SmoothFollow>().enabled = true;
			mytank.SetActive(false);
			
			// istankdes lets the wreck effects spawn only once, since this branch runs on every
			// frame after death.
			if(istankdes)
			{
			Instantiate(mytankdestroypar,mytank.transform.position, mytank.transform.rotation);
			Instantiate(mytankdestroy,mytank.transform.position, mytank.transform.rotation);
			istankdes = false;
			}
			
			
			// Lowering timeScale by the scaled frame time each frame gives a slow-motion
			// wind-down; below 0.1 the game freezes and the fail panel shows.
			if(Time.timeScale < 0.1f)
			{
                if (admobflag)
                {
                    ConsoliAds.Instance.ShowAd(3);
                    admobflag = false;
                }
				Time.timeScale = 0f;
				missionFail.SetActive(true);
				if(GlobalInfo.isSound)
				{
					Lisenter.transform.position = mainNGUIcamera.transform.position;
				}
			}
			else
			{
				Time.timeScale -= Time.deltaTime;
			}
		}
		else if(GlobalInfo.isEnd)
		{
			ingame.SetActive(false);
			Tcontroller.SetActive(false);
			GlobalInfo.istankaim = false;
			GlobalInfo.istankshell = false;
			GlobalInfo.isgunshell = false;
			GlobalInfo.cameraFlag = false;
			GlobalInfo.isPause = true;
			GlobalInfo.targetposdefault = false;
			
			mytank.transform.GetComponent<RadarSystem>().enabled = false;
			Camera.main.transform.parent = null;
			Camera.main.transform.GetComponent<SmoothFollow>().enabled = true;
			if(Time.timeScale < 0.1f)
			{
                if (admobflag)
                {
                    ConsoliAds.Instance.ShowAd(3);
                    admobflag = false;
                }
				Time.timeScale = 0f;
				missionFail.SetActive(true);
				if(GlobalInfo.isSound)
				{
					Lisenter.transform.position = mainNGUIcamera.transform.position;
				}
			}
			else
			{
				Time.timeScale -= Time.deltaTime;
			}
		}

		// The zero checks above depend on this fill reaching exactly 0.
		myHealth.fillAmount = mytank.transform.GetComponent<MyTankController>().mytankHealth;
		if(isstart)
		{
			secTime -= Time.deltaTime;
		}
		// The label turns red in the last ten seconds and stays red.
		if(secTime <= 10f)
		{
			timelabel.gradientTop = Color.red;
		}
		// Running out of time ends the battle, which the isEnd branch above then fails.
		if(secTime <= 0f)
		{
			secTime = 0f;
			GlobalInfo.isEnd = true;
		}
		// Formats mm:ss with zero padding; for example, 125.7 seconds floors to 125, giving min 2
		// and allTime 5, shown as 02:05, and 600 gives 10:00.
		int allTime = Mathf.FloorToInt(secTime); 
		int min = allTime / 60;
		allTime %= 60;
		
		if(min < 10)
		{
			if(allTime >= 10)
				timelabel.text = "0" + min.ToString() + ":" + allTime.ToString();
			else
				timelabel.text = "0" + min.ToString() + ":0" + allTime.ToString();
		}
		else
		{
			if(allTime >= 10)
				timelabel.text = min.ToString() + ":" + allTime.ToString();
			else
				timelabel.text = min.ToString() + ":0" + allTime.ToString();
		}
	}
	
	/// <summary>
	/// The win has already advanced GlobalInfo.levelnumber, so levels 1, 2 and 5 load BattleField4
	/// and the others load BattleField5; Start in that scene then picks the mission.
	/// </summary>
	public void NextLevel()
	{
		GlobalInfo.istankaim = false;
		GlobalInfo.istankshell = false;
		GlobalInfo.isgunshell = false;
		Time.timeScale = 1f;
		if(GlobalInfo.levelnumber == 1 || GlobalInfo.levelnumber == 2 || GlobalInfo.levelnumber == 5)
			Application.LoadLevel("BattleField4");
		else
			Application.LoadLevel("BattleField5");
	}
	
	public void Replay()
	{
        // Winning already raised levelnumber, so replay steps back, except after level 5, whose
        // win leaves it at 5.
        if (isnextlevel && levelnumber != 5)
        {
            GlobalInfo.levelnumber--;
        }
		GlobalInfo.istankaim = false;
		GlobalInfo.istankshell = false;
		GlobalInfo.isgunshell = false;
		Time.timeScale = 1f;
		if(GlobalInfo.levelnumber == 1 || GlobalInfo.levelnumber == 2 || GlobalInfo.levelnumber == 5)
			Application.LoadLevel("BattleField4");
		else
			Application.LoadLevel("BattleField5");
	}
	
	/// <summary>
	/// Undoes Pause, returning the listener to the game camera and restoring time, radar and
	/// controls.
	/// </summary>
	public void Resume()
	{
		GlobalInfo.isPause = false;
		if(GlobalInfo.isSound)
		{
			Lisenter.transform.position = Camera.main.transform.position;
		}
		Time.timeScale = 1f;
		GlobalInfo.istankaim = true;
		mytank.transform.GetComponent<RadarSystem>().enabled = true;
		pauseMenu.SetActive(false);
		ingame.SetActive(true);
		Tcontroller.SetActive(true);
	}
	
	/// <summary>
	/// Freezes time and hides the controls; admobflag1 is set just before its check, so ShowAd(2)
	/// is requested on every pause.
	/// </summary>
	public void Pause()
	{
		GlobalInfo.isPause = true;
		if(GlobalInfo.isSound)
		{
			Lisenter.transform.position = mainNGUIcamera.transform.position;
		}
        admobflag1 = true;
        if (admobflag1)
        {
            ConsoliAds.Instance.ShowAd(2);
            admobflag1 = false;
        }
		Time.timeScale = 0f;
		GlobalInfo.istankaim = false;
		GlobalInfo.istankshell = false;
		GlobalInfo.isgunshell = false;
		mytank.transform.GetComponent<RadarSystem>().enabled = false;
		ingame.SetActive(false);
		Tcontroller.SetActive(false);
		pauseMenu.SetActive(true);
	}
	public void returnHome()
	{
		Time.timeScale = 1f;
		Application.LoadLevel("MainMenu");
	}
	
	
	/// <summary>
	/// Update reads cameraFlag to show the sight overlay and apply slider zoom; these two images
	/// swap the button icon.
	/// </summary>
	public void sight()
	{
		GlobalInfo.cameraFlag = !GlobalInfo.cameraFlag;
		if(GlobalInfo.cameraFlag)
		{
			zoominslightimg.SetActive(false);
			zoomoutslightimg.SetActive(true);
		}
		else
		{
			zoominslightimg.SetActive(true);
			zoomoutslightimg.SetActive(false);
		}
	}
	/// <summary>
	/// Press and release together keep isgunshell true for as long as the gun button is held down.
	/// </summary>
	public void BulletShootPress()
	{
		GlobalInfo.isgunshell = true;
	}
	public void BulletShootRelease()
	{
		GlobalInfo.isgunshell = false;
	}
	/// <summary>
	/// Fires only when reloaded. The shot is passed on through istankshell, and the refilled meter
	/// starts draining again in Update.
	/// </summary>
	public void TankShoot()
	{
		if(isshell)
		{
			GlobalInfo.istankshell = true;
			isshell = false;
			firebutton.fillAmount = 1f;
		}
	}
	/// <summary>
	/// Shows the fire button for the chosen mode and swaps the shell icons the opposite way.
	/// </summary>
	public void ClickCameraTrans()
	{
		GlobalInfo.cameraTrans = ! GlobalInfo.cameraTrans;
		if(GlobalInfo.cameraTrans)
		{
			gunfirebutton.SetActive(true);
			gunshellimg.SetActive(false);
			
			tankfirebutton.SetActive(false);
			tankshellimg.SetActive(true);
		}
		else
		{
			gunfirebutton.SetActive(false);
			gunshellimg.SetActive(true);
			
			tankfirebutton.SetActive(true);
			tankshellimg.SetActive(false);
		}
	}
	
	/// <summary>
	/// Waits 16 scaled seconds of briefing, then starts the battle with the same steps as Skip; if
	/// Skip already ran, this repeats the same settings.
	/// </summary>
	private IEnumerator ActionCamera()
	{
		yield return new WaitForSeconds(16.0f);
		isstart = true;
		briefingcamera.SetActive(false);
		mainNGUIcamera.SetActive(true);
		Tcontroller.SetActive(true);
		
		mytank.transform.GetComponent<RadarSystem>().enabled = true;
		mytank.transform.GetComponent<AudioSource>().enabled = true;
		if(GlobalInfo.isSound)
		{
			Lisenter.transform.position = Camera.main.transform.position;
			// Parenting the listener to the main camera keeps the sound following the player's
			// view.
			Lisenter.transform.parent = Camera.main.transform;
		}
	}
	
	public GameObject[] briefingLabel;
	
	
	public void DisableSound()
	{
		briefingLabel[levelnumber - 1].transform.GetComponent<AudioSource>().enabled = false;
	}	
	
	/// <summary>
	/// Setting isstart starts the countdown and lets every MoveAiTank act.
	/// </summary>
	public void Skip()
	{
		isstart = true;
		briefingcamera.SetActive(false);
		mainNGUIcamera.SetActive(true);
		Tcontroller.SetActive(true);
		mytank.transform.GetComponent<RadarSystem>().enabled = true;
		mytank.transform.GetComponent<AudioSource>().enabled = true;
		
		if(GlobalInfo.isSound)
		{
			Lisenter.transform.position = Camera.main.transform.position;
			Lisenter.transform.parent = Camera.main.transform;
		}
		
	}
	public GameObject[] hiddenAi;
    /// <summary>
    /// Seconds between the last kill and the win panel.
    /// </summary>
    private float completeTime = 5.0f;
    private bool istankdes = true;
    /// <summary>
    /// Limits the end-of-battle ShowAd(3) call, together with the win bookkeeping, to a single run
    /// per scene.
    /// </summary>
    private bool admobflag = true;
    private bool admobflag1 = true;   
}
