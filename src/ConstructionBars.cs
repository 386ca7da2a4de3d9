using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the list of visible construction bars and refreshes each one in turn.
/// </summary>
public class ConstructionBars : MonoBehaviour
{
    #region Variables

    

    /// <summary>
    /// The prefab to instantiate when creating a new constructionBar
    /// </summary>
    public InterfaceObject constructionBarInterfaceObject;

    /// <summary>
    /// All constructionBars that needs update
    /// </summary>
    public List<ConstructionBarGUI> constructionBars = new List<ConstructionBarGUI>();

    

    /// <summary>
    /// Access to the ConstructionBars instance
    /// </summary>
    public static ConstructionBars Instance
    {
        get;
        private set;
    }
    #endregion

    #region Core

    private void Awake()
    {
        Instance = this;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Update constructionBar's position and health
    /// </summary>
    public void UpdateHealthBars()
    {
        // The canvas manager is told the count first so it has a slot for every index used in the
        // loop.
        CanvasConstructionBarManager.Instance.UpdateConstructionBarCount(constructionBars.Count);
        
        for (int i = 0; i < constructionBars.Count; i++)
        {
            constructionBars[i].UpdatePosition();
            CanvasConstructionBarManager.Instance.UpdateConstructionBar(i);
        }
    }

    

    #endregion
}
