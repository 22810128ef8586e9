using UnityEngine;

//士兵血条
public class TargetRectDisplay : MonoBehaviour {
    private TerroBehaviour sb;
    //获取我方坦克的位置
    private Transform playerPos;

    private float health;
	// Use this for initialization
	void Start () {
        GameObject myplay = GameObject.FindWithTag("Player");
        playerPos = myplay.transform;
        sb = transform.parent.transform.GetComponent<TerroBehaviour>();
        
	}
	
	// Update is called once per frame
	void Update () {
        // With GermanSoldierHealth at 100 the bar is 5 units wide and shrinks in proportion.
        health = 5 * sb.GermanSoldierHealth / 100;
        //每帧朝向玩家坦克
        transform.LookAt(playerPos,Vector3.up);
        transform.localScale = new Vector3(health, 0.3f, 0.03f);
        // Once turned red, the bar is never set back to another colour.
        if (sb.GermanSoldierHealth < 50)
        {
            GetComponent<Renderer>().material.color = Color.red;
        }
	}
	
}
