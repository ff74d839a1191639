/*
 * Blood splat that destroys itself once the game manager's state becomes Start, at each level's
 * start.
 */
using UnityEngine;

public class Blood : MonoBehaviour
{
    private GameManager gm;

    private void Start()
    {
        gm=FindObjectOfType<GameManager>();
    }

    private void Update()
    {
        if(gm.state== GameManager.State.Start){
            Destroy(gameObject);
        }
    }
}
