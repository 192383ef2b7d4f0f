using Pelmevel.Base;
using MultiAntivirus.WebIntegration;

namespace MultiAntivirusSingleUse.Hub
{
    /// <summary>
    /// Static queue shared by all instances. The files list is also the lock that guards both the
    /// queue and the sending flag.
    /// </summary>
    class SubmitFileHub
    {
        static ArrayString files = new ArrayString();
        static bool sending = false;

        public int WaitingCount()
        {
            int count;
            lock (files)
            {
                count = files.Size();
            }
            return count;
        }

        public bool IsSending()
        {
            bool isit;
            lock (files)
            {
                isit = sending;
            }
            return isit;
        }

        public void Add(string url)
        {
            bool startSender;

            lock (files)
            {
                // No sender runs while the flag is down, even when the queue looks empty
                // because a sender took it.
                startSender = !sending;
                sending = true;

                files.Add(url);
            }

            // Only the Add that finds no sender running starts a sender thread. Later adds are
            // picked up by that thread's loop, so three quick adds start one thread.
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
                lock (files)
                {
                    isempty = files.isEmpty();
                    toSend = new ArrayString(files);
                    files.Clear();
                    sending = true;
                }

                Suspected suspected = new Suspected();
                for (int i = 0; i < toSend.Size(); i++)
                {
                    suspected.FileAdd("", toSend.Get(i), "", "", "MultiAntivirus Preview");
                }

                // The loop repeats while new items arrived during sending. The sending flag is
                // cleared only when the queue is found empty.
                lock (files)
                {
                    isempty = files.isEmpty();
                    sending = !isempty;
                }

                // The one-second pause lets items added meanwhile go out together in the next
                // pass.
                System.Threading.Thread.Sleep(1000);
            } while (!isempty);

        }
    }
}
