/*
 * Carries a MsgType value and seven integers as public get/set properties with no logic or checks;
 * unset values keep their defaults.
 */
namespace EltaTix
{
	internal class PresenterMsg
    {
        public MsgType msg_type { get; set; }

        public int req_thumb_index { get; set; }

        public int selected_thumb_index { get; set; }

        public int curr_thumb_index { get; set; }

        public int pos_x { get; set; }

        public int pos_y { get; set; }

        public int selected_thumb_check_type { get; set; }

        public int wnd_key_down_msg { get; set; }
    }
}
