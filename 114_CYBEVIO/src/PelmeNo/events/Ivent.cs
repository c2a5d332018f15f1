namespace PelmeNo.events
{
    /// <summary>
    /// An event: its type, the data it carries, and the object that sent it (set on dispatch).
    /// </summary>
    public class Ivent
    {
        public string type;
        public object target;
        private object data;

        public Ivent(string type, object data)
        {
            this.type = type;
            this.data = data;
        }

        public object getData()
        {
            return data;
        }
    }
}
