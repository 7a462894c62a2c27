/*
 * Wraps a block of unmanaged heap memory from Marshal.AllocHGlobal, exposes its pointer, byte size
 * and a lock object, and frees it on Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteConnections
{
    public class UnmanagedMemoryBuffer : IMemoryBuffer
    {
        private UnmanagedMemoryBuffer()
        {
            // Each buffer gets its own lock object for callers to synchronize on; this class never
            // locks it itself.
            Lock = new object();
        }

        public IntPtr Handle { get; private set; }
        public object Lock { get; private set; }
        public int Size { get; private set; }

        public static IMemoryBuffer NewInstance(int size)
        {
            if (size <= 0)
                return null;
            
            var buffer = new UnmanagedMemoryBuffer();
            buffer.Size = size;
            buffer.Handle = Marshal.AllocHGlobal(size);

            if (buffer.Handle == IntPtr.Zero)
                return null;

            return buffer;
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Handle);
                // Resetting Handle to zero makes a second Dispose call a no-op.
                Handle = IntPtr.Zero;
                Size = 0;
            }
        }
    }
}
