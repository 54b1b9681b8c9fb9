using System;
using Easing;

[Serializable]
public class FloatTweenData
{
    public float From;
    public float To;
    public float Time;
    public EaseType EaseType;
}
