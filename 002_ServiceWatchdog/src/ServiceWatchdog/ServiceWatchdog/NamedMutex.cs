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

        public bool Lock(int timeoutMs = 0) {
            try {
                if (Mutex.TryOpenExisting(m_mutexName, out m_Mutex)) {
                    if (!m_Mutex.WaitOne(timeoutMs)) {
                        return false;
                    }
                }
                else {
                    m_Mutex = new Mutex(true, m_mutexName);
                }
            } catch (Exception) {
                return false;
            }
            return true;
        }

        public void Unlock() {
            try {
                if (m_Mutex != null) {
                    m_Mutex.ReleaseMutex();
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
