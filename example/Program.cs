// The start: plays the engine's part for the Play scene: builds its objects, runs its frames and
// passes typed clicks and events on to the scripts.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Load builds one Play scene in the stub engine, Run advances it in 0.1-second frames, and Main
/// loops over typed commands; Load must come first, since the others read UI, Enemies and
/// fireClock, which it sets.
/// </summary>
public static class Program
{
    public static PlayUI UI;
    public static Enemy[] Enemies;
    /// <summary>
    /// Seconds each of the two enemies has spent in the Fire state since its last shot; the index
    /// matches Enemies.
    /// </summary>
    static float[] fireClock;

    /// <summary>
    /// Parent is set before position because the stub's position setter stores an offset from the
    /// parent; in the other order the object would end up shifted by the parent's position.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged", bool active = true)
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent;
        g.transform.position = position;
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Two textures per theme: "snow" gives snow1 and snow2, the names the level tests look for.
    /// </summary>
    static Texture2D[] Textures(string name) => new[] { new Texture2D { name = name + "1" }, new Texture2D { name = name + "2" } };

    public static void Load(int level)
    {
        GameManager.LevelNumberToPlay = level;
        // LoadScene clears every stub object; Scene is then reset to null so Main can tell when a
        // script later asks for another scene.
        SceneManager.LoadScene("Play");
        Engine.Scene = null;
        var music = new GameObject("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<SoundManager>();

        var player = Make("Player", new Vector3(), null, "Player");
        // Twenty start points 100 units apart on x, one per level, each turned toward (1, 0, 1),
        // halfway between +x and +z.
        var starts = Enumerable.Range(0, 20).Select(i => Make("Start", new Vector3(i * 100, 0, 0)).transform).ToArray();
        foreach (var s in starts) s.LookAt(s.position + new Vector3(1, 0, 1));
        player.AddComponent<Player>().PlayerStartingPoint = starts;
        player.AddComponent<vp_FPPlayerDamageHandler>();
        Make("Trigger", new Vector3(0, 1.5f, 0), player.transform).AddComponent<BoxCollider>();
        Make("Hit", new Vector3(0, 1.5f, 0), player.transform, "Hit");

        // Inactive template: the stub updates only active objects, so only copies of it move.
        var bullet = Make("Bullet", new Vector3(), active: false);
        bullet.AddComponent<MoveBullet>();
        bullet.AddComponent<BoxCollider>();

        var levels = starts.Select(start =>
        {
            var l = Make("Level", start.position);
            // s is -1 then 1, giving one enemy 25 units left and one 25 units right, both 25
            // ahead; a start at (300, 0, 0) gives (275, 0, 25) and (325, 0, 25).
            for (int s = -1; s <= 1; s += 2)
            {
                var at = start.position + new Vector3(25 * s, 0, 25);
                var e = Make("Enemy", at, l.transform, "Enemy");
                e.AddComponent<NavMeshAgent>();
                e.AddComponent<Animator>();
                e.AddComponent<AudioSource>();
                e.AddComponent<BoxCollider>();
                Make("MinimapIcon", at, e.transform).AddComponent<SpriteRenderer>();
                var enemy = e.AddComponent<Enemy>();
                enemy.OwnFirePoint = Make("OwnFirePoint", at + new Vector3(0, 1.5f, 0), e.transform).transform;
                enemy.EnemyDie = new AudioClip { name = "EnemyDie" };
                enemy.Shoot = new AudioClip { name = "Shoot" };
                enemy.Bullet = bullet;
                // Three patrol points 6 units out form a square with the enemy's spot; they hang
                // under the level, not the enemy, so they stay put while it walks, and their
                // colliders let the stub's distance check report arrivals.
                enemy.WalkingPoint = new[] { new Vector3(0, 0, 6), new Vector3(6 * s, 0, 6), new Vector3(6 * s, 0, 0) }
                    .Select(w => Make("WalkPoint", at + w, l.transform, "WalkPoint").AddComponent<BoxCollider>().transform).ToArray();
            }
            l.SetActive(false);
            return l;
        }).ToArray();

        UI = new GameObject("PlayUI").AddComponent<PlayUI>();
        // Fills each public GameObject and Text field of PlayUI by reflection; fields named in the
        // panel string start inactive, and the rest start active.
        foreach (var f in typeof(PlayUI).GetFields())
            if (f.FieldType == typeof(GameObject)) f.SetValue(UI, Make(f.Name, new Vector3(), active: !"PausePanel LevelCompletePanel GameOverPanel".Contains(f.Name)));
            else if (f.FieldType == typeof(Text)) f.SetValue(UI, new GameObject(f.Name).AddComponent<Text>());
        UI.Levels = levels;
        UI.Directlght = new GameObject("Light").AddComponent<Light>();
        UI.tr = new GameObject("Terrain").AddComponent<Terrain>();
        UI.tr.terrainData = new TerrainData();
        UI.SnowTextureForTerrain = Textures("snow");
        UI.GrassTextureForTerrain = Textures("grass");
        UI.DessertTextureForTerrain = Textures("desert");
        UI.TouchLookPad = new GameObject("TouchLook").AddComponent<vp_UITouchLook>();

        // A zero-length frame runs Awake and Start on the new scripts; enemies are gathered only
        // afterwards and only from active levels, and Run and Main index two of them.
        Engine.Frame(0);
        Enemies = GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<Enemy>()).ToArray();
        fireClock = new float[2];
    }

    public static void Run(float seconds)
    {
        // Rounds to whole 0.1-second frames, so 1.5 seconds gives 15 frames.
        for (int f = 0; f < Math.Round(seconds * 10); f++)
        {
            Engine.Frame(0.1f);
            for (int i = 0; i < 2; i++)
            {
                var animator = Enemies[i].GetComponent<Animator>();
                // Fires once per second of scaled time spent in Fire; the clock only grows while
                // firing, and subtracting 1 keeps the remainder, so about every ten unpaused
                // frames give one shot.
                if (animator.enabled && animator.GetCurrentAnimatorStateInfo(0).IsName("Fire") && (fireClock[i] += Time.deltaTime) >= 1)
                {
                    fireClock[i]--;
                    Enemies[i].FireBullet();
                }
            }
        }
    }

    public static void Main(string[] args)
    {
        int level = args.Length > 0 ? int.Parse(args[0]) : 1;
        Load(level);
        Func<GameObject> player = () => GameObject.FindGameObjectWithTag("Player");
        Console.WriteLine($"Light {UI.Directlght.intensity}, terrain {string.Join(" ", UI.tr.terrainData.splatPrototypes.Select(s => s.texture.name))}, " +
            $"music {SoundManager.Instance.GetComponent<AudioSource>().volume}, player at {player().transform.position}");
        var buttons = "OnPause OnResume OnRestart OnNext OnMain ExitInstructions RateUs".Split(' ');
        var events = "AlertEnemy EnemyHit FireBullet".Split(' ');
        for (string line; (line = Console.ReadLine()) != null;)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], out var seconds)) Run(seconds);
            else if (w.Length == 1 && buttons.Contains(w[0])) typeof(PlayUI).GetMethod(w[0]).Invoke(UI, null);
            else if (w.Length == 2 && events.Contains(w[0]) && w[1] is "1" or "2") typeof(Enemy).GetMethod(w[0]).Invoke(Enemies[w[1][0] - '1'], null);
            else Console.WriteLine("Takes: wait S, " + string.Join(", ", buttons) + ", " + string.Join(" N, ", events) + " N (N is 1 or 2)");
            // A script asking for Play again, as on restart, has wiped the world, so the same
            // level is rebuilt.
            if (Engine.Scene == "Play") Load(level);
            else if (Engine.Scene != null) { Console.WriteLine(Engine.Scene + " is not part of this program"); return; }
            // Status line after every command: timer, enemies left, health, names of active
            // panels, instruction text on one line, and game-over text.
            var panels = new[] { UI.InstructionPanel, UI.CanvasPlayPanel, UI.PlayPanel, UI.PausePanel, UI.LevelCompletePanel, UI.GameOverPanel };
            Console.WriteLine($"[{UI.TimerText.text}] [{UI.EnemySoldiersLeftText.text}] [Health {player().GetComponent<vp_FPPlayerDamageHandler>().CurrentHealth}] " +
                $"[Panels {string.Join(" ", panels.Where(p => p.activeSelf).Select(p => p.name))}] [{UI.InstructionText.text.Replace('\n', ' ')}] [{UI.GameOverText.text}]");
        }
    }
}
