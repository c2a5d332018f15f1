using UnityEngine;

namespace BirdsComponent
{
    /// <summary>
    /// The bird decoration of the micro-lesson toolbar: the current flock object, whose children are the
    /// kinds of birds; one kind is shown at a time, and the toolbar switches kinds and shows or hides them.
    /// </summary>
    public class BirdManager
    {
        private static readonly BirdManager instance = new BirdManager();

        public static BirdManager Instance
        {
            get { return instance; }
        }

        public GameObject CurObj { get; set; }

        private int _kind = -1;

        private BirdManager()
        {
        }

        /// <summary>
        /// Starts on the current flock: no kind chosen yet.
        /// </summary>
        public void Init()
        {
            _kind = -1;
        }

        /// <summary>
        /// Shows the next kind of bird (after the last, the first again) and hides the others.
        /// </summary>
        public void SwitchBird()
        {
            if (CurObj == null || CurObj.transform.childCount == 0)
            {
                return;
            }
            _kind = (_kind + 1) % CurObj.transform.childCount;
            for (int i = 0; i < CurObj.transform.childCount; i++)
            {
                CurObj.transform.GetChild(i).gameObject.SetActive(i == _kind);
            }
        }

        public void SetBirdActive(bool active)
        {
            if (CurObj != null)
            {
                CurObj.SetActive(active);
            }
        }
    }
}
