/*
 * UrlType numbers from Custom = 1, while ContentType keeps 0 for Unknown, the value of a zeroed
 * field.
 */
namespace CEF {
    public enum UrlType {
        Custom = 1,
        Swf,
        WorldCard,
        CoursePlay,
        Reading /*阅读测试*/
    }
    
    public enum ContentType {
        Unknown = 0,
        CustomUrl,
        Swf,
        WordCard,
    }

}
