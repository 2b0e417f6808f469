/*
 * Makes a block fall half a second after the player leaves its trigger. It then hides the block
 * with its gem and speed-up and asks GameManager.Spawn for a new block. ShowGem and ShowSpeedUp
 * roll chances to reveal an item, and the static counter caps speed-ups at SpeedUp.MaxLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour
{
    public static int speedUpSpawned;

    [SerializeField]
    private GameObject gem;
    [SerializeField]
    private GameObject speedUp;

    private Rigidbody rb;
    private int chanceOfGem = 10;
    private int chanceOfSpeedUp = 20;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(Tags.Player))
        {
            StartCoroutine(FallingBlock());
        }
    }

    private IEnumerator FallingBlock()
    {
        yield return new WaitForSeconds(0.5f);
        // Physics drops the block for one second, then it is frozen and deactivated, which makes
        // it available again in its pool.
        rb.isKinematic = false;
        yield return new WaitForSeconds(1);
        rb.isKinematic = true;
        gameObject.SetActive(false);
        gem.SetActive(false);
        speedUp.SetActive(false);

        GameManager.Instance.Spawn();
    }

    /**
     * Each block has a chance of spawning a gem.
     */
    public bool ShowGem()
    {
        // Integer Range(0, 10) excludes 10, so a gem appears one time in ten.
        if (UnityEngine.Random.Range(0, chanceOfGem) == 0)
        {
            gem.SetActive(true);
            return true;
        }
        else
        {
            return false;
        }
    }

    /**
     * Each block has a chance of spawning a speed up.
     */
    public bool ShowSpeedUp()
    {
        // The counter is checked first, so once it reaches MaxLevel no roll happens; otherwise the
        // odds are one in twenty.
        if (Block.speedUpSpawned < SpeedUp.MaxLevel && UnityEngine.Random.Range(0, chanceOfSpeedUp) == 0)
        {
            Block.speedUpSpawned++;
            speedUp.SetActive(true);
            return true;
        }
        else
        {
            return false;
        }
    }
}
