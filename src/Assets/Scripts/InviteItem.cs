using UnityEngine;
using UnityEngine.UI;

public class InviteItem : MonoBehaviour, ITouchable
{
    public Text NameText;
    public GameObject CheckMark;

    private InviteDataObject _data;

    public void Populate(InviteDataObject data)
    {
        _data = data;
        name = data.facebookUser.Name;
        NameText.text = data.facebookUser.Name;
    }

    private void Update()
    {
        if (_data != null)
        {
            CheckMark.SetActive(_data.isMarked);
        }
    }

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        bool addFriend = !_data.isMarked;
        if (!InvitePopup.Instance.BeforeFriendMarkingChanged(addFriend))
        {
            return;
        }

        _data.isMarked = addFriend;
        InvitePopup.Instance.AfterFriendMarkingChanged(addFriend);
    }
}
