/*
 * Runs one level's gameplay screen. Awake keeps the chosen level and sets the terrain theme, then
 * Start counts enemies and starts a 300-second countdown coroutine. enemyLeft and Handledamege
 * drive the win and loss paths. Each ending hides the play panels, shows a result panel, requests
 * an ad and lowers Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayUI : MonoBehaviour {

    public vp_UITouchController TouchController;
    public GameObject Menu;
    public GameObject UI;
    public vp_UITouchLook TouchLookPad;
    public vp_SimpleHUDMobile SimpleHUD;
    public static bool IsSplashShow = false;




    protected bool m_Initialized;
    protected float m_AutoPitchSpeed = 0;
    public GameObject InstructionPanel;
    public GameObject CanvasPlayPanel;
    public GameObject PlayPanel;
    public GameObject PausePanel;
    public GameObject LevelCompletePanel;
    public GameObject GameOverPanel;
    public GameObject NextBtn;

    public Text EnemySoldiersLeftText;
    public Text TimerText;
    public Text GameOverText;
    public Text InstructionText;

    public GameObject[] Levels;

    int TotalEnemies, CurrentEnemies;
    int LevelToPlay;
    int LevelTime;
    int NextInstruction;

    public Light Directlght;
    public Terrain tr;

    public Texture2D[] SnowTextureForTerrain;
    public Texture2D[] GrassTextureForTerrain;
    public Texture2D[] DessertTextureForTerrain;

    float PlayerHealth;

    void Awake()
    {
        
        Time.timeScale = 1;
        // Levels are numbered from 1, so level n uses Levels[n - 1].
        LevelToPlay = GameManager.LevelNumberToPlay;

        if (TouchLookPad)
        {
            m_AutoPitchSpeed = TouchLookPad.AutoPitchSpeed;
        }

        SoundManager.Instance.LowVol();
		Levels [LevelToPlay - 1].SetActive (true);
		// Every level object not active in the hierarchy is destroyed, so only the chosen one is
		// left.
		for (int i = 0; i < Levels.Length; i++) 
		{
			if (!Levels [i].activeInHierarchy) 
			{
				Destroy (Levels [i]);
			}
		}
			
		// Themes follow the level number modulo 3: remainder 1 gives grass with full light, 2
		// gives desert at 0.2, and 0 gives snow at 0.3. For example, level 8 leaves remainder 2,
		// so it gets desert. Numbers above 20 match no branch and keep the terrain unchanged.
		if (LevelToPlay == 1 || LevelToPlay == 4 || LevelToPlay == 7 || LevelToPlay == 10 || LevelToPlay == 13||LevelToPlay==16 || LevelToPlay == 19) 
		{
			Directlght.intensity = 1f;
			// One splat layer per texture, in array order, replacing the terrain's layers as a
			// whole.
			SplatPrototype[] textureDetails = new SplatPrototype[GrassTextureForTerrain.Length];
			for (int i = 0; i < GrassTextureForTerrain.Length; i++) 
			{

				textureDetails [i] = new SplatPrototype ();
				textureDetails [i].texture = GrassTextureForTerrain [i];

			}
			tr.terrainData.splatPrototypes = textureDetails;
		}
		else if (LevelToPlay == 2 || LevelToPlay == 5 || LevelToPlay == 8 || LevelToPlay == 11 || LevelToPlay == 14 || LevelToPlay== 17 || LevelToPlay == 20) 
		{
			Directlght.intensity = 0.2f;
			SplatPrototype[] textureDetails = new SplatPrototype[DessertTextureForTerrain.Length];
			for (int i = 0; i < DessertTextureForTerrain.Length; i++) 
			{

				textureDetails [i] = new SplatPrototype ();
				textureDetails [i].texture = DessertTextureForTerrain [i];

			}
			tr.terrainData.splatPrototypes = textureDetails;

		}
		else if(LevelToPlay == 3 || LevelToPlay == 6 || LevelToPlay == 9 || LevelToPlay == 12 || LevelToPlay == 15 || LevelToPlay==18)
		{
			Directlght.intensity = 0.3f;
			SplatPrototype[] textureDetails = new SplatPrototype[SnowTextureForTerrain.Length];
			for (int i = 0; i < SnowTextureForTerrain.Length; i++) 
			{

				textureDetails [i] = new SplatPrototype ();
				textureDetails [i].texture = SnowTextureForTerrain [i];

			}
			tr.terrainData.splatPrototypes = textureDetails;

		}
        LevelTime = 300; 
		 
    }
	// Use this for initialization

	void Start () {

        // FindGameObjectsWithTag returns only active objects, so enemies in the inactive levels
        // are not counted.
        TotalEnemies = GameObject.FindGameObjectsWithTag("Enemy").Length;
        CurrentEnemies = TotalEnemies;

        EnemySoldiersLeftText.text = "Enemy " + CurrentEnemies + " / " + TotalEnemies;

        // A missing key fails this comparison, so only a stored "Yes" shows the weapon hint.
        if(PlayerPrefs.GetString("FirstTime").Equals("Yes"))
        {
            InstructionText.text = "Swipe Left/Right On\nWeapons Bar To\nChange Weapon";
        }
        else
        {
            InstructionText.text = "Clear The Base\nFrom Enemies.\nSecure The Area.";
        }
		

        StartCoroutine("TimerCo");

	}

    IEnumerator TimerCo()
    {
        // LevelTime-- is postfix, so the first tick shows 300 and the last shows 1. The loop ends
        // at 0 after 300 seconds.
        while (LevelTime > 0)
        {
            // WaitForSeconds uses scaled time, so a timeScale of 0 also halts the countdown.
            yield return new WaitForSeconds(1);
            TimerText.text = "Time : " + LevelTime--.ToString("0");
			
        }
        GameOverText.text = "Time Is Over";
        OnGameOver();
        yield break;
    }

    /// <summary>
    /// On first play this takes two presses: the first swaps the hint for the mission text and
    /// clears the flag, and the second hides the panel.
    /// </summary>
    public void ExitInstructions()
    {
        if(PlayerPrefs.GetString("FirstTime").Equals("Yes"))
        {
            InstructionText.text = "Clear The Base\nFrom Enemies.\nSecure The Area.";
            PlayerPrefs.SetString("FirstTime", "No");
        }
        else
        {
            InstructionPanel.SetActive(false);
        }
    }

    public void OnPause()
    {
        // Stopping by name matches the string-started coroutine. OnResume restarts it, and since
        // LevelTime is a field, the count continues where it stopped.
        StopCoroutine("TimerCo");
        Time.timeScale = 0;

        PlayPanel.SetActive(false);
        CanvasPlayPanel.SetActive(false);
        InstructionPanel.SetActive(false);

        PausePanel.SetActive(true);

        AdsScript.ShowAdOnLevelCompleteOrPause();
    }

    public void OnResume()
    {
        Time.timeScale = 1;
        StartCoroutine("TimerCo");
        PlayPanel.SetActive(true);
        CanvasPlayPanel.SetActive(true);

        PausePanel.SetActive(false);
    }

    public void OnRestart()
    {
        Application.LoadLevel("Play");
    }

    public void OnNext()
    {
        GameManager.FromNextLevel = true;
        SceneManager.LoadScene("Main");
    }
    public void OnMain()
    {
		SceneManager.LoadScene ("Loading");
		IsSplashShow = true;

    }

    public void OnLevelComplete()
    {
        StopCoroutine("TimerCo");

        InstructionPanel.SetActive(false);
        CanvasPlayPanel.SetActive(false);
        PlayPanel.SetActive(false);

        // Level 20 hides Next. Otherwise the unlock count rises only when this level is the
        // highest unlocked, so replaying an earlier level unlocks nothing.
        if (LevelToPlay == 20)
        {
            NextBtn.SetActive(false);
        }
        else if (PlayerPrefs.GetInt("Levels") == LevelToPlay)
        {
            PlayerPrefs.SetInt("Levels", PlayerPrefs.GetInt("Levels") + 1);
        }


        LevelCompletePanel.SetActive(true);

        AdsScript.ShowAdOnLevelCompleteOrPause();

        Time.timeScale = 0.001f;
    }

    /// <summary>
    /// Does not stop the timer itself; Handledamege stops it right after calling this.
    /// </summary>
    public void OnGameOver()
    {
        InstructionPanel.SetActive(false);
        CanvasPlayPanel.SetActive(false);
        PlayPanel.SetActive(false);

        GameOverPanel.SetActive(true);
        AdsScript.ShowAdOnLevelFail();

        Time.timeScale = 0;

    }

    public void enemyLeft()
    {
        CurrentEnemies--;
        EnemySoldiersLeftText.text = "Enemy " + CurrentEnemies + " / " + TotalEnemies;
        // Completion fires only when the count is exactly zero, so later calls push it negative
        // without completing again.
        if (CurrentEnemies == 0)
        {
            Debug.Log("Mission Complete");
            OnLevelComplete();
        }
    }

    /// <summary>
    /// At zero or below, ends the mission and calls PlayerDied on every Enemy-tagged object. Each
    /// of those objects must carry an Enemy component.
    /// </summary>
    public void Handledamege(float currenthealth)
    {
        PlayerHealth = currenthealth;
        if (PlayerHealth <= 0)
        {
            Debug.Log("Death");

            GameOverText.text = "Mission Fail";
            OnGameOver();
            StopCoroutine("TimerCo");
            GameObject[] enemies;
            enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject enemyobj in enemies)
            {
                enemyobj.GetComponent<Enemy>().PlayerDied();

            }
        }
    }

    public void RateUs()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
    }
}
