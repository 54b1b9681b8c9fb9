using UnityEngine;

public class ListItemContainer : Scrollable, IListItemContainer
{
    public void ScrollRelease()
    {
        OnRelease();
    }

    public void UpdateScroll(float deltaY, bool cancelVelocity)
    {
        UpdateScroll(new Vector2(0f, deltaY), cancelVelocity);
    }
}
