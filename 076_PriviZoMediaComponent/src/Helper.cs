namespace PriviZo.MediaComponent
{
    public class Helper
    {
        /// <summary>
        /// Seconds as "mm:ss" (whole seconds, rounded down), "hh:mm:ss" from an hour on or when
        /// withHours is set. Negative times show as "00:00".
        /// </summary>
        public static string GetTimeString(float seconds, bool withHours)
        {
            int time = seconds > 0 ? (int)seconds : 0;
            int sec = time % 60;
            int min = time / 60 % 60;
            int h = time / 3600;
            if (withHours || h > 0)
            {
                return h.ToString("00") + ":" + min.ToString("00") + ":" + sec.ToString("00");
            }
            return min.ToString("00") + ":" + sec.ToString("00");
        }
    }
}
