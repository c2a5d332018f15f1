/*
 * Bundles a dialog container entry: hierarchy level, context index and dialog list; the
 * constructor assigns through the property setters, so both numbers are clamped.
 */
using System.Collections.Generic;

namespace EltaTix
{
    public class DlgMainContainerItemInfo
    {
        public DlgMainContainerItemInfo(int hierarchy, int contextIndex, List<DlgBase> dlgbases)
        {
            Hierarchy = hierarchy;
            Context = contextIndex;
            Dlgs = dlgbases;
        }

        private int _hierarchy;

        public int Hierarchy
        {
            get => _hierarchy;
            // Negatives are stored as 0, e.g. -3 becomes 0.
            set => _hierarchy = value >= 0 ? value : 0;
        }

        private int _context;

        public int Context
        {
            get => _context;
            set => _context = value >= 0 ? value : 0;
        }

        private List<DlgBase> _dlgs;

        public List<DlgBase> Dlgs
        {
            get => _dlgs;
            // Stores the given list reference unchecked.
            set => _dlgs = value;
        }
    }
}
