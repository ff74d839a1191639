/*
 * Runs the level flow as a state shared with Player, Reload, Blood and UIManager. Start loads the
 * current map and schedules zombies, and Player's walk-in then sets Game. In Game, reaching
 * levelNum kills sets Finish and raises levelNum. Finish fades the panel in and Text types a
 * message, after which the coroutine returns to Start for the next map; past the last map, Player
 * freezes time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public enum State{
        Start,
        Game,
        Finish,
        Text,
        MainMenu,
    }
    public State state = State.MainMenu;

    public GameObject zombiePrefab;
    private GameObject box;

    public GameObject[] mapList;

    public int levelNum=1;
    private GameObject player;

    /// <summary>
    /// Static so Hp can count kills directly; it is reset here and after each level because statics
    /// outlive scene reloads.
    /// </summary>
    public static int score;
    public Image nextLevelPanel;
    public Text nextLevelText;
    public Text bulletText;
    [SerializeField] private Bullet bullet;
    private Reload reload;
    private bool gameStarted;
    private AudioSource mainTheme;

    public GameObject gameOverPanel;
    public Text gameOverText;

    private bool zombieSpawned;

    private void Start()
    {
        Time.timeScale=1;
        score=0;
        Player.isDead=false;
        mainTheme=GetComponent<AudioSource>();
        reload=FindObjectOfType<Reload>();
        player=GameObject.FindGameObjectWithTag("Player");
        state=State.MainMenu;
    }

    private void Update()
    {
        if(state==State.Start){
            // zombieSpawned keeps StartLevel to one call per Start state; the Game state clears
            // it.
            if(!zombieSpawned) StartLevel();
            if(!gameStarted){
                mainTheme.Play();
                gameStarted=true;
            }
            box.SetActive(false);
            OpenPanel(false);
        }else if(state==State.Finish){
            box.SetActive(false);
            OpenPanel(true);
        }
        else if(state==State.Game){
            zombieSpawned=false;
            bulletText.text=$"{reload.currentbulletCount}/{reload.maxBulletCount}";
            box.SetActive(true);
            // Example: on level 2 the second kill sets Finish and makes levelNum 3, so three
            // zombies spawn next.
            if(score>=levelNum){
                state=State.Finish;
                score=0;
                levelNum++;
            }
        }
        
        if(state!=State.Game){
            bulletText.text="";
        }
        gameOverPanel.SetActive(Player.isDead);
    }

    private void SpawnEnemy(){
        for(int i = 0;i<levelNum;i++){
            // The int overload of Random.Range gives 0 or 1, so x is -7.7 or 7.7; y is an integer
            // from -2 to 1.
            var randX = Random.Range(0,2)<0.5f ? -7.7f : 7.7f;
            var randY = Random.Range(-2,2);
            var zombie =Instantiate(zombiePrefab);
            zombie.transform.position=new Vector2(randX,randY);
        }
    }
    private void StartLevel(){
        if(levelNum<=mapList.Length && state!=State.MainMenu){
            zombieSpawned=true;
            Invoke("SpawnEnemy",4);
            player.transform.position=new Vector2(12.3f,0);
            var map_obj=GameObject.FindWithTag("Map");
            if(map_obj!=null){
                Destroy(map_obj);
            }
            nextLevelText.text="";
            // levelNum is 1-based; past the last map the guard above skips loading.
            var map=Instantiate(mapList[levelNum-1]);
            box=map.transform.Find("Collider").gameObject;
        }
    }
    private void OpenPanel(bool isShown = true){
        if(isShown){
            // Alpha rises by deltaTime per frame, so the fade-in takes about one second.
            if(nextLevelPanel.color.a < 1){
                nextLevelPanel.color=new Color(0,0,0,nextLevelPanel.color.a+1 * Time.deltaTime);
            }else{
                if(levelNum<=mapList.Length){
                    // Switching to Text stops further OpenPanel calls, so the coroutine starts
                    // only once.
                    state=State.Text;
                    StartCoroutine(PrettyText("NEXT LEVEL..."));
                }
                if(levelNum>mapList.Length){
                    state=State.Text;
                    StartCoroutine(PrettyText("YOU WIN"));
                }
            }
        }else if(nextLevelPanel.color.a > 0){
            nextLevelPanel.color=new Color(0,0,0,nextLevelPanel.color.a-1 * Time.deltaTime);    
        }
    }
    /// <summary>
    /// Types one character every 0.15 s; NEXT LEVEL... has 13 characters, so about 2.15 s pass
    /// before the state returns to Start.
    /// </summary>
    private IEnumerator PrettyText(string text){
        foreach(var t in text){
            nextLevelText.text+=t;
            yield return new WaitForSeconds(.15f);
        }
        yield return new WaitForSeconds(.2f);

        state=State.Start;
    }
}
