/*
 * Delays an async action and runs only the latest one. Each RunAsync call cancels the previous
 * call's token, and that call's delay or action then ends quietly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SchoolUI.Utilities
{
    public class AsyncDebouncer
    {
        private CancellationTokenSource _cts;
        public async Task RunAsync(Func<CancellationToken, Task> action, int delay = 100)
        {
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            try
            {
                await Task.Delay(delay, token);
                await action(token);
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
        }
    }
}
