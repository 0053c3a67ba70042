/*
 * Ties Module1's VoidInitialise and Reset calls to the object's lifetime, so construction
 * initialises and disposing resets.
 */
using System;
using System.Runtime.InteropServices;

namespace PrivateSmartHeap
{
    internal class ManagedInit : IDisposable
    {
        public ManagedInit()
        {
            Module1.VoidInitialise();
        }

        private void Release()
        {
            Module1.Reset();
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Reset runs only when disposing is true, as passed by the public Dispose below.
            if (disposing)
            {
                Module1.Reset();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
