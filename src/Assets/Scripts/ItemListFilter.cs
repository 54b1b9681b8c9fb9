using System;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class ItemListFilter : MonoBehaviour
{
    public event Action OnListPopulate;

    private ListItemContainer2 _list;
    private InviteItem _itemPrefab;
    private InviteDataObject[] _items;
    private InputField _filterInput;
    private GameObject _noResults;
    private Text _visibleInputText;

    public List<InviteDataObject> CurrentFilterResults { get; private set; }

    public void Initialize(ListItemContainer2 list, InviteItem itemPrefab, InviteDataObject[] items, InputField filterInput,
        UnityEngine.UI.Button clearButton, GameObject noResults, Text visibleInputText)
    {
        _list = list;
        _itemPrefab = itemPrefab;
        _items = items;
        _filterInput = filterInput;
        _noResults = noResults;
        _visibleInputText = visibleInputText;
        _filterInput.onValueChanged.RemoveListener(Filter);
        _filterInput.onValueChanged.AddListener(Filter);
        if (clearButton != null)
        {
            clearButton.onClick.AddListener(ClearFilter);
        }

        Filter(_filterInput.text);
    }

    public void ClearFilter()
    {
        _filterInput.text = string.Empty;
    }

    private void Filter(string text)
    {
        _visibleInputText.text = text;
        CurrentFilterResults = new List<InviteDataObject>();
        foreach (InviteDataObject item in _items)
        {
            if (item.facebookUser.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                CurrentFilterResults.Add(item);
            }
        }

        Transform content = _list.transform;
        while (content.childCount > 0)
        {
            Transform child = content.GetChild(0);
            child.parent = null;
            Destroy(child.gameObject);
        }

        foreach (InviteDataObject item in CurrentFilterResults)
        {
            InviteItem view = Instantiate(_itemPrefab, content);
            view.Populate(item);
        }

        if (_noResults != null)
        {
            _noResults.SetActive(CurrentFilterResults.Count == 0);
        }

        _list.UpdateVisibileList();
        OnListPopulate.SafeInvoke();
    }
}
