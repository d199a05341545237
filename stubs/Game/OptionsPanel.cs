// Stand-in for the game's options panel and its keyboard and gamepad navigation: the list of items that
// navigation steps through, in the order they stand in the panel, each linked to its neighbours.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace HoldfastGame;

public class UIOptionsPanel : MonoBehaviour
{
    /// <summary>The list items that the panel's prefab names.</summary>
    internal readonly List<UIAutoScrollableListItem> OwnItems = new();

    public UIAutoScrollableViewUtil AutoScrollableViewUtil { get; private set; }

    /// <summary>Registers the panel's own list items for navigation.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void _OnEnable()
    {
        AutoScrollableViewUtil = new UIAutoScrollableViewUtil(transform);
        foreach (var item in OwnItems) AutoScrollableViewUtil.AddScrollableItem(item);

        AutoScrollableViewUtil.ReSortSelectableList();
        AutoScrollableViewUtil.AutomaticallyUpdateNavigationalReferences(true);
    }
}

public class UIAutoScrollableViewUtil
{
    private readonly Transform _view;
    private readonly List<UIAutoScrollableListItem> _items = new();

    internal UIAutoScrollableViewUtil(Transform view)
    {
        _view = view;
    }

    public IReadOnlyList<UIAutoScrollableListItem> Items => _items;

    public UIAutoScrollableListItem GetFirstActiveSelectable => _items.FirstOrDefault(item => item.gameObject.activeInHierarchy);

    public void AddScrollableItem(UIAutoScrollableListItem item) => _items.Add(item);

    /// <summary>Orders the items as they stand in the panel.</summary>
    public void ReSortSelectableList()
    {
        var order = _view.gameObject.GetComponentsInChildren<UIAutoScrollableListItem>(true).ToList();
        _items.Sort((a, b) => order.IndexOf(a).CompareTo(order.IndexOf(b)));
    }

    /// <summary>Links each item to its neighbours.</summary>
    public void AutomaticallyUpdateNavigationalReferences(bool updateAll)
    {
        for (var i = 0; i < _items.Count; i++)
        {
            _items[i].Up = i > 0 ? _items[i - 1] : null;
            _items[i].Down = i + 1 < _items.Count ? _items[i + 1] : null;
        }
    }
}

public class UIAutoScrollableListItem : MonoBehaviour
{
    public UIAutoScrollableListItem Up { get; internal set; }

    public UIAutoScrollableListItem Down { get; internal set; }
}
