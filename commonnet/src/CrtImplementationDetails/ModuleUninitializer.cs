/*
 * Keeps one process-wide stack of EventHandler callbacks and runs them all when the current
 * AppDomain unloads or the process exits. The static constructor builds the single instance, whose
 * constructor subscribes one handler to both events. AddHandler pushes callbacks under a shared
 * static lock, and SingletonDomainUnload takes the same lock, walks the stack and invokes each
 * callback with the event's source and arguments.
 */
namespace CrtImplementationDetails
{
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Security;
    using System.Threading;

    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Static and shared by both methods, so a handler cannot be pushed while the stack is
        /// being enumerated, which would invalidate the enumerator.
        /// </summary>
        private static object @lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
			
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    // Taking the lock inside a finally block keeps an asynchronous abort from
                    // landing between acquiring it and setting lockTaken, so the outer finally
                    // releases it only when it was acquired.
                    Monitor.Enter(@lock, ref lockTaken);
                }

                // Prepares the handler's code in advance so it can run inside the constrained
                // region during unload.
                RuntimeHelpers.PrepareDelegate(handler);
                base.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            System.AppDomain.CurrentDomain.DomainUnload += handler;
            System.AppDomain.CurrentDomain.ProcessExit += handler;
        }
		
        [SecurityCritical, PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    Monitor.Enter(@lock, ref lockTaken);
                }
                IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    // Stack enumerates from the top down, so handlers run newest first: after
                    // AddHandler(A) then AddHandler(B), B runs before A.
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
