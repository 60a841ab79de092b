/*
 * Moves tweenObject without end along a fixed nine-point Catmull-Rom path in local space, taking
 * 25 seconds per pass and restarting from the first point. The tween's id is this component, so
 * enabling starts it and disabling or destroying kills it.
 */
using DG.Tweening;
using UnityEngine;

public class PathTweenLoop : MonoBehaviour
{
    public GameObject tweenObject;
    public int directionSign = 1;

    private void OnEnable()
    {
        StartTween();
    }

    private void OnDisable()
    {
        if (DOTween.IsTweening(this))
        {
            this.DOKill();
        }
    }

    private void OnDestroy()
    {
        this.DOKill();
    }

    public void StartTween()
    {
        if (DOTween.IsTweening(this))
        {
            this.DOKill();
        }

        Transform tweenTransform = tweenObject.transform;

        // directionSign mirrors the x coordinates, so -1 flips the path horizontally. The path
        // runs from x 450 to x -450 at height 100, so each restart jumps back to the start point.
        Vector3[] path = new Vector3[]
        {
            new Vector3(450f * directionSign, 100f, 60f),
            new Vector3(100f * directionSign, -700f, 60f),
            new Vector3(-300f * directionSign, -900f, 60f),
            new Vector3(-400f * directionSign, -800f, 60f),
            new Vector3(0f * directionSign, -300f, 60f),
            new Vector3(400f * directionSign, -800f, 60f),
            new Vector3(300f * directionSign, -900f, 60f),
            new Vector3(-100f * directionSign, -700f, 60f),
            new Vector3(-450f * directionSign, 100f, 60f)
        };

        tweenTransform.localPosition = path[0];

        tweenTransform.DOLocalPath(path, 25f, PathType.CatmullRom, PathMode.TopDown2D, 10)
            .SetLookAt(0.01f, Vector3.back, Vector3.right)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart)
            .SetRecyclable(true)
            .SetId(this);
    }
}
