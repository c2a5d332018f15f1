/*
 * Keeps a Toggle's look in step with its on/off state beyond what the Toggle shows by itself. On
 * enable it applies the current state and then listens for changes. Each change first updates the
 * Toggle's own transition (tint colors or swapped sprite) from the first color block or sprite
 * state. It then recolors or re-sprites extra graphics paired by index with the same arrays. When
 * IsTextBold is set, it can also make the target graphic's text bold. Awake stores the Toggle's
 * original highlight color and sprite so they can be restored while the Toggle is off.
 */
using System;
using DG.Tweening;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleSelectedExtend : UIBehaviour
    {
        [Serializable]
        public struct ToggleColorBlock : IEquatable<ToggleColorBlock>
        {
            [SerializeField] private Color m_onColor;

            [SerializeField] private Color m_offColor;

            public Color OnColor
            {
                get
                {
                    // Both getters turn a clear off color into white, so an unset off color reads
                    // as white and never as transparent.
                    if (m_offColor == Color.clear) m_offColor = Color.white;
                    return m_onColor;
                }
                set => m_onColor = value;
            }

            public Color OffColor
            {
                get
                {
                    if (m_offColor == Color.clear) m_offColor = Color.white;
                    return m_offColor;
                }
                set => m_offColor = value;
            }

            /// <summary>
            /// Default state is opaque white when on and light gray (200, 200, 200) when off.
            /// </summary>
            public static ToggleColorBlock Default => new ToggleColorBlock()
            {
                OnColor = new Color32(255, 255, 255, 255),
                OffColor = new Color32(200, 200, 200, 255)
            };

            public static bool operator ==(ToggleColorBlock point1, ToggleColorBlock point2)
            {
                return point1.Equals(point2);
            }

            public static bool operator !=(ToggleColorBlock point1, ToggleColorBlock point2)
            {
                return !point1.Equals(point2);
            }

            public override bool Equals(object obj)
            {
                if (!(obj is ToggleColorBlock)) return false;
                return Equals((ToggleColorBlock) obj);
            }

            public bool Equals(ToggleColorBlock other)
            {
                // Compares through the getters, so a block whose off color is clear counts as
                // equal to one whose off color is white.
                return OnColor == other.OnColor
                       && OffColor == other.OffColor;
            }
        }

        private Toggle _toggle;

        [SerializeField] private bool m_selectedAllowHighlight;

        [SerializeField] private Graphic[] m_colorTargetGraphic;

        [SerializeField] private ToggleColorBlock[] m_colorBlocks;

        [SerializeField] private Graphic[] m_spriteTargetGraphic;

        [SerializeField] private ToggleSpriteState[] m_spriteStates;

        [Serializable]
        public struct ToggleSpriteState : IEquatable<ToggleSpriteState>
        {
            [SerializeField] private Sprite m_selectedSprite;

            [SerializeField] private Sprite m_deselectedSprite;

            public Sprite selectedSprite
            {
                get => m_selectedSprite;
                set => m_selectedSprite = value;
            }

            public Sprite deselectedSprite
            {
                get => m_deselectedSprite;
                set => m_deselectedSprite = value;
            }

            public bool Equals(ToggleSpriteState other)
            {
                // Sprites are compared with Unity's object equality, so two states match only when
                // both sprite references match.
                return selectedSprite == other.selectedSprite &&
                       deselectedSprite == other.deselectedSprite;
            }
        }

        /// <summary>
        /// Reapplies the current state at once; it relies on _toggle, which Awake assigns.
        /// </summary>
        public void SetColorBlocks(ToggleColorBlock[] blocks)
        {
            m_colorBlocks = blocks;
            OnChangeValue(_toggle.isOn);
        }

        /// <summary>
        /// The Toggle's original highlight color and sprite, captured in Awake only when
        /// highlighting while selected is disallowed, and restored while the Toggle is off.
        /// </summary>
        private Color recordColor;
        private Sprite recordSprite;

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
            if (!m_selectedAllowHighlight)
                recordColor = _toggle.colors.highlightedColor;
            if (!m_selectedAllowHighlight)
                recordSprite = _toggle.spriteState.highlightedSprite;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Applies the current state before subscribing, so the visuals are right even if the
            // value changed while the component was disabled.
            OnChangeValue(_toggle.isOn);
            _toggle.onValueChanged.AddListener(OnChangeValue);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Removing the listener keeps a disabled component from reacting to toggle changes.
            _toggle.onValueChanged.RemoveListener(OnChangeValue);
        }

        private void OnChangeValue(bool isOn)
        {
            switch (_toggle.transition)
            {
                case Selectable.Transition.None:
                    break;
                case Selectable.Transition.ColorTint:
                {
                    // Only block 0 drives the Toggle's own tint; the same block also serves the
                    // first extra color graphic below.
                    if (m_colorBlocks != null && m_colorBlocks.Length > 0)
                    {
                        var currentColor = _toggle.colors;
                        var normalColor = isOn ? m_colorBlocks[0].OnColor : m_colorBlocks[0].OffColor;
                        var highlightedColor = currentColor.highlightedColor;
                        // With highlighting disallowed, an on Toggle highlights in its own normal
                        // color, so hovering shows no change, while an off Toggle gets back its
                        // recorded highlight color.
                        if (!m_selectedAllowHighlight) highlightedColor = isOn ? normalColor : recordColor;
                        var newColorBlock = new ColorBlock
                        {
                            normalColor = normalColor, 
                            highlightedColor = highlightedColor,
                            pressedColor = currentColor.pressedColor,
                            selectedColor = currentColor.selectedColor,
                            disabledColor = currentColor.disabledColor,
                            colorMultiplier = currentColor.colorMultiplier,
                            fadeDuration = currentColor.fadeDuration
                        };
                        _toggle.colors = newColorBlock;
                    }

                    break;
                }
                case Selectable.Transition.SpriteSwap:
                {
                    if (m_spriteStates != null && m_spriteStates.Length > 0)
                    {
                        var img = _toggle.image;
                        if (img != null)
                        {
                            img.sprite = isOn
                                ? m_spriteStates[0].selectedSprite
                                : m_spriteStates[0].deselectedSprite;
                        }

                        // Likewise, an on Toggle highlights with its selected sprite, and an off
                        // Toggle goes back to the sprite recorded in Awake.
                        if (!m_selectedAllowHighlight)
                        {
                            var currentSprite = _toggle.spriteState;
                            _toggle.spriteState = new SpriteState
                                {
                                    highlightedSprite = isOn
                                        ? m_spriteStates[0].selectedSprite
                                        : recordSprite,
                                    pressedSprite = currentSprite.pressedSprite,
                                    disabledSprite = currentSprite.disabledSprite,
                                };
                        }
                    }

                    break;
                }
                case Selectable.Transition.Animation:
                    break;
                default:
                    // Reached only for a transition value outside the four defined modes.
                    throw new ArgumentOutOfRangeException();
            }
            
            //colorTragetGraphic
            if (m_colorTargetGraphic != null && m_colorBlocks != null)
            {
                // Graphic i takes block i; null graphics are skipped, and the loop stops once the
                // blocks run out, so extra graphics stay unchanged.
                for (var i = 0; i < m_colorTargetGraphic.Length; ++i)
                {
                    var bg = m_colorTargetGraphic[i];
                    if (bg == null)
                        continue;

                    if (i >= m_colorBlocks.Length)
                    {
                        break;
                    }

                    var color = isOn ? m_colorBlocks[i].OnColor : m_colorBlocks[i].OffColor;
                    // A clear on color leaves that graphic as it is; the off color never gets here
                    // as clear, because its getter returns white instead.
                    if (color.Equals(Color.clear))
                    {
                        continue;
                    }

                    // Zero duration with ignoreTimeScale and useAlpha applies the color, alpha
                    // included, at once, even when time is paused.
                    bg.CrossFadeColor(color, 0, true, true);
                }
            }

            if (m_spriteTargetGraphic != null && m_spriteStates != null)
            {
                for (var i = 0; i < m_spriteTargetGraphic.Length; ++i)
                {
                    var bg = m_spriteTargetGraphic[i];
                    if (bg == null)
                        continue;

                    if (i >= m_spriteStates.Length)
                    {
                        break;
                    }

                    // Only Image graphics get a sprite; other Graphic types in the array are left
                    // alone.
                    switch (bg)
                    {
                        case Image image:
                            image.sprite = isOn ? m_spriteStates[i].selectedSprite : m_spriteStates[i].deselectedSprite;
                            break;
                    }
                }
            }

            // 是否激活粗体
            if (IsTextBold)
                MakeTextBold(isOn);
        }

        /// <summary>
        /// 文字激活 粗体
        /// </summary>
        public bool IsTextBold = false;
        /// <summary>
        /// Sets bold or normal style on the Text found on the Toggle's target graphic and logs a
        /// warning when that graphic or its Text is missing; it does nothing before Awake has
        /// assigned _toggle.
        /// </summary>
        public void MakeTextBold(bool isTxtBold)
        {
            if(_toggle != null)
            {
                var targetObj = _toggle.targetGraphic;
                if(targetObj != null)
                {
                    var gameObj = targetObj.gameObject;
                    if(gameObj != null)
                    {
                        var txtComp = gameObj.GetComponent<UnityEngine.UI.Text>();
                        if(txtComp != null)
                        {
                            txtComp.fontStyle = isTxtBold ? UnityEngine.FontStyle.Bold : UnityEngine.FontStyle.Normal; 
                        }
                        else
                            UnityEngine.Debug.LogWarning(" ## Uni Output ## cls:ToogleSelectedExtend func:MakeTextBold info: target graphic not contain text Comp !");
                    }
                }
                else
                    UnityEngine.Debug.LogWarning(" ## Uni Output ## cls:ToogleSelectedExtend func:MakeTextBold info: target graphic is null !");
            }
        }
    }
}
