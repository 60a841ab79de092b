/*
 * Splits a gem amount across pooled particles that burst outward from this object's position and
 * fly to the gem icon, adding each particle's share to the displayed gems on arrival. PlayEffect
 * activates the object; OnEnable spawns every particle at once and then deactivates it, so each
 * play needs a fresh activation.
 */
using UnityEngine;

public class ClaimAchievementGemEffect : VisualEffect {
	public Transform gemIcon;
	public int gemAmount;
	public int gemCount;
	public float explosionForce = 1000f;
	public float explosionForceVariance = 200f;
	public float startAngle;
	public float endAngle = 360f;
	
	Transform thisTransform;
	ObjectPool particlePool;
	void Awake() {
		thisTransform = transform;
		particlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GemParticle");
	}
	
	void OnEnable() {		
		DoExplosionEffect();
		
		gameObject.SetActive(false);
	}
	protected virtual void DoExplosionEffect() {
		// Clamping keeps every particle carrying at least one gem.
		if(gemCount > gemAmount) {
			gemCount = gemAmount;
		}
		
		// Example: 10 gems over 3 particles gives 3 each with remainder 1, so the first particle
		// carries 4 and the total stays 10.
		int countPerGemParticle = gemAmount / gemCount;
		int countRemaining = gemAmount % gemCount;
		
		for(int i = 0; i < gemCount; ++i) {
			GameObject obj = particlePool.RequestObject();
			ExplosionParticle particle = obj.GetComponent<ExplosionParticle>();
			GemParticle gemParticle = obj.GetComponent<GemParticle>();
			gemParticle.amount = countPerGemParticle;
			if(i < countRemaining) gemParticle.amount++;			
			
			particle.OnTargetReached += ParticleTargetReached;
			particle.transform.position = thisTransform.position;
			particle.SetTarget(gemIcon);
			
			// The random angle rotates up around the z axis, giving a burst direction in the XY
			// plane.
			Quaternion quaternion = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);
			Vector3 direction = quaternion * (Vector3.up);
			particle.SetExplosion(direction, explosionForce + Random.Range(-explosionForceVariance, explosionForceVariance));
			obj.SetActive(true);
		}
	}
	void ParticleTargetReached (ExplosionParticle particle){
		// Unsubscribing before the particle goes back to its pool stops a later reuse from calling
		// this handler again.
		particle.OnTargetReached -= ParticleTargetReached;
		PlayerSystem.Instance.AddDisplayedGems(
			particle.GetComponent<GemParticle>().amount);
		particle.gameObject.SetActive(false);
	}
		
	public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler){
		base.PlayEffect(onCompleteHandler,onTriggerHandler);
		gameObject.SetActive(true);
	}
}
