/*
 * Places an attack at a launch point and plays a DOTween sequence toward a target, with the
 * movement supplied by subclasses overriding DoBehaviourTween; the base version returns an empty
 * sequence. While the sequence runs, the renderer moves to the "Effects" sorting layer once the
 * object drops below a y threshold, and on completion it returns to "MonsterTongue". hasLaunched
 * allows one launch per enable, and OnEnable calls Reset to clear it.
 */
using UnityEngine;
using DG.Tweening;

public class LaunchAttack : MonoBehaviour {
	[Header("Launch")]
	public float speed = 1000.0f;

	[Header("Collision")]
	[Space(5.0f)]
	public string layerMask = "Creature";

	[Header("VisualEffect")]
	[Space(5.0f)]
	public Renderer imageRenderer;

	protected const string monsterTongueLayer = "MonsterTongue";
	protected const string effectLayer = "Effects";
	protected const string creatureLayer = "Creatures";

	protected Transform myTransform;

	bool hasLaunched = false;

	/// <summary>
	/// Calls after the first are ignored until Reset clears hasLaunched.
	/// </summary>
	public void Launch(Vector3 launchPos, Vector3 targetPos, float thresholdY) {
		if (!hasLaunched) {
			hasLaunched = true;

			transform.position = launchPos;
			LaunchBehaviorCurve(targetPos, thresholdY);
		}
	}
	public void Launch(Vector3 launchPos, Vector3 targetPos) {
		if (!hasLaunched) {
			hasLaunched = true;

			transform.position = launchPos;
			LaunchBehaviorCurve(targetPos);
		}
	}

	protected virtual void LaunchBehaviorCurve(Vector3 targetPos, float thresholdY = 976.0f) {
		Sequence launchSequence = DOTween.Sequence();
		// Checked every update: with the default threshold 976, an object at y 1000 keeps its
		// layer, and at y 970 it switches to Effects.
		launchSequence.OnUpdate(() => OnAfterMouth(thresholdY));

		launchSequence.Append(DoBehaviourTween(targetPos));

		launchSequence.OnComplete(() => SwitchLayer(monsterTongueLayer));
	}

	protected virtual Sequence DoBehaviourTween(Vector3 targetPos) {
		return DOTween.Sequence();
	}

	protected virtual void OnAfterMouth(float y) {
		if (imageRenderer.sortingLayerName != effectLayer) {
			if (transform.position.y < y) {
				SwitchLayer(effectLayer);
			}
		}
	}

	protected virtual void Reset() {
		if (imageRenderer.sortingLayerName != monsterTongueLayer) {
			SwitchLayer(monsterTongueLayer);
		}
		hasLaunched = false;
	}

	protected void SwitchLayer(string layer) {
		imageRenderer.sortingLayerName = layer;
	}

	protected void ChangeOrderNo(int orderNo) {
		imageRenderer.sortingOrder = orderNo;
	}

	/// <summary>
	/// Reset runs before deactivation, so the object is back on MonsterTongue and ready to launch
	/// again when re-enabled.
	/// </summary>
	protected virtual void Die() {
		Reset();
		this.gameObject.SetActive(false);
	}

	private void OnEnable() {
		Reset();
	}

	private void OnDisable() {

	}
}
