using UnityEngine;

public class MapLine : MonoBehaviour
{
    public Vector3 PositionOffset;
    public Vector3 RotationOffset;
}
