/*
 * Each frame, copies the first player's food, minerals, population over its cap, and dna from
 * GameData into four interface labels.
 */
using UnityEngine;

public class ResourceGUI : MonoBehaviour {

	[SerializeField]
	private InterfaceObject foodAmount;
	[SerializeField]
	private InterfaceObject moneyAmount;
	[SerializeField]
	private InterfaceObject popCapAmount;
	[SerializeField]
	private InterfaceObject dnaAmount;

	public void Update () {
		// The int cast truncates toward zero, so 12.9 food shows as 12.
		foodAmount.Text = ((int)GameData.players [0].food).ToString ();
		moneyAmount.Text = ((int)GameData.players [0].minerals).ToString ();
		popCapAmount.Text = GameData.players [0].population + " / " + GameData.players [0].populationCap;
		dnaAmount.Text = GameData.players [0].dna.ToString ();
	}
}
