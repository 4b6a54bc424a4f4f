/*
 * Moves a character each physics step. While it rides a horse, it pins the body to the horse's
 * rider point and steers and throttles the horse toward destinationPoint. Otherwise it ramps
 * motionSpeed toward a speed picked from movemode, crouch and Animator flags, moves the Rigidbody
 * forward, leans it into turns and turns it to face targets. Ground rays, fall tracking, climbing
 * and jumping share the fields isOnGround, isJumping, isInClimbingState, lastMotion and
 * lastLookRotation, and they drive Animator parameters. Start must run before FixedUpdate or the
 * public footstep and jump methods, because it caches the sibling components those paths read.
 */
using UnityEngine;

public class Mover : MonoBehaviour {

	
	/// <summary>
	/// Compared against the static MOVEMODE values below. NONE makes FixedUpdate target zero speed
	/// and stops steering toward the destination. WALK picks walkSpeed unless runOnly is set and
	/// running is not disabled.
	/// </summary>
	public int movemode = MOVEMODE_NONE;
	public static int MOVEMODE_NONE = 0;
	public static int MOVEMODE_RUN  = 1;
	public static int MOVEMODE_WALK = 2;
	
	/// <summary>
	/// Set by JumpButtonClicked when the horse is too fast or the rider is climbing. FixedUpdate
	/// then stops turning the horse and calls ExitHorse once currentSpeed drops below 5.
	/// </summary>
	public bool willExitHorse;
	public bool walkOnly;
	public bool runOnly;
	public float speed = 5.0f;
	public float climbUpSpeed = 1.0f;
	public float climbForwardSpeed = 1.0f;
	private float closeEnoughDistance = 0.1f;
	
	/// <summary>
	/// When turning to a target, these rotate the facing vector by 90 degrees so the character's
	/// side, not its front, points at the target.
	/// </summary>
	public bool enemyToTheLeft;
	public bool enemyToTheRight;
	public float runningSoundRange = 15;
	
	public bool isOnGround = true;
	
	
	public GameObject climbPoint;
	public bool isInClimbingState;
	/// <summary>
	/// When a climb starts in mid-air, TryClimbing places the body this far below the ledge's hit
	/// point.
	/// </summary>
	private float holdBelowClimbPoint = 1.5f;
	
	private float tiltAmountDegree = 10.0f;
	private float tiltDegreeAcceleration = 35.0f;
	private float acceleration = 30.0f;
	/// <summary>
	/// A Jump trigger set by JumpButtonClicked is reset in FixedUpdate if the Animator has not
	/// consumed it within this many seconds.
	/// </summary>
	private float jumpTriggerRememberTime = 0.45f;
	
	/// <summary>
	/// Only the centre ray in IsOnGround updates this. It chooses between the floor footstep clip
	/// sets and the single footStepClip.
	/// </summary>
	public int lastSteppedLayer;
	
	/// <summary>
	/// Multiplies the chosen speed while shooting, reloading or drawing a weapon, e.g. speed 5
	/// becomes 3.5.
	/// </summary>
	private float speedRateWhenFiring = .7f;
	
	
	public bool willTurnToTargetHittable;
	

	
	private Animator anim;
	private Rigidbody myBody;
	public Vector3 destinationPoint;
	
	private Hittable meHittable;
	private MultiGunner meMultiGunner;
	private Gunner meGunner;
	private ThirPersonCharacter meTPS;
	private MultiplayerCharacter meMPC;
	
	public AudioClip footStepClip;
	
	public AudioClip[] runFootStepClips;
	public AudioClip[] walkFootStepClips;
	
	/// <summary>
	/// Eased toward targetedTiltDegree by updateTiltToTargetedTiltDegree and written as the body's
	/// z (roll) angle.
	/// </summary>
	private float actualtTiltDegree = 0;
	public float targetedTiltDegree = 0;
	
	/// <summary>
	/// Changed by at most acceleration per second toward targetedMotionSpeed, so starts and stops
	/// are gradual.
	/// </summary>
	public float motionSpeed = 0;
	public float targetedMotionSpeed = 0;
	
	
	public float walkSpeed = 2.2f;
	public float sneakSpeed = 1.8f;
	
	private float lastJumpTriggerTime = 0;
	public bool isJumping = false;
	
	
	/// <summary>
	/// Vertical velocity from the previous physics step. A sudden rise of more than 5 against it is
	/// reported as a landing impact.
	/// </summary>
	private float oldYVelocity = 0;
	
	/// <summary>
	/// The time at which a jump's upward velocity reaches zero, computed in JumpWithHeight. After
	/// it, isJumping is cleared.
	/// </summary>
	private float jumpFalseTime = 0;
	private bool isFalling = false;
	/// <summary>
	/// Horizontal displacement per second that FixedUpdate applies with MovePosition. It keeps
	/// momentum through the air.
	/// </summary>
	public Vector3 lastMotion;
	private Quaternion lastLookRotation;
	/// <summary>
	/// Starts at -1000, so the first landing measures a negative distance and never counts as a
	/// hard fall.
	/// </summary>
	public float lastFallStartY = -1000;
	/// <summary>
	/// Set after a landing from more than 4.5 units. It blocks facing, leaning, forward movement
	/// and jumping until climbing, mounting a horse or ClimbEnded clears it.
	/// </summary>
	public bool isCrippled = false;
	
	

	// Use this for initialization
	void Start () {
		
		// Starts the destination at the current position, so no movement is wanted until something
		// sets it.
		destinationPoint = transform.position;
		anim = GetComponent<Animator>();
		myBody = GetComponent<Rigidbody>();
		meHittable = GetComponent<Hittable>();
		meMultiGunner = GetComponent<MultiGunner>();
		meGunner = GetComponent<Gunner>();
		meTPS = GetComponent<ThirPersonCharacter>();
		meMPC = GetComponent<MultiplayerCharacter>();
		// Falls back to an Animator on a child object when the root has none.
		if(!anim) anim = GetComponentInChildren<Animator>();
		lastMotion = new Vector3();
		lastLookRotation = Quaternion.Euler(new Vector3());
		lastSteppedLayer = LayerMask.NameToLayer("FloorLayer");

	}
	
	public void SetLastLookRotation(Quaternion rot)
	{
		lastLookRotation = rot;
	}
	
	/// <summary>
	/// Both nested checks must hold to skip the sound. For example, horizontal speed 3 with
	/// motionSpeed 3 still plays a step. For the player, it also raises a footstep alarm of radius
	/// runningSoundRange and leaves eye mode.
	/// </summary>
	public void RunningFootHit()
	{
		if(!isOnGround) return;
		if(myBody)
		{
			Vector3 vel = myBody.velocity;
			vel.y = 0;
			if (vel.magnitude < 4.8f)
			if(motionSpeed < 2.8f)
			{
				return;
			}
		}
		
		if(TPSGameController.instance && TPSGameController.thePlayer)
		if(TPSGameController.thePlayer.gameObject == this.gameObject)
		{
			TPSGameController.instance.RaiseSoundAlarm(transform.position, runningSoundRange,
				TPSGameController.SOUNDALARM_TYPE_FOOTSTEP);
			if(TPSGameController.thePlayer.isOnEyeMode)
			{
				TPSGameController.thePlayer.ExitEyeMode();
			}
		}
		
		// Floor steps play a random run clip at volume 0.8. Steps whose centre ray last hit the
		// walls layer play footStepClip instead.
		if(lastSteppedLayer == LayerMask.NameToLayer("FloorLayer"))
		{
			
			
			if(runFootStepClips.Length > 0)
			{
				int rand = Random.Range(0, runFootStepClips.Length);
				AudioClip chosenClip = runFootStepClips[rand];
				if(chosenClip)
				{
					AudioSource.PlayClipAtPoint( chosenClip, transform.position, 0.8f) ;
				}
				
			}
		}
		else 
		{
			if(footStepClip)
			{
				AudioSource.PlayClipAtPoint( footStepClip, transform.position, 0.8f) ;
			}
		}
	}
	
	/// <summary>
	/// Quieter counterpart of RunningFootHit with lower thresholds (1.8 and 1.3). Its alarm radius
	/// is a third of runningSoundRange, e.g. 15 becomes 5.
	/// </summary>
	public void WalkingFootHit()
	{
		if(!isOnGround) return;
		if(myBody)
		{
			Vector3 vel = myBody.velocity;
			vel.y = 0;
			if (vel.magnitude < 1.8f)
			if(motionSpeed < 1.3f)
			{
				return;
			}
		}
		
		if(TPSGameController.instance && TPSGameController.thePlayer)
		if(TPSGameController.thePlayer.gameObject == this.gameObject)
		{
			TPSGameController.instance.RaiseSoundAlarm(transform.position, runningSoundRange/3,
				TPSGameController.SOUNDALARM_TYPE_FOOTSTEP);
		}
		if(lastSteppedLayer == LayerMask.NameToLayer("FloorLayer"))
		{
			// A random walk clip plays at the default volume, and footStepClip plays at 0.5 on
			// non-floor layers.
			if(walkFootStepClips.Length > 0)
			{
				int rand = Random.Range(0, walkFootStepClips.Length);
				AudioClip chosenClip = walkFootStepClips[rand];
				if(chosenClip)
				{
					AudioSource.PlayClipAtPoint( chosenClip, transform.position) ;
				}
				
			}
		}
		else 
		{
			if(footStepClip)
			{
				AudioSource.PlayClipAtPoint( footStepClip, transform.position, 0.5f) ;
			}
		}
	}
	
	
	/// <summary>
	/// Moves the roll angle one step toward its target, then slerps the body toward
	/// lastLookRotation.
	/// </summary>
	public void updateTiltToTargetedTiltDegree()
	{
		
		// While running, lean speed scales with motionSpeed/speed, e.g. 2.5/5 gives 0.5. Walk and
		// no-move modes use a fixed 0.6. With a 0.02 s step and 0.5, the angle changes 0.35
		// degrees per step.
		float availableTilt =  1f * (motionSpeed/speed);
		
		
		
		
		if(movemode == MOVEMODE_WALK) // for walking with pistol
		{
			availableTilt = 0.6f;
		}
		else if(movemode == MOVEMODE_NONE)
		{
			availableTilt = 0.6f;
		}

		if(actualtTiltDegree < targetedTiltDegree)
		{
			actualtTiltDegree += tiltDegreeAcceleration * Time.fixedDeltaTime * availableTilt;
		}
		if(actualtTiltDegree > targetedTiltDegree)
		{
			actualtTiltDegree -= tiltDegreeAcceleration * Time.fixedDeltaTime * availableTilt;

		}
		Vector3 bodyTilt = myBody.transform.eulerAngles;
		bodyTilt.z = actualtTiltDegree;
		// The nested conditions write the lean only outside the Windows editor and player. It also
		// needs either a player not in map mode or an existing MultiplayerCharacter instance.
		if(Application.platform != RuntimePlatform.WindowsEditor 
			&& Application.platform != RuntimePlatform.WindowsPlayer)
		if((TPSGameController.thePlayer && !TPSGameController.thePlayer.isOnMapMode)
			|| MultiplayerCharacter.instance)
		{
			myBody.transform.rotation = Quaternion.Euler(bodyTilt);
		}
		
		// A crippled character keeps its current facing.
		if(!isCrippled)
		{
			myBody.rotation = Quaternion.Slerp(transform.rotation, 
			lastLookRotation, Time.fixedDeltaTime * 6);
		}
		
	}
	
	
	/// <summary>
	/// Exits early, in order, for a missing Hittable, death, a missing Rigidbody or a missing
	/// Animator.
	/// </summary>
	void FixedUpdate () {
		if(!meHittable) return;
		if(meHittable.isDead) return;
		

		if(!myBody)
		{
			Debug.Log ("Mover Doesn't have a Rigidbody");
			return;
		}
		
		if(!anim)
		{
			Debug.Log ("Mover Says no animator");
			return;
		}
		
		// Drops a Jump request the Animator has not acted on within jumpTriggerRememberTime.
		if(Time.time > lastJumpTriggerTime + jumpTriggerRememberTime)
		{
			anim.ResetTrigger("Jump");
		}
		
		// The riding branch runs only when the horse and its rider point, body and Animator all
		// exist. Otherwise the on-foot branch below runs.
		if(meTPS
		&& meTPS.ridingHorse
		&& meTPS.ridingHorse.manPoint
		&& meTPS.ridingHorse.myBody
		&& meTPS.ridingHorse.anim)
		{
			// Closing speed toward the rider point is maxSpeed × 56 units per second. While
			// climbing onto the horse it drops to 2.5, and rotation catches up at rate 2 instead
			// of 26.
			float neededSpeed = meTPS.ridingHorse.maxSpeed * 56;
			float neededAngleReduce = 26;
			if(isInClimbingState)
			{
				neededSpeed = 2.5f;
				neededAngleReduce = 2f;
			}
			
			Vector3 horManPos = meTPS.ridingHorse.manPoint.transform.position;
			Vector3 toHorMan = horManPos - myBody.transform.position;
			float dis = toHorMan.magnitude;
			float maxCanGo = neededSpeed * Time.fixedDeltaTime;
			// Snaps to the rider point if one step can reach it, or if the horse moves faster than
			// 1. Otherwise it moves toward the point with an extra half-unit upward lift, e.g. 2.5
			// × 0.02 = 0.05 units along (direction + 0.5 up).
			if(maxCanGo > dis)
			{
				Vector3 newPos = meTPS.ridingHorse.manPoint.transform.position;
				transform.position = newPos;
			}
			else
			{
				Vector3 newPos;
				if(meTPS.ridingHorse.currentSpeed > 1)
				{
					newPos = meTPS.ridingHorse.manPoint.transform.position;
				}
				else 
				{
					newPos = transform.position + (toHorMan.normalized + Vector3.up/2) * neededSpeed * Time.fixedDeltaTime;
				}
				anim.SetBool("isMoving", false);
				anim.SetBool("isWalking", false);
				
				transform.position = newPos;
			}
			
			
			myBody.rotation = Quaternion.Slerp(myBody.rotation, meTPS.ridingHorse.manPoint.transform.rotation, 
				Time.fixedDeltaTime * neededAngleReduce);
			
			if(!isInClimbingState)
			{
				Vector3 toDest = destinationPoint - transform.position ;
				toDest.y = 0;
				
				Vector3 horseForward = meTPS.ridingHorse.transform.forward;
				horseForward.y = 0;
				
				// Angle between the horizontal direction to the destination and the horse's
				// facing. Speed rises only when the target speed is higher and the destination
				// lies within 90 degrees ahead. It falls when the target speed is lower or the
				// destination is behind, and stays within 0 to maxSpeed.
				float degDest = Vector3.Angle(toDest, horseForward);
				if(meTPS.ridingHorse.targetedSpeed > meTPS.ridingHorse.currentSpeed
				&& degDest < 90)
				{
					meTPS.ridingHorse.currentSpeed += meTPS.ridingHorse.acceleration * Time.fixedDeltaTime;
					if(meTPS.ridingHorse.currentSpeed > meTPS.ridingHorse.maxSpeed)
					{
						meTPS.ridingHorse.currentSpeed = meTPS.ridingHorse.maxSpeed;
					}
				}
				else if(meTPS.ridingHorse.targetedSpeed < meTPS.ridingHorse.currentSpeed
				|| degDest > 90)
				{
					meTPS.ridingHorse.currentSpeed -= meTPS.ridingHorse.deceleration * Time.fixedDeltaTime;
					if(meTPS.ridingHorse.currentSpeed < 0)
					{
						meTPS.ridingHorse.currentSpeed = 0;
					}
				}
				
				meTPS.ridingHorse.anim.SetFloat("currentSpeed", meTPS.ridingHorse.currentSpeed);
				
				// The horse turns toward the destination only in a move mode and when no exit is
				// pending.
				if(movemode != MOVEMODE_NONE)
				if(!willExitHorse)
				{
					meTPS.ridingHorse.myBody.rotation = Quaternion.Slerp(meTPS.ridingHorse.myBody.rotation,
					Quaternion.LookRotation(toDest), Time.fixedDeltaTime*2);
				}
				
				Vector3 thisVel = meTPS.ridingHorse.myBody.velocity;
				if(meHittable)
				{
					// Faster riding raises the dodge factor, e.g. 15 units/s gives 3.
					meHittable.dodgeMultiplier = 1 + thisVel.magnitude/7.5f;
				}
				
				// Horizontal velocity comes from the horse's facing times currentSpeed. Upward
				// velocity is clamped to zero, so the horse can fall but not rise.
				Vector3 usedVel  =  meTPS.ridingHorse.transform.forward.normalized * meTPS.ridingHorse.currentSpeed;
				thisVel.x = usedVel.x;
				thisVel.z = usedVel.z;
				
				if(thisVel.y > 0) thisVel.y = 0;
			
				meTPS.ridingHorse.myBody.velocity = thisVel;
				
				if(willExitHorse && meTPS.ridingHorse.currentSpeed < 5)
				{
					meTPS.ExitHorse();
				}
			}
			
		}
		else
		{
		
		// On-foot movement starts here.
		updateTiltToTargetedTiltDegree();
		
		// Horizontal velocity is wiped every step, so on foot all horizontal motion comes from
		// MovePosition with lastMotion. Physics pushes do not carry over.
		Vector3 newMovingVelocity = myBody.velocity;
		newMovingVelocity.x = 0;
		newMovingVelocity.z = 0;
		myBody.velocity = newMovingVelocity;
		
		
		
		// Landing is the step where the previous check was airborne and this one is grounded.
		bool wasOnGround = isOnGround;
		isOnGround = IsOnGround();
		
		if(wasOnGround == false && isOnGround)
		{
			// Example: a fall that began at y 10 and lands at y 3 is 7 units. That is above 4.5,
			// so the character becomes crippled and its action flags are cleared.
			float actualFallDistance = lastFallStartY - transform.position.y;
			if(actualFallDistance > 4.5f)
			{
				anim.SetTrigger("Fall");
				anim.ResetTrigger("Jump");
				anim.SetBool("isJumping", false);
				anim.SetBool("isShooting", false);
				anim.SetBool("isWalking", false);
				anim.SetBool("isMoving", false);
				anim.SetBool("isReloading", false);
				isCrippled = true;
				
				
				if(meMPC)
				{
					meMPC.PlayerCrippled();
				}
			}
			
			// With horse riding skill, a short downward ray into the walls layer looks for a
			// RideableHorse with a rider point to mount on landing.
			if(meTPS)
			{
				if(!meTPS.ridingHorse)
				{
					if(TheGame.instance != null && TheGame.instance.horseRidingSkillLevel > 0)
					{
					
		
						RaycastHit hit;
						if (Physics.Raycast(transform.position, Vector3.down, out hit, 0.5f, LayerMask.GetMask("WallsLayer")))
						{
							RideableHorse newRideHorse = hit.collider.gameObject.GetComponent<RideableHorse>();
							if(newRideHorse)
							if(newRideHorse.manPoint)
							{
								AttachToRideableHorse(newRideHorse);
								anim.ResetTrigger("Fall");
								isCrippled = false;
							}
						}
					}
				}
				
			
			}
			
		}
			
		
		if(isJumping && Time.time > jumpFalseTime)
		{
			isJumping = false;

		}

		// Reads as (jumping with intended movement) or airborne. targetedMotionSpeed here still
		// holds the previous step's value.
		if(isJumping && targetedMotionSpeed > 0.01f || !isOnGround)
		{
			if(!isInClimbingState)
			{
				TryClimbing();
			}
		}
			
			
		// Horizontal direction to the destination. Scaling by 10 keeps the direction and only
		// lengthens the vector used for angles and LookRotation.
		Vector3 toDestinationPoint = destinationPoint - transform.position;
		toDestinationPoint.y = 0;
		toDestinationPoint *= 10;
		float nowSpeed = speed;
		

		
		// No move mode gives zero. Crouching gives sneakSpeed. Otherwise walk or run speed is
		// chosen, cut by speedRateWhenFiring while grounded and busy with a weapon.
		if(movemode == MOVEMODE_NONE)
		{
			nowSpeed = 0;
		}
		else if(meTPS && meTPS.isOnCrouchMode
			|| meMPC && meMPC.isOnCrouchMode)
		{
			nowSpeed = sneakSpeed;
		}
		else 
		{
		
			// Walking applies when the mode is walk, walkOnly is set, or the player has running
			// disabled. runOnly overrides this unless running is disabled. Running while walking
			// keeps full speed and is cut only by shooting.
			if(movemode == MOVEMODE_WALK || walkOnly || 
			(TPSGameController.thePlayer && TPSGameController.thePlayer.runDisabled))
			{
				if(!runOnly || 
			(TPSGameController.thePlayer && TPSGameController.thePlayer.runDisabled))
				{
					nowSpeed = walkSpeed;
					if(isOnGround)
					{
						if(anim.GetBool("isReloading") || anim.GetBool("isPullingGun") || anim.GetBool("isPullingKnife"))
						{
							nowSpeed = walkSpeed * speedRateWhenFiring;
						}
					}
				}
				else 
				{
					if(isOnGround)
					{
						if(anim.GetBool("isShooting") == true || anim.GetBool("isReloading")  || anim.GetBool("isPullingGun") || anim.GetBool("isPullingKnife"))
						{
							nowSpeed = speed * speedRateWhenFiring;
						}
					}
				}
				
			}
			else
			{
				if(isOnGround)
				{
					if(anim.GetBool("isShooting") == true || anim.GetBool("isReloading")  || anim.GetBool("isPullingGun") || anim.GetBool("isPullingKnife"))
					{
						nowSpeed = speed * speedRateWhenFiring;
					}
				}
			}
		}
		
		targetedMotionSpeed = nowSpeed;
		

		
		// At 30 per second with 0.02 s steps, speed changes by 0.6 per step. Rising clamps at the
		// target. Falling clamps only at zero, so it may dip below a lower target for one step
		// before climbing back.
		if(targetedMotionSpeed > motionSpeed)
		{
			motionSpeed += acceleration * Time.fixedDeltaTime;
			if(motionSpeed > targetedMotionSpeed)
			{
				motionSpeed = targetedMotionSpeed;
			}
		}
		else if(targetedMotionSpeed < motionSpeed)
		{
			motionSpeed -= acceleration * Time.fixedDeltaTime;
			if(motionSpeed < 0)
			{
				motionSpeed = 0;
			}
		}

		
		// Animator state follows the target speed: above walkSpeed is running, 0.01 to walkSpeed
		// is walking, below that is idle. The state is left alone while "isDipciking" is set.
		if(motionSpeed > 0)
		{
			if(!anim.GetBool("isDipciking"))
			{
				if(targetedMotionSpeed > walkSpeed)
				{
					anim.SetBool("isMoving", true);
					anim.SetBool("isWalking", false);
				}
				else if(targetedMotionSpeed < 0.01)
				{
					anim.SetBool("isMoving", false);
					anim.SetBool("isWalking", false);
				}
				else 
				{
					anim.SetBool("isMoving", false);
					anim.SetBool("isWalking", true);
				}
			}
			if(isOnGround && !isJumping)
			{
				if(willTurnToTargetHittable == false)
				{
					if(movemode != MOVEMODE_NONE)
					if(!isInClimbingState)
					{
						// Outside climbing, a move mode makes the character face the destination,
						// and updateTiltToTargetedTiltDegree turns the body toward it over later
						// steps.
						lastLookRotation = Quaternion.LookRotation(toDestinationPoint);
					}
					
					
					
					if(!isCrippled)
					if(movemode != MOVEMODE_NONE)
					{
						// Within 20 degrees of the destination, or with a knife target, the body
						// stays upright. Otherwise it leans by tiltAmountDegree ×
						// motionSpeed/speed, e.g. 10 × 2.5/5 = 5 degrees, negative when the
						// destination is on the right.
						float rotationDeviationFromDestination = 
						Vector3.Angle(myBody.transform.forward, toDestinationPoint);
						
						
						bool isOnLeftOfDestination = false;
						Vector3 directionToRightFromMe = transform.right;
						
						directionToRightFromMe = directionToRightFromMe * 5;
						directionToRightFromMe.y = 0;
						float MyRightDegreeDeviation = Vector3.Angle(directionToRightFromMe, toDestinationPoint);
						if(MyRightDegreeDeviation < 90)
						{
							isOnLeftOfDestination = true;
						}
						
						if(rotationDeviationFromDestination < 20)
						{
							targetedTiltDegree = 0;
						}
						else if(meTPS && meTPS.knifeThrowTarget)
						{
							targetedTiltDegree = 0;
						}
						else if(isOnLeftOfDestination)
						{
							targetedTiltDegree = -tiltAmountDegree * (motionSpeed / speed) ;
						}
						else 
						{
							targetedTiltDegree = tiltAmountDegree * (motionSpeed / speed);
						}
						
					}
					else
					targetedTiltDegree = 0;
					
					
				}
				else 
				{
					targetedTiltDegree = 0;
				
				}
			
				
				// Ground movement follows the body's current facing, not the destination
				// direction, so the character curves as it turns. Crippled or climbing bodies do
				// not move, and a knife target stops grounded motion.
				if(motionSpeed > 0)
				if(!anim.GetBool("isDipciking"))
				{
					if(!meTPS || !meTPS.knifeThrowTarget)
					{
					
							
						if(!isInClimbingState)
						{
							lastMotion =  transform.forward.normalized * motionSpeed;
							
						}
						
						if(!isCrippled)
						if(!isInClimbingState)
						{
							myBody.MovePosition(myBody.position  + lastMotion * Time.fixedDeltaTime);
						}
						
					}
					else if(isOnGround)
					{
						ZeroTheLastMotion();
					}
					
				}
				else if(isOnGround)
				{
					ZeroTheLastMotion();
				}
			}
			else
			{
				if(!isInClimbingState)
				{
					// In the air, the stored momentum carries on, bent 5% toward the destination
					// each step and rescaled to motionSpeed. Facing follows at rate 3.
					Vector3 newPosition = transform.position + lastMotion * Time.fixedDeltaTime;
					myBody.MovePosition(newPosition);
					lastMotion = (lastMotion 
						+ toDestinationPoint.normalized * motionSpeed * 0.05f
						).normalized *  motionSpeed;
					
					lastLookRotation = Quaternion.Slerp(lastLookRotation, Quaternion.LookRotation(toDestinationPoint),
						Time.fixedDeltaTime * 3);
				}

				targetedTiltDegree = 0;
				
				
			}
		}
		else 
		{
			// With zero speed, no horizontal motion is applied. Because horizontal velocity was
			// cleared, an airborne body drops straight down.
			anim.SetBool("isMoving", false);
			anim.SetBool("isWalking", false);
			targetedTiltDegree = 0;
		}
		
		
			
			
		// While climbing, velocity is held at zero. For a ThirPersonCharacter not riding, the body
		// rises by climbUpSpeed and moves forward by climbForwardSpeed each step until ClimbEnded.
		if(isInClimbingState)
		{
			myBody.velocity = Vector3.zero;
			if(meTPS)
			if(!meTPS.ridingHorse)
			{
				myBody.MovePosition(myBody.position
				                    + new Vector3(0,climbUpSpeed * Time.fixedDeltaTime,0) + 
				                    transform.forward.normalized * climbForwardSpeed * Time.fixedDeltaTime);
			}
			
		}
		
		
		if(myBody)
		{
			
			// Target facing comes from MultiGunner's targeted point if it has one, otherwise from
			// Gunner's target Hittable. Inside FixedUpdate, Time.deltaTime equals the fixed step.
			// It also forces an upright body.
			if(willTurnToTargetHittable)
			{
				if(meMultiGunner && meMultiGunner.isTargetingAPoint)
				{
					Vector3 fowardVector = meMultiGunner.targetedPoint - transform.position;
					
					// A positive 90-degree yaw turns the facing vector sideways, so one side of
					// the body faces the target.
					if(enemyToTheLeft)
					{
						fowardVector = Quaternion.Euler(0,90,0) * fowardVector;
					}
					else if(enemyToTheRight)
					{
						fowardVector = Quaternion.Euler(0,-90,0) * fowardVector;
					}
					
					fowardVector.y = 0;
					
					Quaternion newLookRotation = Quaternion.LookRotation( fowardVector);
					
					if(myBody)
					{
						
						myBody.rotation = Quaternion.Slerp(transform.rotation, newLookRotation,
					                                Time.deltaTime * 12);;
						lastLookRotation = newLookRotation;
							
					}
					
				}
				else if(meGunner)
				if(meGunner.targetHittable)
				{
					Vector3 fowardVector = meGunner.targetHittable.transform.position - transform.position;
					
					if(enemyToTheLeft)
					{
						fowardVector = Quaternion.Euler(0,90,0) * fowardVector;
					}
					else if(enemyToTheRight)
					{
						fowardVector = Quaternion.Euler(0,-90,0) * fowardVector;
					}
					
					fowardVector.y = 0;
					Quaternion newLookRotation = Quaternion.LookRotation( fowardVector);
					
					if(myBody)
					{
						float rotateSpeed = 12;
						// Turns faster, at 28, when the Animator reports a close enemy.
						if(anim.GetBool("enemyClose"))
						{
							rotateSpeed = 28;
						}
						
						myBody.rotation = Quaternion.Slerp(transform.rotation, newLookRotation,
						                                Time.deltaTime * rotateSpeed);;
						lastLookRotation = newLookRotation;
							
					}
				}
				
				
				targetedTiltDegree = 0; 
				
			}
			
			
			
			// Runs after target turning, so a knife target's facing wins when both apply.
			if(meTPS && meTPS.knifeThrowTarget)
			{
				Vector3 vector = meTPS.knifeThrowTarget.transform.position - 
					transform.position;
					
				vector.y = 0;

				if(myBody)
				{
					Quaternion newLookRotation = Quaternion.LookRotation( vector);
						myBody.rotation = Quaternion.Slerp(transform.rotation, newLookRotation,
						                         Time.deltaTime * 12);
						lastLookRotation = newLookRotation;
						
				}
			}
			
			
			
			// Falling means a downward speed above 1. The fall's starting height is stored on the
			// step falling begins.
			float newYVelocity = myBody.velocity.y;
			bool wasFalling = isFalling;
			if(newYVelocity < -1)
			{
				isFalling = true;
			}
			else
			{
				isFalling = false;
			}
			
			if(!wasFalling && isFalling)
			{
				lastFallStartY = transform.position.y;
			}
			
			
			if(isOnGround)
			{
				anim.SetBool("isOnGround", true);
			}
			else
			{
				anim.SetBool("isOnGround", false);
			}
			
			// A rise of more than 5 in one step, e.g. from -12 to -2, while not jumping, is
			// treated as hitting the ground. The character's controller is told with the fall
			// start height.
			float changeYVelocity = newYVelocity - oldYVelocity;
			
			
			if(!isJumping && changeYVelocity > 5)
			{

				
				if(meTPS)
				{
					meTPS.FallDetected(changeYVelocity, lastFallStartY);
					
					anim.SetBool("isOnGround", true);

				}
				else if(meMPC)
				{
					meMPC.FallDetected(changeYVelocity, lastFallStartY);
					anim.SetBool("isOnGround", true);

				}
			}
			
			
			oldYVelocity = newYVelocity;
		}

		// Dodge factor grows with speed, e.g. motionSpeed 5 gives 3, and is multiplied by 1.5
		// while airborne, giving 4.5.
		if(meHittable)
		{
			meHittable.dodgeMultiplier = 1 + motionSpeed / 2.5f;
			if(!isOnGround)
			{
				meHittable.dodgeMultiplier *= 1.5f;
			}
		}
	}
	}
	
	
	public void JumpEnded()
	{
		if(anim)
		{
			//ForJump
			anim.SetBool("isJumping", false);
			
		}
	}
	
	/// <summary>
	/// Always resets motion and facing. Mounting itself needs a ThirPersonCharacter.
	/// </summary>
	public void AttachToRideableHorse(RideableHorse rh)
	{
		lastMotion = Vector3.zero;
		SetLastLookRotation(rh.transform.rotation);
		motionSpeed = 0;
		targetedMotionSpeed= 0;
		
		if(meTPS)
		{
			meTPS.ridingHorse = rh;
			meTPS.lastRidingHorse = rh;
			anim.SetBool("isOnHorse", true);
			anim.SetBool("isMoving", false);
			anim.SetBool("isWalking", false);
			// Turns the horse's belt collider, or failing that its capsule, into a trigger so it
			// no longer blocks the rider.
			if(rh.beltCollider)
			{
				rh.beltCollider.isTrigger = true;
			}
			else 
			{
				CapsuleCollider bc = rh.GetComponent<CapsuleCollider>();
				if(bc)
				{
					bc.isTrigger = true;
				}
			}
			
			if(myBody)
			{
				// A kinematic rider without gravity follows only the position writes in
				// FixedUpdate's riding branch.
				myBody.useGravity = false;
				myBody.isKinematic = true;
			}
			
			if(rh.objectToActivateOnRidden)
			{
				rh.objectToActivateOnRidden.SetActive(true);
			}
			
			// Disables action buttons that have no use while mounted.
			if(meTPS.reloadButton) meTPS.reloadButton.interactable = false;
			if(meTPS.dipcikButton) meTPS.dipcikButton.interactable = false;
			if(meTPS.knifeButton) meTPS.knifeButton.interactable = false;
			if(meTPS.gunButton) meTPS.gunButton.interactable = false;
			if(meTPS.crouchButton) meTPS.crouchButton.interactable = false;
		}
	}
	
	
	/// <summary>
	/// Casts 0.8 units down from climbPoint into the walls layer to find a ledge. On a hit it
	/// enters the climbing state, clears crippling, may mount a horse, and stops gravity.
	/// </summary>
	public void TryClimbing()
	{
			RaycastHit hit;
		if(climbPoint)
		if(Physics.Raycast(climbPoint.transform.position, Vector3.down, out hit, 0.8f, LayerMask.GetMask("WallsLayer")))
		{
			// Kept apart because the wall raycast below reuses and overwrites hit.
			Vector3 climbHitPoint = hit.point;
			GameObject hitObject = hit.collider.gameObject;
			
			anim.SetBool("isClimbing", true);
			anim.ResetTrigger("Fall");
			isCrippled = false;
			
			if(TheGame.instance != null && TheGame.instance.horseRidingSkillLevel > 0)
			{
				RideableHorse newRideHorse = hitObject.GetComponent<RideableHorse>();
				if(newRideHorse)
				{
					AttachToRideableHorse(newRideHorse);
				}
			}
			
			
			if(myBody)
			{
				myBody.useGravity = false;
				myBody.velocity = new Vector3(0,0,0);
				// A mid-air grab hangs the body holdBelowClimbPoint under the ledge.
				if(!isOnGround)
				{
					Vector3 newPosition = myBody.transform.position;
					newPosition.y = hit.point.y - holdBelowClimbPoint;
					transform.position = newPosition;
				}
			}
			
			Vector3 pos = transform.position; 
			pos.y = climbHitPoint.y - 0.01f;
			// Looks up to 1 unit ahead, just below ledge height, and faces the wall if it is
			// within 45 degrees of the current facing.
			if(Physics.Raycast(pos, transform.forward, out hit, 1, LayerMask.GetMask("WallsLayer")))
			{
				Vector3 toWallVector = -hit.normal;
				toWallVector.y = 0;
				float degreeToWall = Vector3.Angle(transform.forward, toWallVector);
				if(degreeToWall < 45)
				{
					lastLookRotation = Quaternion.LookRotation(toWallVector);
				}
			}
			
			isInClimbingState = true;
		}
	}
	
	/// <summary>
	/// Does nothing without an Animator. Gravity returns only when not riding a horse.
	/// </summary>
	public void ClimbEnded()
	{
		if(anim)
		{
			anim.SetBool("isClimbing", false);
			isInClimbingState = false;
			anim.SetBool("isJumping", false);
			anim.ResetTrigger("Fall");
			isCrippled = false;
			isJumping = false;
			if(myBody)
			if(!meTPS || meTPS.ridingHorse == null)
			{
				myBody.useGravity = true;
			}
		}
	}
	
	
	public void ZeroTheLastMotion()
	{
		lastMotion.x = 0;
		lastMotion.y = 0;
		lastMotion.z = 0;
	}

	/// <summary>
	/// Marks pending single taps on both controllers as cancelled.
	/// </summary>
	public void JumpButtonClicked()
	{
		if(TPSGameController.thePlayer)
		{
			TPSGameController.thePlayer.willCancelASingleTap = true;
		}
		
		if(GPGController.instance)
		if(GPGController.instance.theCharacter)
		{
			GPGController.instance.theCharacter.willCancelASingleTap = true;
		}
		
		

			
		// A slow horse, when not climbing, is left at once. Otherwise the exit waits in
		// FixedUpdate for speed below 5.
		if(meTPS
		&& meTPS.ridingHorse) // For Exit from horse
		{
			if(!isInClimbingState && meTPS.ridingHorse.currentSpeed < 5)
			{
				meTPS.ExitHorse();
			}
			else 
			{
				willExitHorse = true;
			}
			
			
		}
		else 
		{
			// The climb attempt happens before the pause check, so it can run at a time scale
			// below 0.01.
			if(!isInClimbingState)
			{
				TryClimbing();
			}
			
			
			if(anim)
			{
				
				if(Time.timeScale < 0.01f) return;
				
				// While crouched, the button stands the character up instead of jumping, resuming
				// the run animation in run mode and restoring the crouch button sprite.
				if(meTPS && meTPS.isOnCrouchMode)
				{
					meTPS.isOnCrouchMode = false;
					anim.SetBool("isOnCrouch", false);
					if(!walkOnly && movemode == MOVEMODE_RUN)
					{
						anim.SetBool("isMoving", true);
						anim.SetBool("isWalking", false);
					}
					
					if(meTPS.crouchButton && meTPS.crouchButtonSprite)
					{
						meTPS.crouchButton.image.sprite = meTPS.crouchButtonSprite;
					}
				}
				else if(meMPC && meMPC.isOnCrouchMode)
				{
					meMPC.isOnCrouchMode = false;
					anim.SetBool("isOnCrouch", false);
					if(!walkOnly && movemode == MOVEMODE_RUN)
					{
						anim.SetBool("isMoving", true);
						anim.SetBool("isWalking", false);
					}
					
					if(meMPC.crouchButton && meMPC.crouchButtonSprite)
					{
						meMPC.crouchButton.image.sprite = meMPC.crouchButtonSprite;
					}
				}
				else if(!isCrippled)
				{
					// Only requests the jump. FixedUpdate clears the request if unused after
					// jumpTriggerRememberTime.
					anim.SetTrigger("Jump");
					lastJumpTriggerTime = Time.time;
				}
			}
			
			
		}
		
	

	}
	
	public void JumpStarted()
	{
		if(anim)
		{
			//ForJump
			anim.SetBool("isJumping", true);
		}
		
		if(meMPC)
		{
			meMPC.PlayerClickedJump();
		}
	}
	
	
	/// <summary>
	/// Casts five rays of 0.75 from 0.4 above the feet, reaching 0.35 below them: one at the centre
	/// and four at 0.4 offsets along the world x and z axes. Any hit on the floor or walls layer
	/// counts as grounded.
	/// </summary>
	public bool IsOnGround()
	{
		float rayDistance = 0.4f;
		
		Vector3 centerPos = transform.position + new Vector3(0, 0.4f, 0);
		
		Vector3 rightPos = transform.position + new Vector3(rayDistance, 0.4f, 0);
		Vector3 leftPos = transform.position + new Vector3(-rayDistance, 0.4f, 0);
		Vector3 fowardPos = transform.position + new Vector3(0, 0.4f, rayDistance);
		Vector3 backwardPos = transform.position + new Vector3(0, 0.4f, -rayDistance);
		
		Vector3 downVector = new Vector3(0,-1,0);
		
		float rayLength = 0.75f;
		RaycastHit hit; 
		if(Physics.Raycast(centerPos, downVector, out hit, rayLength, 
			LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer")))
		{
			if(hit.collider.gameObject.layer == LayerMask.NameToLayer("FloorLayer"))
			{
				lastSteppedLayer = LayerMask.NameToLayer("FloorLayer");
			}
			else 
			{
				lastSteppedLayer = LayerMask.NameToLayer("WallsLayer");
			}
			return true;
		}
		
		
		if(Physics.Raycast(rightPos, downVector, out hit, rayLength, 
			LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer")))
		{
			return true;
		}
		
		if(Physics.Raycast(leftPos, downVector, out hit, rayLength, 
			LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer")))
		{
			return true;
		}
		
		
		if(Physics.Raycast(fowardPos, downVector, out hit, rayLength, 
			LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer")))
		{
			return true;
		}
		
		if(Physics.Raycast(backwardPos, downVector, out hit, rayLength, 
			LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer")))
		{
			return true;
		}
		
		return false;
	}
	
	public void TryJumping()
	{
		Jump();
	}

	public void Jump()
	{
		JumpWithHeight(1.0f);
	}
	
	/// <summary>
	/// Sets upward velocity to sqrt(2gh). With gravity -9.81 and height 1, that is about 4.43,
	/// reaching its apex after about 0.45 s, which becomes jumpFalseTime.
	/// </summary>
	public void JumpWithHeight(float heightWanted)
	{
		// A unit forward vector. The airborne branch of FixedUpdate rescales it to motionSpeed.
		lastMotion = transform.forward.normalized;
		if(myBody)
		{
			Vector3 myVelocity = myBody.velocity;
			
			float jumpVelocity = Mathf.Sqrt(heightWanted * 2 * -Physics.gravity.y);
			myVelocity.y = jumpVelocity;
			myBody.velocity = myVelocity;
			jumpFalseTime = Time.time + (myVelocity.y / -Physics.gravity.y);
			isJumping = true;
			myBody.drag = 0;
			if(anim)
			{
				//ForJump
				
				anim.SetBool("isJumping", true);
				
				anim.ResetTrigger("Jump");
			}
			
			// Measures fall height from takeoff until an actual descent records a new start.
			lastFallStartY = transform.position.y;
		}
			
		if(meMPC)
		{
			meMPC.PlayerActuallyJumped();
		}
	}
	

	
	public void StartTurningToTargetHittable()
	{
		willTurnToTargetHittable = true;
	}
	
	public void StopTurningToTargetHittable()
	{
		willTurnToTargetHittable = false;
	}
}
