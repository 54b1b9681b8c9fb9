using System;
using System.Collections;
using Easing;
using UnityEngine;

public class CameraManager : JellySingleton<CameraManager, CameraManager>
{
    public Vector3[] StatePositions = new Vector3[0];
    public Vector3[] EnemyIslandZoomPositions = new Vector3[0];
    public Vector3[] SlotResultPositions = new Vector3[0];
    public Vector3 ChestZoomPosition;
    public float TransitionTime = 1f;
    public float ZoomTime = 0.5f;
    public EaseType ZoomEase = EaseType.EaseInOutQuad;

    private Vector3 _positionBeforeZoom;
    private int _slotResultStep;

    public event Action OnAnimationComplete;

    public Camera MainCamera
    {
        get { return GetComponent<Camera>(); }
    }

    public bool PausedZoomOnSlot { get; private set; }

    public override void Init()
    {
    }

    public static Vector3 WorldPointToGUIPoint(Vector3 worldPoint)
    {
        return GUICamera.ScreenToWorldPoint(Instance.MainCamera.WorldToScreenPoint(worldPoint));
    }

    public static Vector3 GUIPointToWorldPoint(Vector3 guiPoint)
    {
        return Instance.MainCamera.ScreenToWorldPoint(GUICamera.WorldToScreenPoint(guiPoint));
    }

    public static Vector2 GetScreenDelta(Vector3 from, Vector3 to, Camera fromCamera, Camera toCamera)
    {
        return toCamera.WorldToScreenPoint(to) - fromCamera.WorldToScreenPoint(from);
    }

    public static Vector3 MoveByScreenInch(Vector3 worldPoint, Vector2 inches, Camera camera)
    {
        Vector3 screenPoint = camera.WorldToScreenPoint(worldPoint);
        screenPoint += (Vector3)(inches * Screen.dpi);
        return camera.ScreenToWorldPoint(screenPoint);
    }

    public float Animate(TransitionManager.TransitionState from, TransitionManager.TransitionState to)
    {
        _slotResultStep = 0;
        PausedZoomOnSlot = false;
        StartCoroutine(MoveTo(PositionOf(to), TransitionTime, OnAnimationComplete));
        return TransitionTime;
    }

    public void MoveCameraToPosition(Vector3 position)
    {
        transform.localPosition = position;
    }

    public void ZoomEnemyIsland(int islandIndex, bool zoomIn)
    {
        Vector3 target = zoomIn ? EnemyIslandZoomPositions[islandIndex] : PositionOf(TransitionManager.TransitionState.Steal);
        StartCoroutine(MoveTo(target, GetZoomEnemyIslandTime(islandIndex), null));
    }

    public float GetZoomEnemyIslandTime(int islandIndex)
    {
        return ZoomTime;
    }

    public IEnumerator ZoomOnChest(bool zoomOut, Action onDone)
    {
        if (!zoomOut)
        {
            _positionBeforeZoom = transform.localPosition;
        }

        yield return StartCoroutine(MoveTo(zoomOut ? _positionBeforeZoom : ChestZoomPosition, ZoomTime, onDone));
    }

    public void PlaySlotResultAnimation()
    {
        PausedZoomOnSlot = false;
        Vector3 target = _slotResultStep < SlotResultPositions.Length ? SlotResultPositions[_slotResultStep] : transform.localPosition;
        _slotResultStep++;
        StartCoroutine(MoveTo(target, ZoomTime, () => PausedZoomOnSlot = true));
    }

    private static Camera GUICamera
    {
        get { return tk2dCamera.Instance.GetComponent<Camera>(); }
    }

    private Vector3 PositionOf(TransitionManager.TransitionState state)
    {
        return (int)state < StatePositions.Length ? StatePositions[(int)state] : transform.localPosition;
    }

    private IEnumerator MoveTo(Vector3 target, float time, Action onDone)
    {
        Vector3JellyTween.Play<MoveTween>(gameObject, target, time, ZoomEase);
        yield return new WaitForSeconds(time);
        if (onDone != null)
        {
            onDone();
        }
    }
}
