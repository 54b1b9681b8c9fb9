using UnityEngine;

public class ScaleTween : VectorTween
{
    protected override Vector3 Value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }
}
