/*
 * Menu actions: StartGame hides the main menu and sets the Start state, which makes GameManager
 * load the current level; RestartGame reloads the first loaded scene; CloseGame quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    private GameManager gm;
    private AudioSource enemySound;
    public GameObject mainMenu;

    void Start()
    {
        gm=FindObjectOfType<GameManager>();
        enemySound=GetComponent<AudioSource>();
        mainMenu.SetActive(true);
    }

    private void Update()
    {
        
    }

    public void CloseGame(){
        Application.Quit();
    }
    public void StartGame(){
        
        // Checking isPlaying stops repeated starts from stacking the sound.
        if(!enemySound.isPlaying) enemySound.PlayOneShot(enemySound.clip);

        mainMenu.SetActive(false);
        gm.state=GameManager.State.Start;
    }

    public void RestartGame(){
        SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
    }
}
