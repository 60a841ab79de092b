/*
 * Keeps the list of live drops and collects any drops inside a radius around each tap. It pauses
 * and resumes them with the game, removes them all at once on request, and gives each one a
 * randomised explosion force. Drops join and leave the list through AddDrop and RemoveDrop. The
 * input and game event handlers are subscribed in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;

public class DropsManager : MonoSingleton<DropsManager> 
{
	public LayerMask dropsLayerMask;
	public float pickUpRadius;
	public float explosionForce = 1000f;
	public float explosionForceVariance = 200f;
	Collider2D[] dropsCollider = new Collider2D[100];
	List<Drop> allActiveDrops = new List<Drop>();

	void Start()
	{
		InputManager.Instance.OnTap += OnTapHandler;
		GameManager.Instance.OnGamePaused += GameManagerGamePausedHandler;
		GameManager.Instance.OnGameResumed += GameManagerGameResumedHandler;
	}

	void GameManagerGameResumedHandler ()
	{
		// Loops over a copy, so changes to the list made during Resume do not disturb the
		// iteration.
		List<Drop> allDrops = new List<Drop>(allActiveDrops);
		for (int i = 0; i < allDrops.Count; i++) 
		{
			allDrops[i].Resume();
		}
	}

	void GameManagerGamePausedHandler ()
	{
		List<Drop> allDrops = new List<Drop>(allActiveDrops);
		for (int i = 0; i < allDrops.Count; i++) 
		{
			allDrops[i].Pause();
		}
	}

	void OnTapHandler (Vector3 tapPosition)
	{
		Vector2 tapVector2 = new Vector2 (tapPosition.x, tapPosition.y);
		// Reuses a fixed 100-slot buffer, so at most 100 drops are picked up per tap. Only
		// colliders with depth between -1 and 1 on the drops layer are found.
		int count = Physics2D.OverlapCircleNonAlloc (tapVector2, pickUpRadius, dropsCollider, dropsLayerMask.value, -1, 1);
		
		for (int i = 0; i < count && i < dropsCollider.Length; i++) 
		{	
			dropsCollider[i].GetComponent<Drop>().PickUp(tapPosition);
			// The slot is cleared so the buffer holds no stale collider references.
			dropsCollider[i] = null;
		}
	}

	public void AddDrop (Drop drop)
	{
		if (!allActiveDrops.Contains (drop))
			allActiveDrops.Add (drop);
	}

	public void RemoveDrop (Drop drop)
	{
		if (allActiveDrops.Contains (drop))
			allActiveDrops.Remove (drop);
	}

	public void KillAllActive ()
	{
		// Kills drops from a snapshot, then empties the list.
		Drop[] allDrops = allActiveDrops.ToArray ();
		for (int i = 0; i < allDrops.Length; i++) 
		{
			allDrops[i].Kill();
		}
		
		allActiveDrops.Clear ();
	}

	public float GetExplosionForce ()
	{
		// Uniform spread around the base; with the defaults, the result lies between 800 and 1200.
		return explosionForce + UnityEngine.Random.Range (-explosionForceVariance, explosionForceVariance);
	}
}
