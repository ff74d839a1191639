/*
 * Drives the game only through Game.Play commands and checks the results through Game's static
 * fields and Engine.Live. Every test begins from a freshly built scene. The helpers Shoot, Clear
 * and Next step frames until a goal is reached, and each loop has a cap, so a broken game fails an
 * assertion instead of hanging. The timings in the tests follow from Build's numbers: a fire
 * interval of 0.3 s, a 1.5 s reload, six rounds, bullets doing 50 damage and zombies doing 25.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using State = GameManager.State;

public class GameTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this reload gives every test its own scene.
    /// </summary>
    public GameTests() => Game.Load();

    static List<Enemy> Zombies => Engine.Live<Enemy>();
    static GameObject Walls => GameObject.FindWithTag("Map").transform.Find("Collider").gameObject;

    static void Shoot()
    {
        // The stub's ScreenToWorldPoint passes the mouse through unchanged, so these coordinates
        // aim straight at the first zombie. The 0.6 s wait (36 frames) covers the 0.3 s fire
        // interval.
        var z = Zombies[0].transform.position;
        Game.Play($"{z.x},{z.y} click 0.6");
    }

    static void Clear()
    {
        // Waits up to 10 s, in 0.1 s steps, for zombies to appear. It then fires up to 20 aimed
        // shots, and whenever the gun is empty it reloads for 1.6 s, just longer than the 1.5 s
        // reload.
        for (var i = 0; i < 100 && Zombies.Count == 0; i++) Game.Play("0.1");
        for (var i = 0; i < 20 && Zombies.Count > 0; i++)
        {
            if (Game.reload.currentbulletCount == 0) Game.Play("r 1.6");
            Shoot();
        }
    }

    static string Next()
    {
        var text = "";
        // Steps for up to 10 s until the state is Start again. It returns the last level text seen
        // during the Text state, or "" if that state never came.
        for (var i = 0; i < 100 && Game.gm.state != State.Start; i++)
        {
            Game.Play("0.1");
            if (Game.gm.state == State.Text) text = Game.gm.nextLevelText.text;
        }
        return text;
    }

    [Fact]
    public void StartHidesTheMenuAndMakesTheFirstMap()
    {
        Assert.Contains("theme", Game.Play("start"));
        Assert.False(Game.ui.mainMenu.activeSelf);
        Assert.Equal(State.Start, Game.gm.state);
        Assert.Equal("Map1", GameObject.FindWithTag("Map").name);
        Assert.False(Walls.activeSelf);
        // The player is still at the Finish point, because no frames have passed yet for it to
        // walk in.
        Assert.Equal(12.3f, Game.player.transform.position.x);
        Assert.True(Game.gm.nextLevelPanel.color.a < 1);
    }

    [Fact]
    public void PlayerWalksInThenTheGameBegins()
    {
        Game.Play("start 3");
        Assert.Equal(State.Game, Game.gm.state);
        Assert.True(Vector2.Distance(Game.player.transform.position, Game.player.start.position) <= 0.7f);
        Assert.True(Walls.activeSelf);
        Assert.Equal("6/6", Game.gm.bulletText.text);
    }

    [Fact]
    public void ZombiesComeFourSecondsAfterTheLevelStartsAndChase()
    {
        Game.Play("start 3.9");
        Assert.Empty(Zombies);
        Game.Play("0.2");
        var z = Zombies[0].transform;
        // The zombie may appear on either side, so only the distance from x 0 is checked, within
        // 0.3.
        Assert.Equal(7.7f, System.Math.Abs(z.position.x), 0.3f);
        var far = Vector2.Distance(z.position, Game.player.transform.position);
        Game.Play("1");
        Vector3 to = (Game.player.transform.position - z.position).normalized;
        Assert.True(Vector2.Distance(z.position, Game.player.transform.position) < far - 1);
        // The 2D cross product of the zombie's right vector with the direction to the player is
        // the sine of the angle between them. A value above 0.99 means the player lies about 90
        // degrees anticlockwise of right, straight along the zombie's up.
        Assert.True(z.right.x * to.y - z.right.y * to.x > 0.99f);
    }

    [Fact]
    public void KeysMoveThePlayerAndThePictureTurnsToTheMouse()
    {
        Game.Play("start 3");
        var from = Game.player.transform.position;
        Assert.Contains("step", Game.Play("w d 1"));
        // Holding w and d for 1 s at speed 5 is expected to add 5 to each axis, so a diagonal move
        // is not scaled down to 5 overall.
        Assert.Equal(from.x + 5, Game.player.transform.position.x, 0.1f);
        Assert.Equal(from.y + 5, Game.player.transform.position.y, 0.1f);
        Assert.True(Game.player.GetComponent<Animator>().GetBool("Run"));
        var p = Game.player.picture.transform.position;
        Game.Play($"{p.x + 10},{p.y}");
        Assert.Equal(-90, Game.player.picture.transform.rotation.z, 0.1f);
        // The empty y part makes this pair fail to parse, so the mouse and the -90 angle stay the
        // same. No keys are held during this command, so Run turns off.
        Game.Play($"{p.x - 10},");
        Assert.Equal(-90, Game.player.picture.transform.rotation.z, 0.1f);
        Assert.False(Game.player.GetComponent<Animator>().GetBool("Run"));
    }

    [Fact]
    public void ClickShootsTowardTheMouseAtTheFireRate()
    {
        Game.Play("start 3");
        Assert.Contains("shot", Game.Play("0,10 click"));
        Assert.Equal("5/6", Game.gm.bulletText.text);
        var bullet = Assert.Single(Engine.Live<Bullet>());
        Assert.Equal(15, bullet.GetComponent<Rigidbody2D>().velocity.y, 0.1f);
        // The second click comes one frame later, inside the 0.3 s interval, so it fires nothing.
        Assert.DoesNotContain("shot", Game.Play("click"));
        Assert.Single(Engine.Live<Bullet>());
        Game.Play("1");
        // At 15 units per second, one second carries the bullet far beyond the arena's top edge at
        // y 8.
        Assert.Empty(Engine.Live<Bullet>());
    }

    [Fact]
    public void EmptyGunClicksWithoutABullet()
    {
        Game.Play("start 3 0,10");
        // Shots 0.4 s apart clear the 0.3 s interval, so all six rounds are fired.
        for (var i = 0; i < 6; i++) Game.Play("click 0.4");
        Assert.Equal("0/6", Game.gm.bulletText.text);
        Game.Play("1");
        var s = Game.Play("click");
        Assert.Contains("empty", s);
        Assert.DoesNotContain("shot", s);
        Assert.Empty(Engine.Live<Bullet>());
    }

    [Fact]
    public void ReloadFillsTheGunAndBlocksShots()
    {
        Game.Play("start 3 0,10");
        Game.Play("click 0.4");
        Assert.Contains("reload", Game.Play("r 0.5"));
        Assert.DoesNotContain("shot", Game.Play("click"));
        Assert.Equal("5/6", Game.gm.bulletText.text);
        // The reload started 0.5 s earlier, and this adds 1.1 s, which passes the 1.5 s reload
        // time.
        Game.Play("1.1");
        Assert.Equal("6/6", Game.gm.bulletText.text);
    }

    [Fact]
    public void BulletsHurtAndKillZombies()
    {
        Game.Play("start 4.2");
        var hp = Zombies[0].GetComponent<Hp>();
        Shoot();
        // 100 hp minus one 50-damage bullet.
        Assert.Equal(50, hp.healthPoint);
        Shoot();
        Assert.Empty(Zombies);
        Assert.Single(Engine.Live<Blood>());
        Assert.Equal(State.Finish, Game.gm.state);
    }

    [Fact]
    public void ClearingALevelLeadsToTheNext()
    {
        Game.Play("start 3");
        Clear();
        Assert.False(Walls.activeSelf);
        Assert.Equal("NEXT LEVEL...", Next());
        Assert.Equal(2, Game.gm.levelNum);
        Assert.Equal("Map2", GameObject.FindWithTag("Map").name);
        Assert.Empty(Engine.Live<Blood>());
        Game.Play("4.1");
        Assert.Equal(2, Zombies.Count);
    }

    [Fact]
    public void ClearingTheLastMapWins()
    {
        Game.Play("start 3");
        Clear();
        Next();
        Clear();
        Assert.Equal("YOU WIN", Next());
        Game.Play("1");
        Assert.Equal(0, Time.timeScale);
        Assert.False(Game.player.stepSounds.isPlaying);
    }

    [Fact]
    public void ZombieBitesThePlayerToDeath()
    {
        Game.Play("start 4");
        var hp = Game.player.GetComponent<Hp>();
        var s = "";
        // Polls in 0.5 s steps, for up to 10 s, until the first bite takes 25 of the 100 hp. Five
        // more seconds of bites then bring it to 0.
        for (var i = 0; i < 20 && hp.healthPoint == 100; i++) s = Game.Play("0.5");
        Assert.Contains("attack", s);
        Assert.Equal(75, hp.healthPoint);
        Game.Play("5");
        Assert.Equal(0, hp.healthPoint);
        Assert.Equal(0, Time.timeScale);
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.Single(Engine.Live<Blood>());
        Assert.True(Game.gm.gameOverPanel.activeSelf);
    }

    [Fact]
    public void RestartBeginsANewGameInTheMenu()
    {
        Game.Play("start 4");
        // Steps one second at a time, for up to 30 s, until game over stops time.
        for (var i = 0; i < 30 && Time.timeScale > 0; i++) Game.Play("1");
        // The score is set to 1 so the next assertions can show that restarting resets it to 0.
        GameManager.score = 1;
        var old = Game.gm;
        Game.Play("restart");
        Assert.NotSame(old, Game.gm);
        Assert.Equal(State.MainMenu, Game.gm.state);
        Assert.True(Game.ui.mainMenu.activeSelf);
        Assert.False(Game.gm.gameOverPanel.activeSelf);
        Assert.Equal(1, Game.gm.levelNum);
        Assert.Equal(0, GameManager.score);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        Game.Play("quit");
        Assert.True(Application.quit);
    }
}
