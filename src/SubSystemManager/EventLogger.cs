using System;

namespace IXVOTEC.MSRP.SubSystemManager
{
    /// <summary>
    /// 事件日志: each event goes to the host's standard error with its time.
    /// </summary>
    public class EventLogger
    {
        public void LogEvent(Exception ex)
        {
            Write(ex.ToString());
        }

        public void LogEvent(string Message)
        {
            Write(Message);
        }

        private static void Write(string Text)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Text);
        }
    }
}
