/*
 * Tracks a character's hit points and turns damage into either a reversible or a permanent death.
 * ReceiveDamage subtracts damage, refreshes the health bar through HealthUpdated and tints the
 * player's hurt image. When hit points reach zero it calls FakeDie for objects carrying a
 * MultiplayerCharacter, or Die otherwise. FakeDie switches the body to ragdoll physics but keeps
 * its components, so ReviveFromFakeDeath can undo it. Die destroys movement and physics components
 * and, for an Enemy, drops boxes, pays rewards and raises the score. Start must run before any
 * damage arrives, because it caches startingHitPoints and the role components.
 */
using UnityEngine;

public class Hittable : MonoBehaviour
{

	/// <summary>
	/// Only when this flag is set and targetWhenDamaged is assigned does a non-fatal hit redirect
	/// the Enemy's or Gunner's target.
	/// </summary>
	public bool targetsSomeoneWhenDamaged;
	public Hittable targetWhenDamaged;

	public GameObject hitCenter;
	public GameObject upperVisiblePoint;

	/// <summary>
	/// FakeDie and Die set this and ReviveFromFakeDeath clears it; while it is true, ReceiveDamage
	/// ignores damage and returns true.
	/// </summary>
	public bool isDead = false;
	Animator anim;

	/// <summary>
	/// Counts knives that have struck this object; Die copies it into the dropped box's knifeCount.
	/// </summary>
	public int stabbedKnives = 0;

	public GameObject healthBarImage;

	public float dodgeMultiplier = 1.0f;

	public float hitPoints = 10.0f;
	/// <summary>
	/// Copied from hitPoints in Start; it is the full-health reference for health ratios, the
	/// hurt-image alpha and revival.
	/// </summary>
	public float startingHitPoints;

	MultiplayerCharacter meMPC;

	public bool isAlly = false;
	public bool isEnemy = false;
	public bool isPlayer = false;
	public Enemy meEnemy;
	public Ally meAlly;
	public ThirPersonCharacter mePlayer;

	// Use this for initialization
	void Start ()
	{
		anim = GetComponent<Animator> ();
		startingHitPoints = hitPoints;

		if (!anim) {
			anim = GetComponentInChildren<Animator> ();
		}

		meMPC = GetComponent<MultiplayerCharacter> ();
		meEnemy = GetComponent<Enemy>();
		meAlly = GetComponent<Ally>();
		mePlayer = GetComponent<ThirPersonCharacter>();

		// These flags are only ever switched on here, so a flag ticked in the Inspector stays set
		// even when its component is missing.
		if (meEnemy) {
			isEnemy = true;
		}
		if (meAlly) {
			isAlly = true;
		}
		if (mePlayer) {
			isPlayer = true;
		}

	}
	
	/// <summary>
	/// Returns true when the object is already dead or dies from this hit, and false when it
	/// survives.
	/// </summary>
	public bool ReceiveDamage (float damage)
	{
		if (isDead)
		{
			return true;
		}

		// Nothing clamps this value, so hitPoints can go below zero; HealthUpdated clamps only the
		// bar's scale.
		hitPoints -= damage;

		HealthUpdated();

		if (isPlayer && mePlayer) {
			mePlayer.hurtImage.enabled = true;
			Color c = mePlayer.hurtImage.color;
			// Each hit adds damage over a tenth of startingHitPoints to the alpha. With 100
			// starting points, a 5-damage hit adds 0.5, and the result is capped at 1.
			c.a += damage / (startingHitPoints * 0.1f);
			if (c.a > 1.0f) {
				c.a = 1.0f;
			}
			mePlayer.hurtImage.color = c;
		}
		
		// An object with a MultiplayerCharacter gets the reversible FakeDie; every other object
		// gets the permanent Die.
		if (hitPoints <= 0) {
			if (meMPC) {
				FakeDie();
			}else{
				Die ();
			}
			return true;
		}

		// Slow motion applies only to objects on PlayerLayer below 20% health, for example 1.5 of
		// 10 points. It is skipped while Time.timeScale is 0.01 or lower.
		if (gameObject.layer == LayerMask.NameToLayer ("PlayerLayer")) {

			float hitPointRate = hitPoints / startingHitPoints;
			if (hitPointRate < 0.2f) {
				if (Time.timeScale > 0.01f) {
					if (TPSGameController.instance) {
						TPSGameController.instance.GetToSlowMoForSomeTime (0.3f, 2.0f);
					}
				}
			}
		}
		
		if (targetsSomeoneWhenDamaged && targetWhenDamaged) {
			// An Enemy takes the new target as targetInMind; otherwise a Gunner on the same object
			// takes it as targetHittable.
			if (isEnemy && meEnemy)
			{
				meEnemy.targetInMind = targetWhenDamaged;
			}else{
				Gunner gun = GetComponent<Gunner>();
				if(gun){
					gun.targetHittable = targetWhenDamaged;
				}
			}


		}
		
		return false;
	}
	
	/// <summary>
	/// Reverses FakeDie by restoring full hit points and switching the animator, Mover, Gunner,
	/// root collider and root rigidbody back on. It also reactivates the ChildDestroyedOnDeath
	/// children.
	/// </summary>
	public void ReviveFromFakeDeath ()
	{
		isDead = false;
		
		bool forTPC = false;
		bool forMultiplayer = false;
		
		hitPoints = startingHitPoints;
		HealthUpdated ();
		
		if (anim) {
			anim.enabled = true;
		}
		
		ThirPersonCharacter tpc = GetComponent<ThirPersonCharacter> ();
		if (tpc) {
			forTPC = true;
		} else {
			MultiplayerCharacter mpc = GetComponent<MultiplayerCharacter> ();
			if (mpc) {
				forMultiplayer = true;
			}
		}
		
		
		// GetComponentsInChildren includes the root itself, so the root's collider and rigidbody
		// are switched off here too. They are switched back on further down, and that order must
		// be kept. Colliders on PlayerLayer stay enabled.
		Collider[] cols = GetComponentsInChildren<Collider>(true);
		foreach (Collider col in cols) {
			if (col.gameObject.layer == LayerMask.NameToLayer ("PlayerLayer")) {
				continue;
			}
			col.enabled = false;
		}
		Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>(true);
		foreach (Rigidbody b in bodies) {
			b.isKinematic = true;
			b.useGravity = false;		
		}
		
		Mover mv = GetComponent<Mover> ();
		if (mv) {
			mv.enabled = true;
		}
		
		Rigidbody myBody = GetComponent<Rigidbody> ();
		if (myBody) {
			myBody.isKinematic = false;
			myBody.useGravity = true;
			myBody.detectCollisions = true;
		}
		
		Collider myCol = GetComponent<Collider> ();
		if (myCol) {
			myCol.enabled = true;
		}
		
		Gunner gnr = GetComponent<Gunner> ();
		if (gnr) {
			gnr.enabled = true;
		}
		
		ChildDestroyedOnDeath[] cdods = GetComponentsInChildren<ChildDestroyedOnDeath>(true);
		foreach (ChildDestroyedOnDeath cdod in cdods) {
			cdod.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Ragdolls the body without destroying anything. It calls PlayerDied on the
	/// MultiplayerCharacter only when there is no ThirPersonCharacter.
	/// </summary>
	public void FakeDie ()
	{
		isDead = true;
		
		bool forTPC = false;
		bool forMultiplayer = false;
		
		if (anim) {
			anim.enabled = false;
		}
		
		ThirPersonCharacter tpc = GetComponent<ThirPersonCharacter> ();
		if (tpc) {
			forTPC = true;
		} else {
			MultiplayerCharacter mpc = GetComponent<MultiplayerCharacter> ();
			if (mpc) {
				forMultiplayer = true;
				mpc.PlayerDied ();
			}
		}
		
		
		// These loops also reach the root's own components; the root Rigidbody and Collider are
		// switched off afterwards, so only the child bodies simulate.
		Collider[] cols = GetComponentsInChildren<Collider>(true);
		foreach (Collider col in cols) {
			col.enabled = true;
		}
		Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>(true);
		foreach (Rigidbody b in bodies) {
			b.isKinematic = false;
			b.useGravity = true;		
		}
		
		Mover mv = GetComponent<Mover> ();
		if (mv) {
			mv.enabled = false;
		}
		
		Rigidbody myBody = GetComponent<Rigidbody> ();
		if (myBody) {
			myBody.isKinematic = true;
			myBody.useGravity = false;
			myBody.detectCollisions = false;
		}
		
		Collider myCol = GetComponent<Collider> ();
		if (myCol) {
			myCol.enabled = false;
		}
		
		Gunner gnr = GetComponent<Gunner> ();
		if (gnr) {
			gnr.enabled = false;
		}
		
		
		// These children are deactivated rather than destroyed, so ReviveFromFakeDeath can bring
		// them back.
		ChildDestroyedOnDeath[] cdods = GetComponentsInChildren<ChildDestroyedOnDeath>(true);
		foreach (ChildDestroyedOnDeath cdod in cdods) {
			cdod.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A permanent death: components are destroyed rather than disabled, so nothing here can be
	/// revived.
	/// </summary>
	public void Die ()
	{
		isDead = true;
		
		bool forTPC = false;
		if (anim) {
			Destroy (anim);
		}
		
		ThirPersonCharacter tpc = GetComponent<ThirPersonCharacter> ();
		if (tpc) {
			forTPC = true;
			tpc.PlayerDied ();
		}

		// The child bodies become a falling ragdoll, while the root's own Rigidbody and Collider
		// are destroyed below.
		Collider[] cols = GetComponentsInChildren<Collider>(true);
		foreach (Collider col in cols) {
			col.enabled = true;
		}
		Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>(true);
		foreach (Rigidbody b in bodies) {
			b.isKinematic = false;
			b.useGravity = true;		
		}

		UnityEngine.AI.NavMeshAgent nma = GetComponent<UnityEngine.AI.NavMeshAgent>();
		if(nma){
			Destroy(nma);
		}

		Mover mv = GetComponent<Mover> ();
		if (mv) {
			Destroy(mv);
		}
		
		Rigidbody myBody = GetComponent<Rigidbody> ();
		if (myBody) {
			Destroy(myBody);
		}
		
		Collider myCol = GetComponent<Collider> ();
		if (myCol) {
			Destroy(myCol);
		}
		
		Gunner gnr = GetComponent<Gunner> ();
		if (gnr) {
			Destroy(gnr);
		}
		
		// Loot, rewards, score and disposal happen only for objects with an Enemy component.
		Enemy en = GetComponent<Enemy > ();
		if (en) {
			en.died = true;
			en.SeeMyDeadBody();
			if (TPSGameController.instance) {
				// int Random.Range excludes its upper bound, hence the +1. With min 0 and max 2
				// the bullet count is 0, 1 or 2. A box spawns when bullets or stabbed knives are
				// positive.
				if(TPSGameController.instance.enemiesDropBulletsMax > 0 || stabbedKnives > 0){
					int dropBulletCount = Random.Range(TPSGameController.instance.enemiesDropBulletsMin, TPSGameController.instance.enemiesDropBulletsMax + 1);
					if(dropBulletCount > 0 || stabbedKnives > 0){
						Vector3 dropPoint = transform.position;
						if(hitCenter){
							dropPoint = hitCenter.transform.position;
						}
						if(TPSGameController.instance.enemyDeathDropBox){
							GameObject boxGO = GameObject.Instantiate(TPSGameController.instance.enemyDeathDropBox, dropPoint, new Quaternion());
							Collectable col = boxGO.GetComponent<Collectable>();
							if(col){
								col.bulletCount = dropBulletCount;
								col.knifeCount = stabbedKnives;
							}
						}
					}
				}
				// A health box is rolled with probability enemyHealthBoxDropProb and placed 1.8
				// units above the body; probabilities of 0.001 or less skip the roll entirely.
				if(TPSGameController.instance.enemyHealthBoxDropProb > 0.001f){
					float dice = Random.Range(0.0f, 1.0f);
					if(dice < TPSGameController.instance.enemyHealthBoxDropProb){
						Vector3 healthDropPoint = transform.position + new Vector3(0, 1.8f, 0);
						if(TPSGameController.instance.enemyDropHealthBoxPrefab){
							GameObject boxGO = GameObject.Instantiate(TPSGameController.instance.enemyDropHealthBoxPrefab, healthDropPoint, new Quaternion());
							Collectable col = boxGO.GetComponent<Collectable>();
							if(col){
								col.bulletCount = 0;
								col.knifeCount = 0;
								col.healRate = TPSGameController.instance.enemyHealthBoxHealings;
							}
						}
					}
				}

				if(TPSGameController.instance.akcePerKilledEnemy > 0 || TPSGameController.instance.experPerKilledEnemy > 0){
					// On the main map, rewards go straight into TheGame and are saved. Elsewhere
					// only akce accumulates in akceToEarnOnCompletion, and no experience is added.
					if(SceneLoader.instance && SceneLoader.instance.isOnMainMap){
						if(TheGame.instance != null){
							int earnedAkce = TPSGameController.instance.akcePerKilledEnemy;
							int earnedExper = TPSGameController.instance.experPerKilledEnemy;
							
							if(GPGController.instance && GPGController.instance.isThereAnAdFailure){
								
								// The same rate reduces both rewards, and the int cast truncates:
								// with a rate of 0.25, 10 akce becomes 7.
								earnedAkce = (int)(earnedAkce * (1.0f - TPSGameController.instance.adFailureAkceReductionRate));
								earnedExper = (int)(earnedExper * (1.0f - TPSGameController.instance.adFailureAkceReductionRate));
							}
							
							if(earnedAkce > 0){
								TPSGameController.instance.PlayAkceEarnSound();
							}
							TheGame.instance.akce += earnedAkce;
							TheGame.instance.experience += earnedExper;
							TheGame.instance.SaveTheGame(false);
							
							if(TPSGameController.thePlayer){
								
								TPSGameController.thePlayer.UpdateAkceText();
								TPSGameController.thePlayer.UpdateExperText();
							
								if(LocalizationManager.instance && LocalizationManager.instance.GetIsReady()){
									string notStr = LocalizationManager.instance.GetLocalizedValue("assassin_killed") + "\n";
									if(earnedAkce > 0){
										notStr = notStr + "\n" + "+" + earnedAkce + " " + LocalizationManager.instance.GetLocalizedValue("akce_plural");
									}
									if(earnedExper > 0){
										notStr = notStr + "\n" + "+" + earnedExper + " " + LocalizationManager.instance.GetLocalizedValue("exper_plural");
									}
									
									TPSGameController.thePlayer.ShowNotification(null, notStr);
								}
							}
						}
					}else{
						TPSGameController.instance.akceToEarnOnCompletion += TPSGameController.instance.akcePerKilledEnemy;
						if(TPSGameController.thePlayer){
							TPSGameController.thePlayer.UpdateAkceText();
						}
					}
				}
			}
			// Score counts killed Enemy objects only; other deaths never reach this branch.
			if (TPSGameController.thePlayer) {
				TPSGameController.thePlayer.score += 1;
				TPSGameController.thePlayer.ScoreUpdated ();
			}
			
			Disposable dspbl = GetComponent<Disposable>();
			if(dspbl)
			{
				dspbl.isReadyToDispose = true;
				// disposeAfterTimeSec is an absolute time, 10 seconds from now, not a duration.
				dspbl.disposeAfterTimeSec = Time.time + 10.0f;
				if(TPSGameController.instance){
					TPSGameController.instance.disposables.Add(dspbl);	
				}
			}
			
			// The Enemy component is removed after 5 seconds, at the same time as this Hittable
			// below.
			Destroy (en, 5.0f);
		}else{
			// An Ally keeps its body, loses the Ally component after 5 seconds and loses its
			// Billboard children at once. An object with no Enemy, Ally or ThirPersonCharacter is
			// destroyed whole.
			Ally ally = GetComponent<Ally>();
			if(ally){
				Destroy(ally, 5.0f);
				
				Billboard[] bbs = GetComponentsInChildren<Billboard>();
				for(int i = 0; i < bbs.Length; i++){
					Destroy(bbs[i].gameObject);
				}

			}else if (!forTPC) {
				Destroy (gameObject);
			}
		}

		// This runs on every path, so a dead object keeps its Hittable for 5 more seconds; the
		// isDead check keeps later hits from repeating Die.
		Destroy (this, 5.0f);

		ChildDestroyedOnDeath[] cdods = GetComponentsInChildren<ChildDestroyedOnDeath>(true);
		foreach (ChildDestroyedOnDeath cdod in cdods) {
			Destroy(cdod.gameObject);
		}

		ChildEnabledOnDeath[] cedods = GetComponentsInChildren<ChildEnabledOnDeath>(true);
		foreach (ChildEnabledOnDeath cedod in cedods) {
			cedod.gameObject.SetActive(true);
		}

		// Every Triggerer on this object runs its Perform on death.
		Triggerer[] trggrs = GetComponents<Triggerer>();
		foreach (Triggerer trggr in trggrs) {
			trggr.Perform();
		}
	}
	
	/// <summary>
	/// Scales the bar's x to the health ratio and blends its colour from green to red. At 30%
	/// health, scale x is 0.3 and the colour is (0.7, 0.3, 0). The scale is clamped only at zero.
	/// </summary>
	public void HealthUpdated ()
	{	
		
		float healthRate = hitPoints / startingHitPoints;
		
		if (healthBarImage) {
			RectTransform rt = healthBarImage.GetComponent<RectTransform> ();
			if (rt) {
				Vector3 newHBPos = rt.localScale;
				newHBPos.x = healthRate;
				if (newHBPos.x < 0.0f) {
					newHBPos.x = 0.0f;
				}
				rt.localScale = newHBPos;
			} else {
				Vector3 newHBPos = healthBarImage.transform.localScale;
				newHBPos.x = healthRate;
				if (newHBPos.x < 0.0f) {
					newHBPos.x = 0.0f;
				}
				healthBarImage.transform.localScale = newHBPos;
			}
			
			UnityEngine.UI.Image img = healthBarImage.GetComponent<UnityEngine.UI.Image> ();
			if (img) {
				img.color = new Color (1.0f - healthRate, healthRate, 0);
			} else {
				SpriteRenderer spri = healthBarImage.GetComponent<SpriteRenderer> ();
				if (spri) {
					spri.color = new Color (1.0f - healthRate, healthRate, 0);
				}
			}

		}
	}
}
