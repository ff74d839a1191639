// The start: does Unity's part for the scripts in src/ and no more. It builds the scene they expect (what Unity would
// load from the scene and its prefabs), runs the frames, takes typed commands as the player's keys, mouse and buttons,
// and prints one status line per command.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps the built scene's key components in static fields so Play, Status and the tests can reach
/// them without searching the scene.
/// </summary>
public static class Game
{
    /// <summary>
    /// Build assigns these fields each time the "Game" scene is loaded, so they always refer to the
    /// latest build.
    /// </summary>
    public static GameManager gm;
    public static Player player;
    public static UIManager ui;
    public static Reload reload;

    /// <summary>
    /// Reads commands until input ends or Application.Quit has set the quit flag, printing one
    /// status line for each command.
    /// </summary>
    static void Main()
    {
        Load();
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null) Console.WriteLine(Play(line));
    }

    public static void Load()
    {
        // Registering Build under "Game" means any later LoadScene("Game") rebuilds the whole
        // scene from scratch, because LoadScene first empties the engine's lists.
        SceneManager.scenes["Game"] = Build;
        SceneManager.LoadScene("Game");
        // One frame runs every Start method before the first command is handled.
        Engine.Frame();
    }

    /// <summary>
    /// Words act in order. Held keys last only for this command, and presses are dropped after the
    /// first frame. The last number sets the duration, so "w d 1" holds w and d for 60 frames.
    /// "0,10 click" moves the mouse, presses mouse0 and runs one frame.
    /// </summary>
    public static string Play(string line)
    {
        Input.keys.Clear();
        float seconds = 0;
        foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            if (word == "start") ui.StartGame();
            else if (word == "restart") ui.RestartGame();
            else if (word == "quit") ui.CloseGame();
            else if (word == "click") Input.pressed.Add("mouse0");
            else if (word.Contains(',')) { var xy = word.Split(','); if (float.TryParse(xy[0], out var x) && float.TryParse(xy[1], out var y)) Input.mousePosition = new Vector3(x, y); }
            else if (float.TryParse(word, out var s)) seconds = s;
            else { Input.keys.Add(word); Input.pressed.Add(word); }
        // Sixty frames per second of game time, with at least one frame. For example, 0.6 gives 36
        // frames and no number gives 1.
        for (var i = 0; i < Math.Max(1, (int)Math.Round(seconds * 60)); i++) Engine.Frame();
        return Status();
    }

    static string Status()
    {
        var s = $"{gm.state} level {gm.levelNum} score {GameManager.score} | ammo \"{gm.bulletText.text}\" | text \"{gm.nextLevelText.text}\" | panel {gm.nextLevelPanel.color.a:0.00}";
        if (ui.mainMenu.activeSelf) s += " | MENU";
        if (gm.gameOverPanel.activeSelf) s += " | " + gm.gameOverText.text;
        s += $" | player {At(player.transform)} hp {player.GetComponent<Hp>().healthPoint} | zombies";
        s += string.Concat(Engine.Live<Enemy>().Select(e => $" {At(e.transform)} hp {e.GetComponent<Hp>().healthPoint}"));
        s += $" | bullets {Engine.Live<Bullet>().Count} | timeScale {Time.timeScale} | sounds {string.Join(",", AudioSource.played.Distinct())}";
        // Clearing the list means each status shows only the sounds started during this command.
        // Distinct collapses repeats such as footsteps.
        AudioSource.played.Clear();
        return s;
    }

    static string At(Transform t) => $"({t.position.x:0.0},{t.position.y:0.0})";

    /// <summary>
    /// Prefabs hang under an inactive root, so Frame, Live and tag searches skip them. Only their
    /// Instantiate copies, which have no parent, take part in the game.
    /// </summary>
    static void Build()
    {
        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var blood = Make("Blood", prefabs);
        blood.AddComponent<Blood>();
        var bullet = Make("Bullet", prefabs).AddComponent<Bullet>();
        // Set writes non-public fields by reflection; the public ones are assigned directly.
        Set(bullet, "speed", 15f);
        Set(bullet, "damage", 50f);
        bullet.gameObject.AddComponent<Rigidbody2D>();
        bullet.gameObject.AddComponent<Collider2D>().size = new Vector2(0.2f, 0.2f);
        var zombie = Make("Zombie", prefabs, "Enemy");
        var enemy = zombie.AddComponent<Enemy>();
        Set(enemy, "speed", 1.5f);
        Set(enemy, "damage", 25f);
        Life(zombie, 100, blood);
        var attack = zombie.AddComponent<Animator>();
        // While the Animator's "IsAttacking" bool is true, the stub calls AttackPlayer once per
        // second of scaled time.
        attack.eventBool = "IsAttacking";
        attack.eventMethod = "AttackPlayer";
        attack.eventEvery = 1;
        Sound(zombie, "attack", 0.5f);
        zombie.AddComponent<Collider2D>();
        var maps = new[] { "Map1", "Map2" }.Select(n => { var map = Make(n, prefabs, "Map"); Make("Collider", map); return map; }).ToArray();

        var body = Make("Player", null, "Player");
        // The player begins at the Finish point (x 12.3), away from Start at the origin.
        body.transform.position = new Vector3(12.3f, 0);
        player = body.AddComponent<Player>();
        body.AddComponent<Animator>();
        Life(body, 100, blood);
        player.speed = 5;
        player.picture = Make("Picture", body);
        var point = Make("BulletPoint", player.picture).transform;
        point.localPosition = new Vector3(0, 0.5f);
        // The muzzle sits 0.5 above the picture and is turned 90 degrees from it.
        point.localAngle = 90;
        Set(player, "bulletPoint", point);
        Set(player, "bullet", bullet);
        Set(player, "reloadTime", 0.3f);
        player.stepSounds = Sound(body, "step", 0.3f);
        player.shotSound = Sound(body, "shot", 0.2f);
        player.emptyShotSound = Sound(body, "empty", 0.2f);
        player.start = Make("Start").transform;
        player.start.position = new Vector3(0, 0);
        player.finish = Make("Finish").transform;
        player.finish.position = new Vector3(12.3f, 0);

        var gun = Make("Reload");
        reload = gun.AddComponent<Reload>();
        reload.maxBulletCount = reload.currentbulletCount = 6;
        reload.reloadTime = reload.maxReloadTime = 1.5f;
        Sound(gun, "reload", 1.5f);

        var canvas = Make("Canvas");
        var manager = Make("GameManager");
        gm = manager.AddComponent<GameManager>();
        // The clip length sets how long isPlaying stays true after Play; here it is 60 seconds.
        Sound(manager, "theme", 60);
        gm.zombiePrefab = zombie;
        gm.mapList = maps;
        Set(gm, "bullet", bullet);
        gm.nextLevelPanel = Make("NextLevelPanel", canvas).AddComponent<Image>();
        gm.nextLevelPanel.color = new Color(0, 0, 0, 1);
        gm.nextLevelText = Make("NextLevelText", canvas).AddComponent<Text>();
        gm.bulletText = Make("BulletText", canvas).AddComponent<Text>();
        gm.gameOverPanel = Make("GameOverPanel", canvas);
        gm.gameOverPanel.SetActive(false);
        gm.gameOverText = Make("GameOverText", gm.gameOverPanel).AddComponent<Text>();
        gm.gameOverText.text = "GAME OVER";

        var buttons = Make("UIManager");
        ui = buttons.AddComponent<UIManager>();
        Sound(buttons, "zombie", 1);
        ui.mainMenu = Make("MainMenu", canvas);
        // This 32 by 16 box is centred on the origin, so it spans x from -16 to 16 and y from -8
        // to 8.
        Make("Arena", null, "DestroyBullet").AddComponent<Collider2D>().size = new Vector2(32, 16);
    }

    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent?.transform;
        return g;
    }

    /// <summary>
    /// Only non-public instance fields are found. For a public or misspelt name, GetField returns
    /// null and the SetValue call throws.
    /// </summary>
    static void Set(object o, string field, object value) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

    static void Life(GameObject g, float hp, GameObject blood)
    {
        var h = g.AddComponent<Hp>();
        h.healthPoint = hp;
        h.bloodPrefab = blood;
    }

    static AudioSource Sound(GameObject g, string clip, float length)
    {
        var s = g.AddComponent<AudioSource>();
        s.clip = new AudioClip { name = clip, length = length };
        return s;
    }
}
