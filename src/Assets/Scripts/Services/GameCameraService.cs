/*
 * Maps points between screen and world space through one of four cameras handed in at
 * construction. Both conversions pick a camera with GetCameraOfType and then call Unity's own
 * conversion on it.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public class GameCameraService : IGameCameraService
    {
        private readonly Camera _worldCamera;
        private readonly Camera _guiCamera;
        private readonly Camera _tkCamera;
        private readonly Camera _fxCamera;

        public GameCameraService(Camera worldCamera, Camera guiCamera, Camera tkCamera, Camera fxCamera)
        {
            _worldCamera = worldCamera;
            _guiCamera = guiCamera;
            _tkCamera = tkCamera;
            _fxCamera = fxCamera;
        }

        #region IGameCameraService implementation

        public Vector2 WorldToScreen(Vector3 worldPosition, GameCameraType camera)
        {
            Camera targetCamera = GetCameraOfType(camera);
            // Unity puts the point's distance from the camera in z.
            Vector3 result = targetCamera.WorldToScreenPoint(worldPosition);
            // That depth is dropped, and only the screen x and y are returned.
            return new Vector2(result.x, result.y);
        }

        public Vector3 ScreenToWorld(Vector2 screenPosition, GameCameraType camera)
        {
            Camera targetCamera = GetCameraOfType(camera);
            // z is left at 0. Unity reads a screen point's z as distance from the camera, so the
            // result lies at the camera's own depth.
            Vector3 unityPonit = new Vector3(screenPosition.x, screenPosition.y);
            return targetCamera.ScreenToWorldPoint(unityPonit);
        }
        
        #endregion

        private Camera GetCameraOfType(GameCameraType cameraType)
        {
            switch (cameraType)
            {
                case GameCameraType.World:
                {
                    return _worldCamera;
                }

                case GameCameraType.Gui:
                {
                    return _guiCamera;
                }

                case GameCameraType.TkGui:
                {
                    return _tkCamera;
                }

                // Every value other than World, Gui and TkGui falls through to the fx camera, so
                // any further enum value also maps here.
                default:
                {
                    return _fxCamera;
                }
            }
        }
    }
}
