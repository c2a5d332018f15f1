/*
 * Shows a SmashVideoPlayer's texture on extra objects. Awake collects materials and RawImages from
 * renderTargets, flipping their vertical coordinates, and subscribes to onTextureCreated so that
 * each new texture is assigned to them. Without a video player it logs a warning and disables
 * itself. Because of ExecuteInEditMode, Awake can also run in the editor, where only RawImages are
 * collected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core;
using SmashPlayer.Src.Core.Video;
using SmashPlayer.Src.Core.FFmpeg;
using SmashPlayer.Src.UnityComponent;


[ExecuteInEditMode]
public class SmashVideoRender : MonoBehaviour {
	public SmashVideoPlayer videoPlayer;

	//使用视频材质的物体 ，必须带有MeshFilter 相关的组件
	public List<GameObject> renderTargets = new List<GameObject>();
	private List<Material> renderMaterials = new List<Material>();
	private List<RawImage> renderUGUIs = new List<RawImage>();

	void Awake()
	{
		if (videoPlayer == null) {
			Debug.LogWarning("SmashVideoPlayer Compoment can not found.");
			enabled = false;
		} else {
			videoPlayer.onTextureCreated.AddListener(OnVideoTextureCreated);
			InitRenderTargets ();
		}
	}

	private void InitRenderTargets()
	{
		renderMaterials.Clear();
		renderUGUIs.Clear();
		for(int index = 0;index < renderTargets.Count ; index++)
		{
			GameObject go = renderTargets[index];
			if(go == null)
				continue;

			MeshFilter meshFilter = go.GetComponent<MeshFilter>();
			MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
			// Mesh targets are used only in play mode, so in edit mode their materials and UVs are
			// left untouched.
			if(meshFilter != null && meshRenderer != null && Application.isPlaying)
			{
				renderMaterials.Add(meshRenderer.material);
				Mesh mesh = meshFilter.mesh;
				Vector2[] uvs = mesh.uv;
				for(int uvIndex = 0; uvIndex < uvs.Length; uvIndex++)
				{
					uvs[uvIndex] = new Vector2(uvs[uvIndex].x, 1.0f - uvs[uvIndex].y);
				}
				mesh.uv = uvs; 
			}
			RawImage rawImage = go.GetComponent<RawImage>();
			if (rawImage != null)
			{
				renderUGUIs.Add(rawImage);
				// Same vertical flip as the mesh UVs: start at the top and use height −1.
				rawImage.uvRect = new Rect (0, 1, 1, -1);
			}
		}
	}

	/// <summary>
	/// Reassigns the current texture only where it differs; later per-frame updates do not pass
	/// through here.
	/// </summary>
	private void OnVideoTextureCreated()
	{
		Texture2D texture = videoPlayer.texture;
		for (int i = 0; i < renderMaterials.Count; i++) {
			Material renderMaterial = renderMaterials[i];
			if (renderMaterial != null && renderMaterial.mainTexture != texture) {
				renderMaterial.mainTexture = texture;
			}
		}
		for (int i = 0; i < renderUGUIs.Count; i++) {
			RawImage renderUGUI = renderUGUIs [i];
			if (renderUGUI != null && renderUGUI.texture != texture) {
				renderUGUI.texture = texture;
			}
		}
	}
}
