/*
 * Projectile moved by its Rigidbody2D: SetDirection gives it a fixed velocity, a hit on an
 * Enemy-tagged trigger deducts damage from that enemy's Hp, and leaving a DestroyBullet-tagged
 * area removes it.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float damage;
    private Rigidbody2D rb;

    private Hp hp;

    private void Start()
    {
    
    }

    private void Update()
    {
        
    }

    public void SetDirection(Vector3 direction)
    {
        rb=GetComponent<Rigidbody2D>();

        rb.gravityScale=0;
        // Normalizing makes speed the units per second in any direction.
        rb.velocity=speed*direction.normalized;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.CompareTag("DestroyBullet")){
            Destroy(gameObject);
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Enemy")){
            hp=collision.GetComponent<Hp>();
            hp.HealthDelete(damage);
            Destroy(gameObject);
        }
    }
}
