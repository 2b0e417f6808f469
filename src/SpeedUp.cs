/*
 * When the player touches this pickup, it hides its mesh and sets the player's speed from a table
 * indexed by GameManager's Level, then increments Level. It shows a random message for 1.5
 * seconds, then clears it and deactivates itself with its mesh re-enabled for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpeedUp : MonoBehaviour
{
    private int[] speeds = { 8, 10, 12, 15, 18 };
    public static int MaxLevel { get => 5; }

    private PlayerController player;
    private Text speedUpText;
    private MeshRenderer meshRenderer;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();
        speedUpText = GameObject.FindGameObjectWithTag(Tags.SpeedUpText).GetComponent<Text>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(Tags.Player))
        {
            meshRenderer.enabled = false;

            // Level starts at 0, so the first pickup gives speed 8 and Level 4 gives 18.
            player.Speed = speeds[GameManager.Instance.Level];
            GameManager.Instance.Level++;

            StartCoroutine(ShowText());
        }
    }

    private IEnumerator ShowText()
    {
        string[] texts = { "Faster!", "Speed up!", "Extra speed!", "Higher velocity!" };
        speedUpText.text = texts[UnityEngine.Random.Range(0, texts.Length)];

        yield return new WaitForSeconds(1.5f);
        speedUpText.text = string.Empty;
        meshRenderer.enabled = true;
        gameObject.SetActive(false);
    }
}
