using UnityEngine;

/// <summary>
/// Bar that shows Value as a number of pieces out of maxPieces, rebuilding the pieces only when
/// that number changes.
/// </summary>
public class GUIBar : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// maximum value getable
    /// </summary>
    [SerializeField]
    private float maxValue = 100f;
    /// <summary>
    /// The starting value
    /// </summary>
    [SerializeField]
    private float startValue;

    /// <summary>
    /// maximum amount of bar pieces you can have
    /// </summary>
    [SerializeField]
    private int maxPieces = 10;
    /// <summary>
    /// InterfaceObject that handles all the bar pieces
    /// </summary>
    [SerializeField]
    private InterfaceObject piecesGroup;

    private int lastAmount;

    [SerializeField]
    private bool testMode = true;

    public float Value { get; set; }
    #endregion

    #region Core

    private void Awake()
    {
        Value = startValue;
        int amount = CalculateAmount();
        piecesGroup.SetGroups(amount);
        lastAmount = amount;

        if(testMode)
        {
            // In test mode Value rises by 0.1 every 0.01 seconds and wraps to zero past maxValue,
            // so the bar cycles on its own.
            InvokeRepeating("ChangeValue", 0.01f, 0.01f);
        }
    }

    private void OnDisable()
    {
        piecesGroup.SetActive(false, true);
    }

    private void OnEnable()
    {
        piecesGroup.SetActive(true, true);
    }

    private void ChangeValue()
    {
        Value += 0.1f;
        if(Value > maxValue)
        {
            Value = 0f;
        }
    }

    /// <summary>
    /// Updates every frame for any change
    /// </summary>
    private void Update()
    {
        // Pieces are rebuilt only when the rounded count changes, not on every small change of
        // Value.
        int amount = CalculateAmount();
        if (amount != lastAmount)
        {
            piecesGroup.SetGroups(amount);
        }
        lastAmount = amount;
    }

    /// <summary>
    /// Calculate amount of pieces from maxValue, maxPieces and current Value
    /// </summary>
    private int CalculateAmount()
    {
        // Values above maxValue are clamped here, which also writes the clamp back into Value.
        if (Value > maxValue)
        {
            Value = maxValue;
        }

        // With maxValue 100 and maxPieces 10, a Value of 46 gives 4.6 and rounds to 5 pieces. A
        // maxValue of zero would divide by zero.
        return Mathf.RoundToInt(Value / maxValue * maxPieces);
    }

    #endregion
}
