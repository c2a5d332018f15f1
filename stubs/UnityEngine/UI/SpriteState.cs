// Stands in for Unity's UnityEngine.UI.SpriteState: the sprites a Selectable's sprite-swap transition shows in each state.
namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }

        public Sprite pressedSprite { get; set; }

        public Sprite selectedSprite { get; set; }

        public Sprite disabledSprite { get; set; }
    }
}
