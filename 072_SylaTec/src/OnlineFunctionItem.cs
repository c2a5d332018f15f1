/*
 * One entry of the configuration's detail list, with one property per JSON field that
 * OnlineFunctionManager.ParseConfig reads; a field absent from the JSON keeps its default of 0,
 * false or null.
 */
namespace SylaTec
{
    class OnlineFunctionItem
    {
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public int Config_info_Id
        {
            get { return config_info_Id; }
            set { config_info_Id = value; }
        }
        public int Config_item_Id
        {
            get { return config_item_Id; }
            set { config_item_Id = value; }
        }
        /// <summary>
        /// True only when the JSON is_used value was 1; ChangeToModuleUIConfig ignores entries
        /// where this is false.
        /// </summary>
        public bool IsUsed
        {
            get { return isUsed; }
            set { isUsed = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string IdentityId
        {
            get { return identityId; }
            set { identityId = value; }
        }
        /// <summary>
        /// True only when the JSON enable value was 1; a used entry with this false puts its
        /// IdentityId on the deactivated module list.
        /// </summary>
        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }
        public string TagInfo
        {
            get { return tagInfo; }
            set { tagInfo = value; }
        }
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Copied as raw numbers from update_time and create_time; nothing here converts them to a
        /// date.
        /// </summary>
        public long UpdateTime
        {
            get { return updateTime; }
            set { updateTime = value; }
        }
        public long CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        private int id;
        private int config_info_Id;
        private int config_item_Id;
        private bool isUsed;
        private string name;
        private string identityId;
        private bool enable;
        private string tagInfo;
        private int type;
        private long updateTime;
        private long createTime;
    }
}
