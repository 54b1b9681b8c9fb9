using UnityEngine;

namespace PirateKings.GUI
{
    public class Scrollbar : MonoBehaviour
    {
        public Transform Handle;
        public Transform Top;
        public Transform Bottom;

        public Scrollable TargetScrollable;

        public void InitScrollbar()
        {
            TargetScrollable.ScrollRatioChanged -= UpdateScrollRatio;
            TargetScrollable.ScrollRatioChanged += UpdateScrollRatio;
            UpdateScrollRatio(0f);
        }

        public void UpdateScrollRatio(float ratio)
        {
            Handle.position = Vector3.Lerp(Top.position, Bottom.position, Mathf.Clamp01(ratio));
        }
    }
}
