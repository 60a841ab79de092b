using UnityEngine;

/// <summary>
/// Holds the pieces of the game world's background that the UI drives, such as the barrier shown
/// in front of a boss.
/// </summary>
public class BackgroundManager : MonoSingleton<BackgroundManager>
{
    [SerializeField]
    private BossObstacle obstacle;

    /// <summary>
    /// The boss barrier placed in the scene; when none was assigned, the one in the scene is looked
    /// up once.
    /// </summary>
    public BossObstacle Obstacle
    {
        get
        {
            if (obstacle == null)
            {
                obstacle = FindObjectOfType<BossObstacle>();
            }
            return obstacle;
        }
        set { obstacle = value; }
    }
}
