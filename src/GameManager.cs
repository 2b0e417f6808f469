using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton scene manager: owns the block pools, score display, colour cycling and game state.
/// </summary>
public class GameManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] blockPrefabs;
    [SerializeField]
    private GameObject previousBlock;
    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private Material blockMaterial;
    [SerializeField]
    private float colorChangePause = 5f;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text gameOverScoreText;
    [SerializeField]
    private Text gameOverHiscoreText;
    [SerializeField]
    private Animator gameOverAnim;
    [SerializeField]
    private Image gameStartInstructions;
    [SerializeField]
    private Toggle musicButton;

    private PlayerController player;
    private ObjectPool leftBlocks;
    private ObjectPool topBlocks;
    private AudioSource music;
    public bool IsGameOver { get; private set; }
    public static GameManager Instance { get; private set; }
    public int Level { get; set; }
    /// <summary>
    /// Reading reports whether the clip is playing, not the saved setting; writing also persists
    /// it.
    /// </summary>
    public bool MusicIsOn {
        get
        {
            return music.isPlaying;
        }
        set {
            if (value)
            {
                music.Play();
            }
            else
            {
                music.Stop();
            }
            PlayerPrefs.SetInt(Tags.MusicOn, value ? 1 : 0);
        }
    }

    private void Start()
    {
        // A second manager destroys itself so Instance stays the first one.
        if (Instance == null)
        {
            Instance = this;

            music = GetComponent<AudioSource>();

            // Defaults to 1, so music is on when no preference has been saved.
            MusicIsOn = PlayerPrefs.GetInt(Tags.MusicOn, 1) == 1;
            musicButton.isOn = MusicIsOn;

            scoreText.gameObject.SetActive(false);
            Level = 0;
            // Statics outlive a scene reload, so the sparkle pool and speed-up count are reset
            // here.
            GemPickup.sparclePool = new ObjectPool();
            Block.speedUpSpawned = 0;
            if (this.colors != null && this.colors.Length > 0 && blockMaterial != null)
            {
                blockMaterial.color = colors[0];
            }
            // True until the first tap calls StartGame, so the score stays hidden on the start
            // screen.
            IsGameOver = true;
            player = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();
            leftBlocks = new ObjectPool();
            // The scene's starting block joins the left pool so it is reused once it falls.
            leftBlocks.Add(previousBlock);
            topBlocks = new ObjectPool();
            // Pre-builds a path of 50 blocks ahead of the player.
            for (int i = 0; i < 50; i++)
            {
                Spawn();
            }
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsGameOver)
        {
            scoreText.text = player.score.ToString();
        }

        if (Input.GetButtonDown("Cancel"))
        {
            if (IsGameOver)
            {
                Application.Quit();
            }
            else
            {
                GameOver();
            }
        }
    }

    public void StartGame()
    {
        IsGameOver = false;
        scoreText.gameObject.SetActive(true);
        gameStartInstructions.gameObject.SetActive(false);

        // StopCoroutine with a fresh enumerator does not stop a running instance; GameOver's
        // StopAllCoroutines is what ends the cycle.
        StopCoroutine(ChangeColor());
        StartCoroutine(ChangeColor());
    }

    public void GameOver()
    {
        IsGameOver = true;
        // Also stops any colour lerp midway, leaving the material at its current blend.
        StopAllCoroutines();
        player.highScore = System.Math.Max(player.highScore, player.score);
        PlayerPrefs.SetInt("Highscore", player.highScore);
        gameOverScoreText.text = player.score.ToString();
        gameOverHiscoreText.text = player.highScore.ToString();
        gameOverAnim.SetTrigger("GameOver");
    }

    public void RestartGame()
    {
        // Cleared before reloading so the new scene's manager can take the Instance slot.
        Instance = null;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void MusicButtonToggle()
    {
        MusicIsOn = musicButton.isOn;
    }

    /**
     * Spawns a new block to the left or top
     * of the previous block.
     * spawnType = 0: Left
     * spawnType = 1: Top
     */
    public void Spawn(int spawnType = -1)
    {
        int location;
        if(spawnType < 0 || spawnType > 1)
        {
            location = UnityEngine.Random.Range(0, 2);
        }
        else{
            location = spawnType;
        }
        // Child 0 of a block holds spawn markers; child 0 is the left position, child 1 the top.
        Vector3 posNewBlock = previousBlock.transform.GetChild(0).transform.GetChild(location).transform.position;

        // Separate pools because left and top blocks come from different prefabs.
        ObjectPool pool = location == 0 ? leftBlocks : topBlocks;

        GameObject newBlock = pool.GetAvailable();
        if (newBlock == null)
        {
            // If no block is inactive, then create
            // a new object and add it to the pool.
            newBlock = Instantiate(blockPrefabs[location]);
            pool.Add(newBlock);
        }
        newBlock.transform.position = posNewBlock;

        // Only spawn one item (gem or speedUp)
        bool hasSpawned = false;

        Block blockScript = newBlock.GetComponent<Block>();

        // Each block has a chance of spawning a gem.
        hasSpawned = blockScript.ShowGem();

        newBlock.SetActive(true);

        previousBlock = newBlock;

        // If no other things has been spawned,
        // each block has a chance of spawning a speed up.
        // 5 new blocks will be spawned in the same direction.
        // speedUpSpawned increases always when a new block with
        // a speed up are spawned. No more speed ups are spawned
        // once the maximum speed level has been reached.
        if (!hasSpawned && spawnType == -1 && blockScript.ShowSpeedUp()) {
            for (int i = 0; i < 5; i++) {
                Spawn(location);
            }
        }
    }

    /**
     * Changes color to a random color smoothly
     * from the previous color.
     */
    private IEnumerator ChangeColor()
    {
        if (this.colors == null || this.colors.Length == 0 || blockMaterial == null || colorChangePause <= 0f) {
            yield break;
        }

        yield return new WaitForSeconds(colorChangePause);

        while (true)
        {
            StartCoroutine(DoLerp(blockMaterial.color, colors[Random.Range(0, colors.Length)], 3f));
            // Waits for the 3 second lerp plus the pause, e.g. 5 + 3 = 8 seconds between colour
            // changes.
            yield return new WaitForSeconds(colorChangePause + 3f);
        }
    }

    private IEnumerator DoLerp(Color from, Color to, float time) {
        float timer = 0;
        while (timer < time) {
            timer += UnityEngine.Time.deltaTime;
            // timer / time runs 0 to 1; the final assignment below snaps to the exact target since
            // the last step may overshoot.
            blockMaterial.color = UnityEngine.Color.Lerp(from, to, timer / time);
            yield return null;
        }
        blockMaterial.color = to;
    }
}
