/*
 * Extension methods that raise an EventHandler or EventHandler<E> only when the delegate is
 * non-null, so events with no subscribers can be raised without a check at the call site.
 */
using System;

namespace Telsatix.GameLibrary
{
    public static class SaveInvokeEvent
    {
        public static void SafeInvoke(this EventHandler handler, object sender, EventArgs e)
        {
            var tmpEvent = handler;
            if (tmpEvent != null) 
            {
                tmpEvent.Invoke(sender, e);
            }
        }

        public static void SafeInvoke<E>(this EventHandler<E> handler, object sender, E e)
            where E : EventArgs
        {
            var tmpEvent = handler;
            if (tmpEvent != null) 
            {
                tmpEvent.Invoke(sender, e);
            }
        }
    }
}
