/*
 * A RawImage flipbook: it decodes the current frame's bytes from SequenceFrameResourcesPool into
 * one reused texture and advances by one frame when more than 1/FPS seconds have built up.
 * onSequenceEnd fires on running past either end. Pool references are keyed by uniqueId: Init and
 * OnEnable add them, OnDisable removes them. Under AddComponent, Awake and OnEnable run before
 * Init, so OnEnable first registers the empty path array.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace GestureFX
{
  [RequireComponent(typeof(RawImage))]
  public class SequenceFrameAnimation : MonoBehaviour
  {
    public SequenceFrameAnimation.SequenceFrameEvent onSequenceEnd
    {
      get
      {
        return this._onSequenceEnd;
      }
      set
      {
        this._onSequenceEnd = value;
      }
    }

    public int FrameCount => this.texturePaths.Length;

    private void Awake()
    {
      this.uniqueId = GestureInteractive.GetUniqueId();
      this.ImageSource = this.GetComponent<RawImage>();
      this._texture2D = new Texture2D(2, 2, TextureFormat.ARGB32, false);
    }

    /// <summary>
    /// delayTime counts Update calls, not seconds, and keeps the image hidden until it reaches
    /// zero.
    /// </summary>
    public void Init(string[] texturePaths)
    {
      if (this.delayTime > 0)
        this.ImageSource.enabled = false;
      this.texturePaths = texturePaths;
      SequenceFrameResourcesPool.AddReference(texturePaths, this.uniqueId);
      this.SetSprite(this.mCurFrame);
    }

    private void OnEnable()
    {
      SequenceFrameResourcesPool.AddReference(this.texturePaths, this.uniqueId);
      if (this._texture2D == null)
        this._texture2D = new Texture2D(2, 2, TextureFormat.ARGB32, false);
    }

    /// <summary>
    /// Frees the texture and the pool reference; OnEnable builds a new texture and registers again.
    /// </summary>
    private void OnDisable()
    {
      Destroy(this._texture2D);
      this._texture2D = null;
      SequenceFrameResourcesPool.RemoveReference(this.uniqueId);
    }

    private void SetSprite(int idx)
    {
      // Off Windows the pool loads the files asynchronously: a frame not loaded yet is skipped,
      // and Update shows the current one once its bytes are there.
      byte[] bytes = SequenceFrameResourcesPool.GetPoolTexture(this.texturePaths[idx]);
      if (bytes == null)
        return;
      // LoadImage resizes the texture to the decoded image, so SetNativeSize then sizes the
      // RawImage to the frame's pixels.
      this._texture2D.LoadImage(bytes);
      this._texture2D.Compress(true);
      this._texture2D.Apply();
      this.ImageSource.texture = this._texture2D;
      if (this.SetNativeSize)
        this.ImageSource.SetNativeSize();
    }

    public void Play()
    {
      this.IsPlaying = true;
      this.Foward = true;
    }

    public void PlayReverse()
    {
      this.IsPlaying = true;
      this.Foward = false;
    }

    private void Update()
    {
      if (!this.IsPlaying || this.FrameCount == 0)
        return;
      // Retries a first frame that was not loaded when Init ran.
      if (this.ImageSource.texture == null)
        this.SetSprite(this.mCurFrame);
      if (this.delayTime > 0)
      {
        this.ImageSource.enabled = false;
        --this.delayTime;
        if (this.delayTime != 0)
          return;
        this.ImageSource.enabled = true;
      }
      else
      {
        // At 30 FPS a frame advances once more than 0.033 s has built up. The remainder is dropped
        // on reset, not carried over.
        this.mDelta += Time.deltaTime;
        if (this.mDelta <= 1f / this.FPS)
          return;
        this.mDelta = 0.0f;
        if (this.Foward)
          ++this.mCurFrame;
        else
          --this.mCurFrame;
        // With three frames, playing forward without Loop shows 0, 1 and 2, then reaches 3:
        // playback stops, the event fires, and the check below returns before index 3 is read.
        if (this.mCurFrame >= this.FrameCount)
        {
          if (this.Loop)
            this.mCurFrame = 0;
          else
            this.IsPlaying = false;
          this.onSequenceEnd.Invoke(this);
        }
        else if (this.mCurFrame < 0)
        {
          if (this.Loop)
            this.mCurFrame = this.FrameCount - 1;
          else
            this.IsPlaying = false;
          this.onSequenceEnd.Invoke(this);
        }
        if (!this.IsPlaying)
          return;
        this.SetSprite(this.mCurFrame);
      }
    }

    public void Pause() => this.IsPlaying = false;

    public void Resume()
    {
      if (this.IsPlaying)
        return;
      this.IsPlaying = true;
    }

    public void Stop()
    {
      this.mCurFrame = 0;
      this.SetSprite(this.mCurFrame);
      this.IsPlaying = false;
    }

    public void Rewind()
    {
      this.mCurFrame = 0;
      this.SetSprite(this.mCurFrame);
      this.Play();
    }

    private SequenceFrameAnimation.SequenceFrameEvent _onSequenceEnd = new SequenceFrameAnimation.SequenceFrameEvent();
    private int mCurFrame = 0;
    private float mDelta = 0.0f;
    public float FPS = 30f;
    public bool IsPlaying = true;
    public bool Foward = true;
    public bool Loop = false;
    public bool SetNativeSize = true;
    public int delayTime = 0;
    private string[] texturePaths = new string[0];
    private RawImage ImageSource;
    private int uniqueId;
    private Texture2D _texture2D;

    public class SequenceFrameEvent : UnityEvent<SequenceFrameAnimation>
    {
    }
  }
}
