/*
 * Keeps Windows awake during critical operations with a nesting counter. The first Set asks the
 * system to stay awake, and the matching last Reset lets it sleep. Calls must be paired, extra
 * resets are ignored, and other platforms skip the native call.
 */
using System;
using System.Runtime.InteropServices;

namespace FTM.Shared
{
    /// <summary>The machine's power state as the program needs it.</summary>
    public static class PowerManagment
    {
        /// <summary>Keeps the machine from sleeping while a critical operation (a download, an upload) runs; on Windows only.</summary>
        public sealed class ApplicationExecutionState
        {
            private const uint EsContinuous = 0x80000000;
            private const uint EsSystemRequired = 0x00000001;
            private int _critical;

            public static ApplicationExecutionState Instance { get; } = new ApplicationExecutionState();

            public void SetCriticalOperationState()
            {
                lock (this)
                {
                    // Only the step from zero to one calls SetState, so two overlapping uploads
                    // raise the count to 2 with one native call.
                    if (_critical++ == 0)
                    {
                        SetState(EsContinuous | EsSystemRequired);
                    }
                }
            }

            public void ResetCriticalOperationState()
            {
                lock (this)
                {
                    // The count never drops below zero. With a count of 2, the first reset leaves
                    // 1 and keeps the stay-awake request.
                    if (_critical > 0 && --_critical == 0)
                    {
                        SetState(EsContinuous);
                    }
                }
            }

            /// <summary>
            /// Passing EsContinuous alone keeps that state in force and clears the EsSystemRequired
            /// request.
            /// </summary>
            private static void SetState(uint state)
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    SetThreadExecutionState(state);
                }
            }

            [DllImport("kernel32.dll")]
            private static extern uint SetThreadExecutionState(uint state);
        }
    }
}
