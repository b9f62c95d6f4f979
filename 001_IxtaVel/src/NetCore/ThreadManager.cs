using System.Threading;

namespace NetCore
{
    public class ThreadManager
    {
        private Thread m_Thread = null;
        private bool m_bExec = false;

        public ThreadManager()
        {
        }

        public virtual bool Run()
        {
            if (m_bExec)
            {
                DebugUtil.Log("already exec thread!");
                return false;
            }
            m_bExec = true;
            m_Thread = new Thread(ThreadFunc);
            m_Thread.Start();
            return true;
        }

        public virtual void Terminate()
        {
            if (m_bExec)
            {
                DebugUtil.Log("terminate thread!");
                m_bExec = false;
            }
        }

        public virtual bool IsRun()
        {
            return m_bExec;
        }

        public virtual void Join()
        {
            if (m_bExec)
            {
                m_Thread.Join();
            }
        }

        public virtual void Suspend()
        {
            if (m_bExec)
            {
            }
        }

        public virtual void Resume()
        {
            if (m_bExec)
            {
            }
        }

        protected virtual void Sleep(int msec)
        {
            if (m_bExec && (msec >= 0))
            {
                Thread.Sleep(msec);
            }
        }

        protected virtual bool InitThread()
        {
            DebugUtil.Log("InitThread");
            return true;
        }

        protected virtual bool ExecThread()
        {
            DebugUtil.Log("ExecThread");
            return true;
        }

        protected virtual void ExitThread()
        {
            DebugUtil.Log("ExitThread");
        }

        private void ThreadFunc()
        {
            if (InitThread())
            {
                while (m_bExec)
                {
                    if (!ExecThread())
                    {
                        ExitThread();
                        m_bExec = false;
                        Thread.Sleep(16);
                        break;
                    }
                    Thread.Sleep(16);
                }
            }
            else
            {
                ExitThread();
                m_bExec = false;
                Thread.Sleep(16);
            }
        }

    }
}
