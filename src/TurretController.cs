/*
 * Handles the player's shot and the special camera modes. When the global istankshell flag is set,
 * it clears the flag, spawns the shell and its effect at shellpos, and pushes mytank back as
 * recoil. While cameraFlag is set, it puts the main camera under one of two mount points every
 * frame, chosen by cameraTrans, and disables SmoothFollow.
 */
using UnityEngine;

public class TurretController : MonoBehaviour {
    //炮弹位置
   
    //克隆炮弹
    public GameObject shellpos;
    public GameObject TankShellPrefab;
    public GameObject TankShellParPrefab;
    public GameObject mytank;
    public Transform forceposition;
    public Transform aaa;
    public Transform specialCameraPos;
    public Transform gunSpecialCameraPos;
    int minIndex;
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        //开始克隆炮弹
        if (GlobalScripts.GlobalInfo.istankshell)
        {
            // The flag is cleared first, so each request fires exactly one shell.
            GlobalScripts.GlobalInfo.istankshell = false;
            //实例化预设物体
            Instantiate(TankShellPrefab, shellpos.transform.position, shellpos.transform.rotation);
            Instantiate(TankShellParPrefab, shellpos.transform.position, shellpos.transform.rotation);
            // The recoil force of 200000 is applied backward along forceposition, at its position,
            // so the tank also pitches.
            mytank.GetComponent<Rigidbody>().AddForceAtPosition(-forceposition.forward * 200000, forceposition.position);
        }


        if (GlobalScripts.GlobalInfo.cameraFlag)
        {
            if (!GlobalScripts.GlobalInfo.cameraTrans)
            {

                //3rd镜头挂载到SpecialCameraPos下，沿其朝向放置
                specialCameraPos.localRotation = Quaternion.identity;
                Camera.main.transform.parent = specialCameraPos;
                Camera.main.transform.localRotation = Quaternion.identity;
                // The camera is placed along the mount's forward axis, at the mount's distance
                // from aaa. For example, aaa 10 units away puts the camera 10 units ahead of the
                // mount.
                Vector3 tempmove = aaa.position - specialCameraPos.position;
                Camera.main.transform.position = specialCameraPos.position + specialCameraPos.forward * tempmove.magnitude;
                Camera.main.transform.GetComponent<SmoothFollow>().enabled = false;
            }
            else
            {
                //镜头挂载到特写镜头位置
                gunSpecialCameraPos.localRotation = Quaternion.identity;
                Camera.main.transform.parent = gunSpecialCameraPos;
                Camera.main.transform.localRotation = Quaternion.identity;
                Camera.main.transform.position = gunSpecialCameraPos.position;
                Camera.main.transform.GetComponent<SmoothFollow>().enabled = false;
            }
          

        }
    }
}
