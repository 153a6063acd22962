/*
 * Dispatches the player's trigger contacts by the touched object's name. Pickups change static
 * counters on Character and hide the pickup. Vehicle and board colliders call HeadOnCollision, and
 * vehicles are also knocked back through BackHit. Contacts with runup_col keep the shared
 * countCollider and Character.onRoof in step with OnTriggerExit. Many branches are skipped while
 * the run type is RT_ELF, and names that match no case are only logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public	class	CharacterTrigger	:	MonoBehaviour {
	
	/// <summary>
	/// Counts the runup_col triggers the player is inside. It is static, so all instances share it,
	/// and Character.onRoof is cleared when it reaches zero.
	/// </summary>
	public	static			int						countCollider				=	0;
	public	event			System.Action<Obstacle>				OnCollideEnterEvent;
	
	public	Character				character;
	
	public	AudioListener	LocalAudio;

	public	GameObject		effect_star, effect_stun1, effect_stun2;

	static Dictionary<string, int> dl;
	
		/// <summary>
		/// Spawns the star effect at the player and destroys it after one second; nothing is
		/// awaited, so the coroutine ends in the frame it starts.
		/// </summary>
		IEnumerator StarEffect() {
			
			Destroy(Instantiate(effect_star, transform.position, transform.rotation), 1.0f);

			yield break;

		}

		/// <summary>
		/// Knocks the hit vehicle back at -4, -2, -1, holds it at 0 for 2 seconds, then restores
		/// the speed read on entry. It runs on the vehicle, so hiding the vehicle ends it.
		/// </summary>
		IEnumerator	BackHit	(GameObject ob) {

		float tempspeed = ob.GetComponent<RunPathController>().speed;

		ob.GetComponent<RunPathController>().speed = -4.0f;

		yield return	new	WaitForSeconds(0.1f);

		ob.GetComponent<RunPathController>().speed = -2.0f;

		yield return	new	WaitForSeconds(0.1f);

		ob.GetComponent<RunPathController>().speed = -1.0f;

		yield return	new	WaitForSeconds(0.1f);

		ob.GetComponent<RunPathController>().speed = 0.0f;

		yield return	new	WaitForSeconds(2.0f);

		ob.GetComponent<RunPathController>().speed = tempspeed;

		yield break;

	}

	void	OnTriggerEnter(Collider other) {

		// Matching is by object name, so a renamed prefab or collider child falls through to the
		// default case.
		switch (other.name) {
		case "podarok_01":
			Character.CountPrizes++;
			// Each gift adds one prize and five seconds to Character.TimeToFinish.
			Character.TimeToFinish += 5.0f;
			other.gameObject.SetActive(false);
			break;
		case "Star":
			// The star value comes from Shop.StarsAdd, not a fixed count of one.
			Character.CountStars += Shop.StarsAdd;
			other.gameObject.SetActive(false);
			character.LocalAudio.audio.PlayOneShot(character.pickup_coin);
			StartCoroutine("StarEffect");
			break;
		case "motoroller_01":
			// The scooter is ignored in elf mode and while the elf fly animation plays; it stays
			// active in those cases, so it can still be picked up later.
			if (character.m_runType != Character.RunType.RT_ELF && !character.model.animation.IsPlaying(character.animationElfFly.name)) {
				character.SetRunType(Character.RunType.RT_MOTOROLLER);
				other.gameObject.SetActive(false);
			}
			break;
		case "roket_01":
			Character.st_rockets++;
			character.LocalAudio.audio.PlayOneShot(character.rocketpickup);
			if (character.m_runType != Character.RunType.RT_ELF) {
				// With Shop.RocketCount above zero, rockets are banked. Each pickup below the
				// limit raises CurrentRocketCount and sets the slider to count / MaxRocketCount,
				// and a pickup at the limit switches to rocket mode. Example: with RocketCount 3
				// and MaxRocketCount 3, a count of 2 becomes 3 with the slider at 1.0, and the
				// next pickup switches. With RocketCount zero, every pickup switches at once.
				if (Shop.RocketCount > 0) {
					UISlider roketSlider = GameObject.Find("Progress Bar - Rocket").GetComponent<UISlider>();
					if (Character.CurrentRocketCount >= Shop.RocketCount) {
						character.SetRunType(Character.RunType.RT_ROKET);
					}
					else {
						Character.CurrentRocketCount++;
						roketSlider.sliderValue = (float)Character.CurrentRocketCount / Shop.MaxRocketCount;
					}
				}
				else {
					character.SetRunType(Character.RunType.RT_ROKET);
				}
				other.gameObject.SetActive(false);
			}
			break;
		case "Jeep":
		case "Sedan_green":
		case "Sedan_orenge":
		case "Sedan_purple":
		case "SedanGreen":
		case "SedanOrenge":
		case "SedanPurpl":
		case "truck_green":
		case "truck_red":
		case "truck_yellow":
		case "TruckGreen":
		case "TruckRed":
		case "TruckYellow":
		case "Bus":
		case "Double_Bus":
		case "WoodTrack":
				// The vehicle's RunPathController is on the collider's parent. A hit counts only
				// outside elf mode, against a vehicle whose speed is not zero, and while the
				// player is not on a roof (onRoof 0).
				if (character.m_runType != Character.RunType.RT_ELF  && other.transform.parent.gameObject.GetComponent<RunPathController>().speed != 0 
		    & Character.onRoof == 0) {

					// The hit and head sounds both go through PlayOneShot, so they overlap rather
					// than cut each other off.
					character.LocalAudio.audio.PlayOneShot(character.hit);
				other.transform.parent.gameObject.GetComponent<RunPathController>().StartCoroutine(BackHit(other.transform.parent.gameObject));
				character.HeadOnCollision(other.transform.parent.gameObject);
					character.LocalAudio.audio.PlayOneShot(character.head1);
				}
			break;
		case "stop_col":

			// stop_col sits two levels below the vehicle, so its controller is on the grandparent.
			// Only a vehicle moving forward (speed above 0) counts, and a collider whose parent is
			// B_snow_car is ignored.
			if (character.m_runType != Character.RunType.RT_ELF && other.transform.parent.transform.parent.gameObject.GetComponent<RunPathController>().speed > 0 
			    & Character.onRoof == 0 & other.transform.parent.gameObject.name != "B_snow_car") {
				
				character.LocalAudio.audio.PlayOneShot(character.hit);
				other.transform.parent.transform.parent.gameObject.GetComponent<RunPathController>().StartCoroutine(BackHit(other.transform.parent.transform.parent.gameObject));
				character.HeadOnCollision(other.transform.parent.transform.parent.gameObject);
				character.LocalAudio.audio.PlayOneShot(character.head2);
			}
			
			break;
		case "Board_up":
			if (character.m_runType != Character.RunType.RT_ELF) {
				character.LocalAudio.audio.PlayOneShot(character.hit);
				// Board_up counts as a hit whenever the player is outside elf mode, whatever
				// animation plays.
				character.HeadOnCollision(other.transform.parent.gameObject);
			}
			break;
		case "Board_down":
		case "Board_middle":
			Debug.Log(character.animationSlideDown.name);
			// The lower boards hit only when no slide (on foot or scooter) and no elf fly
			// animation is playing; passing under during one of those counts as a good slide.
			if (!(character.model.animation.IsPlaying(character.animationSlideDown.name) | character.model.animation.IsPlaying(character.animationMotorollerSlideDown.name) | character.model.animation.IsPlaying(character.animationElfFly.name))) {
				
				character.LocalAudio.audio.PlayOneShot(character.hit);
				character.HeadOnCollision(other.transform.parent.gameObject);
				
			}
			else {
				Character.st_slide_good++;
			}
			break;
		case "left_col":
		case "right_col":
			if (character.m_runType != Character.RunType.RT_ELF) {
				// Side walls only raise Character.SideCollision and play a sound here.
				Character.SideCollision = true;
				character.LocalAudio.audio.PlayOneShot(character.hit);
			}
			break;
		case "B_Pricep_01":
			Debug.Log("character.JumpUp();");
			
			
			break;
		case "runup_col":
			if (character.m_runType != Character.RunType.RT_ELF) {
				// Marks this runup collider as touched; OnTriggerExit clears the flag and lowers
				// the count.
				other.gameObject.GetComponent<runup>().detect_clsn = true;
				countCollider++;
				if (!character.model.animation.IsPlaying(character.animationHeadOnCollision.name)) {
					
					// onRoof keeps the highest roof met: the collider's local z times its parent's
					// x scale. Example: z 2 under scale 1.5 gives 3, which replaces a current 2.5.
					Character.onRoof = Mathf.Max(Character.onRoof, other.gameObject.transform.localPosition.z * other.gameObject.transform.parent.transform.localScale.x);
					
					switch (character.m_runType) {
					case Character.RunType.RT_NORMAL:
						// Restarts the run animation unless a slide is playing, in which case the
						// slide is kept.
						character.model.animation.Play( (character.model.animation.IsPlaying(character.animationSlideDown.name)) ? character.animationSlideDown.name : character.animationRun.name );
						break;
					case Character.RunType.RT_MOTOROLLER:
						character.model.animation.Play((character.model.animation.IsPlaying(character.animationMotorollerSlideDown.name)) ? character.animationMotorollerSlideDown.name : character.animationMotorollerRun.name);
						break;
					}
					
				}
				else {
					// During a head-on collision animation the roof state drops at once: the count
					// resets to 0, so onRoof becomes 0.
					countCollider = 0;
					Character.onRoof = (countCollider == 0) ? 0 : Character.onRoof;
				}
			}
			break;
		case "jump_col":
			if (character.m_runType != Character.RunType.RT_ELF) {
				Character.st_jumps_over_car++;
				// jump collider
				UISlider elfSlider = GameObject.Find("Progress Bar - Elf").GetComponent<UISlider>();
				// Elf charge per jump depends on the saved ElfType. Types 0, 1 and 2 use 5, 9 or
				// 13 slider steps and add 1/4, 1/8 or 1/12, so an empty bar fills in 4, 8 or 12
				// jumps. A slider at exactly 1 gets nothing added, and any other ElfType leaves it
				// unchanged.
				int elfType = PlayerPrefs.GetInt("ElfType");
				switch (elfType) {
				case 0:
					elfSlider.numberOfSteps = 5;
					elfSlider.sliderValue += (elfSlider.sliderValue == 1) ? 0.0f : 1f/4;					
					break;
				case 1:
					elfSlider.numberOfSteps = 9;
					elfSlider.sliderValue += (elfSlider.sliderValue == 1) ? 0.0f : 0.5f/4;	
					break;
				case 2:
					elfSlider.numberOfSteps = 13;
					elfSlider.sliderValue += (elfSlider.sliderValue == 1) ? 0.0f : 0.333333333f/4;
					break;
				}
			}
			break;

		case "ARKA_checkpoint":

			Debug.Log("ARKA_checkpoint");

			// The fireworks belong to the Obstacle two levels above the checkpoint collider and
			// are switched on before the checkpoint upgrade.
			foreach (var item in	other.transform.parent.parent.gameObject.GetComponent<Obstacle>().fireworks)
			{
				item.SetActive(true);
			}

			character.UpgradeCheckpoint();

			character.LocalAudio.audio.PlayOneShot(character.run_checkpoint);

			break;

		case "long_jump_col":
			// Long jump fires in every run type except RT_NORMAL, elf mode included.
			if ( character.m_runType != Character.RunType.RT_NORMAL ) {
				character.LongJumpUp();
			}
			break;
		case "trigger":
			break;
		default:
			// Unlisted names have no effect beyond this log line.
			Debug.Log("New Col: " + other.name);
				break;
		}
	}

	void OnTriggerExit(Collider other) {
		// Exits are ignored in elf mode; otherwise the count drops, never below 0, and onRoof
		// clears once no runup collider remains.
		if (character.m_runType != Character.RunType.RT_ELF && other.name == "runup_col") {
			other.gameObject.GetComponent<runup>().detect_clsn = false;
			if (countCollider > 0) {
				countCollider--;
			}
			Character.onRoof = (countCollider == 0) ? 0 : Character.onRoof;
		}
	}
}
