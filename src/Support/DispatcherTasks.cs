/*
 * Helpers for a WPF Dispatcher: each acts inline when the calling thread owns the dispatcher, and
 * otherwise goes through the dispatcher's queue.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
namespace Support;
internal static class DispatcherTasks
{
    public static async Task YieldAsync(Dispatcher dispatcher) {if (dispatcher.CheckAccess())
        {
            return;
        }
        // Awaiting an empty Normal-priority callback lets queued work of equal or higher priority
        // run first.
        await dispatcher.InvokeAsync(static () => { }, DispatcherPriority.Normal);
    }
    public static void InvokeOnDispatcher(Dispatcher dispatcher, Action action) { if (dispatcher.CheckAccess()) { action(); return; } dispatcher.Invoke(action); }
    public static async Task InvokeOnDispatcherAsync(Dispatcher dispatcher, Action action)
    {
        if (dispatcher.CheckAccess()) { action(); return; }
        await dispatcher.InvokeAsync(action);
    }
}
