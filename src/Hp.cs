/*
 * Health pool for enemies and the player: HealthDelete subtracts damage and, at zero or below,
 * counts an enemy kill or marks the player dead and freezes time, then spawns blood and destroys
 * the object.
 */
using UnityEngine;

public class Hp : MonoBehaviour
{
    public float healthPoint;
    public GameObject bloodPrefab;
    private GameManager gm;

    private void Start()
    {
        gm=FindObjectOfType<GameManager>();
    }



    private void Update()
    {
        
    }

    public void HealthDelete(float value){
        healthPoint-=value;

        if(healthPoint<=0){
            if(gameObject.CompareTag("Enemy")){
                GameManager.score++;
            }
            if(gameObject.CompareTag("Player")){
                Time.timeScale=0;
                Player.isDead=true;
            }
            Instantiate(bloodPrefab,transform.position,Quaternion.identity);
            Destroy(gameObject);
        }
    }

}
