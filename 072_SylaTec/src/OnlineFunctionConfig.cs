/*
 * Holds one parsed online function configuration: its id, version, task id and name, plus the
 * per-module Details array that OnlineFunctionManager fills from JSON. The ids stay 0 and Details
 * stays null when the reply had no such fields.
 */
namespace SylaTec
{
    class OnlineFunctionConfig
    {
        public int Config_Info_Id { get { return config_info_id; } set { config_info_id = value; } }
        public int Config_Info_Version { get { return config_info_version; } set { config_info_version = value; } }
        internal OnlineFunctionItem[] Details {get { return details; } set { details = value; }}
        public int Config_Task_Id { get { return config_task_id; } set { config_task_id = value; } }
        public string Config_Info_Name { get { return config_info_name; } set { config_info_name = value; } }

        private int config_info_id = 0;
        private int config_info_version = 0;
        private OnlineFunctionItem[] details;
        private int config_task_id;
        private string config_info_name;
    }
}
