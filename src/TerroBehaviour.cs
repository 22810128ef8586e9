/*
 * Controls an enemy soldier once GameManager.instance.isstart is true. A living soldier fires
 * bullet prefabs from cannonSP when a per-frame counter passes a randomly drawn threshold. Its
 * animation and fire rate depend on isMove and the global isTankStop flag; when isMove is false,
 * it also turns toward MainPlayer and aims each shot at it. Health reaches exactly 0 through a
 * trigger hit or HealthFunc. Each of these paths decrements GameManager.childcount only when
 * health was not already 0, so every soldier is counted once. At 0, Update plays the death
 * animation and enables AutoDestruct.
 */
using UnityEngine;

//敌方士兵行为
public class TerroBehaviour : MonoBehaviour {
    //要被追踪对象
    public Transform MainPlayer;
    //动画组件
    private Animator animator;
    //发射炮弹的间隔时间
    private float shotTime = 0.5f;
    //发射炮弹的时间累积量
    private float shotTimeCounter;
    //炮弹预设对象GameObject.
    public GameObject bullet;
    //炮弹发射点
    public Transform cannonSP;
    public Transform waypoint;
    //生命值
    public float GermanSoldierHealth = 100f;
    public GameObject Deathpar;
    public GameObject armycarshellpar;
    public bool isMove = true;
    // Use this for initialization
    void Start() {
        if (MainPlayer == null)
        {
            //本身要追踪对象
            GameObject player1 = GameObject.FindGameObjectWithTag("Player");
            MainPlayer = player1.transform;
        }
        //获取动画组件
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update() {
        //动画分状态发射炮弹和追踪
        if (!GameManager.instance.isstart)
        {
            return;
        }
        // An exact comparison works because every path that kills the soldier sets health to
        // exactly 0.
        if (GermanSoldierHealth == 0)
        {
            animator.SetBool("IsDeath", true);
            transform.GetComponent<AutoDestruct>().enabled = true;
        }
        else if (isMove)
        {
            if (!GlobalScripts.GlobalInfo.isTankStop)
            {
                animator.SetBool("IsCrouch", false);
                animator.SetBool("IsForward", true);
                //shotTimeCounter延时计时，为了方便动画制作而设置以及等待子弹发射间隔
                //Time.deltaTime为当前帧耗时，每帧执行该命令把耗时来累计
                shotTimeCounter += Time.deltaTime;
                // The threshold is drawn again every frame, so a shot fires on the first frame
                // where the counter reaches that frame's draw. For example, a counter of 2.5 fires
                // if the draw is at most 2.5.
                shotTime = Random.Range(2f, 3f);
                if (shotTimeCounter >= shotTime)
                {
                    //发射炮弹
                    Instantiate(bullet, cannonSP.position, cannonSP.rotation);
                    //重置时间累积量
                    shotTimeCounter = 0;
                }
            }
            else
            {
                animator.SetBool("IsForward", false);
                animator.SetBool("IsCrouch", true);
                //shotTimeCounter延时计时，为了方便动画制作而设置以及等待子弹发射间隔
                //Time.deltaTime为当前帧耗时，每帧执行该命令把耗时来累计
                shotTimeCounter += Time.deltaTime;
                // Crouched soldiers use a shorter 1 to 2 second range.
                shotTime = Random.Range(1f, 2f);
                if (shotTimeCounter >= shotTime)
                {
                    //发射炮弹
                    Instantiate(bullet, cannonSP.position, cannonSP.rotation);
                    //重置时间累积量
                    shotTimeCounter = 0;
                }
            }

        }
        else
        {
            animator.SetBool("IsForward", false);
            animator.SetBool("IsCrouch", true);
            //获取指定对象坐标及本身对象坐标
            Vector3 adjustVelocity = new Vector3(MainPlayer.position.x, transform.position.y, MainPlayer.position.z);
            //让角色模型始终面向之间的射线，用插值法控制大体旋转，LookRotation查找到目标点的方向，抬升则看天空，斜降则看地面
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(adjustVelocity - transform.position), Time.deltaTime * 5);

            //shotTimeCounter延时计时，为了方便动画制作而设置以及等待子弹发射间隔
            //Time.deltaTime为当前帧耗时，每帧执行该命令把耗时来累计
            shotTimeCounter += Time.deltaTime;
            shotTime = Random.Range(1f, 2f);
            if (shotTimeCounter >= shotTime)
            {
                //发射炮弹
                GameObject bulletInstance = Instantiate(bullet, cannonSP.position, cannonSP.rotation) as GameObject;
                // Each shot aims at the player, shifted by a random 0 to 1 units on every axis,
                // always toward the positive side.
                bulletInstance.transform.LookAt(MainPlayer.transform.position + new Vector3(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
                //重置时间累积量
                shotTimeCounter = 0;
            }

        }

    }

    //碰撞对应方法
    void OnTriggerEnter(Collider col)
    {

        // Contact with the player tank kills the soldier without spawning a particle effect.
        if (col.gameObject.tag == "Player")
        {
            if (GermanSoldierHealth != 0)
            {
                GermanSoldierHealth = 0;
                //动画死亡播放同时进行场景销毁检验
                GameManager.childcount--;
            }
        }
        else if (col.gameObject.tag == "Shell")
        {
            if (GermanSoldierHealth != 0)
            {
                Instantiate(Deathpar, transform.position, Quaternion.identity);
                GermanSoldierHealth = 0;
                //动画死亡播放同时进行场景销毁检验
                GameManager.childcount--;
            }
            // The shell is destroyed even if the soldier was already dead.
            Destroy(col.gameObject);
        }
        else if (col.gameObject.tag == "GunShell")
        {
            if (GermanSoldierHealth != 0)
            {
                Instantiate(armycarshellpar, transform.position + Vector3.up, Quaternion.identity);
                GermanSoldierHealth = 0;
                //动画死亡播放同时进行场景销毁检验
                GameManager.childcount--;
            }
            Destroy(col.gameObject);
        }
    }
    //生命值修改方法
    public void HealthFunc(float damage)
    {
        // A dead soldier ignores further damage, so childcount is decremented only once. Example:
        // 100 with 30 damage leaves 70; 70 with 80 damage is clamped to 0 and counted.
        if (GermanSoldierHealth == 0)
        {
            return;
        }
        GermanSoldierHealth -= damage;
        //设定血量下最低
        if (GermanSoldierHealth <= 0)
        {
            GermanSoldierHealth = 0;
            //动画死亡播放同时进行场景销毁检验
            GameManager.childcount--;
        }
    }
}
