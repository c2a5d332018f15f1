/*
 * Maps each gizmo button and visual state to a sprite, loading all twelve sprites through
 * ResourceLoader the first time a sprite is asked for and keeping them in static fields shared by
 * every caller. GetSprite calls Init before every lookup, so callers need no setup step, and the
 * HASINIT guard keeps the loader from running again once loading has finished. Any style other
 * than Normal, Hover or Clicked falls back to the gray sprite of that button, and a button value
 * outside the three handled cases returns null.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 操作盘资源
    /// </summary>
    public class GizmoUIRes
    {
        /// <summary>
        /// Sprite cache with one field per button and state, filled once by Init and read by
        /// GetSprite.
        /// </summary>
        static Sprite TEX_SCALE_NORMAL;
        static Sprite TEX_SCALE_HOVER;
        static Sprite TEX_SCALE_CLICK;
        static Sprite TEX_SCALE_GRAY;

        static Sprite TEX_ROTATE_NORMAL;
        static Sprite TEX_ROTATE_HOVER;
        static Sprite TEX_ROTATE_CLICK;
        static Sprite TEX_ROTATE_GRAY;

        static Sprite TEX_MOVE_NORMAL;
        static Sprite TEX_MOVE_HOVER;
        static Sprite TEX_MOVE_CLICK;
        static Sprite TEX_MOVE_GRAY;
        /// <summary>
        /// Stays false until every load in Init has run, so until then each GetSprite call triggers
        /// loading.
        /// </summary>
        static bool HASINIT = false;

        /// <summary>
        /// Whatever each GetAsset call returns is stored as it is and is never requested again,
        /// because HASINIT is set after the last load whatever the results were.
        /// </summary>
        static void Init()
        {
            if (!HASINIT)
            {
                TEX_SCALE_NORMAL = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_ScaleNormal);

                TEX_SCALE_HOVER = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_ScaleHover);

                TEX_SCALE_CLICK = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_ScaleClick);

                TEX_SCALE_GRAY = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_ScaleGray); 

                TEX_ROTATE_NORMAL = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_RotateNormal); 

                TEX_ROTATE_HOVER = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_RotateHover); 

                TEX_ROTATE_CLICK = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_RotateClick);

                TEX_ROTATE_GRAY = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_RotateGray);

                TEX_MOVE_NORMAL = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_MoveNormal); 

                TEX_MOVE_HOVER = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_MoveHover);
                                
                TEX_MOVE_CLICK = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_MoveClick);

                TEX_MOVE_GRAY = ResourceLoader.Instance.GetAsset<Sprite>(Configuration.SPRITE_MoveGray);

                // Reached only after all twelve assignments; if one of the loads throws, this is
                // skipped and the next GetSprite call runs every load again.
                HASINIT = true;
            }
            
        }

        /// <summary>
        /// Picks the cached sprite for the button and style pair, for example (BtnMove, Hover)
        /// gives TEX_MOVE_HOVER and (BtnScale, gray) gives TEX_SCALE_GRAY.
        /// </summary>
        public static Sprite GetSprite(GizmoButton btn, GizmoButtonStyle style)
        {
            Init();
            // Remains null when btn matches none of the three cases below.
            Sprite tex2d = null;
            switch (btn)
            {
                case GizmoButton.BtnRotate:
                    if (style == GizmoButtonStyle.Normal)
                    {
                        tex2d = TEX_ROTATE_NORMAL;
                    }
                    else if (style == GizmoButtonStyle.Hover)
                    {
                        tex2d = TEX_ROTATE_HOVER;
                    }
                    else if (style == GizmoButtonStyle.Clicked)
                    {
                        tex2d = TEX_ROTATE_CLICK;
                    }
                    else
                    {
                        // Any style that is not Normal, Hover or Clicked lands here, including the
                        // gray style UIGizmo3DMenu sets for disabled buttons.
                        tex2d = TEX_ROTATE_GRAY;
                    }
                    break;
                case GizmoButton.BtnScale:
                    if (style == GizmoButtonStyle.Normal)
                    {
                        tex2d = TEX_SCALE_NORMAL;
                    }
                    else if (style == GizmoButtonStyle.Hover)
                    {
                        tex2d = TEX_SCALE_HOVER;
                    }
                    else if (style == GizmoButtonStyle.Clicked)
                    {
                        tex2d = TEX_SCALE_CLICK;
                    }
                    else
                    {
                        tex2d = TEX_SCALE_GRAY;
                    }
                    break;
                case GizmoButton.BtnMove:
                    if (style == GizmoButtonStyle.Normal)
                    {
                        tex2d = TEX_MOVE_NORMAL;
                    }
                    else if (style == GizmoButtonStyle.Hover)
                    {
                        tex2d = TEX_MOVE_HOVER;
                    }
                    else if (style == GizmoButtonStyle.Clicked)
                    {
                        tex2d = TEX_MOVE_CLICK;
                    }
                    else
                    {
                        tex2d = TEX_MOVE_GRAY;
                    }
                    break;
            }
            return tex2d;
        }

    }
}
