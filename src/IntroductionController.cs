/*
 * Plays a scripted intro cutscene as one DOTween sequence on a single timeline. Init resets the
 * camera, monster, caption and creatures to their starting state, which Play's relative moves
 * build on. Play then schedules, at absolute times, the camera move, five localized captions, the
 * creatures leaving, the monster's attack, the burrowing, a prestige effect and the evolved
 * creatures' arrival. When the timeline ends, the caller's callback runs.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class IntroductionController : MonoBehaviour {
	public Transform cameraTransform;
	public Transform monsterTransform;
	public Tongue tongue;
	public Transform[] creatures;
	public Transform[] evolvedCreatures;
	public CinematicText cinematicText;
	public PrestigeEffect prestigeEffect;
	public SpriteRenderer shadow;
	/// <summary>
	/// Alpha that each caption's background fades up to.
	/// </summary>
	public float backgroundAlpha = 0.5f;
	
	void Start() {
	}


	/// <summary>
	/// Monster starts at y 1576, so Play's relative moves of -600 and then +600 bring it back here.
	/// </summary>
	public void Init() {
		monsterTransform.SetPositionY(1576);
		cameraTransform.SetPositionY(-300);
		cinematicText.SetBackgroundAlpha(0f);
		cinematicText.SetTextAlpha(0f);
		
		for (int i = 0; i < creatures.Length; i++) {
			creatures[i].gameObject.SetActive(true);
		}
		
		for (int i = 0; i < evolvedCreatures.Length; i++) {
			evolvedCreatures[i].gameObject.SetActive(false);
		}
	}


	public void Play(System.Action onCompleteCallback) {
		// t is the base time of each block; rt is a random per-creature duration.
		float t = 0f;
		float rt = 0f;
		
		gameObject.SetActive(true);
		shadow.FitToCamera(cameraTransform.GetComponent<Camera>());
		
		// Insert uses absolute times, so blocks below need not be in time order (16 comes before
		// 15, 31 before 30).
		var sequence = DOTween.Sequence();



		//Lower camera

		t = 0f;
		// Each caption follows one pattern: background fades in at t+0.2, text at t+0.5 over 1s,
		// and both fade out at t+5.5 over 1s, ending at t+6.5.
		sequence
			.Insert(t, cameraTransform.DOMoveY(0, 5))
			.InsertCallback(t + 0.2f, () => {
				cinematicText.GetTransform().SetLocalPositionY(700);
				cinematicText.SetBackgroundAlpha(0f);
				cinematicText.SetTextAlpha(0f);
				cinematicText.SetText(Evmevan.Language.Get("tutorial_intro_1", "Tutorial"));
			})
			.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(this.backgroundAlpha, 0.3f))
			.InsertCallback(t + 0.4f, () => { })
			.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1f))
			.Insert(t + 5.5f, cinematicText.GetBackgroundAlphaTween(0f, 1f))
			.Insert(t + 5.5f, cinematicText.GetTextAlphaTween(0f, 1f))
		;

		// Starts just as the first caption finishes fading out (5.5 + 1).
		t = 6.5f;
		sequence
			.InsertCallback(t, () => {
				cinematicText.GetTransform().SetLocalPositionY(-200);
				cinematicText.SetTextAlpha(0f);
				cinematicText.SetText(Evmevan.Language.Get("tutorial_intro_2", "Tutorial"));
			})
			.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(this.backgroundAlpha, 0.3f))
			.InsertCallback(t + 0.4f, () => { })
			.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1f))
			.Insert(t + 5.5f, cinematicText.GetBackgroundAlphaTween(0f, 1f))
			.Insert(t + 5.5f, cinematicText.GetTextAlphaTween(0f, 1f))
		;


		//Enemies
		var shuffledCreatures = creatures.Shuffle();
		
		// First half leaves early, moving 50 units per second along its own up; a tween of 4 moves
		// 200 units in 4s.
		for (int i = 0; i < shuffledCreatures.Length/2; i++) {
			float tween = Random.Range(2f, 6f);
			sequence.Insert(
				Random.Range(0.5f, 6f),
				shuffledCreatures[i].DOMove(shuffledCreatures[i].up*50*tween, tween).SetRelative()
			);
		}
		
		// Second half leaves later; with an odd count this half gets the extra one (7 gives 3 and
		// 4).
		for (int i =  shuffledCreatures.Length/2; i < shuffledCreatures.Length; i++) {
			float tween = Random.Range(3f, 4f);
			sequence.Insert(
				Random.Range(8.5f, 10f),
				shuffledCreatures[i].DOMove(shuffledCreatures[i].up*50*tween, tween).SetRelative()
			);
		}


		//Monster attack
		t = 7.5f;
		// Down 600 at 7.5s, tongue attack at 13.5s, back up 600 at 15s.
		sequence
			.Insert(t, monsterTransform.DOMoveY(-600, 2).SetRelative().SetEase(Ease.OutQuad))
			.InsertCallback(t+6f, () => {
				tongue.StartTongueAttack();
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_ATTACK);
			})
			.Insert(t+7.5f, monsterTransform.DOMoveY(600, 2).SetRelative().SetEase(Ease.OutQuad));


		//Hide creatures
		t = 16;
		// Uses the unshuffled array, so every creature is affected, including those already moved.
		for (int i = 0; i < creatures.Length; i++) {
			
			// Declared inside the loop so each closure captures its own creature.
			Transform currentCreature = creatures[i];
			// Turns the creature's up to point from (0,900,0) toward it, so it then moves away
			// from that point.
			Quaternion rotation = Quaternion.FromToRotation(
				Vector3.up,
				currentCreature.position - new Vector3(0, 900, 0)
			);
			
			rt = Random.Range(1f, 2.9f);
			sequence
				.Insert(t, currentCreature
					.DORotate(rotation.eulerAngles, 0.1f)
				)
				
				.Insert(t + 0.1f, currentCreature
					.DOMove(rotation*(Vector3.up*50*rt), rt)
					.SetRelative()
				)
				
				.InsertCallback(
					t + 0.1f + rt,
					() => {
						// The burrow effect plays only if the creature is still active.
						if (currentCreature.gameObject.activeSelf) {
							MonoSingleton<EffectsManager>.Instance.PlayEffect(
								EffectsManager.Effects.Burrow,
								currentCreature.position + new Vector3(0, -20, 0)
							);
						}
					}
				)
				
				.InsertCallback(
					t + 0.1f + rt + 2.5f,
					() => {
						currentCreature.gameObject.SetActive(false);
					}
				)
			;
		}



		// Third caption starts at 15.1s, while the creatures burrow.
		t = 15f;
		sequence.InsertCallback(t + 0.1f, () => {
				cinematicText.GetTransform().SetLocalPositionY(0);
				cinematicText.SetTextAlpha(0f);
				cinematicText.SetText(Evmevan.Language.Get("tutorial_intro_3", "Tutorial"));
			})
			.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(this.backgroundAlpha, 0.3f))
			.InsertCallback(t + 0.4f, () => { })
			.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1f))
			.Insert(t + 5.5f, cinematicText.GetBackgroundAlphaTween(0f, 1f))
			.Insert(t + 5.5f, cinematicText.GetTextAlphaTween(0f, 1f))
		;
		
		t = 22f;
		sequence.InsertCallback(t, () => {
			prestigeEffect.PlayEffect();
		});
		
		
		t = 23f;
		sequence
			.InsertCallback(t + 0.1f, () => {
				cinematicText.GetTransform().SetLocalPositionY(-200);
				cinematicText.SetTextAlpha(0f);
				cinematicText.SetText(Evmevan.Language.Get("tutorial_intro_4", "Tutorial"));
			})
			.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(this.backgroundAlpha, 0.3f))
			.InsertCallback(t + 0.4f, () => { })
			.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1f))
			.Insert(t + 5.5f, cinematicText.GetBackgroundAlphaTween(0f, 1f))
			.Insert(t + 5.5f, cinematicText.GetTextAlphaTween(0f, 1f))
		;
		
		// Fifth caption stays up longer: it fades out from 37s over 2s.
		t = 31f;
		sequence
			.InsertCallback(t + 0.1f, () => {
				cinematicText.GetTransform().SetLocalPositionY(0);
				cinematicText.SetTextAlpha(0f);
				cinematicText.SetText(Evmevan.Language.Get("tutorial_intro_5", "Tutorial"));
			})
			.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(this.backgroundAlpha, 0.3f))
			.InsertCallback(t + 0.4f, () => { })
			.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1f))
			.Insert(t + 6f, cinematicText.GetBackgroundAlphaTween(0f, 2f))
			.Insert(t + 6f, cinematicText.GetTextAlphaTween(0f, 2f))
		;
		
		//Show evolved creatures
		t = 30f;
		
		// Gives each evolved creature a column from 0 to 2, shuffled in groups of three so each
		// group covers all the columns. With 7 creatures there are CeilToInt(7/3)=3 groups;
		// HasIndex skips the missing slots.
		int[] values = {0, 1, 2};
		int[] orders = new int[evolvedCreatures.Length];
		for(int i = 0; i < Mathf.CeilToInt(orders.Length/3f); i++) {
			values = values.Shuffle();
			for (int j = 0; j < 3; j++) {
				if (orders.HasIndex(i*3+j)) {
					orders[i*3+j] = values[j];
				}
			}
		}
		
		// Shuffled after the columns are set, so which creature gets which column is random.
		evolvedCreatures = evolvedCreatures.Shuffle();
		for (int i = 0; i < evolvedCreatures.Length; i++) {
			Transform currentCreature = evolvedCreatures[i];
			// x is -450 + column*300 + [0,300), spanning -450..450; y is always -750; z gives each
			// creature a distinct depth.
			currentCreature.localPosition = new Vector3(
				-450 + orders[i]*300 + Random.Range(0f, 300f),
				Random.Range(-750f, -750f),
				i*-0.001f
			);
			
			rt = 0f;
			// Appear from 30s, staggered by 0.1s each.
			sequence.InsertCallback(t + rt + i*0.1f, () => {
				currentCreature.gameObject.SetActive(true);
				
				Creature creatureComponent = currentCreature.GetComponent<Creature>();
				MonoSingleton<EffectsManager>.Instance.PlayEffect(
					creatureComponent.spawnEffect,
					currentCreature.position
				);
				creatureComponent.EnableMovement();
			});
		}
		
		// Empty callback stretches the sequence to 43s, so OnComplete fires then.
		sequence.InsertCallback(43, () => {
		});
		
		sequence.OnComplete(() => {
			if (onCompleteCallback != null) {
				onCompleteCallback();
				// Cleared so the callback runs at most once.
				onCompleteCallback = null;
			}
		});
	}
}
