/*
 * Shows and hides its GameObject by switching it active or inactive.
 */
using UnityEngine;

public class FirstIslandMessage : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
