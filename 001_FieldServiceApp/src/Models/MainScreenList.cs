/*
 * Builds the main screen rows. GetNewList takes the rows of the chosen list from the object kind
 * held by SelectedObject.Instance, then SortItems orders them by the column named in
 * SortedItemList. Each call returns a new ObservableCollection rather than reordering an existing
 * one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FieldServiceApp.Models.Enum;

namespace FieldServiceApp.Models
{
    /// <summary>
    /// Builds and sorts the main screen list.
    /// </summary>
    public class MainScreenList
    {
        /// <summary>
        /// Gets the rows of the selected Lannevia object from the local database, sorted.
        /// </summary>
        public ObservableCollection<MainScreenItemModel> GetNewList(SortedItemList sortedItemList, int lanneviaObjectIndex, bool descending)
        {
            var items = SelectedObject.Instance.LanneviaObject.GetObjects(lanneviaObjectIndex);
            return new ObservableCollection<MainScreenItemModel>(SortItems(items, sortedItemList, descending));
        }

        public static IEnumerable<MainScreenItemModel> SortItems(List<MainScreenItemModel> items, SortedItemList sortedItemList, bool descending)
        {
            // Label4 is the fallback, so SortedItemList.Label4 and any value outside the enum sort
            // by it. Keys are boxed as object, so Label2 sorts by date, not by its text.
            Func<MainScreenItemModel, object> key = sortedItemList switch
            {
                SortedItemList.Label1 => x => x.Label1,
                SortedItemList.Label2 => x => x.Label2,
                SortedItemList.Label3 => x => x.Label3,
                SortedItemList.Label5 => x => x.Label5,
                SortedItemList.Status => x => x.Status,
                _ => x => x.Label4
            };
            // OrderBy is stable and deferred. Rows with equal keys keep their order from
            // GetObjects, and the sort runs only when the result is enumerated, here by the
            // ObservableCollection constructor.
            return descending ? items.OrderByDescending(key) : items.OrderBy(key);
        }
    }
}
