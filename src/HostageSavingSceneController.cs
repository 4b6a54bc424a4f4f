/*
 * Sets up and watches a hostage-rescue mission. Start schedules TryToInsertHostageElements, which
 * places a random hostage at a spawn point, surrounds it with up to four takers, adds a control
 * object and debris, and spawns losers at nearby spawn points. Update calls SecondlyUpdate about
 * once a second. SecondlyUpdate calls EndTheScene once, when no listed enemy is alive or when the
 * hostage has moved more than 80 units from its starting point. A static instance is set in Awake
 * and cleared in OnDestroy.
 */
using UnityEngine;

public class HostageSavingSceneController : MonoBehaviour
{
	float nextSecondlyUpdateTime;
	/// <summary>
	/// Makes sure EndTheScene is reached only once; nothing resets this flag.
	/// </summary>
	bool endedTheSceneOnce = false;

	public GameObject[] hostagePrefabs;
	public GameObject[] takerPrefabs;
	public GameObject[] loserPrefabs;

	public GameObject hostageControlObjectPrefab;

	public GameObject hostageDebrisGroupPrefab;

	/// <summary>
	/// TryToInsertHostageElements assigns this; it stays null when no spawn point qualifies, and
	/// that turns off the distance check.
	/// </summary>
	public GameObject hostageOfThisMission = null;
	public Ally allyOfHostage;

	public Vector3 startingPointOfHostage;

	public float losersDistance = 40.0f;
	/// <summary>
	/// This is a float but is compared against an int counter of created losers.
	/// </summary>
	public float maxLoserCount = 7;

	public float minHostageDistanceFromPlayer = 150.0f;

	public static HostageSavingSceneController instance = null;

	void Awake ()
	{
		// No duplicate check: the most recent controller to wake becomes the instance.
		instance = this;		
	}

	void OnDestroy ()
	{
		instance = null;		
	}


	// Use this for initialization
	void Start ()
	{	
		nextSecondlyUpdateTime = Time.time + 1.0f;		
		Invoke ("TryToInsertHostageElements", 0.1f); // after TPSGameController.Start has found the spawn points
	}
	
	// Update is called once per frame
	void Update ()
	{		
		if (nextSecondlyUpdateTime < Time.time) {
			SecondlyUpdate ();		
		}
	}

	void SecondlyUpdate ()
	{
		nextSecondlyUpdateTime = Time.time + 1.0f;	

		if (TPSGameController.instance) {
			bool argosAreAllGone = true;
			// The loop stops at the first enemy still alive. An empty enemy list counts as all
			// gone and ends the scene on the first check.
			for (int i = 0; i < TPSGameController.instance.enemies.Count; i++) {
				Enemy e = TPSGameController.instance.enemies [i];
				if (e.died) {
					continue;		
				}
				argosAreAllGone = false;
				break;
			}
			if (argosAreAllGone) {
				if (!endedTheSceneOnce) {
					endedTheSceneOnce = true;
					EndTheScene ();
				}
			} else {
				if (hostageOfThisMission) {
					// The hostage counts as rescued once it has been led more than 80 units from
					// where it was placed.
					Vector3 distObj = startingPointOfHostage - hostageOfThisMission.transform.position;
					float hostageMovedDistance = distObj.magnitude;
					if (hostageMovedDistance > 80.0f) {
						if (!endedTheSceneOnce) {
							endedTheSceneOnce = true;
							EndTheScene ();
						}
					}
				}
			}
		}
	}
		
	public void EndTheScene ()
	{		
		// When the player is missing or the mission has failed, nothing happens. The caller has
		// already set endedTheSceneOnce, so the call is never retried.
		if (TPSGameController.thePlayer) {	
			if (!TPSGameController.thePlayer.isMissionFailed) {
				TPSGameController.thePlayer.ShowNotification (null, "hostage_rescued");				
				TPSGameController.instance.GetToSlowMoForSomeTime (0.4f, 1.0f);
				TPSGameController.instance.CompleteTheSceneIn (1.6f);
			}
		}

	}

	public void TryToInsertHostageElements ()
	{
		Debug.Log ("TRYING");
		if (hostagePrefabs.Length > 0) {
			int randomHostageInd = UnityEngine.Random.Range (0, hostagePrefabs.Length);
			GameObject hostagePrefab = hostagePrefabs [randomHostageInd];
			if (hostagePrefab && TPSGameController.instance && TPSGameController.instance.pointas.Length > 0) {
				bool isGoodForPre = false;
				EnemySpawnPoint epSP = null;
				Debug.Log ("SPs: " + TPSGameController.instance.pointas.Length);
				// Tries each spawn point once, from a random one on, until one is far enough from the
				// player and has floor beneath; with no such point, or no player, no hostage is placed.
				int firstInd = UnityEngine.Random.Range (0, TPSGameController.instance.pointas.Length);
				for (int tries = 0; !isGoodForPre && tries < TPSGameController.instance.pointas.Length; tries++) {
					EnemySpawnPoint sp = TPSGameController.instance.pointas [(firstInd + tries) % TPSGameController.instance.pointas.Length];
					if (TPSGameController.thePlayer) {
						float playerDist = (TPSGameController.thePlayer.transform.position - sp.transform.position).magnitude;
						Debug.Log ("Dist: " + playerDist);
						if (playerDist > minHostageDistanceFromPlayer) {
							Vector3 rayStart = sp.transform.position + Vector3.up;							
							RaycastHit hitInfo;
							// The ray starts 1 unit above the point and is 1.5 long, so it finds
							// floor only within 0.5 units below the point.
							if (Physics.Raycast (rayStart, Vector3.down, out hitInfo, 1.5f)) {
								if (hitInfo.collider.gameObject.layer == LayerMask.NameToLayer ("FloorLayer")) {									
									Debug.Log ("Hit");
									epSP = sp;
									isGoodForPre = true;
								} else {									
									Debug.Log ("No Hit");
								}
							}
							else {
								
								Debug.Log ("No Hit");
							}
						} else {							
							Debug.Log ("Too Close");
						}	
					}
				}
				if (!epSP) {
					return;
				}
				// The hostage is moved after instantiation; Warp brings its NavMeshAgent to the
				// same position as the transform.
				GameObject hostageGO = GameObject.Instantiate (hostagePrefab);
				hostageGO.transform.position = epSP.transform.position;
				UnityEngine.AI.NavMeshAgent navAgent = hostageGO.GetComponent<UnityEngine.AI.NavMeshAgent> ();
				if (navAgent) {
					navAgent.Warp (hostageGO.transform.position);
				}
				hostageGO.name = "theHostage";
				hostageOfThisMission = hostageGO;
				startingPointOfHostage = hostageGO.transform.position;

				allyOfHostage = hostageGO.GetComponent<Ally>();


				Hittable hstgHtbl = hostageGO.GetComponent<Hittable> ();
				if (hstgHtbl) {
					// There are four candidates, 2 units along each horizontal axis; each may or
					// may not produce a taker.
					TryToPutTakerToPoint (hostageGO.transform.position + Vector3.right * 2.0f, hstgHtbl);
					TryToPutTakerToPoint (hostageGO.transform.position + Vector3.left * 2.0f, hstgHtbl);
					TryToPutTakerToPoint (hostageGO.transform.position + Vector3.forward * 2.0f, hstgHtbl);
					TryToPutTakerToPoint (hostageGO.transform.position + Vector3.back * 2.0f, hstgHtbl);
				}


				if (hostageControlObjectPrefab) {
					GameObject hostageControlObj = GameObject.Instantiate (hostageControlObjectPrefab);
					hostageControlObj.transform.position = hostageGO.transform.position;
					// Parenting keeps the control object on the hostage. thePlayer is non-null
					// here, because a spawn point is chosen only when the player exists.
					hostageControlObj.transform.parent = hostageGO.transform;
					Triggerer trggr = hostageControlObj.GetComponent<Triggerer> ();
					if (trggr) {
						trggr.allyToFollowSomething = hostageGO.GetComponent<Ally> ();
						trggr.thingToBeFollowed = TPSGameController.thePlayer.gameObject;
					}

				}

				if (hostageDebrisGroupPrefab) {
					GameObject debrisGO = GameObject.Instantiate (hostageDebrisGroupPrefab);
					debrisGO.transform.position = hostageGO.transform.position + Vector3.up;
					// The random direction has zero height, so the debris gets only a random
					// horizontal heading.
					debrisGO.transform.rotation = Quaternion.LookRotation (new Vector3 (Random.Range (-1.0f, 1.0f), 0.0f, Random.Range (-1.0f, 1.0f)));

				}

				int loserInd = 0;
				int createdLoserCount = 0;
				// Spawn points are scanned in index order, and each one closer than losersDistance
				// gets a loser, up to maxLoserCount. This includes the hostage's own point, at
				// distance zero. Prefabs are cycled in turn.
				if (loserPrefabs.Length > 0) {
					for (int i = 0; i < TPSGameController.instance.pointas.Length; i++) {
						if (createdLoserCount >= maxLoserCount) {
							break;		
						}

						EnemySpawnPoint theSP = TPSGameController.instance.pointas [i];
						float loserDist = (theSP.transform.position - hostageGO.transform.position).magnitude;
						if (loserDist < losersDistance) {
							GameObject loserPrefab = loserPrefabs [loserInd % loserPrefabs.Length];


							if (loserPrefab) {
								GameObject loserGO = GameObject.Instantiate (loserPrefab);
								loserGO.transform.position = theSP.transform.position;

								UnityEngine.AI.NavMeshAgent navLoser = loserGO.GetComponent<UnityEngine.AI.NavMeshAgent> ();
								if (navLoser) {
									navLoser.Warp (theSP.transform.position);
								}
								createdLoserCount++;
								loserInd++;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Places one random taker on floor near the point, targeting the hostage. The taker's
	/// NavMeshAgent is removed so it stays in place. The taker is then destroyed unless
	/// allyOfHostage exists and DoISeeThatHittable returns true for it.
	/// </summary>
	public void TryToPutTakerToPoint (Vector3 point, Hittable hostage)
	{
		if (takerPrefabs.Length > 0) {
			int randomTakerInd = UnityEngine.Random.Range (0, takerPrefabs.Length);
			GameObject takerPrefab = takerPrefabs [randomTakerInd];
			if (takerPrefab) {
				Vector3 rayStart = point + Vector3.up;							
				RaycastHit hitInfo;
				if (Physics.Raycast (rayStart, Vector3.down, out hitInfo, 1.5f)) {
					if (hitInfo.collider.gameObject.layer == LayerMask.NameToLayer ("FloorLayer")) {									
						Debug.Log ("Hit for taker");

						GameObject takerGO = GameObject.Instantiate (takerPrefab);
						// The taker is placed at the raycast hit, so it stands on the floor
						// surface rather than at the raw point.
						takerGO.transform.position = hitInfo.point;

						UnityEngine.AI.NavMeshAgent navTaker = takerGO.GetComponent<UnityEngine.AI.NavMeshAgent> ();
						if (navTaker) {
							Destroy (navTaker);
						}

						Hittable tkrHtbl = takerGO.GetComponent<Hittable> ();
						if (tkrHtbl) {

							// When the taker is hurt, ReceiveDamage makes it target the hostage
							// through its Enemy or Gunner.
							tkrHtbl.targetsSomeoneWhenDamaged = true;
							tkrHtbl.targetWhenDamaged = hostage;
						}

						if(allyOfHostage && tkrHtbl && allyOfHostage.DoISeeThatHittable(tkrHtbl)){

						}else{
							Debug.Log ("Hostage didnt see taker. Destroy taker");
							Destroy(takerGO);		
						}

					} else {						
						Debug.Log ("No Hit for taker");
					}
				}
				else {
						
					Debug.Log ("No Hit for taker");
				}
					
			}
			else {						
				Debug.Log ("No taeker pref");
				}
		}
	}
}
