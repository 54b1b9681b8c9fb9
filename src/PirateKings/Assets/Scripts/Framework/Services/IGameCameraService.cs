using PirateKings.Framework.DataTypes;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public interface IGameCameraService
    {
        Vector2 WorldToScreen(Vector3 worldPosition, GameCameraType camera);

        Vector3 ScreenToWorld(Vector2 screenPosition, GameCameraType camera);
    }
}
