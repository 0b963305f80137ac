/*
 * xUnit tests that play the game through the stub player: each loads the menu, clicks a world by
 * its label, steps frames and checks sprites found by name, the screen text and saved PlayerPrefs
 * records. All tests share the static scene list, the world table and the PlayerPrefs file, so the
 * constructor clears the records and the test that edits world 1 restores it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class, so the tests never share the static engine state at the same time.
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts with no saved records.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// The first frame starts the menu so that its world buttons can be clicked by label.
    /// </summary>
    static void Load(string world)
    {
        SceneManager.LoadScene(0);
        SceneManager.Frame();
        Player.Command("click " + world);
    }

    /// <summary>
    /// Destroyed objects drop out because the stub's == makes them equal to null.
    /// </summary>
    static List<T> All<T>() where T : Component => SceneManager.objects.Where(g => g != null).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();

    /// <summary>
    /// Sprite names are their load paths, such as Laser or Shot.
    /// </summary>
    static List<(double x, double y)> At(string sprite) => All<SpriteRenderer>().Where(r => r.sprite?.name == sprite).Select(r => Position(r.gameObject)).ToList();

    /// <summary>
    /// Rounding lets float drift such as 9.9999 compare equal to 10.
    /// </summary>
    static (double x, double y) Position(GameObject g) => (System.Math.Round(g.transform.position.x, 2), System.Math.Round(g.transform.position.y, 2));

    static GameManager Manager => All<GameManager>()[0];

    [Fact]
    public void MenuListsWorldsWithRecordsAndStartsTheClickedOne()
    {
        PlayerPrefsX.SetIntArray("World_2", new[] { 2, 40 });
        SceneManager.LoadScene(0);
        SceneManager.Frame();
        // Each world gives its name, its lives, its stars out of 3, then its seconds, or - when it
        // has no record.
        Assert.Contains("World 1\nx 3\n0/3\n-\nWorld 2\nx 3\n2/3\n40seg\nWorld 3\nx 5\n0/3\n-\n", Player.Screen());
        Player.Command("click World 3");
        Assert.Equal(3, GameManager.currentStage);
        Assert.Single(At("Boss_01"));
    }

    [Fact]
    public void StageBuildsTheShipAndTheWorldsRows()
    {
        Load("World 2");
        Assert.Equal(new[] { (0.0, -7.0) }, At("Player"));
        // Rows start at initPos (-10, 4), one unit apart and one row lower each; the gaps put the
        // id-4 enemies at -10, -8 and -6.
        Assert.Equal(Enumerable.Range(-10, 5).Select(x => ((double)x, 4.0)), At("Enemy_3_01"));
        Assert.Equal(new[] { (-10.0, 3.0), (-8.0, 3.0), (-6.0, 3.0) }, At("Enemy_4_01"));
        Assert.Equal(Enumerable.Range(-10, 5).Select(x => ((double)x, 2.0)), At("Enemy_2_01"));
    }

    [Fact]
    public void ShipMovesAtItsSpeedAndStopsAtTheEdges()
    {
        Load("World 1");
        // The ship moves 0.2 a frame (speed 10 x 0.02): 50 frames reach 10, 20 more stop at 13
        // rather than 14, and 150 frames left stop at -13.
        Player.Command("right 50");
        Assert.Equal((10.0, -7.0), At("Player")[0]);
        Player.Command("right 20");
        Assert.Equal((13.0, -7.0), At("Player")[0]);
        Player.Command("left 150");
        Assert.Equal((-13.0, -7.0), At("Player")[0]);
    }

    [Fact]
    public void FireMakesOneBulletPerFireRateThatGoesPastDestroyY()
    {
        Load("World 1");
        // The first laser comes between 23 and 25 held frames, and it starts at the ship (0, -7).
        Player.Command("fire 23");
        Assert.Empty(At("Laser"));
        Player.Command("fire 2");
        (double x, double y) shot = Assert.Single(At("Laser"));
        Assert.Equal(0, shot.x);
        Assert.InRange(shot.y, -7, -6.5);
        GameObject bullet = All<BulletControl>()[0].gameObject;
        Player.Command("fire 25");
        Assert.Equal(2, At("Laser").Count);
        double lastY = 0;
        // At 0.4 a frame, the last position seen is within half a unit below destroyY 9.
        for (int i = 0; i < 100 && bullet != null; i++)
        {
            lastY = bullet.transform.position.y;
            SceneManager.Frame();
        }
        Assert.True(bullet == null);
        Assert.InRange(lastY, 8.5, 9);
    }

    [Fact]
    public void BulletCostsAnEnemyALifeAndTheLastOneExplodesIt()
    {
        Load("World 1");
        EnemyControl enemy = All<EnemyControl>().First(e => e.enemy.id == 2);
        Vector3 below = new Vector3(enemy.transform.position.x, enemy.transform.position.y - 0.5f, 0);
        // Half a unit away is inside the stub's one-unit overlap, so the hit lands on the next
        // frame.
        GameObject bullet = Object.Instantiate(Manager.bulletPlayer, below, Quaternion.identity);
        SceneManager.Frame();
        Assert.True(bullet == null);
        Assert.Equal(1, enemy.enemy.lifes);
        Assert.True(enemy != null);
        (double x, double y) place = Position(enemy.gameObject);
        Object.Instantiate(Manager.bulletPlayer, below, Quaternion.identity);
        SceneManager.Frame();
        Assert.True(enemy == null);
        SpriteRenderer explosion = All<SpriteRenderer>().Single(r => r.GetComponent<ParticulesMulti>() != null);
        Assert.Equal(place, Position(explosion.gameObject));
        List<string> frames = new List<string>();
        // All three explosion frames must show, in order, within 25 frames.
        for (int i = 0; i < 25 && explosion != null; i++)
        {
            if (explosion.sprite != null && !frames.Contains(explosion.sprite.name))
                frames.Add(explosion.sprite.name);
            SceneManager.Frame();
        }
        Assert.Equal(new[] { "Explosion_1", "Explosion_2", "Explosion_3" }, frames);
        Assert.True(explosion == null);
    }

    [Fact]
    public void GridStepsDropsAtTheEdgeSpeedsUpAndEndsTheGameLow()
    {
        Load("World 1");
        GameObject enemy = All<EnemyControl>()[0].gameObject;
        List<(double x, double y)> track = new List<(double x, double y)>();
        for (int i = 0; i < 5000 && enemy != null; i++)
        {
            track.Add(Position(enemy));
            Player.Command("left");
        }
        List<int> steps = Enumerable.Range(1, track.Count - 1).Where(i => track[i].x != track[i - 1].x).ToList();
        int drop = Enumerable.Range(1, track.Count - 1).First(i => track[i].y != track[i - 1].y);
        int turn = steps.First(i => i > drop);
        // From -10 the grid steps right, drops when this top-left enemy is at 5 (its row's end at
        // 10), and then steps left.
        Assert.Equal((-9.0, 4.0), track[steps[0]]);
        Assert.Equal((5.0, 3.0), track[drop]);
        Assert.Equal((4.0, 3.0), track[turn]);
        // Steps after the turn come faster than the first ones.
        Assert.True(steps[1] - steps[0] > steps[steps.IndexOf(turn) + 1] - turn);
        // The top row was at -2 when the bottom row dropped from -3 to -4.
        Assert.Equal(-2, track.Last().y);
        Assert.Contains("Game Over", Player.Screen());
    }

    [Fact]
    public void EnemiesFireAtTwoSecondsAndThreeHitsEndTheGame()
    {
        Load("World 1");
        int frame = 0;
        while (At("Shot").Count == 0 && frame < 200)
        {
            SceneManager.Frame();
            frame++;
        }
        // 100 frames of 0.02 seconds make the two seconds.
        Assert.InRange(frame, 98, 101);
        Assert.Contains(At("Shot")[0], All<EnemyControl>().Select(e => Position(e.gameObject)));
        for (int hit = 0; hit < 3; hit++)
        {
            Assert.DoesNotContain("Game Over", Player.Screen());
            // Falling 0.2 a frame, it reaches the ship at -7 within the 10 frames.
            Object.Instantiate(Manager.bulletEnemy, new Vector3(0, -5, 0), Quaternion.identity);
            Player.Command("wait 10");
        }
        // The time text is a single space here; the escape menu at x = -400 is off the screen.
        Assert.StartsWith(" \nGame Over\nRetry\nMenu\n", Player.Screen());
        Assert.Equal(-400, Manager.escapeMenu.transform.position.x);
    }

    [Fact]
    public void WinSavesStarsByThresholdsAndKeepsTheFasterRecord()
    {
        // The entry is shared, not copied, so the finally block restores it.
        WorldProperties world = WorldsManager.worlds[0];
        try
        {
            // A row of gaps alone never holds up the win.
            world.enemies.Add(new List<int> { 0 });
            // Each case zeroes one more threshold and expects one star fewer.
            foreach ((int star3, int star2, int star1, int stars) in new[] { (30, 60, 90, 3), (0, 60, 90, 2), (0, 0, 90, 1), (0, 0, 0, 0) })
            {
                world.star3 = star3;
                world.star2 = star2;
                world.star1 = star1;
                Win(0);
                Assert.Equal(new[] { stars, 0 }, PlayerPrefsX.GetIntArray("World_1"));
            }
        }
        finally
        {
            world.enemies.RemoveAt(2);
            world.star3 = 30;
            world.star2 = 60;
            world.star1 = 90;
        }
        // 1.2 seconds is slower than the saved 0, so the whole record stays [0, 0].
        Win(60);
        Assert.Contains("You Win\nNext\n", Player.Screen());
        Assert.Equal(new[] { 0, 0 }, PlayerPrefsX.GetIntArray("World_1"));
        Player.Command("click Next");
        Assert.Contains("World 1\nx 3\n0/3\n0seg\n", Player.Screen());
    }

    /// <summary>
    /// Destroying every enemy, then running one frame, registers the win.
    /// </summary>
    static void Win(int frames)
    {
        Load("World 1");
        Player.Command("wait " + frames);
        foreach (EnemyControl enemy in All<EnemyControl>())
            enemy.manager.DestroyEnemy(enemy.gameObject);
        Player.Command("wait");
    }

    [Fact]
    public void RetryPlaysTheSameWorldAndMenuAndExitLeave()
    {
        Load("World 2");
        for (int hit = 0; hit < 3; hit++)
            Manager.GetDamage();
        Player.Command("click Retry");
        Assert.Equal(2, GameManager.currentStage);
        Assert.Equal(5, At("Enemy_3_01").Count);
        Player.Command("click Menu");
        Assert.Contains("World 1", Player.Screen());
        Player.Command("click Exit");
        Assert.True(Application.quitting);
    }

    [Fact]
    public void CatalogueGivesCopiesAndNullForUnknownIds()
    {
        // Edits to returned copies never reach the catalogue.
        EnemyManager.GetEnemyByID(5).lifes--;
        Assert.Equal(50, EnemyManager.GetEnemyByID(5).lifes);
        WorldsManager.GetWorldByID(3).lifes--;
        Assert.Equal(5, WorldsManager.GetWorldByID(3).lifes);
        Assert.Null(EnemyManager.GetEnemyByID(0));
        Assert.Null(WorldsManager.GetWorldByID(4));
    }
}
