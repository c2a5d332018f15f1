/*
 * Two plain data holders describe a transition from one page to another; they only carry fields,
 * with no methods or checks.
 */
namespace SylaTec
{
    using System.Collections.Generic;

    using PriviZo.PPTFile;
    using PriviZo.PPTPage;

    internal class TransitionInfo
    {
        /// <summary>
        /// The four animation strings start empty, not null, so reading any of them before it is
        /// assigned yields an empty string.
        /// </summary>
        public string contentAnimationOutForward = string.Empty;
        public string contentAnimationInForward = string.Empty;
        public string contentAnimationOutReverse = string.Empty;
        public string contentAnimationInReverse = string.Empty;
        public bool bMoveBack = false;        
        public FileInstance file = null;
        public PageInstance fromPage = null;
        public PageInstance toPage = null;        
        public int effectID = 0;        
    }

    internal class CustomizedTransitionInfo
    {        
        public PageInstance fromPage = null;
        public PageInstance toPage = null;
        /// <summary>
        /// Starts null rather than as an empty list, so a list must be assigned before items are
        /// added or enumerated.
        /// </summary>
        public List<SceneCustomizedTransition> customizedTransitions = null;        
    }
}
