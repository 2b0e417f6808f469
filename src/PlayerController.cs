using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the player, flips direction on tap, and detects falling off the path.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public GameObject trail;
    [HideInInspector]
    public int score;
    [HideInInspector]
    public int highScore;

    private Vector3 direction;
    private Camera cam;

    private float _speed = 5f;
    public float Speed { 
        get{
            return _speed;
        }
        set{
            _speed = value;
            // Any speed change, even to the same value, turns the trail on for the rest of the
            // run.
            trail.SetActive(true); // Show trail when moving faster.
        } 
    }

    /**
     * Awake is run before start.
     */
    void Awake()
    {
        direction = Vector3.zero;
        cam = Camera.main;

        highScore = PlayerPrefs.GetInt("Highscore", 0);

        if(trail == null)
        {
            trail = gameObject.GetComponentInChildren<TrailRenderer>().gameObject;
        }
        
        trail.SetActive(false); // Hide trail until player moves faster.
    }

    // Update is called once per frame
    void Update()
    {
        // If mouse button is pressed, change direction.
        // But never in the top area of the screen.
        if (Input.GetMouseButtonDown(0))
        {
            // Only while still on the path height; once falling below, taps are ignored.
            if (transform.position.y >= 4f)
            {
                // Ignores taps in the top tenth of the screen, e.g. above 1728 on a 1920 pixel
                // high screen.
                if (Input.mousePosition.y < Screen.height - (Screen.height / 10f))
                {
                    if (direction == Vector3.forward)
                    {
                        direction = Vector3.left;
                    }
                    else
                    {
                        direction = Vector3.forward;
                    }
                    if (GameManager.Instance.IsGameOver)
                    {
                        GameManager.Instance.StartGame();
                    }
                    // Each turn is worth one point, including the first tap that starts the game.
                    score += 1;
                }
            }
        }

        // Player falls down - end of game
        if (transform.position.y < 3.95f && cam.transform.parent != null)
        {
            cam.transform.parent = null;
            StartCoroutine(EndGame());
        }

        transform.Translate(direction * _speed * Time.deltaTime);
    }

    private IEnumerator EndGame()
    {
        if ( highScore < score ) {
            highScore = score;
            PlayerPrefs.SetInt("Highscore", highScore);
        }

        // Short delay lets the fall be seen before the game-over screen appears.
        yield return new WaitForSeconds(.5f);
        GameManager.Instance.GameOver();
    }
}
