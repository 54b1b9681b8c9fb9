/*
 * Shows a cash amount in a sprite-font text box and can count it to a new value over a fixed
 * number of timed steps while the text pulses in size. UpdateCash either sets the value at once or
 * picks a rounded per-step jump and applies the leftover first. It then starts two InvokeRepeating
 * timers that drive CountNextStep and ScaleTopMenuCash until StopCountingCashAnimation cancels
 * both and restores scale and colors.
 */
using System.Linq;
using MideRel;
using UnityEngine;

public class TopBarCash : MonoBehaviour {
    public float CashTextExpansion;
    public int MaxSteps = 25;
    public Color StealTopColor;
    public Color StealBotColor;
    public Color StealOutlineColor;
    public int CashUpdateInterval = 1;

    private float _interval;
    private exSpriteFont _textBox;
    private long _currentCash;
    private long _jumpValue;
    private long _remainder;
    private int _stepsLeft;
    private bool _topMenuScaledUp;
    private Color _initialTopColor;
    private Color _initialBotColor;
    private Color _initialOutlineColor;
    private bool _changedColor;

    public long CurrentCash {
        get { return _currentCash; }
    }

    void Start() {
        // Seconds between count steps, so the MaxSteps steps together span CashUpdateInterval
        // seconds; with the defaults this is 1/25 = 0.04 s. It is computed once here, so later
        // changes to either field have no effect.
        _interval = (float)CashUpdateInterval / (float)MaxSteps;
        _textBox = GetComponent<exSpriteFont>();
        _initialBotColor = _textBox.botColor;
        _initialTopColor = _textBox.topColor;
        _initialOutlineColor = _textBox.outlineColor;
    }

    public void Shake() {
        GetComponent<Shaker>().Shake(8f, .5f);
    }

    public void UpdateCash(long newCashValue, bool animate = false, bool wasStolen = false) {
        long cashDif = newCashValue - _currentCash;
        // The immediate path cancels every pending Invoke on this behaviour, which stops any
        // running count and pulse, but it leaves the text scale as it is.
        if (!animate || cashDif == 0) {
            CancelInvoke();
            _currentCash = newCashValue;
            UpdateTextBox(newCashValue);
            SetCashColor(false);
            return;
        }
        // The per-step jump is the average step rounded to its leading digit, and the leftover is
        // shown at once. With MaxSteps 25 and a rise of 12345: 12345/25 = 493.8 rounds to 494,
        // Log10 gives 2, roundTo is 100, and 4.94 rounds to 5, so each step adds 500. The
        // remainder 12345 − 12500 = −155 is applied now, and 25 steps of 500 then land exactly on
        // the target.
        float floatOffset = Mathf.Round(cashDif / (float)MaxSteps);
        int sigFigs = Mathf.FloorToInt(Mathf.Log10(floatOffset));
        int roundTo = Mathf.Max(1, Mathf.FloorToInt(Mathf.Pow(10f, sigFigs)));
        _jumpValue = Mathf.RoundToInt(floatOffset / roundTo) * roundTo;

        _remainder = cashDif - (_jumpValue * MaxSteps);
        _currentCash += _remainder;
        UpdateTextBox(_currentCash);
        _stepsLeft = MaxSteps;
        SetCashColor(wasStolen);
        InvokeRepeating("ScaleTopMenuCash", .05f, .05f);
        InvokeRepeating("CountNextStep", _interval, _interval);
    }

    private void SetCashColor(bool stolen) {
        _changedColor = stolen;
        if (stolen) {
            _textBox.topColor = StealTopColor;
            _textBox.botColor = StealBotColor;
            _textBox.outlineColor = StealOutlineColor;
        }
        else {
            _textBox.botColor = _initialBotColor;
            _textBox.topColor = _initialTopColor;
            _textBox.outlineColor = _initialOutlineColor;
        }
    }

    private void CountNextStep() {
        _currentCash += _jumpValue;
        UpdateTextBox(_currentCash);
        _stepsLeft--;
        if (_stepsLeft == 0) {
            StopCountingCashAnimation();
        }
    }

    private void UpdateTextBox(long cashAmount) {
        string val = string.Format("{0}", cashAmount.ToString("N0"));
        _textBox.text = val;
        _textBox.Commit();
    }

    private void ScaleTopMenuCash() {
        _textBox.scale = _topMenuScaledUp ? Vector2.one : Vector2.one * CashTextExpansion;
        _topMenuScaledUp = !_topMenuScaledUp;
    }

    private void StopCountingCashAnimation() {
        _textBox.scale = Vector2.one;
        if (_changedColor) {
            SetCashColor(false);
        }
        CancelInvoke("CountNextStep");
        CancelInvoke("ScaleTopMenuCash");
    }
}
