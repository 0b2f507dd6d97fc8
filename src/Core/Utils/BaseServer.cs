namespace Core.Utils
{
    /// <summary>
    /// Base of the classes that send server requests for a behaviour. The requests of one behaviour
    /// form one request group, sent one after another; without a behaviour they go in the default group.
    /// </summary>
    public class BaseServer
    {
        private readonly RequestBaseBehaviour m_requestBehaviour;

        public BaseServer(RequestBaseBehaviour requestBehaviour)
        {
            m_requestBehaviour = requestBehaviour;
        }

        /// <summary>
        /// The request group of the behaviour, or null for the default group.
        /// </summary>
        protected string GetRequestGroup()
        {
            return m_requestBehaviour == null ? null : m_requestBehaviour.GetType().Name + m_requestBehaviour.GetInstanceID();
        }
    }
}
