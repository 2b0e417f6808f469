/*
 * When the player touches a gem, a sparcle effect is taken from the shared static pool or
 * instantiated and pooled, then placed at the gem. The gem is then hidden after adding to the
 * score.
 */
using UnityEngine;

public class GemPickup : MonoBehaviour
{
    [SerializeField]
    private GameObject sparclesPrefab;

    private PlayerController player;

    /**
     * Object pool to keep track of and
     * memory manage sparcles.
     */
    public static ObjectPool sparclePool;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(Tags.Player))
        {
            // Spawn sparcles
            GameObject obj = sparclePool.GetAvailable();
            // Null means every pooled sparcle is still active, so the pool grows by one.
            if (obj == null)
            {
                obj = Instantiate(sparclesPrefab);
                sparclePool.Add(obj);
            }
            obj.transform.position = transform.position;
            obj.SetActive(true);

            player.score += 3; // 3 Points per gem
            gameObject.SetActive(false);
        }
    }
}
