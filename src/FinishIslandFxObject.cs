/*
 * A singleton effect object that hides itself in Start and reappears through Show, which hands the
 * scale-in animation to the required GUIScaler; Hide hands the scale-out to it as well.
 */
using System.Collections;
using MideRel.Utils;
using UnityEngine;

[RequireComponent(typeof(GUIScaler))]
public class FinishIslandFxObject : JellySingleton<FinishIslandFxObject, FinishIslandFxObject>
{
    private GUIScaler _guiScaler;

    private void Start()
    {
        _guiScaler = GetComponent<GUIScaler>();
        gameObject.SetActive(false);
    }

    public IEnumerator Show()
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
            // This wait happens only when the object was inactive, so the scaler starts one frame
            // after the object is re-enabled.
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(_guiScaler.Show());
    }

    public void Hide()
    {
        _guiScaler.Hide();
    }

    public override void Init()
    {

    }
}
