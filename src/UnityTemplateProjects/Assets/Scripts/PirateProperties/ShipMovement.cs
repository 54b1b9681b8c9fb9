/*
 * Moves an object by setting its local position from two curves, X and Y, with z fixed at 0. Both
 * curves are evaluated at a time value that starts at a random point in [0, 1] and advances by
 * MovementMultiplier per second.
 */
using UnityEngine;

public class ShipMovement : MonoBehaviour
{
    public float MovementMultiplier = 0.1f;
    public AnimationCurve YMovement;
    public AnimationCurve XMovement;

    private float _currentMovement = 0.0f;

    private Transform _transform;

    void Awake()
    {
        _transform = transform;
        // A random start keeps several instances out of step with each other.
        _currentMovement = Random.value;
    }

    void Update()
    {
        _currentMovement += Time.deltaTime * MovementMultiplier;

        var movement = new Vector3(XMovement.Evaluate(_currentMovement), YMovement.Evaluate(_currentMovement), 0);
        _transform.localPosition = movement;
    }
}
