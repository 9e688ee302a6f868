/*
 * Wraps a named system mutex so that separate processes can take turns holding it. Lock opens or
 * creates the mutex and waits up to a timeout, Unlock releases and disposes it, and disposing the
 * object through a using block calls Unlock.
 */
using System;
using System.Threading;

namespace Peldelia
{
    public class NamedMutex : IDisposable
    {
        private Mutex m_Mutex;
        private string m_mutexName;
        private bool IsUnitTest;

        public NamedMutex(string name, bool isUnitTest = false) {
            IsUnitTest = isUnitTest;
            m_Mutex = null;
            m_mutexName = name;
        }

        /// <summary>
        /// A timeoutMs of 0 only polls; on a timeout the handle is disposed and false is returned,
        /// so a later Unlock does nothing.
        /// </summary>
        public bool Lock(int timeoutMs = 0) {
            try {
                if (Mutex.TryOpenExisting(m_mutexName, out m_Mutex)) {
                    if (!m_Mutex.WaitOne(timeoutMs)) {
                        m_Mutex.Dispose();
                        m_Mutex = null;
                        return false;
                    }
                }
                else {
                    // another process may create it after the open failed: then this one waits for it as well
                    m_Mutex = new Mutex(true, m_mutexName, out bool createdNew);
                    // createdNew means the constructor has already given this thread ownership;
                    // otherwise the mutex already existed and has to be waited for.
                    if (!createdNew && !m_Mutex.WaitOne(timeoutMs)) {
                        m_Mutex.Dispose();
                        m_Mutex = null;
                        return false;
                    }
                }
            } catch (AbandonedMutexException) {
                // the previous owner ended without unlocking: this thread owns the mutex now
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A mutex is owned by a thread, so this must run on the thread that locked it; otherwise
        /// ReleaseMutex throws, and the exception is swallowed here.
        /// </summary>
        public void Unlock() {
            try {
                if (m_Mutex != null) {
                    m_Mutex.ReleaseMutex();
                    m_Mutex.Dispose();
                    m_Mutex = null;
                }
            } catch (Exception) {
            }
        }

        void IDisposable.Dispose()
        {
            Unlock();
        }
    }
}
