using System;
using Mono.Unix.Native;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteConnections
{
    public class SharedMemoryBuffer : IMemoryBuffer
    {
        const int O_ReadOnly = 0;
        const int O_ReadWrite = 2;
        [DllImport("libc", CharSet=CharSet.Auto)]
        extern static int shm_open(string name, int openFlags);

        private bool unlink;

        private SharedMemoryBuffer()
        {
            Lock = new object();
        }

        public IntPtr Handle { get; private set; }
        public object Lock { get; private set; }
        public string Name { get; private set; }
        public int Size { get; private set; }

        /// <summary>
        /// Find or create a <see cref="IMemoryBuffer"/> suited for sharing data with other processes.
        /// This resource is used for storing captured graphics data.
        /// </summary>
        /// <returns>The instance.</returns>
        /// <param name="name">Shared memory name.</param>
        /// <param name="size">Memory size.</param>
        public static IMemoryBuffer NewInstanceCreate(string name, int size)
        {
            if (size <= 0)
                return null;

            var buffer = new SharedMemoryBuffer();
            buffer.Size = size;
            buffer.unlink = true;

            buffer.Name = "/" + name;

            if (!NativeRDP.CreateSharedBuffer(buffer.Name, buffer.Size))
                return null;

            int fd = shm_open(buffer.Name, O_ReadWrite);

            if (fd < 0)
            {
                NativeRDP.DestroySharedBuffer(buffer.Name);
                return null;
            }

            buffer.Handle = Syscall.mmap(IntPtr.Zero, (ulong)size, MmapProts.PROT_READ | MmapProts.PROT_WRITE, MmapFlags.MAP_SHARED, fd, 0);
            Syscall.close(fd);

            if (buffer.Handle == IntPtr.Zero || buffer.Handle == Syscall.MAP_FAILED)
            {
                NativeRDP.DestroySharedBuffer(buffer.Name);
                return null;
            }

            return buffer;
        }

        /// <summary>
        /// Find or create a <see cref="IMemoryBuffer"/> suited for sharing data with other processes.
        /// This resource is used for storing captured graphics data.
        /// </summary>
        /// <returns>The instance.</returns>
        /// <param name="name">Shared memory name.</param>
        /// <param name="size">Memory size.</param>
        public static IMemoryBuffer NewInstanceRead(string name, int size)
        {
            if (size <= 0)
                return null;

            var buffer = new SharedMemoryBuffer();
            buffer.Size = size;

            buffer.Name = "/" + name;

            int fd = shm_open(buffer.Name, O_ReadOnly);

            if (fd < 0)
                return null;

            buffer.Handle = Syscall.mmap(IntPtr.Zero, (ulong)size, MmapProts.PROT_READ, MmapFlags.MAP_SHARED, fd, 0);
            Syscall.close(fd);

            if (buffer.Handle == IntPtr.Zero || buffer.Handle == Syscall.MAP_FAILED)
                return null;

            return buffer;
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                Syscall.munmap(Handle, (ulong)Size);
                Size = 0;
            }

            if (unlink)
                NativeRDP.DestroySharedBuffer(Name);
        }
    }
}
