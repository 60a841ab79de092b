/*
 * Slides a boss obstacle into view and, when GlobalStatSystem's SpikyVines is above zero, shows an
 * upgraded version with flowers that damages the active monster once per second. Show picks the
 * version, loads its sprite and enables attacks. Update fires the attacks. Hide stops the attacks,
 * kills the obstacle's tweens and parks it off position.
 */
using DG.Tweening;
using DOTweenExtension;
using UnityEngine;

public class BossObstacle : MonoBehaviour
{
    public Transform obstacleTransform;
    public SpriteRenderer obstacleSpriteRenderer;
    public Sprite normalObstacleSprite;
    public Sprite upgradedObstacleSprite;

    public GameObject flowersContainer;
    public BossObstacleParts[] flowers;

    private Sprite currentObstacleSprite;

    private bool currentInstanceUpgraded;
    private bool isAttackEnabled;
    private float previousAttackTime;

    private void Update()
    {
        // Fires at most once per second, timed from the last attack or from Show.
        if (this.isAttackEnabled && (previousAttackTime + 1f <= Time.time))
        {
            AttackActiveMonster();
            previousAttackTime = Time.time;
        }
    }

    public void Show(float tweenDuration)
    {
        this.currentInstanceUpgraded = (GlobalStatSystem.Instance.SpikyVines > 0);
        LoadObstacle(this.currentInstanceUpgraded);

        if (this.currentInstanceUpgraded)
        {
            this.isAttackEnabled = true;
            // Resetting the timer delays the first attack by a full second; the upgraded obstacle
            // also uses sorting order 11 instead of 1.
            this.previousAttackTime = Time.time;

            this.obstacleSpriteRenderer.sortingOrder = 11;
        }
        else
        {
            this.isAttackEnabled = false;

            this.obstacleSpriteRenderer.sortingOrder = 1;
        }

        obstacleTransform.DOLocalMoveY(0f, tweenDuration).SetEase(Ease.InOutSine).SetId(obstacleTransform);
    }

    public void Hide()
    {
        if (this.currentInstanceUpgraded)
            this.isAttackEnabled = false;

        // Killing tweens on the transform also stops the endless squash loop started by
        // LoadObstacle.
        obstacleTransform.DOKill();
        obstacleTransform.SetLocalPositionY(800f);
    }

    public void LoadObstacle(bool isUpgraded)
    {
        if (isUpgraded)
        {
            // The sprite is reassigned only when it changes.
            if (currentObstacleSprite != upgradedObstacleSprite)
            {
                currentObstacleSprite = upgradedObstacleSprite;
                obstacleSpriteRenderer.sprite = upgradedObstacleSprite;
            }
        }
        else if (currentObstacleSprite != normalObstacleSprite)
        {
            currentObstacleSprite = normalObstacleSprite;
            obstacleSpriteRenderer.sprite = normalObstacleSprite;
        }

        this.flowersContainer.gameObject.SetActiveWithCheck(isUpgraded);

        if (isUpgraded)
        {
            obstacleTransform.DOComplete();
            // The upgraded obstacle squashes to 0.9 height over 3 seconds and back, forever.
            obstacleTransform.DOScale(new Vector3(1, 0.9f, 1), 3f).SetLoops(-1, LoopType.Yoyo).SetId(obstacleTransform);
        }
        else
        {
            obstacleTransform.DOComplete();
        }
    }
    
    public void AttackActiveMonster()
    {
        var monster = MonsterSystem.Instance.ActiveMonster;
        if (monster == null)
            return;

        if (GameManager.Instance.CurrentGameState == GameManager.GameState.Paused)
            return;

        var sequence = DG.Tweening.DOTween.Sequence();

        // Monster state is checked when the sequence is built. Damage, e.g. average 100 times 3
        // vines = 300, lands 0.2 seconds later, with a hit animation only if the damage received
        // is above zero.
        if (monster.CurrentState == Monster.State.Alive)
        {
            var damage = PlayerCreatureSystem.Instance.AverageDamage * GlobalStatSystem.Instance.SpikyVines;
            sequence.InsertCallback(0.2f, () =>
            {
                if (monster.ReceiveDamage(damage) > BigNumber.ZERO)
                    monster.animationController.PlayRandomHitAnimation();
            });
        }
        
        for (int i = 0; i < flowers.Length; i++)
        {
            var flower = flowers[i];
            sequence.InsertCallback(Random.Range(0f, 0.2f), flower.PlayAttackAnimation);
        }

        sequence.Play();
    }
}
