/*
 * Makes a touchable toggle a linked Slider between zero and its last nonzero value, moving the
 * handle and raising the slider's release callback.
 */
using UnityEngine;

/// <summary>
/// A class to nullify a slider on touch
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class SliderNullifier : UIButton
{
    #region Members

    /// <summary>
    /// Interface
    /// </summary>
    public Slider ToControl;

    /// <summary>
    /// Internals
    /// </summary>
    private float _originalValue = 1;

    #endregion

    #region Unity Methods

    protected override void Awake()
    {
        if (ToControl == null)
        {
            Debug.LogWarning("Slider nullifer has no slider set.");
            Destroy(gameObject);
            return;
        }

        base.Awake();
    }

    public override void OnTouch()
    {
        // Zero is never stored, so a slider at 0.4 drops to 0 on one release and the next release
        // restores 0.4; the initial 1 restores a full slider if it starts at zero.
        if (ToControl.CurrentPercent != 0)
            _originalValue = ToControl.CurrentPercent;

        base.OnTouch();
    }

    public override void OnRelease()
    {
        if (ToControl.CurrentPercent == 0)
            ToControl.UpdatePercentage(_originalValue, true, true);
        else
            ToControl.UpdatePercentage(0, true, true);

        base.OnRelease();
    }

    #endregion
}
