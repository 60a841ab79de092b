/*
 * Draws a laser as a mesh stretched along its local Y axis toward a target, scrolling its texture
 * while shown and keeping glow and explosion particles at its two ends. Awake measures a reference
 * distance that turns target distances into Y scales. StartLaser fades in and starts scrolling,
 * SetTarget resizes the laser, and EndLaser stops the particles and fades out, after which its
 * tweens are killed.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LaserWithMesh : MonoBehaviour, ILaser
{
    // Variables
    [Header("Properties")]
    public Transform laserParent;
    public Transform target;
    public Transform point;
    public MeshRenderer laserMesh;
    [Space(1)]
    public ParticleSystem explosionSystem;
    public ParticleSystem glowSystem;

    public ParticleSystem[] clearPS;

    public string textNameInMat = "_MainTex";

    // Privates
    private const string effectLayer = "Effects";
    private float yScaleFactor = 1;
    private float newYScale;
    private Material laserMat;
    private float randomSpeed;
    private bool isAnimating;

    /// <summary>
    /// Hides Component.transform, so code in this class and callers using this type get
    /// laserParent, not this object's own transform.
    /// </summary>
    public Transform transform { get { return laserParent; } }

    public void StartLaser()
    {
        // Kills the scroll and fade tweens from a previous start so that the new loop does not
        // stack on the old one.
        if (isAnimating) StopAnimate();

        SetLaserScaleY(2000);
        glowSystem.Play(true);
        InternalAnimate(true);
    }

    public void EndLaser()
    {
        glowSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        explosionSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        if (clearPS != null)
        {
            for (int i = 0; i < clearPS.Length; i++)
            {
                clearPS[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
        InternalAnimate(false);
    }
    
	public void Update()
	{
	}
	
    public void SetTarget(Vector3 targetPos)
    {
		Transform temp_transform = transform;

        float distance = targetPos.CalculateXYDistance(temp_transform.position);
        // Example: a factor of 0.005 and a target 400 units away give a Y scale of 2.
        newYScale = distance * yScaleFactor;
        SetLaserScaleY(newYScale);
    }

    public void ResetLasers()
    {
        explosionSystem.Stop(true);
        glowSystem.Stop(true);
    }

    public void PlayHitEffects()
    {
        explosionSystem.Play(true);
    }

    public void StopHitEffects()
    {
        // The first call clears the root system's live particles; the second stops emission on the
        // root and its children.
        explosionSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
        explosionSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    #region Animation

    private void InternalAnimate(bool isActive)
    {
        if (isActive)
        {
            FadeIn(newYScale, 0.1f);
            Animate();
        }
        else
        {
            FadeOut(0, 0.2f);
        }
    }

    private void FadeIn(float yScale, float duration)
    {
        SetAlpha(0);
        laserMat.DOFade(1, duration);
    }

    private void FadeOut(float yScale, float duration)
    {
        SetAlpha(1);
        laserMat.DOFade(0, duration).OnComplete(()=> {
            StopAnimate();
        });
    }

    private void SetAlpha(float a)
    {
        laserMat.DOFade(a, 0);
    }

    private void Animate()
    {
        float val = UnityEngine.Random.Range(-100f, 0f);
        SetMatOffsetY(val);
        // Starts from a random offset between -100 and 0, then loops forever, shifting the offset
        // by -randomSpeed every 0.1 seconds; incremental relative loops keep adding instead of
        // restarting.
        laserMat.DOOffset(new Vector2(0f, val - 0.1f), 0.1f).OnComplete(()=> {
            laserMat.DOOffset(new Vector2(0f, -randomSpeed), 0.1f).SetLoops(-1, LoopType.Incremental).SetRelative();
        });
        isAnimating = true;
    }

    private void StopAnimate()
    {
        // Kills every tween on the material and on laserParent, including the endless scroll loop,
        // then resets the Y offset.
        laserMat.DOKill();
        laserParent.DOKill();
        SetMatOffsetY(0f);
        isAnimating = false;
    }
    
    #endregion

    private void Init()
    {
        // Reading Renderer.material gives this renderer its own material instance, so fades and
        // offsets don't affect other renderers that share the material.
        laserMat = laserMesh.material;
        randomSpeed = UnityEngine.Random.Range(0.2f, 0.25f);
        
		Transform temp_transform = transform;
        float minDistance = target.position.CalculateXYDistance(point.position);
		float fixedYScale = temp_transform.localScale.y;
        // Scale per unit of distance: if laserParent's Y scale is 1 while target and point are 200
        // apart, the factor is 0.005.
        yScaleFactor = (fixedYScale / minDistance);
        SetLaserScaleY(2000f);
        SetAlpha(0f);
    }

    private void SetMatOffsetY(float y)
    {
        laserMat.SetTextureOffset(textNameInMat, new Vector2(laserMat.GetTextureOffset(textNameInMat).x, y));
    }
    
	private void SetLaserScaleY(float y)
	{
        laserParent.localScale = new Vector3(laserParent.localScale.x, y, laserParent.localScale.z);
        UpdateParticlePos();
	}

    private void UpdateParticlePos()
    {
        Vector3 targetPos = target.position;
		explosionSystem.transform.position = new Vector3(targetPos.x, targetPos.y, explosionSystem.transform.position.z);

        Vector3 pointPos = point.position;
        glowSystem.transform.position = new Vector3(pointPos.x, pointPos.y, glowSystem.transform.position.z);
    }

    private void InitSortingLayer()
    {
        laserMesh.sortingLayerName = effectLayer;
    }

    void Awake()
    {
        Init();
    }
}
