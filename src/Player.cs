/*
 * Player controller whose behavior follows the GameManager state. In Start it walks to the start
 * point and then sets Game; in Game it moves with WASD, aims at the mouse and fires; in Finish and
 * Text it walks to the finish point. Shooting needs both the local cooldown and ammo from the
 * shared Reload.
 */
using UnityEngine;

public class Player : MonoBehaviour
{

    public float speed;
    public GameObject picture;

    private Animator anim;

    public AudioSource stepSounds;
    [SerializeField]private float reloadTime;
    
    [SerializeField]private Transform bulletPoint;
    [SerializeField] private Bullet bullet;
    private bool canShoot;
    public AudioSource shotSound;
    public AudioSource emptyShotSound;

    /// <summary>
    /// Starting at infinity makes the first CanShoot call pass the cooldown at once, so the first
    /// shot needs no wait.
    /// </summary>
    private float shootTime = float.PositiveInfinity;

    private Hp playerHp;

    private GameManager gm;

    public Transform start;
    public Transform finish;
    private Reload reload;

    /// <summary>
    /// Static so Hp can set it and GameManager can show the game-over panel without a Player
    /// reference; GameManager resets it on scene start.
    /// </summary>
    public static bool isDead;

    private void Start()
    {
        anim=GetComponent<Animator>();
        playerHp=GetComponent<Hp>();
        gm=FindObjectOfType<GameManager>();
        reload=FindObjectOfType<Reload>();
    }

    void Update()
    {
        if(gm.state==GameManager.State.Start){
            StartMove();
        }else if(gm.state==GameManager.State.Game){
            Movement();
            CanShoot();
            Shoot();
        }else if(gm.state==GameManager.State.Finish){
            FinishMove();
        }else if(gm.state==GameManager.State.Text){
            FinishMove();
        }
        // After the last map, the text coroutine sets Start with levelNum past the map count, and
        // the game stops here by freezing time.
        if(gm.state==GameManager.State.Start && gm.levelNum > gm.mapList.Length){
            stepSounds.Stop();
            Time.timeScale=0;
        }
    }

    void Movement(){
        Vector3 direction = Input.mousePosition;
        // The aim vector runs from the picture child to the mouse in world space; only picture is
        // rotated, so the body's movement axes stay fixed.
        direction =Camera.main.ScreenToWorldPoint(direction)-picture.transform.position;

        picture.transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        
        // Diagonal pairs are checked first so they win over single keys; they move speed on both
        // axes, about 1.41 times the straight speed.
        if(Input.GetKey("w") && Input.GetKey("a")){
            transform.Translate(-speed * Time.deltaTime,speed * Time.deltaTime, 0);
            anim.SetBool("Run",true);
            // Playing only when idle lets footsteps repeat without overlapping clips.
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }
        else if(Input.GetKey("w") && Input.GetKey("d")){
            transform.Translate(speed * Time.deltaTime, speed * Time.deltaTime, 0);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }
        else if(Input.GetKey("s") && Input.GetKey("a")){
            transform.Translate(-speed * Time.deltaTime,-speed * Time.deltaTime, 0);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }
        else if(Input.GetKey("s") && Input.GetKey("d")){
            transform.Translate(speed * Time.deltaTime,-speed * Time.deltaTime, 0);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }
        else if(Input.GetKey("w")){
            transform.Translate(0,speed * Time.deltaTime,0);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }
        else if(Input.GetKey("s")){
            transform.Translate(0,-speed * Time.deltaTime,0);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }
        else if(Input.GetKey("a")){
            transform.Translate(-speed * Time.deltaTime,0,0);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }
        else if(Input.GetKey("d")){
            transform.Translate(speed * Time.deltaTime,0,0);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }else{
            anim.SetBool("Run",false);
            stepSounds.Stop();
        }
    }

    /// <summary>
    /// The cooldown counts only while canShoot is false; for example, a reloadTime of 0.3 allows a
    /// new shot just over 0.3 s after the last one.
    /// </summary>
    void CanShoot(){
        if (canShoot) return;

        shootTime += Time.deltaTime;

        if (shootTime > reloadTime)
        {
            shootTime = 0;
            canShoot = true;
        }
    }
    void Shoot(){ 

        // reload.test is true during a reload, so clicks are ignored until the magazine refills.
        if (Input.GetMouseButtonDown(0) && canShoot && reload.currentbulletCount!=0 && !reload.test)
        {
            reload.CheckCurrentBullets();

            shotSound.Play();

            canShoot=false;
            Bullet obj = Instantiate(bullet,bulletPoint.position,Quaternion.identity);
            // The bullet copies the muzzle's world rotation and flies along the muzzle's local
            // right axis.
            obj.gameObject.transform.Rotate(bulletPoint.transform.rotation.eulerAngles, Space.World);
            obj.SetDirection(bulletPoint.right);
        }
        // Dry fire still uses up the cooldown; it cannot follow the branch above in the same frame
        // because that branch clears canShoot.
        if (Input.GetMouseButtonDown(0) && reload.currentbulletCount == 0 && !reload.test && canShoot)
        {
            emptyShotSound.Play();
            canShoot=false;
        }
    }

    void StartMove(){
        // Within 0.7 units counts as arrived, the same threshold Enemy uses; arrival hands control
        // to the Game state.
        if(Vector2.Distance(transform.position,start.position) > 0.7f){
            Vector3 direction = start.transform.position - picture.transform.position;

            picture.transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);
            
            transform.position = Vector2.MoveTowards( this.transform.position , start.position , speed * Time.deltaTime);
            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }else{
            gm.state=GameManager.State.Game;
            anim.SetBool("Run",false);
            stepSounds.Stop();
        }
    }

    void FinishMove(){
        // Unlike StartMove, arriving changes no state; GameManager's panel and text coroutine
        // advance from here.
        if(Vector2.Distance(transform.position,finish.position) > 0.7f){
            
            Vector3 direction = finish.transform.position - picture.transform.position;

            picture.transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);

            transform.position = Vector2.MoveTowards( this.transform.position , finish.position , speed * Time.deltaTime);

            anim.SetBool("Run",true);
            if(!stepSounds.isPlaying) stepSounds.PlayOneShot(stepSounds.clip);
        }else{
            anim.SetBool("Run",false);
            stepSounds.Stop();
        }
    }
}
