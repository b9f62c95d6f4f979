/*
 * Runs the same Init, Exec and Exit loop on a ThreadPool work item instead of a dedicated thread,
 * so it keeps no thread handle and offers no Join. Run sets m_bExec and queues ThreadFunc. The
 * loop calls ExecThread about every 16 ms until it returns false or Terminate clears the flag, and
 * ExitThread runs once on every path.
 */
using System;
using System.Threading;

namespace NetCore
{
    public class ThreadPoolManager
    {
        private bool m_bExec = false;

        public ThreadPoolManager()
        {
        }

        /// <summary>
        /// The flag is set before queuing, so a second Run straight afterwards is refused even if
        /// the work item has not started yet.
        /// </summary>
        public virtual bool Run(Object prm = null)
        {
            if (m_bExec)
            {
                DebugUtil.Log("already exec thread!");
                return false;
            }
            m_bExec = true;
            ThreadPool.QueueUserWorkItem(ThreadFunc, prm);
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

        private void ThreadFunc(Object prm = null)
        {
            if (InitThread())
            {
                while (m_bExec)
                {
                    if (!ExecThread())
                    {
                        // The early return skips the ExitThread call after the loop, so ExitThread
                        // still runs only once.
                        ExitThread();
                        m_bExec = false;
                        Thread.Sleep(16);
                        return;
                    }
                    Thread.Sleep(16);
                }
                ExitThread();
            }
            else
            {
                // A failed InitThread still calls ExitThread and clears the flag, so Run can be
                // called again.
                ExitThread();
                m_bExec = false;
                Thread.Sleep(16);
            }
        }

    }
}
