/*
 * A selected unit's or building's overlay that follows its transform on screen. Each frame it
 * moves every sprite to the projected position and scales the second sprite by the remaining life.
 */
using UnityEngine;
using UnityEngine.UI;

//This is for managing and showing HP, EXP, atk, def and so on
//of the unit when it is selected.
public class HealthBar : UIElement{
    public Unit unit;
    public Building building;

    Vector3 position = new Vector3();

    Transform unitTransform;
    GameObject canvasBar;

    float colorMaxSize;
    Vector2 colorPosition;

    public override void Initialize(UIManager uUIManager){

    }

    public override void Update(){
        if (unitTransform == null) {
            return;
        }

        position = Controls.MainCamera.WorldToScreenPoint(unitTransform.position);

        for (int x = 0; x < guiElements.Count; x++) {
            // The element at index 1 is the fill bar. Its width fraction is life / maxLife. For
            // example, 50 / 200 gives 0.25, and the bar then moves left by colorMaxSize * 0.75.
            // Life is read from the unit when one is set and from the building otherwise.
            if (x == 1){
                float life = unit != null ? unit.Life : building.Life;
                float maxLife = unit != null ? unit.maxLife : building.maxLife;
                guiElements[x].size.x = life / maxLife;
                guiElements[x].position = position;
                guiElements[x].position.x -= (colorMaxSize - (colorMaxSize * guiElements[x].size.x));
            }else{
                guiElements[x].position = position;
            }
        }
    }
}
