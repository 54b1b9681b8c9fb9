using System.Collections;
using TMPro;
using UnityEngine;

public class IslandNameView : JellySingleton<IslandNameView, IslandNameView>
{
    public GameObject Content;
    public GameObject BackButton;
    public TextMeshPro NameText;
    public float HideTime = 0.3f;

    private bool _isHideLocked;

    public bool IsOpen { get; private set; }

    public override void Init()
    {
    }

    public IEnumerator Show(SimplePlayer player)
    {
        while (_isHideLocked)
        {
            yield return null;
        }

        gameObject.SetActive(true);
        NameText.text = player.Name;
        BackButton.SetActive(player.PlayerType != SimplePlayer.SimplePlayerType.Me);
        Content.SetActive(true);
        IsOpen = true;
    }

    public void Hide(bool animate = true, bool hideBackButton = true)
    {
        IsOpen = false;
        if (hideBackButton)
        {
            BackButton.SetActive(false);
        }

        if (animate && gameObject.activeInHierarchy)
        {
            StartCoroutine(HideAfterAnimation());
            return;
        }

        Content.SetActive(false);
    }

    public void ClearHideLock()
    {
        _isHideLocked = false;
    }

    private IEnumerator HideAfterAnimation()
    {
        _isHideLocked = true;
        yield return new WaitForSeconds(HideTime);
        _isHideLocked = false;
        if (!IsOpen)
        {
            Content.SetActive(false);
        }
    }
}
