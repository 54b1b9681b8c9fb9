using UnityEngine;

public class ItemPosition
{
    public float X;
    public float Y;
    public float Z;
    public float DestroyedX;
    public float DestroyedY;
    public float DestroyedZ;
    public float LocalRotationZ;
    public float DestroyedDeltaRotation;
    public float Scale = 1f;
    public bool HasDebris;
    public bool? ShipMovement;

    public Vector3 GetPositionVector3()
    {
        return new Vector3(X, Y, Z);
    }

    public Vector3 GetDestroyedPositionVector3()
    {
        return new Vector3(DestroyedX, DestroyedY, DestroyedZ);
    }
}
