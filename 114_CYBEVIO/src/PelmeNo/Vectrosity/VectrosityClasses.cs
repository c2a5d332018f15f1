using UnityEngine;
using Vectrosity;

namespace PelmeNo.Vectrosity
{
	/// <summary>
	/// Tracks whether a line is currently drawn on the canvas; None means not yet decided.
	/// </summary>
	internal enum CanvasState
	{
		None,
		OnCanvas,
		OffCanvas
	}

	/// <summary>How lines should be drawn.</summary>
	public enum Joins
	{
		/// <summary>Fill the joints between line segments by extending their outside edges to meet</summary>
		Fill,
		/// <summary>Join two lines by averaging the positions of the adjoining line ends</summary>
		Weld,
		/// <summary>Don't do anything at line joints.
		/// Note that if the line isn't a flat 2D line and ZSorting is turned off, polygon clipping caused by a GL.SCISSOR call will make thin, missing areas at the joints of quads</summary>
		None
	}

	/// <summary>Whether a line should be dependent on segments or only use end points</summary>
	public enum LineType
	{
		/// <summary>Line is dependent on segments</summary>
		Continuous,
		/// <summary>Line is comprised of separate pairs (line segments)</summary>
		Discrete,
		/// <summary>Line uses points which aren't connected</summary>
		Points
	}

	/// <summary>When a line should be visible relative to other renderered geometry</summary>
	public enum Visibility
	{
		/// <summary>Line will be drawn if in the camera view when Unity calls OnRenderObject (may change every frame)</summary>
		Dynamic,
		/// <summary>Line will always be drawn at end of frame simulation</summary>
		Static,
		/// <summary>Line will always be drawn in every camera (which can be excluded by camera layer mask or by script - not activated/disabled)</summary>
		Always,
		/// <summary>Line will not be drawn at all, even if in the camera view - useful if you just want to update points but not draw it</summary>
		None
	}
	
	/// <summary>What effect a line would have in the Unity shader settings. Only applies to 3D lines.</summary>
	public enum Brightness
	{
		/// <summary>Line will be affected by fog setting</summary>
		Fog,
		/// <summary>Line is unaffected by fog</summary>
		None
	}
	
	/// <summary>What caps are used on the front and back of each line - only applies to non-continuous lines. Sometimes being more clever with lines can give better results.</summary>
	public enum EndCap
	{
		/// <summary>Only front cap (start of line) will be used</summary>
		Front,
		/// <summary>Both front and back caps will be used</summary>
		Both,
		/// <summary>Front and back will be drawn, the back being the mirror image of the front</summary>
		Mirror,
		/// <summary>Reverse of front</summary>
		Back,
		/// <summary>Don't use any caps</summary>
		None
	}

	/// <summary>
	/// Contract for the mesh object behind a VectorLine; each Update method rebuilds one mesh
	/// attribute.
	/// </summary>
	internal interface IVectorObject
	{
		void SetName(string name);
		void UpdateVerts();
		void UpdateUVs();
		void UpdateColors();
		void UpdateTris();
		void UpdateNormals();
		void UpdateTangents();
		void UpdateMeshAttributes();
		void ClearMesh();
		void SetMaterial (Material material);
		void SetTexture (Texture texture);
		void Enable(bool enable);
		/// <summary>
		/// Binds this object to its line together with the texture and material it should draw
		/// with.
		/// </summary>
		void SetVectorLine (VectorLine vectorLine, Texture texture, Material material);
		void Destroy();
		int VertexCount();
	}
}
