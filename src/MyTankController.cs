/*
 * Drives the player tank each frame: it turns the hull from the horizontal axis, scrolls the track
 * texture and lays skid marks, and aims the turret in one of two camera modes chosen by
 * GlobalScripts.GlobalInfo flags. With cameraTrans set and cameraFlag clear, the main camera sits
 * at camerapos, and stick input yaws gun_H and pitches gun_V within limits, with shake while
 * firing. With both flags clear, the stick moves an on-screen sight, and its ray picks realAimPos,
 * which the barrel, a helper gyro node and the turret turn toward at capped speeds. OnGUI draws
 * the matching sight from this same state.
 */
using UnityEngine;

//玩家坦克操控类
public class MyTankController : MonoBehaviour
{
    //当前车速
    private float speed = 20.0f;
    private float rotatespeed = 30.0f;
    private TouchController mycontroller;
    private Skidmarks skidmark;
    private GameObject skid;
    //是否向前旋转
    private bool forwardtankflag = false;
    //是否向后旋转
    private bool backwardtankflag = false;
    public Transform leftskidmark;
    public Transform rightskidmark;
    //坦克炮塔
    public Transform Turret;
    //坦克炮管
    public Transform Carron;
    //炮管原始朝向节点
    public Transform carronSP;
    //坦克轮胎
    public Transform wheels;
    //陀螺仪平衡节点
    public Transform gyroBase;
    //陀螺仪
    public Transform gyro;

    //车的左右侧轮
    private WheelCollider[] wheelCollider;
    //轮胎材质
    public Material crawlerMat;
    /// <summary>
    /// The sight positions below are GUI coordinates, measured in pixels from the top-left corner
    /// of the screen.
    /// </summary>
    private float gtime = 0.5f;
    //左侧积当前履带材质纹理offset
    private float offsetx;
     //右侧积当前履带材质纹理offset
    private float offsety;
    //瞄准准星
    Texture aimCross;
    Texture gunaimCross;
    //初始化十字位置
    Vector2 aimCrossPos;
    Vector2 gunaimCrossPos;
    //真实瞄准点位置
    Vector3 realAimPos = Vector3.zero;
    Ray aimRay;
    //移动端控制所在的预设物体
    public GameObject touch;
    public GameObject TankGun;
    //相机炮塔原始瞄准中心
    public Transform camerapos;
    
    //陀螺仪效果
    public Transform gun;
    //左右旋转
    public Transform gun_H;
    //上下旋转
    public Transform gun_V;

    //坦克死亡的爆炸粒子
    public GameObject DestroyTankpar;
    Vector2 gunSurgeDir;
    float gunFireTime = 0;
    float gunOffset = 0;
    //陀螺仪瞄准十字
    Texture h_AimCross;
    Texture v_AimCross;
    public GameObject mytankdestroy;

    //履带印记间隔
    float skidtime = 0.1f;

    //己方坦克血量
    public float mytankHealth = 1.0f;
    RaycastHit hit;
    RaycastHit hit1;
    /// <summary>
    /// Skid mark indices for the left and right track, handed back to Skidmarks on each call so
    /// that consecutive marks join.
    /// </summary>
    int index = 1;
    int index1 = 1;
    public float hert;
    // Use this for initialization
    void Start()
    {
        //获取履带
        skid = GameObject.Find("Skidmarks");
        //找到移动端控制的预设物体
        if (touch == null)
        {
            // Start relies on both this object and the "Skidmarks" object existing; it
            // dereferences them without a check.
            touch = GameObject.Find("Controller");
        }
        //数据同步
        mycontroller = touch.transform.GetComponent<TouchController>();
        //履带特效的控制脚本
        skidmark = skid.GetComponent<Skidmarks>();
        aimCross = Resources.Load("Textures/JoJin_2") as Texture;
        v_AimCross = Resources.Load("Textures/W_1") as Texture;
        h_AimCross = Resources.Load("Textures/W_2") as Texture;
        // The sight starts centred horizontally, a quarter of the screen height from the top.
        // defaultTurret restores the same values.
        aimCrossPos = new Vector2(Screen.width / 2f, Screen.height / 4f);
        gunaimCrossPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    // Update is called once per frame
    void Update()
    {
        // cameraTrans selects the close-up turret view. Both branches do nothing while cameraFlag
        // is set.
        if (GlobalScripts.GlobalInfo.cameraTrans)//3rd特写镜头
        {
            if (!GlobalScripts.GlobalInfo.cameraFlag)
            {
                //将摄像机挂在炮塔上,取消跟踪效果
                Camera.main.transform.parent = camerapos.transform;

                // SmoothFollow is turned off so it does not pull the camera away from the turret
                // mount. The else-branch below turns it back on.
                Camera.main.transform.GetComponent<SmoothFollow>().enabled = false;
                Camera.main.transform.position = camerapos.position;
                Camera.main.transform.rotation = camerapos.rotation;

                //炮台左右距离
                float h_Offset;
                //炮台上下距离
                float v_Offset;
                // Stick input becomes degrees this frame. For example, an axis of 1 at deltaTime
                // 0.02 gives 0.4 degrees.
                h_Offset = mycontroller.GetAxis("Mouse X") * 20 * Time.deltaTime;
                v_Offset = mycontroller.GetAxis("Mouse Y") * 20 * Time.deltaTime;
                //修改炮塔旋转
                //左右旋转限制
                float h_Angle;
                h_Angle = Vector3.Angle(transform.forward, gun_H.forward);
                // Vector3.Angle is unsigned, so the angle to the hull's right axis gives the side.
                // Over 90 means the gun points left, and the yaw is counted as negative.
                if (Vector3.Angle(transform.right, gun_H.forward) > 90)
                {
                    h_Angle = -h_Angle;
                }
                // Trims this frame's step so the yaw ends inside -90..90. Example: h_Angle 85 and
                // h_Offset 10 give 95, so h_Offset becomes 5 and the yaw stops at 90.
                if (h_Angle + h_Offset < -90)
                {
                    h_Offset += -90 - (h_Angle + h_Offset);
                }
                if (h_Angle + h_Offset > 90)
                {
                    h_Offset += 90 - (h_Angle + h_Offset);
                }
                gun_H.Rotate(Vector3.up, h_Offset);

                //上下旋转限制
                float v_Angle;
                v_Angle = Vector3.Angle(gun_H.forward, gun_V.forward);
                if (Vector3.Angle(gun_H.up, gun_V.forward) > 90)
                {
                    v_Angle = -v_Angle;
                }
                // Same trimming for pitch, but the range is -10..30 degrees. The rotation below
                // uses -v_Offset, so positive stick input raises the gun.
                if (v_Angle + v_Offset < -10)
                {
                    v_Offset += -10 - (v_Angle + v_Offset);
                }
                if (v_Angle + v_Offset > 30)
                {
                    v_Offset += 30 - (v_Angle + v_Offset);
                }
                gun_V.Rotate(Vector3.right, -v_Offset);
                //镜头抖晃效果
                if (GlobalScripts.GlobalInfo.isgunshell)
                {
                    // A new random shake is drawn each frame while firing. Its y value is always
                    // negative, so the pitch nudge on the next steps always goes the same way as
                    // positive stick input.
                    gunSurgeDir = new Vector2(Random.Range(-3f, 3f), Random.Range(-3, -0.1f));
                }
                //开始镜头抖动
                //水平
                if (GlobalScripts.GlobalInfo.isgunshell)
                {
                    gun_H.Rotate(Vector3.up, gunSurgeDir.x * Time.deltaTime);
                    gun_V.Rotate(Vector3.right, gunSurgeDir.y * Time.deltaTime * 0.2f);
                    gunFireTime += Time.deltaTime;
                    // While firing, gunOffset grows on frames where the 0.1 s timer rolls over,
                    // up to 0.02, and shrinks only once firing stops. OnGUI uses it to spread the
                    // sight marks.
                    if (gunFireTime > 0.1f)
                    {
                        gunFireTime = 0;
                        if (gunOffset < 0.02f)
                        {
                            gunOffset += Time.deltaTime * 0.2f;
                        }
                        else
                        {
                            gunOffset = 0.02f;
                        }
                    }
                    else
                    {
                        // The recoil kick comes from this if/else and the one below. On ordinary
                        // frames the gun is reset and then tilted 2 degrees. On a frame where the
                        // timer rolls over, the reset is skipped, so the tilt from last frame is
                        // removed instead.
                        gun.localRotation = Quaternion.identity;
                    }
                    if (gun.localRotation != Quaternion.identity)
                    {
                        gun.localRotation = Quaternion.identity;
                    }
                    else
                    {
                        gun.Rotate(Vector3.right, -2);
                    }
                }
                else
                {
                    // Once firing stops, the gun returns to rest, and the sight spread shrinks by
                    // 0.2 per second until it reaches 0.
                    gun.localRotation = Quaternion.identity;
                    if (gunOffset > 0)
                    {
                        gunOffset -= Time.deltaTime * 0.2f;
                    }
                    else
                    {
                        gunOffset = 0;
                    }

                }
            }
        }
        else if (!GlobalScripts.GlobalInfo.cameraFlag)//炮塔放在摄像机中间
        {
            // The camera is detached and follows the tank again.
            Camera.main.transform.parent = null;
            Camera.main.transform.GetComponent<SmoothFollow>().enabled = true;
            float aimCrossx = aimCrossPos.x;
            float aimCrossy = aimCrossPos.y;
            //锁定瞄准线只能在一个范围内
            aimCrossx += mycontroller.GetAxis("Mouse X") * 5;
            aimCrossy -= mycontroller.GetAxis("Mouse Y") * 5;
            aimCrossx = Mathf.Clamp(aimCrossx, 20, Screen.width - 20);
            aimCrossy = Mathf.Clamp(aimCrossy, 20, Screen.height - 20);
            // The sight may not go lower than Screen.height / 2.3 from the top. On a 1080-pixel
            // screen this is about 470.
            if (aimCrossy > Screen.height / 2.3f)
            {
                aimCrossy = Screen.height / 2.3f;
            }
            //继续赋值上一个变量防止再次叠加
            aimCrossPos = new Vector2(aimCrossx, aimCrossy);
            //aimRay为每帧重新赋值的射线，记录瞄准的位置
            aimRay = Camera.main.ScreenPointToRay(new Vector3(aimCrossPos.x, Screen.height - aimCrossPos.y));

            //射线碰撞检测，始终为最远的距离
            if (Physics.Raycast(aimRay, out hit, Mathf.Infinity))
            {
                // An exact hit point is used only for these two tags. Any other hit, and a miss,
                // aim at a point 800 units along the ray.
                if (hit.collider.gameObject.tag == "RPG" || hit.collider.gameObject.tag == "moveEnemyTank")
                {
                    realAimPos = hit.point;
                }
                else
                {
                    realAimPos = aimRay.GetPoint(800);
                }
            }
            else
            {
                realAimPos = aimRay.GetPoint(800);

            }

            //上下旋转
            Vector3 targetAtPos1=Vector3.zero;
            float v = 0.0f;
            targetAtPos1 = (realAimPos - transform.position);
            v = Vector3.Angle(Turret.up, targetAtPos1);
            float ERAngle = Vector3.Angle(Turret.up, carronSP.forward);
            // The aim direction is kept within 20 degrees of the turret's horizontal plane. The
            // difference from the barrel's rest node is turned into radians, because
            // RotateAroundLocal takes radians. Example: a target at 100 degrees against 90 gives
            // 0.1745 rad, and at deltaTime 0.02 the step is capped to 0.012 rad.
            v = Mathf.Clamp(v, 70, 110);
            ERAngle = (v - ERAngle) * Mathf.Deg2Rad;
            //旋转
            float vDis = 0.6f * Time.deltaTime;
            if (Mathf.Abs(ERAngle) > vDis)
            {
                ERAngle = Mathf.Sign(ERAngle) * vDis;
            }
            Carron.RotateAroundLocal(Vector3.right, ERAngle);
            
        
            //陀螺仪瞄准要始终跟随相机中心瞄准的位置旋转
            Vector3 targetAtPos2 = Vector3.zero;
            float v2 = 0.0f;
            targetAtPos2 = realAimPos - gyroBase.position;
            v2 = Vector3.Angle(Turret.up, targetAtPos2);
            // The aim vector is projected onto Turret.up, and the gyro is placed at that height.
            // This makes gyro.forward, after LookAt, lie in the turret's horizontal plane, so its
            // angle to Turret.forward is pure yaw.
            v2 = targetAtPos2.magnitude * Mathf.Cos(v2 * Mathf.Deg2Rad);
            targetAtPos2 = Turret.up * v2;

            gyro.position = gyroBase.position + targetAtPos2;
            gyro.LookAt(realAimPos, transform.up);

            //左右旋转速度
            float hi = Vector3.Angle(Turret.forward, gyro.forward);
            hi = hi * Mathf.Deg2Rad;
            float hDis = 0.8f * Time.deltaTime;
            // The yaw step is capped at 0.8 rad per second. The sign comes from the angle to
            // Turret.right, as for gun_H above.
            if (hi > hDis)
            {
                hi = hDis;
            }

            //判断当旋转方向与夹角在右边，旋转方向反转
            float hiRDis = Vector3.Angle(Turret.right, gyro.forward);
            // At exactly 90 degrees the target is straight ahead or straight behind, and no yaw is
            // applied.
            if (hiRDis != 90)
            {
                if (hiRDis > 90)
                {
                    hi = -hi;
                }

                Turret.RotateAroundLocal(Vector3.up, hi);
            }

           
        }
        hert = mycontroller.GetAxis("Horizontal");
        //转向角度
        if (GameManager.childcount == 0 || GlobalScripts.GlobalInfo.isEnd)
        {
            // Steering is locked when GameManager.childcount is zero or the game has ended.
            hert = 0;
        }
        transform.Rotate(0, hert * rotatespeed * Time.deltaTime, 0);
        //推进方向
        if (mycontroller.GetAxis("Vertical") > 0)
        {

            // Decreasing offsetx scrolls the track texture forward.
            offsetx -= 0.02f;
            
            crawlerMat.mainTextureOffset = new Vector2(offsetx, 0);
            

        }
        else if (mycontroller.GetAxis("Vertical") < 0)
        {

            offsetx += 0.02f;
            crawlerMat.mainTextureOffset = new Vector2(offsetx, 0);

        }

        // A mark is laid under each track every 0.1 s. Each track is ray-cast down from its own
        // marker node.
        if (skidtime < 0)
        {
            if (Physics.Raycast(leftskidmark.position, -leftskidmark.up, out hit))
            {
                //AddSkidMark返回值是一个数组下标，上一个位置和下一个位置之间会连成一条线
                index = skidmark.AddSkidMark(hit.point, hit.normal, 1.0f, index);

            }
            if (Physics.Raycast(rightskidmark.position, -rightskidmark.up, out hit1))
            {
                index1 = skidmark.AddSkidMark(hit1.point, hit1.normal, 1.0f, index1);

            }
            skidtime = 0.1f;
        }
        //未到skidtime直接减去帧耗时，避免被AddSkidMark重复操作
        skidtime -= Time.deltaTime;
    }

    //退出炮塔视角时恢复如下初始值
    public void defaultTurret()
    {
        // Sets the sight back to its Start positions.
        aimCrossPos = new Vector2(Screen.width / 2f, Screen.height / 4f);
        gunaimCrossPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
    }
    void OnGUI()
    {
        //如果镜头飞到炮塔位置则显示准星
        if (GlobalScripts.GlobalInfo.istankaim && !GlobalScripts.GlobalInfo.cameraFlag && GameManager.instance.isstart)
        {
            if (GlobalScripts.GlobalInfo.cameraTrans)
            {
                // The close-up view draws four marks around the screen centre. gunOffset pushes
                // each one outward by that fraction of the screen width; at 0.02 on a 1920-wide
                // screen this is about 38 pixels.
                GUI.DrawTexture(new Rect(Screen.width * 0.47f - Screen.width * gunOffset, Screen.height * 0.4975f, Screen.width * 0.01f, Screen.height * 0.01f), h_AimCross);

                GUI.DrawTexture(new Rect(Screen.width * 0.525f + Screen.width * gunOffset, Screen.height * 0.4975f, Screen.width * 0.01f, Screen.height * 0.01f), h_AimCross);

                GUI.DrawTexture(new Rect(Screen.width * 0.5f - Screen.height * 0.0025f, Screen.height * 0.5f - Screen.width * 0.03f - Screen.width * gunOffset, Screen.height * 0.01f, Screen.width * 0.01f), v_AimCross);
                GUI.DrawTexture(new Rect(Screen.width * 0.5f - Screen.height * 0.0025f, Screen.height * 0.5f + Screen.width * 0.025f + Screen.width * gunOffset, Screen.height * 0.01f, Screen.width * 0.01f), v_AimCross);
            }
            else
            {
                // The other mode draws the sight centred on aimCrossPos, at 20% of the screen
                // width by 12% of the screen height.
                GUI.DrawTexture(new Rect(aimCrossPos.x - Screen.width * 0.2f / 2, aimCrossPos.y - Screen.height * 0.12f / 2, Screen.width * 0.2f, Screen.height * 0.12f), aimCross);

            }
        }

    }

    //撞击碰撞体树，树会倒下
    void OnCollisionEnter(Collision col)
    {

        if (col.gameObject.tag == "mobiletree")
        {
            // The push direction runs from the tank to the tree's parent. It is normalised and
            // passed to RotationTree.
            Vector3 targetpos = (col.gameObject.transform.parent.transform.position - transform.position).normalized;

            // The collider is disabled first so the same tree cannot be hit again.
            // DontRequireReceiver means no error is raised if no receiver exists.
            col.gameObject.GetComponent<CapsuleCollider>().enabled = false;
            col.gameObject.SendMessage("RotationTree", targetpos, SendMessageOptions.DontRequireReceiver);
        }
    }
}
