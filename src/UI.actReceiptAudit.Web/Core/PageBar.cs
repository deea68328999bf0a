/*
 * Holds a list's paging state and is marked serializable, so a page can keep it in view state.
 */
using System;

namespace Core.Model
{
    [Serializable]
    public class PageBar
    {
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public int ItemsCount { get; set; }
        public int SelectedIndex { get; set; }
    }
}
