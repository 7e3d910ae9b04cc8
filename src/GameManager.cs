/*
 * Runs both the title menu and the play scene, telling them apart by the static _GameStarted flag,
 * which survives scene loads. On the menu, button handlers swap UI panels, and a pony button
 * stores a two-letter code in PlayerPrefs, sets the flag and loads scene 1. In scene 1, Start
 * instantiates the matching pony prefab and begins spawning. Spawn runs on a repeating Invoke
 * whose interval IncreaseSpawnRate shortens over time, and each call sends a spike in from a z
 * edge or places a coin high above. The static _Score is raised by PlayerController and copied
 * into the stored high score each frame it passes it. Pausing sets Time.timeScale to 0, so Resume
 * or TitleScreen must set it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    // Variables:
    public float _SpikeSpeedVariable = 32.1f;

    /// <summary>
    /// Spikes start on one of these two z edges; each spawn draws x from the range between the two
    /// x values below.
    /// </summary>
    private float _ZSpawnPos1 = 98f;
    private float _ZSpawnPos2 = -98f;
    private float _XSpawnPos1 = 98f;
    private float _XSpawnPos2 = -98f;
    /// <summary>
    /// Spikes appear at height 5.7; coins are placed high above at 100.
    /// </summary>
    private float _YSpawnPos = 5.7f;
    private float _YSpawnPos2 = 100f;

    /// <summary>
    /// Seconds between each shortening of the spawn interval in IncreaseSpawnRate.
    /// </summary>
    private float _SecondWaitTime = 30f;
    /// <summary>
    /// Starting seconds between Spawn calls; IncreaseSpawnRate lowers it in steps of 0.05.
    /// </summary>
    private float _SpawnTime = 0.5f;
    private float _ZCoinRotation = 90f;

    /// <summary>
    /// Exclusive upper bounds for the integer Random.Range rolls: with the minimums at 0, the
    /// direction roll yields 0 to 2 and the spawn roll 0 to 12.
    /// </summary>
    private int _MaxIntRange1 = 3;
    private int _MaxIntRange2 = 13;

    public GameObject SunBurst;
	public GameObject Logo;

	public GameObject PlayButton;
	public GameObject InstructionsButton;
    public GameObject CreditsButton;
    public GameObject BackButton;

    public GameObject InstructionsText;
    public GameObject CreditsText1;
    public GameObject CreditsText2;
    public GameObject CreditsText3;
    public GameObject CreditsText4;
    public GameObject CreditsText5;
    public GameObject CreditsText6;

    public GameObject ChooseAPonyText;
    public GameObject TwilightButton;
    public GameObject ApplejackButton;
    public GameObject RainbowDashButton;
    public GameObject PinkiePieButton;
    public GameObject RarityButton;
    public GameObject FluttershyButton;

    public GameObject TwilightText;
    public GameObject ApplejackText;
    public GameObject RainbowDashText;
    public GameObject PinkiePieText;
    public GameObject RarityText;
    public GameObject FluttershyText;

    public GameObject TwilightSparkle;
    public GameObject Fluttershy;
    public GameObject PinkiePie;
    public GameObject RainbowDash;
    public GameObject Rarity;
    public GameObject Applejack;

    public GameObject WhiteOverlay;
    public GameObject PausedText;
    public GameObject ResumeButton;
    public GameObject TitleScreenButton;
    public GameObject PauseButton;

    public GameObject TSPrev;
    public GameObject FSPrev;
    public GameObject RDPrev;
    public GameObject PPPrev;
    public GameObject RYPrev;
    public GameObject AJPrev;

    public GameObject SpikeVer;
    public GameObject Coin;

    public GameObject HiScoreTextGameObject;
    public GameObject ScoreTextGameObject;

    public TMP_Text HiScoreText;
    public TMP_Text ScoreText;

    /// <summary>
    /// Static so it survives SceneManager.LoadScene; this is how the newly loaded scene's Start
    /// knows a game was begun.
    /// </summary>
    public static bool _GameStarted;

    private string _PonyChoice;

    /// <summary>
    /// Never assigned, so both stay 0 and act as the inclusive lower bounds of the rolls.
    /// </summary>
    private int _MinIntRange1;
    private int _MinIntRange2;
    private int _HiScore;
    /// <summary>
    /// Static so PlayerController can raise it on coin pickup; set back to 0 on a spike hit or a
    /// return to the title.
    /// </summary>
    public static int _Score;

    /// <summary>
    /// Recomputed on every Spawn call; only one of the three is used per call.
    /// </summary>
    private Vector3 _SpawnPos1;
    private Vector3 _SpawnPos2;
    private Vector3 _SpawnPos3;

    // Function(s):
    private void Start()
    {
        // Play scene: restore the pony picked on the menu from PlayerPrefs and start spawning.
        if(_GameStarted == true)
        {
            // The codes match the ones written by the pony button handlers; an unmatched code
            // falls to default and spawns no pony.
            switch (PlayerPrefs.GetString("PonyChoice"))
            {
                case ("TW"):
                    Instantiate(TwilightSparkle);
                    break;
                case ("AJ"):
                    Instantiate(Applejack);
                    break;
                case ("RD"):
                    Instantiate(RainbowDash);
                    break;
                case ("PP"):
                    Instantiate(PinkiePie);
                    break;
                case ("FS"):
                    Instantiate(Fluttershy);
                    break;
                case ("RY"):
                    Instantiate(Rarity);
                    break;
                default:
                    break;
            }

            _HiScore = PlayerPrefs.GetInt("HiScore");
            
            // The first Spawn happens immediately, then one every _SpawnTime seconds until
            // IncreaseSpawnRate replaces the schedule.
            InvokeRepeating("Spawn", 0f, _SpawnTime);
            StartCoroutine("IncreaseSpawnRate");
        }

        // Title scene: only the stored high score is shown, and nothing is spawned.
        if(_GameStarted == false)
        {
            _HiScore = PlayerPrefs.GetInt("HiScore");
            HiScoreText.SetText("HiScore: " + _HiScore);
        }
        
    }

    private void Update()
    {
        // Saves as soon as the running score passes the stored best; a score of 11 against a best
        // of 10 writes 11 in that frame.
        if(_Score > _HiScore)
        {
            _HiScore = _Score;
            
            PlayerPrefs.SetInt("HiScore", _HiScore);
        }

        if(_GameStarted == true)
        {
            // Refreshes both score labels a tenth of a second later; a new call is queued on every
            // frame while playing.
            Invoke(nameof(DisplayScoreBars), 0.1f);
        }

        // Only a running game pauses; the menu and game-over scenes have no pause screen.
        if(_GameStarted == true && Input.GetKeyDown(KeyCode.Escape))
        {
            PauseContents();
        }
    }

    // Method(s):
    private void DisplayScoreBars()
    {
        // Called through Invoke from Update, so the labels trail the score by about 0.1 seconds.
        ScoreText.SetText("Score: " + _Score);
        HiScoreText.SetText("HiScore: " + _HiScore);
    }

   

    /// <summary>
    /// Called by InvokeRepeating; each call produces exactly one spike or one coin.
    /// </summary>
    private void Spawn()
    {
        // Chooses spike direction: 1 spawns at z = 98 moving with negative speed, 0 or 2 spawn at
        // z = -98 moving with positive speed.
        int DirectionRoll = Random.Range(_MinIntRange1, _MaxIntRange1);
        int SpawnRoll = Random.Range(_MinIntRange2, _MaxIntRange2);

        _SpawnPos1 = new Vector3(Random.Range(_XSpawnPos2, _XSpawnPos1), _YSpawnPos, _ZSpawnPos1);
        _SpawnPos2 = new Vector3(Random.Range(_XSpawnPos2, _XSpawnPos1), _YSpawnPos, _ZSpawnPos2);
        // Coin position: random x and random z between the two edges, at height 100.
        _SpawnPos3 = new Vector3(Random.Range(_XSpawnPos2, _XSpawnPos1), _YSpawnPos2, Random.Range(_ZSpawnPos1, _ZSpawnPos2));

        // Rolls 0 to 6 (7 of 13) give a spike and 7 to 12 (6 of 13) give a coin, so spikes come
        // slightly more often.
        if (SpawnRoll <= 6)
        {
            if(DirectionRoll == 1)
            {
                // Changes the prefab itself, so the spike spawned from it below gets this speed.
                SpikeVer.GetComponent<ValueVariables2>()._SpikeSpeed = -_SpikeSpeedVariable; 
                Instantiate(SpikeVer, _SpawnPos1, Quaternion.identity);
            }
            else
            {
                // Spikes from the z = -98 edge get a positive speed so they travel toward +z
                // across the arena.
                SpikeVer.GetComponent<ValueVariables2>()._SpikeSpeed = _SpikeSpeedVariable;
                Instantiate(SpikeVer, _SpawnPos2, Quaternion.identity);
            }
        }
        else if(SpawnRoll > 6)
        {
            // Coins are tilted 90 degrees around z.
            Instantiate(Coin, _SpawnPos3, Quaternion.Euler(0f, 0f, _ZCoinRotation));
        }
    }

    public void Quit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Swaps the title panel for the instructions text, leaving only Back to return.
	/// </summary>
	public void Instructions()
	{
        HiScoreTextGameObject.SetActive(false);
        InstructionsButton.SetActive(false);
		PlayButton.SetActive(false);
        CreditsButton.SetActive(false);
        SunBurst.SetActive(false);
        Logo.SetActive(false);
        InstructionsText.SetActive(true);
        BackButton.SetActive(true);
    }

    /// <summary>
    /// Works like Instructions but reveals the six credits texts.
    /// </summary>
    public void Credits()
    {
        HiScoreTextGameObject.SetActive(false);
        InstructionsButton.SetActive(false);
        PlayButton.SetActive(false);
        CreditsButton.SetActive(false);
        SunBurst.SetActive(false);
        Logo.SetActive(false);
        BackButton.SetActive(true);
        CreditsText1.SetActive(true);
        CreditsText2.SetActive(true);
        CreditsText3.SetActive(true);
        CreditsText4.SetActive(true);
        CreditsText5.SetActive(true);
        CreditsText6.SetActive(true);
    }

    /// <summary>
    /// Hides every sub-panel that Instructions, Credits or Play can open, whichever one is showing,
    /// then restores the title panel.
    /// </summary>
    public void Back()
	{
        InstructionsText.SetActive(false);
        CreditsText1.SetActive(false);
        CreditsText2.SetActive(false);
        CreditsText3.SetActive(false);
        CreditsText4.SetActive(false);
        CreditsText5.SetActive(false);
        CreditsText6.SetActive(false);
        ChooseAPonyText.SetActive(false);
        TwilightButton.SetActive(false);
        ApplejackButton.SetActive(false);
        RainbowDashButton.SetActive(false);
        RarityButton.SetActive(false);
        PinkiePieButton.SetActive(false);
        FluttershyButton.SetActive(false);
        TwilightText.SetActive(false);
        ApplejackText.SetActive(false);
        RainbowDashText.SetActive(false);
        RarityText.SetActive(false);
        PinkiePieText.SetActive(false);
        FluttershyText.SetActive(false);
        BackButton.SetActive(false);
		Logo.SetActive(true);
        SunBurst.SetActive(true);
        PlayButton.SetActive(true);
        InstructionsButton.SetActive(true);
        CreditsButton.SetActive(true);
        HiScoreTextGameObject.SetActive(true);
    }

	/// <summary>
	/// Opens pony selection: the prompt, six buttons with their labels, and Back.
	/// </summary>
	public void Play()
	{
        HiScoreTextGameObject.SetActive(false);
        InstructionsButton.SetActive(false);
        PlayButton.SetActive(false);
        CreditsButton.SetActive(false);
        SunBurst.SetActive(false);
        Logo.SetActive(false);
        BackButton.SetActive(true);
        ChooseAPonyText.SetActive(true);
        TwilightButton.SetActive(true);
        ApplejackButton.SetActive(true);
        RainbowDashButton.SetActive(true);
        RarityButton.SetActive(true);
        PinkiePieButton.SetActive(true);
        FluttershyButton.SetActive(true);
        TwilightText.SetActive(true);
        ApplejackText.SetActive(true);
        RainbowDashText.SetActive(true);
        RarityText.SetActive(true);
        PinkiePieText.SetActive(true);
        FluttershyText.SetActive(true);
    }

    public void SpawnTwilightSparkle()
	{
        // Each pony handler sets the static flag and stores its code before loading scene 1,
        // because the GameManager there is a new instance that reads both in Start.
        _GameStarted = true;
        _PonyChoice = "TW";
        PlayerPrefs.SetString("PonyChoice", _PonyChoice);

        SceneManager.LoadScene(1);
    }

    public void SpawnPinkiePie()
    {
        _GameStarted = true;
        _PonyChoice = "PP";
        PlayerPrefs.SetString("PonyChoice", _PonyChoice);

        SceneManager.LoadScene(1);
    }

    public void SpawnRainbowDash()
    {
        _GameStarted = true;
        _PonyChoice = "RD";
        PlayerPrefs.SetString("PonyChoice", _PonyChoice);

        SceneManager.LoadScene(1);
    }

    public void SpawnRarity()
    {
        _GameStarted = true;
        _PonyChoice = "RY";
        PlayerPrefs.SetString("PonyChoice", _PonyChoice);

        SceneManager.LoadScene(1);
    }

    public void SpawnApplejack()
    {
        _GameStarted = true;
        _PonyChoice = "AJ";
        PlayerPrefs.SetString("PonyChoice", _PonyChoice);

        SceneManager.LoadScene(1);
    }

    public void SpawnFluttershy()
    {
        _GameStarted = true;
        _PonyChoice = "FS";
        PlayerPrefs.SetString("PonyChoice", _PonyChoice);

        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Entry point for the on-screen pause button; Escape reaches the same routine through Update.
    /// </summary>
    public void Pause()
    {
        PauseContents();
    }

    private void PauseContents()
    {
        // A timeScale of 0 also halts Invoke timers, the spawn-rate coroutine's WaitForSeconds and
        // all movement scaled by deltaTime.
        Time.timeScale = 0f;

        PauseButton.SetActive(false);
        ScoreTextGameObject.SetActive(false);
        HiScoreTextGameObject.SetActive(false);
        WhiteOverlay.SetActive(true);
        PausedText.SetActive(true);
        ResumeButton.SetActive(true);
        TitleScreenButton.SetActive(true);
    }

    /// <summary>
    /// Undoes PauseContents and brings back normal time.
    /// </summary>
    public void Resume()
    {
        TitleScreenButton.SetActive(false);
        ResumeButton.SetActive(false);
        PausedText.SetActive(false);
        WhiteOverlay.SetActive(false);
        ScoreTextGameObject.SetActive(true);
        HiScoreTextGameObject.SetActive(true);
        PauseButton.SetActive(true);
        Time.timeScale = 1f;
    }

    public void TitleScreen()
    {
        // timeScale carries over across scene loads, so it is reset here because this can be
        // reached from the pause screen, where it is 0.
        Time.timeScale = 1f;
        // Clearing the flag makes the title scene's Start take the menu branch.
        _GameStarted = false;
        _Score = 0;
        
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Hover handlers: each Enter shows a pony's preview object and the matching Exit hides it.
    /// </summary>
    public void TSIconEnter()
    {
        TSPrev.SetActive(true); 
    }

    public void TSIconExit()
    {
        TSPrev.SetActive(false);
    }

    public void FSIconEnter()
    {
        FSPrev.SetActive(true);
    }

    public void FSIconExit()
    {
        FSPrev.SetActive(false);
    }

    public void AJIconEnter()
    {
        AJPrev.SetActive(true);
    }

    public void AJIconExit()
    {
        AJPrev.SetActive(false);
    }

    public void PPIconEnter()
    {
        PPPrev.SetActive(true);
    }

    public void PPIconExit()
    {
        PPPrev.SetActive(false);
    }

    public void RYIconEnter()
    {
        RYPrev.SetActive(true);
    }

    public void RYIconExit()
    {
        RYPrev.SetActive(false);
    }

    public void RDIconEnter()
    {
        RDPrev.SetActive(true);
    }

    public void RDIconExit()
    {
        RDPrev.SetActive(false);
    }

    /// <summary>
    /// Every 30 seconds, lowers the interval by 0.05 and restarts the repeating Spawn with it: 0.5
    /// becomes 0.45 after 30 s, then 0.40 after 60 s, and so on.
    /// </summary>
    private IEnumerator IncreaseSpawnRate()
    {
        // The loop ends once the interval is no longer above 0.15, and the last value stays in
        // use.
        while(_SpawnTime > 0.15f)
        {
            yield return new WaitForSeconds(_SecondWaitTime);
            _SpawnTime = _SpawnTime - 0.05f;
            // Cancelling first stops the old schedule; without it, two repeating Spawns would run
            // side by side.
            CancelInvoke(nameof(Spawn));
            // The zero delay means a spawn also happens right at each speed-up.
            InvokeRepeating("Spawn", 0f, _SpawnTime);
        }
    }
}
