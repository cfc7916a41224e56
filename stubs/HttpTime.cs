// Stand-in for the time server: the machine's UTC clock is taken as the server's time.
using System;

namespace SydaTia.Game
{
    public class HttpTime : Qarth.TSingleton<HttpTime>
    {
        public DateTime serverUtcTime { get; private set; }

        public void PullUtcTime()
        {
            serverUtcTime = DateTime.UtcNow;
        }
    }
}
