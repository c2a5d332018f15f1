/*
 * Holds a question record whose field names match its JSON keys; Parse turns a JSON string into
 * one.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class ExercisesDataModel
    {
        public string question_id;
        public bool question_online;
        public string question_store;
        public string question_tags;
        public string question_type;
        public string question_code;
        public string question_title;
        public string question_path;
        public string question_last_update;
        public string message;              //新建/编辑成功返回信息

        public string old_question_id;      //被替换的文件id(编辑,只有在覆盖原有文件并重命名的情况下有这个参数)
        public string old_question_path;    //被替换的文件路径(编辑,只有在覆盖原有文件并重命名的情况下有这个参数)

        public string phycisPath;           //本地文件路径 手动添加

        public const string INSERTQUESTION = "question_insert";

        public const string EDITQUESTION = "question_edit";

        internal static ExercisesDataModel Parse(string data)
        {
            // Null or empty input returns null instead of reaching the deserializer.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            // Logs the raw JSON before Newtonsoft deserializes it into a new instance.
            Debug.LogFormat("Data:{0}", data);
            return JsonConvert.DeserializeObject<ExercisesDataModel>(data);
        }
    }
}
