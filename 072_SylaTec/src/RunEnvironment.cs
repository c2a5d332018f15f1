namespace SylaTec
{
    /// <summary>
    /// What this build of the program is: its build type (BuildTypeStr names the section of the
    /// server configs it reads), the play mode it starts in, and whether the presenter view is on.
    /// This build is a development build that starts as the normal editor and player, with the presenter view.
    /// </summary>
    public class RunEnvironment
    {
        private static readonly RunEnvironment s_Instance = new RunEnvironment();

        public static RunEnvironment Instance
        {
            get { return s_Instance; }
        }

        public BuildType BuildType { get; private set; } = BuildType.DEVELOPMENT;

        public string BuildTypeStr
        {
            get { return BuildType.ToString(); }
        }

        public PlayModeType PlayModeType { get; private set; } = PlayModeType.NORMALPLAY;

        public bool IsUsePresenterFun { get; private set; } = true;

        private RunEnvironment()
        {
        }
    }
}
