/*
 * An egg that builds a unit group over constructionTime. Start creates and starts the construction
 * and initializes the Building, and Update advances the construction and copies its percentage
 * into the Building. When construction finishes, the hatch effects play once. Two seconds later,
 * Despawn spawns the group's prefab for player 0 and removes the egg after one more second.
 */
using UnityEngine;
using System.Collections;

public class SpawnEgg : MonoBehaviour
{
	public float progressDone = 0;
	public float constructionTime = 0;
	public UnitGroupTypes unitType;
	UnitUnderConstruction unitToBuild;
	public GameObject effect1;
	public ParticleSystem hatch;

	private bool done;

	void Start ()
	{
		unitToBuild = new UnitUnderConstruction (unitType, gameObject.GetComponent<Building> (), constructionTime);
		unitToBuild.StartConstruction ();
		GetComponent<Building> ().Initialize ();
	}
	
	void Update ()
	{
		unitToBuild.Update ();
		GetComponent<Building> ().progressDone = unitToBuild.PercentDone;
		if (unitToBuild.FullyConstructed && !done) {
			//Hatch
			GameObject myEffect = Instantiate (effect1, transform.position, Quaternion.identity);
			myEffect.transform.rotation = Quaternion.Euler (270, 0, 0);
			hatch.Play (true);
			StartCoroutine (Despawn ());
			// FullyConstructed stays true once reached, so this flag keeps the hatch from
			// repeating every frame.
			done = true;
		}
	}

	IEnumerator Despawn ()
	{
		yield return new WaitForSeconds (2); 
		Transform scratchTransform = Instantiate (
		                                 UnitConstructionManager.Instance.UnitPrefabsByType [unitType],
		                                 transform.position,
		                                 Quaternion.identity);
		scratchTransform.GetComponent<UnitGroup>().createdByScript = true;
		scratchTransform.GetComponent<UnitGroup>().Player = 0;
		yield return new WaitForSeconds (1); 
		Destroy (gameObject);
	}
}
