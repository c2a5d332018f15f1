using System.Collections.Generic;

namespace FrameworkShell
{
    //Setting配置文件
    public class SettingJsonData
    {
        //是否显示log
        public bool ShowLog;
        
        //是否开启白名单模式，若白名单有记录且为true，则读取白名单下的Assembly，否则反之
        public bool WhiteListMode;

        //要过滤掉的类
        public List<string> FilterTypeList = new List<string>();

        //要加载的程序集白名单（开启白名单模式后该列表才会生效）
        public List<string> AssemblyWhiteList = new List<string>();

        //要加载的程序集黑名单
        public List<string> AssemblyBlackList = new List<string>();
    }
}
