using System.Collections;

namespace Core.Analytics
{
    /// <summary>
    /// Where the game sends its analytics events; they go on to the Handler.
    /// </summary>
    public static class Dispatcher
    {
        public class Param
        {
            public string name;
            public object value;

            public Param() {}

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string eventName)
        {
            SendEvent(eventName, new Param[0]);
        }

        public static void SendEvent(string eventName, string paramName, object paramValue)
        {
            SendEvent(eventName, new Param(paramName, paramValue));
        }

        /// <summary>
        /// A later parameter of the same name replaces an earlier one.
        /// </summary>
        public static void SendEvent(string eventName, params Param[] parameters)
        {
            Hashtable table = new Hashtable();
            foreach (Param param in parameters)
            {
                table[param.name] = param.value;
            }
            Handler.LogEvent(eventName, table);
        }
    }
}
