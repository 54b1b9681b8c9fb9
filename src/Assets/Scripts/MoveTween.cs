using UnityEngine;

public class MoveTween : VectorTween
{
    protected override Vector3 Value
    {
        get { return IsLocal ? transform.localPosition : transform.position; }
        set
        {
            if (IsLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }
}
