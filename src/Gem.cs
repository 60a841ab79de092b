using UnityEngine;

/// <summary>
/// A gem sprite flying to the gem counter (the golden stingray swarm spawns them from the "Gem"
/// pool). It only shows gems the caller already granted: amount is what it stands for. It puts
/// itself away lifeTime seconds after it is placed, back into its pool when it has one.
/// </summary>
public class Gem : MonoBehaviour
{
    public int amount;

    /// <summary>Seconds from SetPosition to putting the gem away (its wait and its flight).</summary>
    public float lifeTime = 3f;

    private float timeLeft = -1f;

    /// <summary>Places the gem and starts its life.</summary>
    public void SetPosition(Vector3 position)
    {
        transform.position = position;
        timeLeft = lifeTime;
    }

    private void Update()
    {
        if (timeLeft < 0f)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            timeLeft = -1f;
            var pooled = GetComponent<PooledObject>();
            if (pooled != null && pooled.objectPool != null)
            {
                pooled.ReturnObject();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
