/*
 * Zombie that each frame turns to face the player and walks toward it until it is within 0.7
 * units, where it switches the animator to its attack pose; AttackPlayer plays the attack sound
 * and deducts damage from the player's Hp.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float damage;
    private Player player;
    private Animator anim;
    private Hp playerHp;
    private AudioSource attackPlayerSound;
    void Start()
    {
        player=FindObjectOfType<Player>();
        anim=GetComponent<Animator>();
        attackPlayerSound=GetComponent<AudioSource>();
    }

    private void Update()
    {
        Vector3 direction = player.transform.position - transform.position;
        // LookRotation with Vector3.forward as the view axis points the sprite's local up at the
        // player in the 2D plane.
        transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        if(Vector2.Distance(gameObject.transform.position,player.transform.position) > 0.7f){
            anim.SetBool("IsAttacking",false);
            transform.position = Vector2.MoveTowards(transform.position, player.transform.position, speed * Time.deltaTime);
        }else{
            anim.SetBool("IsAttacking",true);
        }
    }

    private void AttackPlayer(){
        attackPlayerSound.Play();
        playerHp=player.GetComponent<Hp>();
        playerHp.HealthDelete(damage);
    }
}
