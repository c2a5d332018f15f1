/*
 * Demo character whose look is a set of video clips. Each State from Idle to Skill indexes one
 * SmashVideoPlayer in players and one GameObject in targets, so both lists need at least four
 * entries in that order. Changing state rewinds and pauses the old clip and hides its target, then
 * rewinds and plays the new clip and shows its target. Buttons trigger Attack and Skill, MoveTo
 * walks the character horizontally, and the timeline callbacks return it to Idle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace SmashPlayer.Src.Demo.Role
{
    public class Role : MonoBehaviour
    {
        enum State
        {
            None = -1,
            Idle,
            Move,
            Attack,
            Skill,
            Count
        }
        State state
        {
            get
            {
                return m_State;
            }
            set
            {
                // Setting the current state again does nothing. Pressing Attack during Attack does
                // not restart the clip, and a new MoveTo while already moving only changes the
                // target.
                if (m_State == value)
                    return;

                // None, the initial value, has no clip to stop.
                if (m_State != State.None)
                {
                    int oldID = (int)m_State;
                    SmashVideoPlayer oldPlayer = players[oldID];
                    GameObject oldTarget = targets[oldID];
                    oldPlayer.Seek(0f);
                    oldPlayer.Pause();
                    oldTarget.SetActive(false);
                }

                m_State = value;
                int id = (int)m_State;
                SmashVideoPlayer player = players[id];
                GameObject target = targets[id];
                player.Seek(0f);
                player.Play();
                target.SetActive(true);
            }
        }
        State m_State = State.None;

        public List<SmashVideoPlayer> players;
        public List<GameObject> targets;
        public Button btnAttack;
        public Button btnSkill;
        public float moveSpeed = 80f;

        RectTransform cachedTransform;
        Vector3 moveTo = Vector3.zero;
        Vector3 moveDir = Vector3.zero;
        private void Start()
        {
            state = State.Idle;
            cachedTransform = GetComponent<RectTransform>();
            moveTo = cachedTransform.transform.localPosition;
            btnAttack.onClick.AddListener(OnBtnAttack);
            btnSkill.onClick.AddListener(OnBtnSkill);
        }

        void OnBtnAttack()
        {
            state = State.Attack;
        }

        void OnBtnSkill()
        {
            state = State.Skill;
        }

        public void MoveTo(Vector3 dst)
        {
            // Flips the character horizontally to face the target; Update uses this sign to decide
            // which way arrival is detected.
            cachedTransform.localScale = new Vector3(cachedTransform.localPosition.x <= dst.x ? 1 : -1, 1, 1);
            moveTo = dst;
            moveDir = (moveTo - cachedTransform.localPosition).normalized;
            state = State.Move;
        }

        private void Update()
        {
            if (state == State.Move)
            {
                cachedTransform.localPosition += Time.deltaTime * moveSpeed * moveDir;
                // Arrival is judged on x alone in the facing direction, and the position then
                // snaps to the target. At moveSpeed 80 and a 0.02 s frame, the character advances
                // 1.6 units per frame.
                if (cachedTransform.localScale.x > 0)
                {
                    if (moveTo.x <= cachedTransform.localPosition.x)
                    {
                        cachedTransform.localPosition = moveTo;
                        state = State.Idle;
                    }
                }
                else if (cachedTransform.localScale.x < 0)
                {
                    if (moveTo.x >= cachedTransform.localPosition.x)
                    {
                        cachedTransform.localPosition = moveTo;
                        state = State.Idle;
                    }
                }
            }
        }

        // Timeline Action pub function
        public void OnIdleInit()
        {
            players[0].Play();
        }

        public void OnAttackEnd()
        {
            state = State.Idle;
        }

        public void OnSkillEnd()
        {
            state = State.Idle;
        }
    }
}
