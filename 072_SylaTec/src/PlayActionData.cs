/*
 * Pairs one ActionData, fixed at construction, with a play status that starts at PlayWait and can
 * be changed. Equality is not overridden, so the Contains and IndexOf calls in PlayActionControl
 * match wrappers by reference.
 */
using System;
using GalroRo;
using PriviZo.ActionComponent;

namespace SylaTec
{
    public class PlayActionData
    {
        /// <summary>
        /// 动作实例
        /// </summary>
        private ActionData action;
        /// <summary>
        /// 播放状态
        /// </summary>
        private PlayActionStatus playStatus = PlayActionStatus.PlayWait;
      

        public PlayActionData(ActionData currentAction)
        {
            this.action = currentAction;
        }
        public ActionData Action
        {
            get
            {
                return action;
            }
        }

        public PlayActionStatus PlayStatus
        {
            get { return playStatus; }
            set { playStatus = value; }
        }
    }
}
