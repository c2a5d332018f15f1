/*
 * Holds, as static string fields, the names of the shaders, textures, materials, prefabs and
 * sprites that the gizmo and editor code asks for by name. Keeping them in one class means
 * renaming an asset needs one edit here. They are static readonly rather than const, so other
 * assemblies read the current value at run time instead of a copy fixed when they were built.
 */
using UnityEngine;

namespace BasicOperation {
	public class Configuration {
		
		/// <summary>
		/// Each value must match an asset name exactly, case included, because a lookup keyed by a
		/// string, such as ResourceLoader's dictionary, compares strings exactly.
		/// </summary>
		public static readonly string SHADER_CullOff        = "CullOff";
		public static readonly string SHADER_Geometry2D     = "Geometry2D";
		public static readonly string SHADER_GizmoLine      = "GizmoLine";
		public static readonly string SHADER_GizmoSolidComponent = "GizmoSolidComponent";
		public static readonly string SHADER_GradientCameraBk =  "GradientCameraBk";
		public static readonly string SHADER_Line           = "Line";
		public static readonly string SHADER_UnlitAlphaFade = "UnlitAlphaFade";
		public static readonly string SHADER_XZGrid         = "XZGrid";
		
		public static readonly string TEX2D_Dash = "dash";
		public static readonly string TEX2D_Line = "line";

		/// <summary>
		/// Material names are kept apart from texture names, since a lookup keyed by type name,
		/// like ResourceLoader's, keeps a Material and a Texture2D of the same name apart.
		/// </summary>
		public static readonly string MAT_DefaultLine3D 			= "DefaultLine3D";
		public static readonly string MAT_ObjectLine3D				= "ObjectLine3D";
		public static readonly string MAT_ScaleLine3D				= "ScaleLine3D";
		
		/// <summary>
		/// The field name and its value differ here and for the runtime editor, so search by value
		/// when tracing where an asset is used.
		/// </summary>
		public static readonly string PFB_GizmoCamera = "Cam2DGizmo";
		
		public static readonly string PFB_GizmoHandles = "GizmoHandles";
		
		public static readonly string PFB_RotRing = "RotRing";
		
		public static readonly string PFB_RunTimeEditor = "RuntimeEditorApplication";
		
		public static readonly string PFB_HandlerManager = "HandlerManager";
		
		public static readonly string PFB_GizmoMenuPanel = "GizmoMenuPanel";
		public static readonly string PFB_CenterJiaJian     = "Center_jiajian";
		public static readonly string PFB_ScaleLineHeight   = "ScaleLineHeight";
		public static readonly string PFB_PositionCtrl      = "PositionCtrl";
		public static readonly string PFB_RotAroundCtrl     = "RotAroundCtrl";
		public static readonly string PFB_RotationAroundProgress = "RotationAroundProgress";
		public static readonly string PFB_ScaleCtrl         = "ScaleCtrl";
		
		/// <summary>
		/// Each tool has four sprite states. The gray one is spelled with a capital G, which
		/// matters for any case-sensitive lookup.
		/// </summary>
		public static readonly string SPRITE_ScaleNormal = "gizmo_scale_normal";
		public static readonly string SPRITE_ScaleHover  = "gizmo_scale_hover";
		public static readonly string SPRITE_ScaleClick  = "gizmo_scale_click";
		public static readonly string SPRITE_ScaleGray   = "gizmo_scale_Gray";
		
		public static readonly string SPRITE_RotateNormal = "gizmo_rotate_normal";
		public static readonly string SPRITE_RotateHover  = "gizmo_rotate_hover";
		public static readonly string SPRITE_RotateClick  = "gizmo_rotate_click";
		public static readonly string SPRITE_RotateGray   = "gizmo_rotate_Gray";
		
		public static readonly string SPRITE_MoveNormal = "gizmo_move_normal";
		public static readonly string SPRITE_MoveHover  = "gizmo_move_hover";
		public static readonly string SPRITE_MoveClick  = "gizmo_move_click";
		public static readonly string SPRITE_MoveGray   = "gizmo_move_Gray";

	}
}
