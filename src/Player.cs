/*
 * Controls the player character: eased movement reported through a static moved delegate, the
 * straw lifecycle, oil drinking and the animator flags for each phase. CreateStraw must run before
 * StartExpandingStraw or ExpandToWin, because those show the main straw and destroy the carried
 * straw that CreateStraw spawns.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class PlayerDrinkOilEvt : Cydalor.Core.Event.EventHelper<PlayerDrinkOilEvt>
{
	public float TotalOilConsumed; 
	public float OilConsumedDelta; // consumed delta amount
}

public class Player : Cydalor.Core.CoreBehaviour
{
	public delegate void OnSpawnedDelegate(Player player);
	public delegate void OnMovedDelegate(Player player, float moveDistance);
	
	/// <summary>
	/// Empty default handlers let these static delegates be invoked without null checks.
	/// </summary>
	public static OnSpawnedDelegate onSpawnedDelegate = delegate(Player player) { };
	public static OnMovedDelegate onPlayerMovedDelegate = delegate(Player player, float moveDistance) { };

	public float speed = 7.0f;

	public float strawSwapDelay = 0.24f;

	public SpawnPoint strawSpawn;
	public SpawnPoint strawSpawnCarrying;
	public EaseType movementEasing;

	public bool playSpechialMusic;

	Animator anim;
  bool isRunning;

	protected override void Awake()
	{
		base.Awake ();
		// A Gameplay.PlayerSpeed config entry overrides the inspector value, which stays as the
		// fallback.
		speed = AppConfig.Get<float>("Gameplay.PlayerSpeed", speed);
		anim = GetComponentInChildren<Animator>();
	}

	Straw mStraw;
	Straw mStrawCarry;

	public void StartExpandingStraw()
	{
		mStraw.transform.parent = transform;
		mStraw.Show();

		Destroy(mStrawCarry.gameObject);

		anim.SetBool("StretchStraw", true);

		mStraw.StartExpanding();
	}

	public void StopExpandingStraw() 
	{
		anim.SetBool("StretchStraw", false);
		mStraw.StopExpanding();
	}

	public IEnumerator ExpandToWin()
	{

				// Casts straight down to find an oil cave; if none is hit, distance stays 0.
				RaycastHit2D rayHit = Physics2D.Raycast(transform.position, Vector3.down);
				
				float distance = 0;
				if(rayHit.collider != null) {
					
					OilCave cave = rayHit.collider.GetComponentInChildren<OilCave>();
					if(cave != null) {
						float height = cave.OilHeight();
						float size = cave.OilHeight() - cave.OilBase();
						// Aims at the middle of the oil: at y 10 with oil top 4 and base 2, size
						// is 2 and distance is 10 - 4 + 1 = 7.
						distance = transform.position.y - height + (size / 2);
					}
				}
		mStraw.transform.parent = transform;
		mStraw.Show();
		Destroy(mStrawCarry.gameObject);
		anim.SetBool("StretchStraw", true);
		
		yield return StartCoroutine(mStraw.ExpandToHeight(distance));

		anim.SetBool("StretchStraw", false);
	}

	public IEnumerator InsertStrawIntoGround()
	{
		yield return StartCoroutine(mStraw.InsertIntoGround(transform.position.y));
	}

	public string openMouthSound = "OpemMouth";
	public string oilComingSound = "Oil_Coming";
	public string oilToMouthSound = "Oil_To_Mouth";

	public IEnumerator DrinkOil()
	{		
		anim.SetBool("Drinking", true);
		

		MasterAudio.PlaySound(openMouthSound);
		MasterAudio.PlaySound(oilComingSound);
		MasterAudio.PlaySound(oilToMouthSound, 1f, null, 1.3f);

		float totalOilDepleted = 0.0f;

		// The callback runs once per depletion step, and the local total lets each event carry
		// both that step and the sum so far.
		yield return StartCoroutine(mStraw.DrinkOil((oilDepleteDelta) =>
		{
			totalOilDepleted += oilDepleteDelta;
			GetContext().GetEventDispatcher().DispatchEvent(new PlayerDrinkOilEvt { OilConsumedDelta = oilDepleteDelta, TotalOilConsumed = totalOilDepleted });
		}));

		MasterAudio.StopAllOfSound(oilComingSound);
		MasterAudio.FadeOutAllOfSound(oilToMouthSound, 0.3f);
		anim.SetBool("Drinking", false);
	}

	public void EnterGameOverState()
	{
		anim.SetBool("GameOver", true);
	}
	public void ExitGameOverState()
	{
		anim.SetBool("GameOver", false);
	}

	public void CreateStraw()
	{
		if(mStraw == null)
		{
			mStraw = strawSpawn.Spawn<Straw>();
		}
		if(mStrawCarry == null)
		{
			mStrawCarry = strawSpawnCarrying.Spawn<Straw>();
		}
		mStraw.Hide();
	}

	public Straw GetStraw()
	{
		return mStraw;
	}

	public void DetachStraw()
	{
		// The straw stays in the scene, unparented, while the player drops its reference, so the
		// next CreateStraw spawns a new one.
		if(mStraw != null) mStraw.transform.parent = null;
		mStraw = null;
	}

	public IEnumerator MoveAbsoluteDistance(float distance,
										   float duration)
	{
		return MoveAbsoluteDistance(distance, duration, movementEasing);
	}

	public string footstepSound = "FootStep";
	public float footStepsSoundSpeed = 0.1f;

	public IEnumerator MoveAbsoluteDistance(float distance, 
	                                        float duration, 
	                                        EaseType easeType)
	{		
		// A zero or negative duration reports the whole distance at once, with no animation and no
		// yield.
		if(duration > 0)
		{
			anim.SetFloat("Speed", 1.0f);

			// Progress is tracked by magnitude so negative distances work; the sign comes back
			// when each ease step is scaled by distance.
			float remainingDistance = Mathf.Abs(distance);

			float t = 0;
			float previousEase = 0;
			isRunning = true;
      StartCoroutine("FootSteps");
			while(remainingDistance > 0.0f)
			{					
				yield return null;

				t += Time.deltaTime;
				t = Mathf.Clamp(t, 0.0f, duration);
				float currentEase = Easing.Ease(0.0f, 1.0f, duration, t, easeType);
				
				// Each frame moves by how far the ease advanced: if it reads 0.3 then 0.5, a
				// distance of 10 moves 2.
				float easeThisFrame = currentEase - previousEase;
				previousEase = currentEase;
				
				float distanceThisFrame = distance * easeThisFrame;
				float distanceThisFrameAbs = Mathf.Abs(distanceThisFrame);

				// Overshoot is capped to what remains, and a zero ease step moves the whole
				// remainder, so the loop ends once the ease stops advancing.
				if(distanceThisFrameAbs > remainingDistance ||
					 easeThisFrame == 0)
				{
					distanceThisFrameAbs = remainingDistance;
					distanceThisFrame = distance < 0 ? 
						-remainingDistance : remainingDistance;
				}

				remainingDistance -= distanceThisFrameAbs;

				// Listeners receive null for the player and a signed distance.
				onPlayerMovedDelegate(null, distanceThisFrame);
			}

			anim.SetFloat("Speed", 0.0f);
      isRunning = false;
      StopCoroutine("FootSteps");
		}
		else
		{
			onPlayerMovedDelegate(null, distance);
		}

	}

  public IEnumerator FootSteps(){
    // Plays two footsteps per pass, each followed by the configured gap, until
    // MoveAbsoluteDistance clears isRunning or stops this coroutine by name.
    while(isRunning){
     
			MasterAudio.PlaySound(footstepSound);
      yield return new WaitForSeconds(footStepsSoundSpeed);
			MasterAudio.PlaySound(footstepSound);
      yield return new WaitForSeconds(footStepsSoundSpeed);
    }
  }

}
