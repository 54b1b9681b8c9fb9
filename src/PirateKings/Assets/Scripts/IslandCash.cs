/*
 * Shows a dropped cash amount on an island. Show and ShowMultiplied each write the formatted
 * amount into their own text and fire their own animator trigger, and each enable clears both
 * texts and hides the shadow.
 */
using UnityEngine;
using TMPro;

public class IslandCash : MonoBehaviour
{
    private const string DROP_CASH_ANIMATION_TRIGGER = "DropCash";
    private const string DROP_MULTIPLIED_CASH_ANIMATION_TRIGGER = "DropMultipliedCash";

    [SerializeField] private TextMeshPro _cashText;
    [SerializeField] private TextMeshPro _multipliedCashText;

    public GameObject Shadow;
    public float ShadowScaleMultiplier = 2.0f;

    private Animator _animator;

    private void Awake()
    {
        // The Animator must be on the same GameObject. Without it, the Show methods throw on
        // SetTrigger.
        _animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        _cashText.text = string.Empty;
        _multipliedCashText.text = string.Empty;

        Shadow.SetActive(false);
    }

    public void Show(long cashAmount)
    {
        // "N0" uses the current culture's group separators and no decimals; for example, 1234567
        // becomes "1,234,567" under en-US.
        string cashAmountText = cashAmount.ToString("N0");
        _cashText.text = cashAmountText;
        _animator.SetTrigger(DROP_CASH_ANIMATION_TRIGGER);
    }

    public void ShowMultiplied(long cashAmount)
    {
        string cashAmountText = cashAmount.ToString("N0");
        _multipliedCashText.text = cashAmountText;
        _animator.SetTrigger(DROP_MULTIPLIED_CASH_ANIMATION_TRIGGER);
    }
}
