namespace Text2Audio
{
    /// <summary>
    /// Voice settings of one synthesis; ToString gives the MSC session parameters. The text is sent as UTF-16 and the
    /// audio comes back as 16 kHz PCM, as FlyTTS writes them.
    /// </summary>
    public class Params
    {
        public string voice_name = "xiaoyan";
        public int speed = 50;
        public int volume = 50;
        public int pitch = 50;

        public override string ToString()
        {
            return string.Format("engine_type = cloud, voice_name = {0}, text_encoding = unicode, sample_rate = 16000, speed = {1}, volume = {2}, pitch = {3}, rdn = 2",
                voice_name, speed, volume, pitch);
        }
    }
}
