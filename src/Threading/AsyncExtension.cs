/*
 * Makes a CancellationToken awaitable. With the GetAwaiter extension, "await token" resumes once
 * the token is cancelled and then throws OperationCanceledException. WaitForCancelledSignalAsync
 * waits for the same signal but returns normally. In both cases the awaiter completes at once if
 * cancellation was already requested. Otherwise it registers the continuation on the token, which
 * runs when Cancel is called. A token that can never be cancelled, such as CancellationToken.None,
 * never resumes the waiter.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace WELTERIA.Core.Threading
{
    public static class AsyncExtension
    {
        public static CancellationTokenAwaiter GetAwaiter(this CancellationToken cancellationToken)
        {
            return new CancellationTokenAwaiter(cancellationToken, true);
        }

        public static async Task WaitForCancelledSignalAsync(this CancellationToken cancellationToken)
        {
            await new CancellationTokenAwaiter(cancellationToken, false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public class CancellationTokenAwaiter : INotifyCompletion, ICriticalNotifyCompletion
        {
            private readonly CancellationToken _cancellationToken;
            private readonly bool _throwOperationCancelledOnCompletion;

            internal CancellationTokenAwaiter(CancellationToken cancellationToken, bool throwOperationCancelledOnCompletion)
            {
                _cancellationToken = cancellationToken;
                _throwOperationCancelledOnCompletion = throwOperationCancelledOnCompletion;
            }

            /// <summary>
            /// Lets the awaiter itself be awaited, which is how WaitForCancelledSignalAsync awaits
            /// one it builds directly.
            /// </summary>
            internal CancellationTokenAwaiter GetAwaiter()
            {
                return this;
            }

            /// <summary>
            /// Called after resumption. It either throws OperationCanceledException or returns
            /// null, depending on the flag. Calling it before cancellation throws
            /// InvalidOperationException.
            /// </summary>
            public object GetResult()
            {
                if (IsCompleted)
                {
                    if (_throwOperationCancelledOnCompletion)
                    {
                        throw new OperationCanceledException();
                    }
                    return null;
                }
                throw new InvalidOperationException("The cancellation token has not yet been cancelled.");
            }

            public bool IsCompleted => _cancellationToken.IsCancellationRequested;

            /// <summary>
            /// The continuation runs through the token's registration, so it executes on the thread
            /// that cancels the token.
            /// </summary>
            public void OnCompleted(Action continuation)
            {
                _cancellationToken.Register(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                _cancellationToken.Register(continuation);
            }
        }
    }
}
