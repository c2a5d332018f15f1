/*
 * Plays clips on the child Animator through a PlayableGraph and crossfades from the previous clip
 * to the new one with a two-input mixer. Awake builds the graph, output and mixer, or destroys the
 * component when there is no Animator, which leaves IsValid false so Play and Update do nothing.
 * Each Play records the old and new average durations, builds a new playable, and either wires old
 * and new into a fresh mixer or routes the new playable straight to the output. Update advances
 * the blend and ends IsPlaying after one average duration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

public class AnimationPlayer : MonoBehaviour
{
    private Dictionary<AnimationClip, AnimationClipPlayable> _dicPlayable = new Dictionary<AnimationClip, AnimationClipPlayable>();

    private PlayableGraph    m_Graph;
    private AnimationPlayableOutput m_AnimOutput;
    private AnimationMixerPlayable m_MixerPlayable;
    private Animator m_animator;

    private float speed = 1f;
    /// <summary>
    /// Crossfade length as a fraction of the incoming clip's average duration; a 2 s clip blends
    /// over 0.3 s.
    /// </summary>
    private float _fMixTimeWeight = 0.15f;
    private float weight;

    private bool isMixer = false;
    private bool isMixing = false;

    // 动作插值
    public bool IsMixing
    {
        get
        {
            return isMixing;
        }
    }


    public bool IsValid
    {
        get{
            return _isValid;
        }
    }

    void Awake()
    {
        Init();

    }

    private void Init()
    {
        m_animator = GetComponentInChildren<Animator>();

        if (m_animator == null)
        {
            Debug.LogError("Animator is null, AnimationPlayer Init Error");
            Destroy(this);
            return;
        }
        m_Graph = PlayableGraph.Create();
        m_AnimOutput = AnimationPlayableOutput.Create(m_Graph, "AnimationOutput",m_animator);
        m_MixerPlayable = AnimationMixerPlayable.Create(m_Graph,2,false);
        _isValid = true;
    }

    void Update()
    {
        if (IsValid)
        {

            if (m_MixerPlayable.IsValid() && isMixing == true)
            {
                // Weight rises linearly over _fMixTime seconds and is clamped, so the equality
                // test below is reached exactly.
                weight = Mathf.Clamp01(weight + Time.deltaTime / _fMixTime);
                // Speeds are set so that both clips share one cycle length during the blend.
                // Example with an old clip of 1 s and a new clip of 2 s: xy is 0.5. At weight 0
                // the old clip runs at 1x and the new at 2x. At weight 0.5 both run a 1.33 s
                // cycle. At weight 1 the old clip runs at 0.5x and the new at 1x. Each value is
                // also multiplied by speed.
                float xy = _oldClipAverageDuration / _newClipAverageDuration;

                float xyA = (xy + (1 - xy) * (1 - weight)) * speed;
                float xyB = ((1 / xy) + (1 - 1 / xy) * weight) * speed;

                Debug.LogFormat("_newClipAverageDuration = {0}", _newClipAverageDuration);
                Debug.LogFormat("_oldClipAverageDuration = {0}", _oldClipAverageDuration);
                 _oldPlayClipPlayable.SetSpeed(xyA);
                 _newPlayClipPlayable.SetSpeed(xyB);

                 m_MixerPlayable.SetInputWeight(0, 1 - weight);
                m_MixerPlayable.SetInputWeight(1, weight);

                // When the blend completes, input 1 (the new clip, the last input) becomes the
                // output source and the mixer is paused. The clip keeps the speed from the final
                // step, which equals speed.
                if (weight ==  1)
                {

                    var count = m_MixerPlayable.GetInputCount();
                    var p = m_MixerPlayable.GetInput(count -1);
                                       
                        m_MixerPlayable.Pause();
                    isMixing = false;
                    m_AnimOutput.SetSourcePlayable(p);
                }


            }


            if (_isPlaying)
            {

                // IsPlaying ends once more than the average duration has passed in Time.time since
                // the last Play. Clearing the new playable means the next Play starts without a
                // crossfade.
                if (Time.time - _startPlayTime > _newClipAverageDuration)
                {
                    Debug.Log("IsPlaying false");
                    _isPlaying = false;
                    _newPlayClipPlayable = Playable.Null;
                }
            }
        }
    }



    private float _fMixTime;
    private float _newClipAverageDuration = 0;
    private float _oldClipAverageDuration = 0;
    private float _startPlayTime;
    private bool _isValid = false;



    /// <summary>
    /// The previous average duration moves to the old slot before the new one is stored, because
    /// the mix time and Update's speed ratio read both.
    /// </summary>
    public void Play(AnimationClip clip, float fSpeed = 1, bool isMixer = true, bool isReplay = false)
    {
        var playable = GetPlayableByAnimationClip(m_Graph, clip);
        _oldClipAverageDuration = _newClipAverageDuration;
        _newClipAverageDuration = clip.averageDuration;
        _isLoop = clip.isLooping;

        Play(playable, fSpeed, isMixer, isReplay);
    }

    bool _isPlaying = false;
    bool _isLoop = false;
    Playable _newPlayClipPlayable = Playable.Null;
    Playable _oldPlayClipPlayable = Playable.Null;
    private void Play(Playable playable, float fSpeed = 1, bool isMixer = true, bool isReplay = false)
    {

        if (!IsValid)
            return;


        if (m_MixerPlayable.IsValid() == true)
        {
            m_MixerPlayable.Destroy();
            m_MixerPlayable = AnimationMixerPlayable.Create(m_Graph, 2,false);
        }

        _fMixTime = _fMixTimeWeight * _newClipAverageDuration;

        speed = fSpeed;
        _startPlayTime = Time.time;
        this.isMixer = isMixer;
        // A crossfade needs mixing to be requested and a previous playable that is still valid; it
        // stops being valid once Update has ended IsPlaying.
        if (isMixer && _newPlayClipPlayable.IsValid() && !_newPlayClipPlayable.Equals(playable))
        {
            isMixing = true;
        
            playable.SetTime(0);
            m_Graph.Connect(_newPlayClipPlayable, 0, m_MixerPlayable, 0); //  _oldPlayClipPlayable
            m_Graph.Connect(playable, 0, m_MixerPlayable, 1); // _newPlayClipPlayable
            m_AnimOutput.SetSourcePlayable(m_MixerPlayable);
            weight = 0;
        }
        else
        {
            isMixing = false;
            if (isReplay)
            {
                playable.SetTime(0);
            }
            playable.SetSpeed(speed);
            m_AnimOutput.SetSourcePlayable(playable);
        }


        _oldPlayClipPlayable = _newPlayClipPlayable;
        _newPlayClipPlayable = playable;
        Debug.Log("Begin Play Animation");
        _isPlaying = true;

        m_Graph.Play();
    }

    // 播放AnimationClip数组，当为一个数组时，weight为1
    public AnimationMixerPlayable Play(AnimationClip[] clips,float[] weight, float fSpeed = 1, bool isMixer = true, bool isReplay = false)
    {
        {
            // weight needs at least clips.Length entries; the mixer is sized by weight.Length and
            // the weights are applied as given. The recorded duration is the mean of the clips, so
            // clips of 1 s and 3 s count as 2 s, and an empty array gives 0/0, which is NaN.
            AnimationMixerPlayable mixerPlayable = AnimationMixerPlayable.Create(m_Graph, weight.Length);

            float time = 0;
            for (int i = 0; i < clips.Length; i++)
            {
                 var playable = GetPlayableByAnimationClip(m_Graph, clips[i]);

                m_Graph.Connect(playable, 0, mixerPlayable, i);
                mixerPlayable.SetInputWeight(i, weight[i]);
                time = time + clips[i].averageDuration;
            }

            _oldClipAverageDuration = _newClipAverageDuration;
            _newClipAverageDuration = time / clips.Length;
            
            Play(mixerPlayable, fSpeed, isMixer, isReplay);
            return mixerPlayable;
        }

    }

    protected AnimationClipPlayable GetPlayableByAnimationClip(PlayableGraph graph, AnimationClip clip)
    {

        // Creates a new playable on every call, so playing the same clip twice yields two distinct
        // playables.
        return AnimationClipPlayable.Create(graph, clip);
    }

    public bool IsPlaying()
    {
        return _isPlaying;
    }

  
    /// <summary>
    /// Stops graph evaluation without resetting IsPlaying or the stored playables.
    /// </summary>
    public void Stop()
    {
        if (m_Graph.IsValid())
        {
            m_Graph.Stop();
        }
        
    }

    void OnDestroy()
    {
        if (m_Graph.IsValid())
        {
            m_Graph.Destroy();
        }
    }

}
