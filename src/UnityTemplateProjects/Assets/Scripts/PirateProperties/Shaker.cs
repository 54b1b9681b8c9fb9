/*
 * Shakes a transform's local position, rotation or both by random offsets whose size drops by a
 * fixed decay each frame. The component keeps itself disabled except while shaking. Shake records
 * the origin only when idle and enables the component. Update applies offsets until the intensity
 * reaches zero, then restores the origin and disables itself. Stop restores at once.
 */
using UnityEngine;

public class Shaker : MonoBehaviour
{

    public bool ShakePosition;
    public bool ShakeSpherePosition;
    public bool ShakeRotation;

    private Vector3 originPosition;
    private Quaternion originRotation;
    private Transform _transform;

    private float shake_decay;
    private float shake_intensity;

    public bool IsShaking
    {
        get
        {
            // Shaking lasts while the intensity is above zero.
            return shake_intensity > 0;
        }
    }

    void Awake()
    {
        _transform = transform;
        enabled = false;
    }

    void Update()
    {
        if (IsShaking)
        {
            if (ShakePosition)
            {
                Vector3 target;

                if (ShakeSpherePosition)
                    target = Random.insideUnitSphere;
                else
                    target = Random.insideUnitCircle;

                _transform.localPosition = originPosition + target * shake_intensity;
            }

            if (ShakeRotation)
            {
                // Each quaternion component is offset by up to 0.2 times the intensity; at 0.3
                // that is a range of ±0.06.
                _transform.localRotation = new Quaternion(
                    originRotation.x + Random.Range(-shake_intensity, shake_intensity) * .2f,
                    originRotation.y + Random.Range(-shake_intensity, shake_intensity) * .2f,
                    originRotation.z + Random.Range(-shake_intensity, shake_intensity) * .2f,
                    originRotation.w + Random.Range(-shake_intensity, shake_intensity) * .2f);
            }

            // Decay is subtracted per frame, so the defaults 0.3 and 0.008 shake for about 38
            // frames.
            shake_intensity -= shake_decay;
        }
        else
        {
            _transform.localPosition = originPosition;
            _transform.localRotation = originRotation;
            enabled = false;
        }
    }

    public void Shake(float shakeIntensity = 0.3f, float shakeDecay = 0.008f)
    {
        // A shake started during another keeps the first origin, so the object returns to where it
        // was before any shaking.
        if (!IsShaking)
        {
            originPosition = _transform.localPosition;
            originRotation = _transform.localRotation;
        }

        shake_intensity = shakeIntensity;
        shake_decay = shakeDecay;
        enabled = true;
    }

    public void Stop()
    {
        shake_intensity = 0;
        shake_decay = 0;
        _transform.localPosition = originPosition;
        _transform.localRotation = originRotation;
        enabled = false;
    }
}
