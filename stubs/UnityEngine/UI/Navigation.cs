// Stands in for Unity's UnityEngine.UI.Navigation: how a Selectable finds its neighbour for a navigation move.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        [System.Flags]
        public enum Mode
        {
            None = 0,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }

        public Selectable selectOnUp { get; set; }

        public Selectable selectOnDown { get; set; }

        internal static Navigation defaultNavigation
        {
            get { return new Navigation { mode = Mode.Automatic }; }
        }
    }
}
