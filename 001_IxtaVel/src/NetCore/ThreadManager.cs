/*
 * Runs a worker loop on a dedicated thread that subclasses customise through InitThread,
 * ExecThread and ExitThread. Run sets the shared m_bExec flag and starts ThreadFunc, which calls
 * InitThread once, then ExecThread about every 16 ms while the flag stays set, and ExitThread once
 * at the end. Terminate only clears the flag, so the loop stops after the current ExecThread
 * returns, and Join waits for the thread to finish.
 */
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

        /// <summary>
        /// A previous thread still finishing after Terminate is joined first, unless Run is called
        /// from that thread itself, where Join would wait forever.
        /// </summary>
        public virtual bool Run()
        {
            if (m_bExec)
            {
                DebugUtil.Log("already exec thread!");
                return false;
            }
            if (m_Thread != null && m_Thread.IsAlive && m_Thread != Thread.CurrentThread)
            {
                m_Thread.Join();
            }
            m_bExec = true;
            m_Thread = new Thread(ThreadFunc);
            m_Thread.Start();
            return true;
        }

        /// <summary>
        /// Does not block; follow it with Join to wait for ExitThread to complete.
        /// </summary>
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
            if (m_Thread != null && m_Thread.IsAlive)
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

        /// <summary>
        /// Sleeping is skipped once the flag is cleared, so waits inside ExecThread end sooner
        /// after Terminate; negative values are ignored.
        /// </summary>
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

        /// <summary>
        /// bExited makes ExitThread run exactly once, whether ExecThread returned false or
        /// Terminate cleared the flag.
        /// </summary>
        private void ThreadFunc()
        {
            if (InitThread())
            {
                bool bExited = false;
                while (m_bExec)
                {
                    if (!ExecThread())
                    {
                        ExitThread();
                        bExited = true;
                        m_bExec = false;
                        Thread.Sleep(16);
                        break;
                    }
                    Thread.Sleep(16);
                }
                if (!bExited)
                {
                    ExitThread();
                }
            }
            else
            {
                // A failed InitThread still calls ExitThread and clears the flag, so IsRun reports
                // false and Run can start again.
                ExitThread();
                m_bExec = false;
                Thread.Sleep(16);
            }
        }

    }
}
