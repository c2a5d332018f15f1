/*
 * Video component of the player. OnCreatePlayer builds an FFmpeg decoder → VideoDataBus →
 * VideoDatabase chain whose frames a VideoPacketProcessor turns into a texture owned by
 * UnityTexturePlayer; a VideoPlayer wraps it as the base player. When the texture is created, it
 * is assigned to the collected mesh materials and RawImages; texture updates are re-raised as
 * onTextureUpdate; the first frame's packet is kept so ShowFirstFrame can redisplay it.
 */
using System;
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
public class SmashVideoPlayer : SmashMediaPlayer
{
	public UnityEvent onTextureCreated = new UnityEvent();
	public UnityEvent onTextureUpdate = new UnityEvent();

	//使用视频材质的物体 ，必须带有MeshFilter 相关的组件
	public List<GameObject> renderTargets = new List<GameObject>();
	public List<Material> renderMaterials = new List<Material>();
	public List<RawImage> renderUGUIs = new List<RawImage>();

	public VideoPlayer videoPlayer { get; private set;}

#region private value
	private VideoWorkSites workSites{get; set;}
	private UnityTexturePlayer unityTexturePlayer{get; set;}
	private VideoPacketProcessor packetProcessor{get; set;}
	private VideoPacket videoPacket { get; set; }
#endregion

[Obsolete("videoInfo has been deprecated. Use mediaVideoInfo instead.", false)]
	public VideoInfo videoInfo
	{
		get{
			return videoPlayer.videoInfo;
		}
	}
	public MediaVideoInfo mediaVideoInfo
	{
		get{
			return new MediaVideoInfo(videoPlayer.videoInfo);
		}
	}
	public Texture2D texture
	{
		get { 
			return unityTexturePlayer == null ? null : unityTexturePlayer.texture; 
		}
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		if (Application.isPlaying)
			InitRenderTargets();
	}

	/// <summary>
	/// unityTexturePlayer is created in OnCreatePlayer and is destroyed here after the base
	/// cleanup.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		unityTexturePlayer.OnDestroy();
	}

	/// <summary>
	/// Render targets are collected only in play mode, from OnAwake. The lists are cleared first so
	/// that repeated calls do not add entries twice. Each V coordinate becomes 1 − v, e.g. 0.25
	/// becomes 0.75; the uvRect with height −1 applies the same vertical flip to RawImages.
	/// </summary>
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
			if(meshFilter != null && meshRenderer != null)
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
				rawImage.uvRect = new Rect (0, 1, 1, -1);
			}
		}
	}

	protected override void OnCreatePlayer()
	{
		base.OnCreatePlayer();
		packetProcessor = new VideoPacketProcessor();
		packetProcessor.onTextureUpdate += OnTextureUpdate;
		VideoDatabase videoDatabase = new VideoDatabase(packetProcessor);
		DataBus videoIDataBus = new VideoDataBus(videoDatabase, new Queue<Packet>(), null);
		IDecoder videoIDecoder = new FFmpegVideoDecoder();
		videoIDecoder.eventDispather = videoIDataBus;
		workSites = new VideoWorkSites(videoIDecoder, videoIDataBus, videoDatabase);
		workSites.onGetFirstFrame += OnGetFirstFrame;
		unityTexturePlayer = new UnityTexturePlayer(videoDatabase, packetProcessor);
		unityTexturePlayer.onTextureCreatedEvent += OnTextureCreated;
		videoPlayer = new VideoPlayer(workSites, unityTexturePlayer, unityTexturePlayer);
		player = videoPlayer;
	}
	public override void OnInitPlayer()
	{
		base.OnInitPlayer();
		workSites.relativePath = Application.streamingAssetsPath;
	}
	/// <summary>
	/// Does nothing until OnGetFirstFrame has stored a packet; afterwards it pushes that packet's
	/// image back into the texture.
	/// </summary>
	public void ShowFirstFrame()
	{
		if (videoPacket != null)
			packetProcessor.SetTexture (videoPacket);
	}

	/// <summary>
	/// The texture is assigned only where it differs, then listeners are notified.
	/// </summary>
	private void OnTextureCreated()
	{
		Texture2D texture = this.texture;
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
		onTextureCreated.Invoke();
	}

	private void OnTextureUpdate()
	{
		onTextureUpdate.Invoke();
	}

	private void OnGetFirstFrame(VideoPacket videoPacket)
	{
		this.videoPacket = videoPacket;
		ShowFirstFrame();
	}
}
