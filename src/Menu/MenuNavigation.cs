/*
 * Registers each tuner row's scroll-list item with the panel's auto-scroll utility, then re-sorts
 * it and rebuilds navigation links so the added rows can be reached. It returns early when there
 * are no rows, the rows are not under this panel, or the utility reports no first active
 * selectable.
 */
using HoldfastGame;

namespace MoreUpscalingSettings.Menu;

/// <summary>
/// Adds the tuner rows to the settings panel's keyboard and gamepad
/// navigation.
/// </summary>
internal static class MenuNavigation
{
    public static void Join(UIOptionsPanel panel, TunerRows rows)
    {
        var util = panel.AutoScrollableViewUtil;

        if (rows == null || !rows.Category.transform.IsChildOf(panel.transform))
            return;
        if (util.GetFirstActiveSelectable == null)
            return;

        foreach (var row in rows.Rows)
        {
            var item = row.GetComponentInChildren<UIAutoScrollableListItem>(true);
            // Rows without a list item are skipped rather than failing the rest.
            if (item != null) util.AddScrollableItem(item);
        }

        util.ReSortSelectableList();
        util.AutomaticallyUpdateNavigationalReferences(true);
    }
}
