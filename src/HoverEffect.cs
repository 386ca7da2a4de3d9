/*
 * Shows a hover marker while the mouse is over this object and destroys it on exit or destroy. The
 * marker prefab comes from UnitSelection.Instance, picked by the first true flag in the order
 * Neutral, Enemy, Item, PlayerUnit, Building, EnemyBuilding. Update keeps the marker at this
 * object's position. The building flags turn the effect off while the building body is inactive.
 */
using UnityEngine;

public class HoverEffect : MonoBehaviour
{

	private Transform hover;
	private Projector hoverProjector;
	public float hoverSize = 1;
    /// <summary>
    /// Neutral defaults to true and is tested first, so it must be cleared before any other flag
    /// can pick its prefab.
    /// </summary>
    public bool Neutral = true;
    public bool Enemy;
    public bool Item;
    public bool PlayerUnit;
	public bool Building;
	public bool EnemyBuilding;
	
	private RaycastHit hit;
	private UnitSelection USelect;

	private Collider thisCollider;
	private HiveObject hObject;
	private Building thisBuilding;
	
    private void Start()
    {
        thisBuilding = GetComponent<Building>();
        USelect = Camera.main.gameObject.GetComponent<UnitSelection>();
		hObject = GetComponent<HiveObject>();
	}
	
    // Update is called once per frame
    private void Update()
    {
		if (Building || EnemyBuilding) {
			if (thisBuilding != null && !thisBuilding.buildingBody.gameObject.activeSelf) {
				return;
			}
		}
        if (hover != null)
        {
			// During a cutscene an active marker is hidden and not moved for that frame.
			if (hover.gameObject.activeInHierarchy && GameData.CutSceneIsPlaying())
			{
                if (hover != null)
                    hover.gameObject.SetActive(false);
                return;
			}
			hover.position = transform.position;
        }
    }

	private void OnMouseEnter ()
	{
		if (Building || EnemyBuilding) {
			if (thisBuilding != null && !thisBuilding.buildingBody.gameObject.activeSelf) {
				return;
			}
		}
        if (thisCollider == null)
            thisCollider = gameObject.GetComponent<Collider>();
		// No marker while the cursor is hidden, or while timeScale is 0.99 or lower, as when
		// paused or slowed.
		if (thisCollider != null && Cursor.visible && Time.timeScale > 0.99f)
		{
			// Objects whose fogOfWardisabled is set get no marker.
			if (hObject != null && hObject.fogOfWardisabled)
				return;
            // An existing marker is reused, so repeated enter events do not spawn duplicates.
            if (hover == null)
            {
                if (Neutral)
                {
                    hover = Instantiate(UnitSelection.Instance.hoverNeutral);
                } else if (Enemy)
                {
                    hover = Instantiate(UnitSelection.Instance.hoverEnemy);
                } else if (Item)
                {
                    hover = Instantiate(UnitSelection.Instance.hoverItem);
                } else if (PlayerUnit)
                {
                    hover = Instantiate(UnitSelection.Instance.hoverPlayer);
				}else if (Building)
				{
						hover = Instantiate(UnitSelection.Instance.hoverBuilding);
				}else if (EnemyBuilding)
				{
						hover = Instantiate(UnitSelection.Instance.hoverEnemyBuilding);
				}

                hoverProjector = hover.GetComponentInChildren<Projector>();
            }
            if (hoverProjector != null)
			{
				// The projection size follows hoverSize, so each object can set its own marker
				// size.
				hoverProjector.orthographicSize = hoverSize;
			}
		}
		// This runs even when the marker branch above was skipped. Only the first selected unit is
		// checked, and only when its Player is 0.
		if (Enemy && UnitSelection.selectedUnits.Count > 0)
		{
			if (UnitSelection.selectedUnits[0].Player == 0)
			{
				// During attack-move the cursor is left unchanged, as in OnMouseExit.
				if (!USelect.attackMove)
				USelect.SetCursor(USelect.highlightCursor, Vector2.zero);
			}
		}
	}
	
	private void OnMouseExit ()
	{
		//Destroy hover effect
		
		if (hover != null)
		{
			// After Destroy, Unity's equality makes hover compare equal to null, so the next
			// OnMouseEnter creates a new marker.
			Destroy(hover.gameObject);
		}

		if (!USelect.attackMove)
			USelect.SetCursor(UnitSelection.Instance.mainCursor, Vector2.zero);
	}
	
	private void OnDestroy ()
	{
		if (hover != null)
		{
			Destroy(hover.gameObject);
		}
	}
	
}
