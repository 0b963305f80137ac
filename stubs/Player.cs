// Stand-in for the Unity player, the host that runs the game: it builds the two scenes in code in
// place of the scene files, runs frames, reads typed commands from standard input and prints the
// screen as text.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    static void Main()
    {
        SceneManager.LoadScene(0);
        SceneManager.Frame();
        System.Console.Write(Screen());
        string line;
        while (!Application.quitting && (line = System.Console.ReadLine()) != null)
        {
            Command(line);
            System.Console.Write(Screen());
        }
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 0 && words[0] == "click")
        {
            string label = string.Join(" ", words.Skip(1));
            // Unlike a Unity click, which goes through the event system and a pointer raycast,
            // this calls the listeners of the first shown button with that label directly.
            Button button = SceneManager.objects.Where(Shown).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && Label(b) == label);
            if (button == null)
            {
                System.Console.WriteLine("No button \"" + label + "\" is shown.");
                return;
            }
            button.onClick.Invoke();
            SceneManager.Frame();
            return;
        }
        int frames = 1, horizontal = 0;
        bool fire = false;
        foreach (string word in words)
        {
            if (word == "left")
                horizontal--;
            else if (word == "right")
                horizontal++;
            else if (word == "fire")
                fire = true;
            else if (word != "wait" && !int.TryParse(word, out frames))
                words = new string[0];
        }
        if (words.Length == 0)
        {
            System.Console.WriteLine("Unknown command \"" + line + "\"; the commands are: click LABEL, [left] [right] [fire] [N], wait N");
            return;
        }
        Input.horizontal = horizontal;
        Input.space = fire;
        for (int i = 0; i < frames; i++)
            SceneManager.Frame();
        Input.horizontal = 0;
        Input.space = false;
    }

    static string Label(Button button) => (button.GetComponent<Text>() ?? button.transform.Find("Name")?.GetComponent<Text>())?.text;

    // Shown: live, active with all its parents, and none of them moved off the screen.
    static bool Shown(GameObject g) => g != null && g.activeInHierarchy && OnScreen(g.transform);

    static bool OnScreen(Transform t) => t == null || System.Math.Abs(t.position.x) <= 14 && System.Math.Abs(t.position.y) <= 8 && OnScreen(t.parent);

    // The shown texts, then a map of the playfield when any sprite is shown.
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        List<SpriteRenderer> sprites = new List<SpriteRenderer>();
        foreach (GameObject g in SceneManager.objects.Where(Shown))
        {
            Text text = g.GetComponent<Text>();
            if (text != null)
                screen.AppendLine(text.text);
            SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.sprite != null)
                sprites.Add(sprite);
        }
        if (sprites.Count > 0)
        {
            char[][] map = Enumerable.Range(0, 17).Select(i => new string('.', 29).ToCharArray()).ToArray();
            // Bullets are drawn first, so that they never hide a ship.
            foreach (SpriteRenderer sprite in sprites.OrderBy(s => s.GetComponent<BulletControl>() == null))
            {
                int x = (int)System.Math.Round(sprite.transform.position.x) + 14, y = 8 - (int)System.Math.Round(sprite.transform.position.y);
                string name = sprite.sprite.name;
                if (x >= 0 && x < 29 && y >= 0 && y < 17)
                    map[y][x] = name.StartsWith("Enemy_") ? name[6] : name[0];
            }
            foreach (char[] row in map)
                screen.AppendLine(new string(row));
        }
        return screen.AppendLine().ToString();
    }

    // Builds a scene in place of its scene file. Prefabs are taken out of the scene.
    public static void BuildScene(int index)
    {
        if (index == 0)
        {
            MenuManager menu = new GameObject("Menu").AddComponent<MenuManager>();
            GameObject stage = Make("Stage", null, null);
            stage.AddComponent<Image>();
            stage.AddComponent<Button>();
            Make("Name", stage.transform, "");
            Make("Lifes", stage.transform, "");
            Make("Estrellas", stage.transform, "0/3");
            Make("Segundos", stage.transform, "-");
            menu.baseStage = Prefab(stage);
            menu.grid = new GameObject("Grid").transform;
            GameObject exit = Make("Exit", null, "Exit");
            exit.AddComponent<Button>().onClick.AddListener(exit.AddComponent<ExitApp>().ExitAppication);
            return;
        }
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.speedPlayer = 10;
        manager.initPos = new Vector2(-10, 4);
        manager.bulletPlayer = Bullet("Bullet", "Laser", 20, 9);
        manager.bulletEnemy = Bullet("BulletEnemy", "Shot", -10, -9);
        manager.explosion = Effect("Explosion", 0.1f, "Explosion_1", "Explosion_2", "Explosion_3");
        manager.explosion.AddComponent<SpriteRenderer>();
        manager.shootPlayer = Effect("ShootPlayer", 0);
        manager.damageAll = Effect("DamageAll", 0);
        manager.DisparoEnemy = Effect("DisparoEnemy", 0);
        manager.timeText = Make("Time", null, "").GetComponent<Text>();
        manager.escapeMenu = Make("EscapeMenu", null, null);
        Make("Menu", manager.escapeMenu.transform, "Menu", manager.ReturnMenu);
        manager.gameOver = Make("GameOver", null, "Game Over");
        Make("Retry", manager.gameOver.transform, "Retry", () => manager.ReloadLevel(GameManager.currentStage));
        Make("Menu", manager.gameOver.transform, "Menu", manager.ReturnMenu);
        manager.youWin = Make("YouWin", null, "You Win");
        Make("Next", manager.youWin.transform, "Next", manager.NextMap);
    }

    static GameObject Make(string name, Transform parent, string text, System.Action click = null)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        if (text != null)
            g.AddComponent<Text>().text = text;
        if (click != null)
            g.AddComponent<Button>().onClick.AddListener(click);
        return g;
    }

    static GameObject Prefab(GameObject g)
    {
        SceneManager.objects.Remove(g);
        g.transform.children.ForEach(c => Prefab(c.gameObject));
        return g;
    }

    static GameObject Bullet(string tag, string sprite, float speed, float destroyY)
    {
        GameObject g = new GameObject(tag) { tag = tag };
        g.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(sprite);
        g.AddComponent<BoxCollider2D>();
        BulletControl bullet = g.AddComponent<BulletControl>();
        bullet.speed = speed;
        bullet.destroyY = destroyY;
        return Prefab(g);
    }

    static GameObject Effect(string name, float speed, params string[] frames)
    {
        GameObject g = new GameObject(name);
        ParticulesMulti effect = g.AddComponent<ParticulesMulti>();
        effect.speed = speed;
        effect.allTextures = frames.Select(Resources.Load<Sprite>).ToList();
        return Prefab(g);
    }
}
