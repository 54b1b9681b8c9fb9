using UnityEngine;

public class RotateTween : VectorTween
{
    protected override Vector3 Value
    {
        get { return IsLocal ? transform.localEulerAngles : transform.eulerAngles; }
        set
        {
            if (IsLocal)
            {
                transform.localEulerAngles = value;
            }
            else
            {
                transform.eulerAngles = value;
            }
        }
    }
}
