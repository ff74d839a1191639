using UnityEngine;

public class Enemy : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float damage;
    private Player player;
    private Animator animation;
    private Hp playerHp;
    private AudioSource attackPlayerSound;
    void Start()
    {
        player=FindObjectOfType<Player>();
        animation=GetComponent<Animator>();
        attackPlayerSound=GetComponent<AudioSource>();
    }

    private void Update()
    {
        Vector3 direction = player.transform.position - transform.position;
        transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        if(Vector2.Distance(gameObject.transform.position,player.transform.position) > 0.7f){
            animation.SetBool("IsAttacking",false);
            transform.position = Vector2.MoveTowards(transform.position, player.transform.position, speed * Time.deltaTime);
        }else{
            animation.SetBool("IsAttacking",true);
        }
    }

    private void AttackPlayer(){
        attackPlayerSound.Play();
        playerHp=player.GetComponent<Hp>();
        playerHp.HealthDelete(damage);
    }
}
