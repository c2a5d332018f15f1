/*
 * Puts the post-processing scene camera into play mode for recording and takes it out again on
 * release; the page hooks do nothing.
 */
using GalroRo;
using UnityEngine;

namespace EltaTix {
    public class RecordPostProcessingComponent : IRecordComponent {
        public void InitRecordComponent() {
            PostProcessing.PostProcessingController.Instance.OnEnterPlayMode(PostProcessing.PostProcessingController.Instance.SceneCam);
        }

        public void ReleaseRecordComponent() {
            PostProcessing.PostProcessingController.Instance.OnLeavePlayMode(PostProcessing.PostProcessingController.Instance.SceneCam);
        }

        public void SwitchPage(PriviZo.PPTPage.PageInstance page) {
        }

        public void StartRecordPage() {
        }

        public void StopRecordPage() {
        }
    }
}
