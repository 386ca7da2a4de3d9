/*
 * F1 to F4 set the quality level to indices 0, 2, 4 and 5. When several are held, the later check
 * wins.
 */
using UnityEngine;

public class QualityControl : MonoBehaviour {

    void Quality (){
        if (Controls.F1){
            QualitySettings.SetQualityLevel(0);
        }
        if (Controls.F2) {
            QualitySettings.SetQualityLevel(2);
        }
        if (Controls.F3) {
            QualitySettings.SetQualityLevel(4);
        }
        if (Controls.F4) {
            QualitySettings.SetQualityLevel(5);
        }
    }
}
