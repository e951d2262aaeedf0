/*
 * Drives the Play scene through Program.Load and Program.Run, then checks what PlayUI, the enemies
 * and the player show. Every test rebuilds the scene with Program.Load, but statics such as
 * Time.timeScale, PlayerPrefs, Random and the GameManager fields outlive it, so tests run one at a
 * time and some set these before loading.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayTests
{
    static PlayUI UI => Program.UI;
    /// <summary>
    /// Enemies are numbered 1 and 2 here, mapped to index 0 and 1.
    /// </summary>
    static Enemy E(int n) => Program.Enemies[n - 1];
    static Transform PlayerBody => GameObject.FindGameObjectWithTag("Player").transform;
    static float Health => PlayerBody.GetComponent<vp_FPPlayerDamageHandler>().CurrentHealth;
    static NavMeshAgent Agent(int n) => E(n).GetComponent<NavMeshAgent>();
    /// <summary>
    /// Reads the stub Animator, whose state is the last bool set true.
    /// </summary>
    static bool In(int n, string state) => E(n).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    [Theory]
    [InlineData(1, 1f, "grass1 grass2")]
    [InlineData(2, 0.2f, "desert1 desert2")]
    [InlineData(3, 0.3f, "snow1 snow2")]
    public void LevelSetUpKeepsTheLevelAndSetsTheTheme(int level, float light, string textures)
    {
        // timeScale starts at 0 so the final check shows that loading sets it back to 1.
        Time.timeScale = 0;
        Program.Load(level);
        // Of the 20 levels, only index level - 1 may be active; level 2 leaves only index 1.
        Assert.Equal(new[] { level - 1 }, Enumerable.Range(0, 20).Where(i => UI.Levels[i] && UI.Levels[i].activeSelf));
        Assert.Equal((light, textures, 0.2f, 1f), (UI.Directlght.intensity, string.Join(" ", UI.tr.terrainData.splatPrototypes.Select(s => s.texture.name)),
            SoundManager.Instance.GetComponent<AudioSource>().volume, Time.timeScale));
    }

    [Fact]
    public void PlayerStandsAtTheLevelsStartPoint()
    {
        Program.Load(4);
        // Level 4 puts the player on start point index 3, copying both position and rotation.
        var start = PlayerBody.GetComponent<Player>().PlayerStartingPoint[3];
        Assert.Equal((start.position, start.rotation), (PlayerBody.position, PlayerBody.rotation));
    }

    [Theory]
    [InlineData("Yes", "Swipe Left/Right")]
    [InlineData("No", "Clear The Base")]
    public void HudCountsEnemiesAndPicksTheInstruction(string firstTime, string instruction)
    {
        PlayerPrefs.SetString("FirstTime", firstTime);
        Program.Load(1);
        Assert.Equal("Enemy 2 / 2", UI.EnemySoldiersLeftText.text);
        Assert.StartsWith(instruction, UI.InstructionText.text);
    }

    [Fact]
    public void ClockCountsDownToGameOver()
    {
        Program.Load(1);
        Program.Run(1);
        Assert.Equal("Time : 300", UI.TimerText.text);
        // 300 seconds in all run out the clock: game over with its message, and time stopped.
        Program.Run(299);
        Assert.Equal(("Time Is Over", true, 0f), (UI.GameOverText.text, UI.GameOverPanel.activeSelf, Time.timeScale));
    }

    [Fact]
    public void ExitInstructionsShowsTheMissionOnAFirstRunThenHides()
    {
        PlayerPrefs.SetString("FirstTime", "Yes");
        Program.Load(1);
        UI.ExitInstructions();
        Assert.True(UI.InstructionText.text.StartsWith("Clear The Base") && UI.InstructionPanel.activeSelf);
        UI.ExitInstructions();
        Assert.False(UI.InstructionPanel.activeSelf);
    }

    [Fact]
    public void PauseHoldsTheClockAndResumeGoesOn()
    {
        Program.Load(1);
        Program.Run(5);
        UI.OnPause();
        // Paused frames have zero deltaTime, so these 5 seconds leave the timer at its 5-second
        // reading.
        Program.Run(5);
        Assert.Equal(("Time : 296", 0f, false, true), (UI.TimerText.text, Time.timeScale, UI.PlayPanel.activeSelf, UI.PausePanel.activeSelf));
        UI.OnResume();
        Program.Run(1);
        Assert.Equal(("Time : 295", 1f, true, false), (UI.TimerText.text, Time.timeScale, UI.PlayPanel.activeSelf, UI.PausePanel.activeSelf));
    }

    [Fact]
    public void EnemyPatrolsItsWalkPointsAndStartsOver()
    {
        Program.Load(1);
        var points = E(1).WalkingPoint;
        // For the first 2 seconds the enemy idles with its agent off; by 5 seconds it heads for
        // WalkingPoint[1], and by 14 for WalkingPoint[0] again.
        Program.Run(2);
        Assert.True(In(1, "Idle") && !Agent(1).enabled);
        Program.Run(3);
        Assert.True(!In(1, "Idle") && Agent(1).enabled);
        Assert.Equal(points[1].position, Agent(1).destination);
        Program.Run(9);
        Assert.Equal(points[0].position, Agent(1).destination);
    }

    [Fact]
    public void AlertedEnemyRunsStopsToFireAndFollows()
    {
        Program.Load(1);
        E(1).AlertEnemy();
        Program.Run(1);
        Assert.True(In(1, "Run"));
        Assert.Equal(PlayerBody.position, Agent(1).destination);
        // After 6 seconds it stands firing at speed 0; moving the player to (0, 0, -40) sends it
        // running at speed 4 within one frame.
        Program.Run(5);
        Assert.True(In(1, "Fire") && Agent(1).speed == 0);
        PlayerBody.position = new Vector3(0, 0, -40);
        Program.Run(0.1f);
        Assert.True(In(1, "Run") && Agent(1).speed == 4);
        Assert.Equal(PlayerBody.position, Agent(1).destination);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(15)]
    [InlineData(0)]
    public void EnemyFiresABulletAtTheHitTarget(int seed)
    {
        Random.InitState(seed);
        // Replays the first Random.value after seeding: below 0.5 aims straight at Hit, 0.5 up to
        // 0.65 adds (2, 1, 3), and 0.65 or more subtracts it; this assumes FireBullet draws that
        // value first.
        var miss = Random.value is var value && value < 0.5 ? 0 : value < 0.65 ? 1 : -1;
        Random.InitState(seed);
        Program.Load(1);
        E(1).FireBullet();
        var bullet = ((MoveBullet)Object.FindObjectOfType(typeof(MoveBullet))).transform;
        var aim = GameObject.FindGameObjectWithTag("Hit").transform.position + new Vector3(2, 1, 3) * miss - bullet.position;
        Assert.Equal(E(1).OwnFirePoint.position, bullet.position);
        // The bullet's forward axis, its rotation applied to +z, must match the unit aim vector
        // within 1e-4.
        Assert.True(Vector3.Distance(aim * (1 / aim.magnitude), bullet.rotation * Vector3.forward) < 1e-4);
        Assert.Equal(0.5f, E(1).GetComponent<AudioSource>().volume);
    }

    [Theory]
    [InlineData(5, 0.93)]
    [InlineData(6, 0.91)]
    public void BulletOnThePlayersTriggerDamagesAndIsGone(int level, double health)
    {
        Program.Load(level);
        var hit = GameObject.FindGameObjectWithTag("Hit").transform.position;
        // A copy 5 units ahead of Hit, turned toward it, reaches the player's 1-unit trigger
        // within the second; health 1 drops by 0.07 on level 5 and by 0.09 on level 6.
        var bullet = Object.Instantiate(E(1).Bullet, hit + new Vector3(0, 0, 5), Quaternion.identity);
        bullet.transform.LookAt(hit);
        Program.Run(1);
        Assert.Equal(health, Health, 4);
        Assert.False(bullet);
    }

    [Fact]
    public void BulletFliesForwardAndIsGoneAfterItsTime()
    {
        Program.Load(1);
        var bullet = Object.Instantiate(E(1).Bullet, new Vector3(), Quaternion.identity);
        Program.Run(1);
        // One second moves it 15 units along +z; it still exists at 2.5 seconds and is gone by
        // 2.6.
        Assert.Equal(new Vector3(0, 0, 15), bullet.transform.position);
        Program.Run(1.5f);
        Assert.True(bullet);
        Program.Run(0.1f);
        Assert.False(bullet);
    }

    [Fact]
    public void BulletsKillThePlayerAndTheEnemiesStandDown()
    {
        Program.Load(1);
        E(1).AlertEnemy();
        E(2).AlertEnemy();
        // A minute of fire from both enemies takes health to 0 or below, and both enemies return
        // to Idle.
        Program.Run(60);
        Assert.True(Health <= 0 && UI.GameOverPanel.activeSelf && In(1, "Idle") && In(2, "Idle"));
        Assert.Equal("Mission Fail", UI.GameOverText.text);
    }

    [Theory]
    [InlineData(3, 3, 4, true)]
    [InlineData(3, 2, 2, true)]
    [InlineData(20, 20, 20, false)]
    public void KillingBothEnemiesCompletesTheLevel(int level, int levels, int levelsAfter, bool next)
    {
        // Finishing level 3 with 3 levels unlocked raises the count to 4, with 2 unlocked it stays
        // 2, and level 20 hides Next.
        PlayerPrefs.SetInt("Levels", levels);
        Program.Load(level);
        Program.Run(2);
        E(1).EnemyHit();
        E(1).EnemyHit();
        Program.Run(3);
        // Two hits kill enemy 1; 3 seconds later its agent, animator and minimap sprite are all
        // off.
        Assert.False(Agent(1).enabled || E(1).GetComponent<Animator>().enabled || E(1).GetComponentInChildren<SpriteRenderer>().enabled);
        Assert.Equal("Enemy 1 / 2", UI.EnemySoldiersLeftText.text);
        E(2).EnemyHit();
        // The last kill shows the complete panel and sets timeScale to 0.001.
        Assert.Equal(("Enemy 0 / 2", false, true, 0.001f), (UI.EnemySoldiersLeftText.text, UI.PlayPanel.activeSelf, UI.LevelCompletePanel.activeSelf, Time.timeScale));
        Assert.Equal((levelsAfter, next), (PlayerPrefs.GetInt("Levels"), UI.NextBtn.activeSelf));
    }

    [Fact]
    public void ButtonsAskForScenesAndOpenTheStore()
    {
        Program.Load(1);
        // Each button is tried on a fresh load, since a scene request clears the world.
        UI.OnRestart();
        Assert.Equal("Play", Engine.Scene);
        Program.Load(1);
        UI.OnNext();
        Assert.True(Engine.Scene == "Main" && GameManager.FromNextLevel);
        Program.Load(1);
        UI.OnMain();
        Assert.True(Engine.Scene == "Loading" && PlayUI.IsSplashShow);
        var output = new System.IO.StringWriter();
        var console = System.Console.Out;
        // Console output is captured to find the store link that RateUs opens.
        System.Console.SetOut(output);
        UI.RateUs();
        System.Console.SetOut(console);
        Assert.Contains("Open https://play.google.com/store/apps/details?id=com.example.game", output.ToString());
    }
}
