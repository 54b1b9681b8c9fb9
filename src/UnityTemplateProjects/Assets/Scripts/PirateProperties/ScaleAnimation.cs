/*
 * Pulses an object's scale each frame from a curve evaluated at accumulated time, multiplied by a
 * default scale. It pauses while an attached UIButton is pressed. Disabling resets the time and
 * scale, so re-enabling restarts the pulse.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour 
{
    [SerializeField]
    private float _defaultScale = 1f;
    [SerializeField]
    private AnimationCurve _scaleAnimation = AnimationCurve.Linear(0f, 0.9f, 1f, 1.1f);
    
    private float _currentAnimationTime;
    
    private Transform _transform;
    private UIButton _uiButton;
	
    private void Start()
    {
        _transform = transform;
        _uiButton = GetComponent<UIButton>();
    }

    private void Update()
    {
        // Time does not advance while pressed, so the pulse resumes from the same point on
        // release.
        if (_uiButton != null && _uiButton.IsPressed)
        {
            return;
        }
        
        _currentAnimationTime += Time.deltaTime;
        float scale = _scaleAnimation.Evaluate(_currentAnimationTime);
        _transform.localScale = Vector3.one * _defaultScale * scale;
    }

    private void OnDisable()
    {
        _currentAnimationTime = 0f;
        // Resetting here means the next enable starts at the curve's start and with the default
        // scale.
        _transform.localScale = Vector3.one * _defaultScale;
    }
}
