// Stand-in for Coffee.UIExtensions.UIEffect: a UI image effect component that keeps its settings
// (blurFactor, held within 0..1) and draws nothing.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Coffee.UIExtensions
{
    public class UIEffect : UIBehaviour
    {
        float m_BlurFactor = 1f;

        public float blurFactor { get { return m_BlurFactor; } set { m_BlurFactor = Mathf.Clamp01(value); } }
    }
}
