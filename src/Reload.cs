/*
 * Ammo count and reload timer shared by Player and GameManager: each shot decrements the count and
 * allows reloading, and during Game, pressing R starts a countdown that refills the magazine.
 */
using UnityEngine;
using UnityEngine.UI;

public class Reload : MonoBehaviour
{
    public int maxBulletCount;
    public int currentbulletCount;
    public float reloadTime;
    public float maxReloadTime;
    public bool canShootReload = true;

    public bool test;
    private AudioSource reloadSound;
    private GameManager gm;

    private void Start()
    {
        reloadSound=GetComponent<AudioSource>();
        gm=FindObjectOfType<GameManager>();
    }
    private void Update()
    {
        ReloadGun();
    }

    public void CheckCurrentBullets(){
        if(currentbulletCount > 1){
            currentbulletCount--;
        }else {
            currentbulletCount=0;  
        }
        if(currentbulletCount<maxBulletCount){
            canShootReload=false;
        }

    }

    public void ReloadGun(){
        if(gm.state==GameManager.State.Game){
            if(canShootReload) return;

            // test latches the reload so it continues without holding R, and Player blocks
            // shooting while it is set. Example: with reloadTime 2, the magazine refills about 2 s
            // after the press.
            if(Input.GetKeyDown(KeyCode.R) || test){

                test=true;
                if(!reloadSound.isPlaying) reloadSound.PlayOneShot(reloadSound.clip);
                reloadTime-=Time.deltaTime;

                if(reloadTime<=0){
                    reloadTime=maxReloadTime;
                    canShootReload=true;  
                    currentbulletCount=maxBulletCount;
                    test=false;
                }

            }
        }
    }


}
