using UnityEngine;

public class GUIController : MonoBehaviour {

	public GameObject MainMenu;
	public GameObject ExitMenu;
	public GameObject LevelSelect;
	public GameObject mainbg,mainbg1;
	public GameObject[] lockImage;
	public GameObject soundf;
	public GameObject soundt;
	public GameObject musicf;
	public GameObject musict;
	// Use this for initialization
	void Start () {
		
		if(GlobalScripts.GlobalInfo.isSound)
		{
			soundt.SetActive(true);
			soundf.SetActive(false);
			AudioListener.volume=1;
			
		}
		else
		{
			soundt.SetActive(false);
			soundf.SetActive(true);
			AudioListener.volume=0;

		}
		ConsoliAds.Instance.showAdmobBanner ();
		ConsoliAds.Instance.ShowAd (0);
	}
	
	// Update is called once per frame
	void Update () {
		// Runs every frame. Unlocks levels 0 through the saved "TankFury" value, which reads as 0
		// when unset, so one level is always open. For example, a saved value of 2 hides lockImage
		// 0 to 2, and 5, all cleared, hides all five.
		for (int i = 0; i < Mathf.Min (PlayerPrefs.GetInt ("TankFury")+1, lockImage.Length); i++) {
			lockImage [i].SetActive (false);
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			MainMenu.SetActive(false);
			ExitMenu.SetActive(true);
			LevelSelect.SetActive(false);
		}
	}
	
	public void ClickPlay()
	{
		MainMenu.SetActive(false);
		mainbg.SetActive(false);
		mainbg1.SetActive(true);
		ConsoliAds.Instance.ShowAd (1);
		// Invoke looks up ShowLevelSelect by name, so renaming that method breaks this call.
		Invoke ("ShowLevelSelect",5f);

	}
	
	public void ShowLevelSelect()
	{
		mainbg1.SetActive(false);
		mainbg.SetActive(true);
		LevelSelect.SetActive(true);
	}

	public void ClickExit()
	{
		
		MainMenu.SetActive(false);
		ExitMenu.SetActive(true);
	}
	
	public void ClickBack()
	{
		LevelSelect.SetActive(false);
		MainMenu.SetActive(true);
	}
	
	public void ClickYes()
	{
		Application.Quit();
		
	}
	
	public void ClickNo()
	{
		ExitMenu.SetActive(false);
		MainMenu.SetActive(true);
	}

	public void ClickSound()
	{
		GlobalScripts.GlobalInfo.isSound=!GlobalScripts.GlobalInfo.isSound;
		if(GlobalScripts.GlobalInfo.isSound)
		{
			AudioListener.volume=1;
			soundt.SetActive(true);
			soundf.SetActive(false);
		}
		else
		{
			AudioListener.volume=0;
			soundt.SetActive(false);
			soundf.SetActive(true);
		}
	}
	
	public void ClickLevel(UIButton uibutton){
		// The button's name must be an integer string, or ToInt32 throws.
		int level = System.Convert.ToInt32(uibutton.name);

		// Level n opens only when n is at most the saved value plus one. A saved value of 2 allows
		// level 3 but not level 4; a locked level changes nothing.
		if (PlayerPrefs.GetInt ("TankFury") + 1 >= level) {
			GlobalScripts.GlobalInfo.levelnumber = level;
			Application.LoadLevel ("Loading");
			ConsoliAds.Instance.hideAdmobBanner ();
		}
	}

	public void ClickMore () {
		Application.OpenURL ("https://play.google.com/store/apps/developer?id=Sample+Games");
	}
	
	public void ClickRate (){
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.tankgame");
	}

	public void PrivacyPolicy()
	{
		Application.OpenURL ("http://www.developer.example/privacy-policy/");
	}
}
