using UnityEngine;

public class ListItemContainer2 : ListItemContainer
{
    private float _itemHeight;
    private float _viewHeight;

    public void Init(float itemHeight, float viewHeight)
    {
        _itemHeight = itemHeight;
        _viewHeight = viewHeight;
        ScrollContent = transform;
        UpdateVisibileList();
    }

    public void UpdateVisibileList()
    {
        int count = ScrollContent.childCount;
        MaxDrag.y = Mathf.Max(0f, count * _itemHeight - _viewHeight);
        MinDrag.y = 0f;

        float top = ScrollContent.localPosition.y;
        for (int i = 0; i < count; i++)
        {
            Transform item = ScrollContent.GetChild(i);
            item.localPosition = new Vector3(item.localPosition.x, -i * _itemHeight, item.localPosition.z);
            float itemTop = i * _itemHeight - top;
            item.gameObject.SetActive(itemTop + _itemHeight >= 0f && itemTop <= _viewHeight);
        }
    }

    protected override void OnScrollEnd(Vector3 delta)
    {
        UpdateVisibileList();
    }
}
