// Stand-in for the mobile part of Kongregate.KongregateAPI (the Kongregate mobile SDK): the Kongregate
// window is not shown; opening it is recorded and printed ("[device] Kongregate window"), and the
// opening and closed events follow.
using System;

namespace Kongregate
{
    public class KongregateMobile
    {
        readonly KongregateAPI _api;

        /// <summary>Stand-in member (not SDK API): how many times the Kongregate window was opened.</summary>
        public int WindowsOpened;

        internal KongregateMobile(KongregateAPI api)
        {
            _api = api;
        }

        public void ButtonSetNativeRendering(bool enabled)
        {
        }

        /// <summary>The deep link the app was opened with; none here.</summary>
        public string GetOpenURL()
        {
            return null;
        }

        public void OpenKongregateWindow()
        {
            WindowsOpened++;
            Console.WriteLine("[device] Kongregate window");
            _api.Send("KONG_API_EVENT_OPENING_KONGREGATE");
            _api.Send("KONG_API_EVENT_CLOSED_KONGREGATE");
        }
    }
}
