/*
 * Drives a unit that runs at a target and blows up next to it. Init puts a marker on the target
 * and, two seconds later, queues a melee-attack task so the unit closes in. Each frame, Update
 * draws a line from above the unit to the target. The bomb ends in one of two ways: when either
 * unit dies, or when the unit comes within 11 units, which arms the area skill and sets the unit's
 * own life to zero. Both endings call the private Destroy, which plays the death effect, hides the
 * line and marker, strips armor two seconds later and removes the object after 5.5 seconds, while
 * Update fades the model's tint out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChalaBomb : MonoBehaviour
{
	public Unit thisUnit;
	public Unit thisTarget;
	public AoeSkill skill;
	public List<GameObject> armorToHide = new List<GameObject>();
	public ParticleSystem deathEffect;
	public GameObject model;
	public GameObject targetIndicator;
	private GameObject indicator;
	public LineRenderer line;
	private float startT;
	private Color myColor;
	/// <summary>
	/// Cleared when the bomb ends, so the ending runs only once. It also gates the fade.
	/// </summary>
	private bool active = true;
	private Vector3[] positions = new Vector3[2];

	void Start ()
	{
		// Saved so the fade can keep this hue and change only alpha.
		myColor = model.GetComponent<Renderer> ().material.GetColor ("_TintColor");
		line = GetComponent<LineRenderer> ();
	}
	
	void Update ()
	{
		if (thisUnit.Life <= 0 || thisTarget.Life <= 0) {
			if (active) {
				GetComponentInChildren<Projector> ().enabled = false;
				startT = Time.time;
				active = false;
				Destroy ();
			}
		}
		// This runs after the death branch, so if either unit is already dead, active is false and
		// no explosion is armed.
		if(active && Vector3.Distance(thisUnit.transform.position, thisTarget.transform.position) < 11 && thisUnit.Life > 0){
			skill.damageDelay = 1.5f;
			skill.enabled = true;
			thisUnit.Life = 0;
			startT = Time.time;
			active = false;
			Destroy();
		}
		if(!active && model.GetComponent<Renderer> ().material.GetColor ("_TintColor").a > 0){
			// Alpha falls from 1 to 0 over about 2.94 seconds (1 / 0.34), and Lerp clamps after
			// that.
			model.GetComponent<Renderer> ().material.SetColor("_TintColor", Color.Lerp( new Color(myColor.r, myColor.g, myColor.b, 1), new Color(myColor.r, myColor.g, myColor.b, 0), (Time.time - startT) * 0.34f));
		}
		positions [0] = thisUnit.transform.position + new Vector3(0,5,0);
		positions [1] = thisTarget.transform.position;
		line.SetPositions (positions);
	}

	public void Init(){
		StartCoroutine ("Go");
		indicator = Instantiate(targetIndicator, thisTarget.transform.position, Quaternion.identity );
		indicator.transform.parent = thisTarget.transform;
		indicator.transform.rotation = Quaternion.Euler (90, 0, 0);
	}

	IEnumerator Go(){
		yield return new WaitForSeconds(2);
		thisUnit.AddTask( new MeleeAttackTask( thisUnit, thisTarget.transform, false ), true);
	}

	private void Destroy(){
		deathEffect.Play ();
		line.enabled = false;
		if (indicator != null) {
			Destroy(indicator);
		}
		Invoke ("FadeArmor", 2);
		Destroy (gameObject, 5.5f);

	}

	void FadeArmor(){
		model.GetComponent<Renderer> ().materials [1].color = new Color (0, 0, 0, 0);
		foreach(GameObject armor in armorToHide){
			armor.SetActive (false);
		}
	}

	IEnumerator Shoot(){
		while(active){
			yield return new WaitForSeconds(1);
			FireAProjectile ();
		}
	}

	void FireAProjectile()
	{
		if (thisTarget == null || thisUnit == null || thisUnit.goProjectile == null) {
			return;
		}
		
		Vector3 position = thisUnit.ProjectileDefaultPosition.position;

		GameObject projectile = Instantiate (thisUnit.goProjectile, position, thisUnit.ProjectileDefaultPosition.rotation);
		ProjectileScript projectileScript = projectile.GetComponent<ProjectileScript>();
		projectile.SetActive (false);
		projectileScript.unit = thisUnit;
		projectileScript.enemy = thisTarget.transform;
		projectileScript.targetHit = false;
		projectileScript.angle = thisUnit.Angle;
		projectileScript.position = thisUnit.ProjectileDefaultPosition.position;
		projectileScript.transform.position = projectileScript.position;
		
		var speedDivisor = 5f; // delta time fix value
		// Speed is only ever raised. For example, distance 500, speed 1 and fixedDeltaTime 0.02
		// give 500 × 0.02 / 5 = 2, which doubles the speed.
		var adjustSpeed = (Vector3.Distance (thisTarget.transform.position, thisUnit.Position) / projectileScript.speed) * Time.fixedDeltaTime / speedDivisor;
		
		projectileScript.speed = (adjustSpeed > 1) ? (projectileScript.speed*adjustSpeed) : projectileScript.speed;
		projectileScript.gameObject.SetActive (true);

	}
}
