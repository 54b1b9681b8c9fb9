using UnityEngine;

public class CameraResolutionManager : JellySingleton<CameraResolutionManager, CameraResolutionManager>
{
    public Vector2 TargetResolution = new Vector2(640f, 1136f);

    public float CurrentAspectRatioDelta { get; private set; }

    public Vector2 TargetSizeDelta { get; private set; }

    public override void Init()
    {
        float currentAspectRatio = (float)Screen.width / Screen.height;
        CurrentAspectRatioDelta = currentAspectRatio / (TargetResolution.x / TargetResolution.y);
        TargetSizeDelta = new Vector2(TargetResolution.y * currentAspectRatio - TargetResolution.x, 0f);
    }
}
