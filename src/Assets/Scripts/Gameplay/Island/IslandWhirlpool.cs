/*
 * Hides a whirlpool at startup and later grows, spins and shrinks it. Init stores the authored
 * scale as the full size, then collapses the object to zero scale and deactivates it. Show starts
 * the spin and schedules a five-second grow to full size. Hide shrinks it over two seconds and
 * then stops the spin and deactivates it.
 */
using UnityEngine;

public class IslandWhirlpool : JellySingleton<IslandWhirlpool, IslandWhirlpool>
{
    public GameObject RotatingWhirlpool;

    private bool _isRotating;
    private ScaleTween _scaleTween;
    private Vector3 _maxScale;

    public override void Init()
    {
        _maxScale = gameObject.transform.localScale;
        gameObject.transform.localScale = Vector3.zero;
        gameObject.SetActive(false);

        _scaleTween = gameObject.GetComponent<ScaleTween>();
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (_isRotating)
        {
            // At 100 degrees per second around local Y, a 60 fps frame turns it about 1.67
            // degrees; the negative sign sets the direction.
            float delta = Time.deltaTime * -100f;
            RotatingWhirlpool.transform.Rotate(0f, delta, 0f);
        }
    }

    /// <summary>
    /// It's assumed that delay is greater than zero, because it starts scaling up during the process 
    /// of hiding the whirlpool, so they'd oppose each other if delay == 0.
    /// </summary>
    public void Show(float delay)
    {
        _isRotating = true;
        gameObject.SetActive(true);
        // Drops any pending Hide callback, so a shrink still running cannot deactivate the
        // whirlpool after it has been shown again.
        _scaleTween.OnTweenComplete = null;
        Invoke("ScaleUp", delay);
    }

    private void ScaleUp()
    {
        _scaleTween.Play(_maxScale, 5f, Easing.EaseType.EaseOutQuad, 0f, false);
    }

    public void Hide()
    {
        // An inactive whirlpool has nothing to shrink, so it goes straight to the final stopped
        // state.
        if (!gameObject.activeSelf)
        {
            FinishScaleDown();
        }
        else
        {
            _scaleTween.OnTweenComplete = FinishScaleDown;
            _scaleTween.Play(Vector3.zero, 2f, Easing.EaseType.EaseOutQuad, 0f, false);
        }
    }

    private void FinishScaleDown()
    {
        _isRotating = false;
        gameObject.SetActive(false);
    }
}
