/*
 * Shows and hides a car's particle effects for nitro, crashes, pickups, ramp falls, the initial
 * skid and the shield by switching assigned GameObjects on and off. Start caches each effect's
 * ParticleSystem duration and deactivates the effects. Most Enable methods then activate one
 * effect, sometimes place it, and start a coroutine that waits that cached duration before
 * deactivating it again. Nitro works differently: the object stays active and is switched by
 * toggling emission on every system cached in nitroParticles. Crashes choose one of three effects
 * from their flags and share a single DisableCrash coroutine that is started and stopped by name.
 */
using UnityEngine;
using System.Collections;

public class ParticlesSystem : MonoBehaviour
{
	public GameObject startNitro;
	/// <summary>
	/// Its own ParticleSystem and those found by InitParticles' child search are cached in
	/// nitroParticles, which EnableNitro, DisableNitro and IsNitroActive use.
	/// </summary>
	public GameObject nitro; 

	public GameObject crash;
	public GameObject crashText;
	public GameObject crashSideCar;
	public GameObject crashSideCarText;
	public GameObject crashNitro;
	public GameObject crashNitroText;
	public GameObject coin;
	public GameObject bill;
	public GameObject item;
	public GameObject fallRamp;
	public GameObject derrapeInicial;
	public GameObject shield;
	public GameObject coinBag;

	public GameObject visualEffectIdle;

	public GameObject getBill;

	/// <summary>
	/// Side offsets are set up for an obstacle on the +x side. EnableCrash mirrors them for the
	/// other side by negating x.
	/// </summary>
	public Vector3 crashSidePos;
	public Vector3 crashPosText;

	public Vector3 crashSideCarPos;
	public Vector3 crashSideCarPosText;

	public Vector3 crashNitroPos;

	public Vector3 crashFrontPos;

	public float coinY = 0.1f;
	/// <summary>
	/// Local position used in place of the hit position while the Controller reports a ramp.
	/// </summary>
	public Vector3 coinPosRamp = new Vector3 (0, 0, 1.1f);

	public float billY = 0.4f;

	public float itemY = 1.5f;

	public float coinBagY = 0.4f;

	/// <summary>
	/// Set by EnableNitro and DisableNitro. EnableCrash's parameter of the same name hides this
	/// field inside that method.
	/// </summary>
	[HideInInspector]
	public bool isNitroActive;


	/// <summary>
	/// Filled in InitParticles from each effect's ParticleSystem duration and used as the wait
	/// before hiding. They stay 0 for unassigned effects or before Start has run.
	/// </summary>
	private float startNitroDuration;
	private float crashDuration;
	private float crashSideCarDuration;
	private float crashNitroDuration;
	private float coinDuration;
	private float billDuration;
	private float itemDuration;
	private float fallRampDuration;
	private float derrapeInicialDuration;
	private float coinBagDuration;

	private ParticleSystem[] nitroParticles;

	/// <summary>
	/// Durations are only known after this runs, so an effect enabled earlier waits zero seconds
	/// before hiding.
	/// </summary>
	void Start ()
	{
		isNitroActive = false;
		InitParticles ();
	}

	private void InitParticles ()
	{
		if (startNitro != null) {
			startNitroDuration = startNitro.GetComponent <ParticleSystem> ().duration;
			startNitro.SetActive (false);
		}

		if (nitro != null) {
			var particles = nitro.GetComponentsInChildren <ParticleSystem> ();

			// Sized one larger than the search result so the root's own system fits in the last
			// slot. For example, 3 found systems give length 4: indices 0 to 2 from the search and
			// 3 for the root.
			nitroParticles = new ParticleSystem[particles.Length + 1];
			for (var i = 0; i < particles.Length; i++) {
				var p = particles [i];
				// Emission is turned off instead of deactivating nitro, so EnableNitro only has to
				// switch emission back on.
				p.enableEmission = false;
				nitroParticles [i] = p;
			}

			nitroParticles [nitroParticles.Length - 1] = nitro.GetComponent <ParticleSystem> ();
		}

		if (crash != null) {
			crashDuration = crash.GetComponent <ParticleSystem> ().duration;
			crash.SetActive (false);
		}

		if (crashSideCar != null) {
			crashSideCarDuration = crashSideCar.GetComponent <ParticleSystem> ().duration;
			crashSideCar.SetActive (false);
		}

		if (crashNitro != null) {
			crashNitroDuration = crashNitro.GetComponent <ParticleSystem> ().duration;
			crashNitro.SetActive (false);
		}

		if (coin != null) {
			coinDuration = coin.GetComponent <ParticleSystem> ().duration;
			coin.SetActive (false);
		}

		if (bill != null) {
			billDuration = bill.GetComponent <ParticleSystem> ().duration;
			bill.SetActive (false);
		}

		if (item != null) {
			itemDuration = item.GetComponent <ParticleSystem> ().duration;
			item.SetActive (false);
		}

		if (fallRamp != null) {
			fallRampDuration = fallRamp.GetComponent <ParticleSystem> ().duration;
			fallRamp.SetActive (false);
		}

		if (derrapeInicial != null) {
			derrapeInicialDuration = derrapeInicial.GetComponent <ParticleSystem> ().duration;
			derrapeInicial.SetActive (false);
		}

		// The shield has no duration or timer and is only switched by EnableShield and
		// DisableShield.
		if (shield != null) {
			shield.SetActive (false);
		}

		if (coinBag != null) {
			coinBagDuration = coinBag.GetComponent <ParticleSystem> ().duration;
			coinBag.SetActive (false);
		}

		if (getBill != null) {
			getBill.SetActive (false);
		}
	}

	/// <summary>
	/// Deactivates every effect at once. Pending disable coroutines keep running and deactivate
	/// their objects again later. getBill and visualEffectIdle are left untouched.
	/// </summary>
	public void DisableAll ()
	{
		if (startNitro != null) {
			startNitro.SetActive (false);
		}

		if (nitro != null) {
			nitro.SetActive (false);
		}

		if (crashSideCar != null) {
			crashSideCar.SetActive (false);
		}

		if (crashNitro != null) {
			crashNitro.SetActive (false);
		}

		if (crash != null) {
			crash.SetActive (false);
		}

		if (coin != null) {
			coin.SetActive (false);
		}

		if (bill != null) {
			bill.SetActive (false);
		}

		if (coinBag != null) {
			coinBag.SetActive (false);
		}

		if (item != null) {
			item.SetActive (false);
		}
		
		if (fallRamp != null) {
			fallRamp.SetActive (false);
		}

		if (derrapeInicial != null) {
			derrapeInicial.SetActive (false);
		}

		if (shield != null) {
			shield.SetActive (false);
		}
	}

	public void EnableStartNitro ()
	{
		if (startNitro != null) {
			startNitro.SetActive (true);
			StartCoroutine (DisableStartNitro ());
		}
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so the wait does not advance while Time.timeScale is 0.
	/// When paused, an extra fixed-update yield is taken before the wait and again before hiding.
	/// </summary>
	public IEnumerator DisableStartNitro ()
	{

		if (startNitro != null) {

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds (startNitroDuration);

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			startNitro.SetActive (false);

		}
	}
	
	/// <summary>
	/// Reactivates the object, which DisableAll may have switched off, then turns on emission on
	/// every cached system.
	/// </summary>
	public void EnableNitro ()
	{
		isNitroActive = true;
		if (nitro != null) {
			nitro.SetActive (true);
			
			foreach (var particles in nitroParticles) {
				particles.enableEmission = true;
			}
		}
	}
	
	/// <summary>
	/// ParticleSystem.Pause also pauses child systems under its default argument, and Play below
	/// resumes them the same way.
	/// </summary>
	public void PauseNitro ()
	{
		if (nitro != null) {
			nitro.GetComponent <ParticleSystem> ().Pause ();
		}
	}
	
	public void ResumeNitro ()
	{
		if (nitro != null) {
			nitro.GetComponent <ParticleSystem> ().Play ();
		}
	}
	
	/// <summary>
	/// Only emission is stopped, and the object stays active, so particles already emitted play
	/// out.
	/// </summary>
	public void DisableNitro ()
	{
		isNitroActive = false;
		if (nitro != null) {
			foreach (var particles in nitroParticles) {
				particles.enableEmission = false;
			}
		}
	}

	/// <summary>
	/// Reads the first cached system's emission instead of the isNitroActive field. It needs nitro
	/// to be assigned, because nitroParticles is only built then.
	/// </summary>
	public bool IsNitroActive ()
	{
		return nitroParticles [0].enableEmission;
	}

	public void EnableShield ()
	{
		if (shield != null) {
			shield.SetActive (true);
		}
	}
	
	public void DisableShield ()
	{
		if (shield != null) {
			shield.SetActive (false);
		}
	}
	
	/// <summary>
	/// The flags set the priority: nitro first, then a side hit with a car, then any other crash,
	/// giving crashType 0, 1 or 2. If the chosen effect is already showing, the pending
	/// DisableCrash is stopped and the object is toggled off and on so its particles restart.
	/// </summary>
	public void EnableCrash (Vector3 obstaclePos, bool isFrontCrash, bool isCrashSideWithCar, bool isNitroActive)
	{
		int crashType;
		if (isNitroActive) {
			crashType = 0;
			if (crashNitro != null) {
				if (crashNitro.activeSelf) {
					// Stopping by name stops every running DisableCrash, including ones that are
					// hiding a different crash type.
					StopCoroutine ("DisableCrash");
					crashNitro.SetActive (false);
				}
				crashNitro.SetActive (true);
				crashNitro.transform.localPosition = crashNitroPos;
			}
		} else if (isCrashSideWithCar) {
			crashType = 1;
			if (crashSideCar != null) {
				if (crashSideCar.activeSelf) {
					StopCoroutine ("DisableCrash");
					crashSideCar.SetActive (false);
				}
				crashSideCar.SetActive (true);
				// obstaclePos.x is compared with this object's local x. A larger x keeps the
				// configured offsets, and a smaller x mirrors them, so (0.8, 0.5, 0) becomes
				// (-0.8, 0.5, 0). With equal x, the effect keeps its previous position.
				if (obstaclePos.x > transform.localPosition.x) {
					
					crashSideCar.transform.localPosition = crashSideCarPos;
					if (crashSideCarText != null) {
						crashSideCarText.transform.localPosition = crashSideCarPosText;
					}
				} else if (obstaclePos.x < transform.localPosition.x) {
					
					crashSideCar.transform.localPosition = new Vector3 (-crashSideCarPos.x, crashSideCarPos.y, crashSideCarPos.z);
					if (crashSideCarText != null) {
						crashSideCarText.transform.localPosition = new Vector3 (-crashSideCarPosText.x, crashSideCarPosText.y, crashSideCarPosText.z);
					}
				}
			}
		} else {
			crashType = 2;
			if (crash != null) {
				if (crash.activeSelf) {
					StopCoroutine ("DisableCrash");
					crash.SetActive (false);
				}
				crash.SetActive (true);
				// A front crash uses crashFrontPos and leaves crashText where it was.
				if (isFrontCrash) {
					crash.transform.localPosition = crashFrontPos;
				} else if (obstaclePos.x > transform.localPosition.x) {
					
					crash.transform.localPosition = crashSidePos;
					if (crashText != null) {
						crashText.transform.localPosition = crashPosText;
					}
				} else if (obstaclePos.x < transform.localPosition.x) {
					
					crash.transform.localPosition = new Vector3 (-crashSidePos.x, crashSidePos.y, crashSidePos.z);
					if (crashText != null) {
						crashText.transform.localPosition = new Vector3 (-crashPosText.x, crashPosText.y, crashPosText.z);
					}
				}
			}
		}
		// Started by name so that the StopCoroutine("DisableCrash") calls above can cancel it.
		StartCoroutine ("DisableCrash", crashType);
	}
	
	/// <summary>
	/// crashType selects which duration to wait and which object to hide. Any value other than 0 or
	/// 1 takes the general crash branch.
	/// </summary>
	public IEnumerator DisableCrash (int crashType)
	{
		if (crashType == 0) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (crashNitroDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			if (crashNitro != null) {
				crashNitro.SetActive (false);
			}
		} else if (crashType == 1) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (crashSideCarDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			if (crashSideCar != null) {
				crashSideCar.SetActive (false);
			}
		} else {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (crashDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			if (crash != null) {
				crash.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Needs a Controller component on this GameObject. Calling this again while the coin is
	/// showing starts a second DisableCoin without stopping the first, so the earlier one can hide
	/// the new coin sooner.
	/// </summary>
	public void EnableCoin (Vector3 pos)
	{
		if (coin != null) {
			if (gameObject.GetComponent <Controller> ().IsRamp ()) {
				coin.transform.localPosition = coinPosRamp;
			} else {
				// World position raised by coinY, so a hit at y 2 with the default 0.1 shows the
				// coin at y 2.1.
				coin.transform.position = new Vector3 (pos.x, pos.y + coinY, pos.z);
			}
			coin.SetActive (true);
			StartCoroutine (DisableCoin ());
		}
	}

	public void EnableCoinBag (Vector3 pos)
	{
		if (coinBag != null) {
			// Same pattern as the coin, raised by coinBagY, so y 2 becomes 2.4 with the default
			// value.
			coinBag.transform.position = new Vector3 (pos.x, pos.y + coinBagY, pos.z);
			coinBag.SetActive (true);
			StartCoroutine (DisableCoinBag ());
		}
	}

	public IEnumerator DisableCoinBag ()
	{
		if (coinBag != null) {

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds (coinBagDuration);

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			coinBag.SetActive (false);

		}
	}

	public IEnumerator DisableCoin ()
	{
		if (coin != null) {

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds (coinDuration);

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			coin.SetActive (false);

		}
	}


	public void EnableBill (Vector3 pos)
	{
		if (bill != null) {
			// Raised by billY, so a hit at y 1 shows the bill at y 1.4 with the default value.
			bill.transform.position = new Vector3 (pos.x, pos.y + billY, pos.z);
			bill.SetActive (true);
			StartCoroutine (DisableBill ());
		}
	}
	
	public IEnumerator DisableBill ()
	{
		if (bill != null) {

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds (billDuration);

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			bill.SetActive (false);

		}
	}


	public void EnableItem (Vector3 pos)
	{
		if (item != null) {
			// Unlike the other pickups, the item keeps its current height and itemY shifts z
			// instead, so z 10 becomes 11.5 with the default value.
			item.transform.position = new Vector3 (pos.x, item.transform.position.y, pos.z + itemY);
			item.SetActive (true);
			StartCoroutine (DisableItem ());
		}
	}
	
	public IEnumerator DisableItem ()
	{
		if (item != null) {

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds (itemDuration);

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			item.SetActive (false);

		}
	}

	/// <summary>
	/// No repositioning here: fallRamp shows wherever it is placed.
	/// </summary>
	public void EnableFallRamp ()
	{
		if (fallRamp != null) {
			fallRamp.SetActive (true);

			StartCoroutine (DisableFallRamp ());
		}
	}

	public IEnumerator DisableFallRamp ()
	{
		if (fallRamp != null) {

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds (fallRampDuration);

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			fallRamp.SetActive (false);

		}
	}

	/// <summary>
	/// After the skid's duration, its coroutine also hides visualEffectIdle.
	/// </summary>
	public void EnableDerrapeInicial ()
	{
		if (derrapeInicial != null) {
			derrapeInicial.SetActive (true);
			
			StartCoroutine (DisableDerrapeInicial ());
		}
	}

	public IEnumerator DisableDerrapeInicial ()
	{
		if (derrapeInicial != null) {
			
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			yield return new WaitForSeconds (derrapeInicialDuration);

			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}

			derrapeInicial.SetActive (false);
			
		}

		// This runs even when derrapeInicial is unassigned, and then visualEffectIdle is hidden
		// without any wait.
		if (visualEffectIdle != null) {
			visualEffectIdle.SetActive (false);
		}
	}
}
