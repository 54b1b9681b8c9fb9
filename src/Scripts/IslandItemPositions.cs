/*
 * Serializable record of a local position and a rotation vector for each of the five island item
 * kinds.
 */
using System;
using UnityEngine;

[Serializable]
public class IslandItemPositions
{
    public Vector3 AnimalPosition;
    public Vector3 AnimalRotation;
    public Vector3 ArtifactPosition;
    public Vector3 ArtifactRotation;
    public Vector3 BuildingPosition;
    public Vector3 BuildingRotation;
    public Vector3 NaturePosition;
    public Vector3 NatureRotation;
    public Vector3 ShipPosition;
    public Vector3 ShipRotation;
}
