using System;

namespace Utilities
{
     /// <summary>
     /// Raises an event; nothing happens when no handler is subscribed.
     /// </summary>
     public static class EventHandlerExtensions
     {
          public static void Raise(this EventHandler handler, Object sender)
          {
               handler?.Invoke(sender, EventArgs.Empty);
          }

          public static void Raise<T>(this EventHandler<T> handler, Object sender, T args)
          {
               handler?.Invoke(sender, args);
          }
     }
}
