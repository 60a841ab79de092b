/*
 * Keeps a creature that flies in from below, settles on the active monster and rides along with
 * it, while its body grows a little on each IncreaseSize call up to a cap. Activate resets and
 * shows it, tweens it to its resting local position, then attaches if the monster is stationary
 * and idle and subscribes to monster events. Deactivate removes those subscriptions and hides it.
 * Attach and Detach kill running tweens, then tween the creature's scale and the shadow between
 * stand and fly poses while switching animations and the wing loop sound. LateUpdate copies the
 * attached transform's per-frame movement onto the creature.
 */
using UnityEngine;
using DG.Tweening;

public class GoldCreature : MonoBehaviour {
	private const string STAND_ANIMATION_NAME = "golden_leech_stand";
	private const string FLY_ANIMATION_NAME = "golden_leech_fly";

	public string standAnimationName = STAND_ANIMATION_NAME;
	public string flyAnimationName = FLY_ANIMATION_NAME;
	public string standBodyAnimationName = string.Empty;
	public string flyBodyAnimationName = string.Empty;

	public tk2dSpriteAnimator mainAnimator;
	public tk2dSpriteAnimator bodyAnimator;

	public Transform shadowTransform;
	public Transform bodyTransform;

	public tk2dBaseSprite bodySprite;

	public Area shootGoldArea;

	[HideInInspector]
	public Transform attachedTransform;

	public float initialSize = 0.2f;
	public float maxSize = 1.0f;
	public float sizeIncreasePerClick = 0.008f;

	/// <summary>
	/// Tracks the body's growth; IncreaseSize and ResetSize change it together with bodyTransform's
	/// x and y scale.
	/// </summary>
	private float currentSize = 0.2f;

	public float shadowStandY = -150.0f;
	public float shadowFlyY = -300.0f;

	public Vector3 shadowStandScale = new Vector3(1.0f, 1.0f, 1.0f);
	public Vector3 shadowFlyScale = new Vector3(0.6f, 0.6f, 1.0f);

	private Transform thisTransform;
	private Vector3 previousAttachedTransformPosition;
	private Vector3 startingLocalPosition;

	private void Awake() {
		thisTransform = transform;

		// Captured before the object is hidden; Activate and Detach both tween back to this
		// resting spot.
		startingLocalPosition = thisTransform.localPosition;

		if (attachedTransform != null) {
			previousAttachedTransformPosition = attachedTransform.position;
		}

		// Stays hidden until Activate is called.
		gameObject.SetActive(false);
	}

	private void LateUpdate() {
		if (attachedTransform != null) {
			// Only the movement since the last frame is added, so the creature keeps its offset
			// from the followed point instead of snapping onto it.
			Vector3 deltaPosition = attachedTransform.position - previousAttachedTransformPosition;

			thisTransform.position += deltaPosition;

			previousAttachedTransformPosition = attachedTransform.position;
		}
	}

	public void Attach(Monster monster) {
		if (DOTween.IsTweening(thisTransform)) {
			DOTween.Kill(thisTransform);
		}

		if (DOTween.IsTweening(shadowTransform)) {
			DOTween.Kill(shadowTransform);
		}

		float changePerSecond = -0.2f;
		float requiredSeconds = 0.5f;
		// Change for a relative scale tween: if thisTransform is not bodyTransform, the target is
		// 0.8. After Activate sets scale 1, this gives -0.2 and a duration of |-0.2 / -0.2| * 0.5
		// = 0.5 s.
		float remainingChange = currentSize - thisTransform.localScale.x;
		if (thisTransform != bodyTransform) {
			remainingChange = 0.8f - thisTransform.localScale.x;
		}
		float changeDuration = Mathf.Abs(remainingChange / changePerSecond) * requiredSeconds;

		thisTransform.DOScale(remainingChange, changeDuration)
			.SetRelative()
			.SetEase(Ease.InOutSine)
			.OnComplete(() =>
			{
				// Following starts only when the shrink ends; the previous position is reset so
				// the first LateUpdate delta is zero rather than the whole distance.
				attachedTransform = monster.animationController.centerVertexController;

				if (attachedTransform != null) {
					previousAttachedTransformPosition = attachedTransform.position;

					mainAnimator.Play(standAnimationName);

					if (bodyAnimator != null) {
						bodyAnimator.Play(standBodyAnimationName);
					}

					// The wing loop stops only if a follow target was found.
					MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0.0f);
				}
			});

		shadowTransform.DOScale(shadowStandScale, changeDuration).SetEase(Ease.InOutSine);
		shadowTransform.DOLocalMoveY(shadowStandY, changeDuration).SetEase(Ease.InOutSine);
	}

	public void Detach() {
		if (DOTween.IsTweening(thisTransform)) {
			DOTween.Kill(thisTransform);
		}

		if (DOTween.IsTweening(shadowTransform)) {
			DOTween.Kill(shadowTransform);
		}

		// Cleared first so LateUpdate stops moving the creature while it flies back.
		attachedTransform = null;

		float duration = 0.2f;
		float requiredSeconds = 0.5f;
		// With scale 0.8 on a non-body transform: 0.8 + 0.2 - 0.8 = 0.2, duration 0.2 / 0.2 * 0.5
		// = 0.5 s, so the scale returns to 1.0, the value Activate sets.
		float remainingChange = currentSize + duration - thisTransform.localScale.x;
		if (thisTransform != bodyTransform) {
			remainingChange = 0.8f + duration - thisTransform.localScale.x;
		}
		float changeDuration = remainingChange / duration * requiredSeconds;

		mainAnimator.Play(flyAnimationName);

		if (bodyAnimator != null) {
			bodyAnimator.Play(flyBodyAnimationName);
		}

		thisTransform.DOScale(remainingChange, changeDuration).SetRelative().SetEase(Ease.InOutSine);
		thisTransform.DOLocalMove(startingLocalPosition, changeDuration).SetEase(Ease.InOutSine);

		shadowTransform.DOScale(shadowFlyScale, changeDuration).SetEase(Ease.InOutSine);
		shadowTransform.DOLocalMoveY(shadowFlyY, changeDuration).SetEase(Ease.InOutSine);

		MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0.0f);
	}

	/// <summary>
	/// Used for both the died and deactivated events, so either sends the creature away.
	/// </summary>
	private void MonsterDiedHandler(Monster monster) {
		Detach();
	}

	private void MonsterSettledHandler(Monster monster) {
		Attach(monster);
	}

	public void IncreaseSize() {
		// A step that would pass maxSize is refused; with the defaults, 0.2 to 1.0 in steps of
		// 0.008 allows roughly 100 steps.
		if (currentSize + sizeIncreasePerClick > maxSize) {
			return;
		}

		Vector3 increaseAmount = new Vector3(sizeIncreasePerClick, sizeIncreasePerClick, 0.0f);
		bodyTransform.localScale += increaseAmount;

		currentSize += sizeIncreasePerClick;
	}

	public void ResetSize() {
		// Body scale returns to initialSize on x and y, with z at 1.
		Vector3 newScale = new Vector3(1.0f * initialSize, 1.0f * initialSize, 1.0f);

		bodyTransform.localScale = newScale;

		currentSize = initialSize;
	}

	public void Activate() {
		if (DOTween.IsTweening(thisTransform)) {
			DOTween.Kill(thisTransform);
		}

		// The body sprite depends on whether the gold enhance skill stat is above zero.
		if (MonoSingleton<GlobalStatSystem>.Instance.SkillGoldEnhance > 0) {
			bodySprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.powerupGoldCreatureBodyEnhanced);
		} else {
			bodySprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.powerupGoldCreatureBodyNormal);
		}

		gameObject.SetActive(true);

		ResetSize();

		thisTransform.localScale = Vector3.one;
		// Starts far below its resting spot, then rises to it over 3 s.
		thisTransform.localPosition = new Vector3(0.0f, -2100.0f, 0.0f);
		shadowTransform.localScale = shadowFlyScale;
		shadowTransform.SetLocalPositionY(shadowFlyY);

		mainAnimator.Play(flyAnimationName);

		if (bodyAnimator != null) {
			bodyAnimator.Play(flyBodyAnimationName);
		}

		thisTransform.DOLocalMove(startingLocalPosition, 3.0f)
			.SetEase(Ease.OutSine)
			.OnComplete(() =>
			{
				// Attaches at once only if the monster has already settled; otherwise
				// OnMonsterSettled does it later. Events raised during the fly-in are not
				// received, since the handlers are added only on arrival.
				if (MonsterSystem.Instance.ActiveMonster.CurrentMovementState == Monster.MovementState.Stationary && MonsterSystem.Instance.ActiveMonster.CurrentState == Monster.State.Idle) {
					Attach(MonsterSystem.Instance.ActiveMonster);
				}

				MonsterSystem.Instance.OnMonsterDied += MonsterDiedHandler;
				MonsterSystem.Instance.OnMonsterSettled += MonsterSettledHandler;
				MonsterSystem.Instance.OnMonsterDeactivated += MonsterDiedHandler;
			});

		MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0.0f);
	}

	public void Deactivate() {
		DOTween.Kill(thisTransform);

		// Removes the same three handlers Activate added.
		MonsterSystem.Instance.OnMonsterDied -= MonsterDiedHandler;
		MonsterSystem.Instance.OnMonsterSettled -= MonsterSettledHandler;
		MonsterSystem.Instance.OnMonsterDeactivated -= MonsterDiedHandler;

		gameObject.SetActive(false);

		MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP, 0.0f);
	}

	public Vector3 GetShootGoldPosition() {
		// A random point inside shootGoldArea.
		return shootGoldArea.GetRandomPosition();
	}
}
