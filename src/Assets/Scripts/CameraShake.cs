using UnityEngine;

public class CameraShake : JellySingleton<CameraShake, CameraShake>
{
    private Vector3 _originalPosition;
    private float _intensity;
    private float _decay;

    public override void Init()
    {
        _originalPosition = transform.localPosition;
    }

    public void Shake(float intensity, float decay)
    {
        if (_intensity <= 0f)
        {
            _originalPosition = transform.localPosition;
        }

        _intensity = intensity;
        _decay = decay;
    }

    public void Stop()
    {
        if (_intensity > 0f)
        {
            _intensity = 0f;
            transform.localPosition = _originalPosition;
        }
    }

    private void Update()
    {
        if (_intensity <= 0f)
        {
            return;
        }

        transform.localPosition = _originalPosition + Random.insideUnitSphere * _intensity;
        _intensity -= _decay;
        if (_intensity <= 0f)
        {
            Stop();
        }
    }
}
