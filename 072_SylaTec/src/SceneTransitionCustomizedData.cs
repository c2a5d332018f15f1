/*
 * Groups the custom transitions that apply to one page: Index is the page number, -1 until set,
 * and Transitions starts as an empty list that only this assembly can replace.
 */
using System;
using System.Collections.Generic;

namespace SylaTec
{
    public class SceneTransitionCustomizedData
    {
        private int index = -1;
        /// <summary>
        /// 自定义过渡对应的页码
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        private List<SceneCustomizedTransition> listTransitions = new List<SceneCustomizedTransition>();

        /// <summary>
        /// 自定义过渡
        /// </summary>
        public List<SceneCustomizedTransition> Transitions
        {
            get { return listTransitions; }
            internal set { listTransitions = value; }
        }
    }
}
