/*
 * Keeps one process-wide factory, created when the type initializes, that hands out a single
 * shared EventLogger, so every caller of GetLoggerFactory gets the same instances.
 */
namespace IXVOTEC.MSRP.SubSystemManager
{
    /// <summary>
    /// 事件日志工厂
    /// </summary>
    public class EventLoggerFactory
    {
        private static readonly EventLoggerFactory m_LoggerFactory = new EventLoggerFactory();

        /// <summary>
        /// Created once per factory, so FirstEventLogger returns the same logger every time.
        /// </summary>
        private readonly EventLogger m_FirstEventLogger = new EventLogger();

        public static EventLoggerFactory GetLoggerFactory()
        {
            return m_LoggerFactory;
        }

        public EventLogger FirstEventLogger
        {
            get { return m_FirstEventLogger; }
        }
    }
}
