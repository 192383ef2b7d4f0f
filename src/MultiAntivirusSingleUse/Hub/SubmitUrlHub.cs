using Pelmevel.Base;
using MultiAntivirus.WebIntegration;

namespace MultiAntivirusSingleUse.Hub
{
    /// <summary>
    /// Static queue shared by all instances. The urls list is also the lock that guards both the
    /// queue and the sending flag.
    /// </summary>
    class SubmitUrlHub
    {
        static ArrayString urls = new ArrayString();
        static bool sending = false;

        public int WaitingCount()
        {
            int count;
            lock (urls)
            {
                count = urls.Size();
            }
            return count;
        }

        public bool IsSending()
        {
            bool isit;
            lock (urls)
            {
                isit = sending;
            }
            return isit;
        }

        public void Add(string url)
        {
            bool startSender;

            lock (urls)
            {
                // No sender runs while the flag is down, even when the queue looks empty
                // because a sender took it.
                startSender = !sending;
                sending = true;

                urls.Add(url);
            }

            // Only the Add that finds no sender running starts a sender thread. Later adds are
            // picked up by that thread's loop instead of starting another.
            if (startSender)
            {
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(Job));
                thread.Start();
            }
        }

        public void Job()
        {
            bool isempty;

            // Each pass takes the whole queue under the lock and sends outside it, so Add never
            // waits on the service.
            do
            {
                ArrayString toSend;
                lock (urls)
                {
                    isempty = urls.isEmpty();
                    toSend = new ArrayString(urls);
                    urls.Clear();
                    sending = true;
                }

                SuspectedUrl suspected = new SuspectedUrl();
                for (int i = 0; i < toSend.Size(); i++)
                {
                    suspected.UrlApp("", toSend.Get(i), "MultiAntivirus Preview");
                }

                // The loop repeats while addresses arrived during sending. The sending flag is
                // cleared only when the queue is found empty.
                lock (urls)
                {
                    isempty = urls.isEmpty();
                    sending = !isempty;
                }

                // The one-second pause lets addresses added meanwhile go out together in the next
                // pass.
                System.Threading.Thread.Sleep(1000);
            } while (!isempty);

        }
    }
}
