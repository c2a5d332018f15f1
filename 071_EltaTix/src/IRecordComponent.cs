/*
 * Contract for page recording: init, release, page switching, and starting or stopping recording.
 */
using PriviZo.PPTPage;

namespace EltaTix
{
    public interface IRecordComponent
    {
        void InitRecordComponent();
        void ReleaseRecordComponent();

        void SwitchPage(PageInstance page);

        //开始录制
        void StartRecordPage();
        //停止录制
        void StopRecordPage();
    }
}
