/*
 * Declares P/Invoke bindings to the native DaldevelRDP library: creating and freeing a client
 * instance, configuring it, connecting, pumping events, sending input and clipboard data, and
 * registering managed callbacks. There is also a helper that maps ASCII letters and digits to
 * virtual key codes. Most bindings take the IntPtr returned by CreateInstance as their first
 * argument, while the shared-buffer, logging and key-mapping calls take none. The delegate types
 * at the end describe the function pointers that the SetOn bindings hand to native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// RDP glue code for FreeRDP.
/// </summary>

namespace Daldevel.RemoteConnections
{
    /// <summary>
    /// Every binding uses Cdecl and is matched to its native function only by EntryPoint name and
    /// argument position. Changing a parameter's order, width or type here without the same change
    /// natively corrupts the call; int and UInt32 are 32-bit and IntPtr is pointer-sized.
    /// </summary>
    public static class NativeRDP
    {
        /// <summary>
        /// The binding attaches no meaning to the returned int; callers interpret it.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_check_event_handles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckEventHandles(IntPtr instance, IntPtr buffer);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Connect(IntPtr instance);

        /// <summary>
        /// The returned IntPtr is the handle that the instance-taking bindings expect; once it has
        /// been passed to FreeInstance, it must not be passed to any other binding.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateInstance();

        /// <summary>
        /// SharedMemoryBuffer.NewInstanceCreate calls this with the name already prefixed by a
        /// slash and then opens that same string with shm_open, so the name given here and to
        /// DestroySharedBuffer must be the identical prefixed string. The bool result uses default
        /// marshaling, a 4-byte value where nonzero means true.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_create_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CreateSharedBuffer(string name, int size);

        /// <summary>
        /// SharedMemoryBuffer calls this to undo a creation whose shm_open or mmap step failed, and
        /// from Dispose of a buffer it created.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_destroy_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DestroySharedBuffer(string name);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect(IntPtr instance);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeInstance(IntPtr instance);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_get_error_info_string", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetErrorInfoString(int code);

        /// <summary>
        /// Unlike the send bindings, neither key-mapping call takes an instance handle; both pass
        /// and return raw UInt32 codes.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_get_scancode_from_vk", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetScanCodeFromVK(UInt32 keycode, UInt32 keyboardType);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_get_vk_from_keycode", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetVKFromKeyCode(UInt32 keycode, UInt32 flags);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_redirect_drive", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RedirectDrive(IntPtr instance, string name, string path);

        /// <summary>
        /// The caller passes length alongside text; the binding does not compute it from the
        /// string.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_send_clipboard_data", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendClipboard(IntPtr instance, string text, int length);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_send_cursor_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendCursorEvent(IntPtr instance, int x, int y, int flags);

        /// <summary>
        /// There are four key input bindings. SendKeyEvent and SendVirtualKeyCode take an int code
        /// and a down flag, SendScanCode takes int flags and a UInt32 scan code, and SendUnicode
        /// takes a single int value with no down flag.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_send_input", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendKeyEvent(IntPtr instance, int keycode, bool down);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_send_scancode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendScanCode(IntPtr instance, int flags, UInt32 scancode);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_send_unicode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendUnicode(IntPtr instance, int unicode);


        /// <summary>
        /// Send virtual key event to the server.
        /// </summary>
        /// <param name="instance">Instance.</param>
        /// <param name="keycode">Virtual Key Code is retrieved from VirtualKeyCode</param>
        /// <param name="down">Down is boolean</param>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_send_vkcode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendVirtualKeyCode(IntPtr instance, int keycode, bool down);

        /// <summary>
        /// The arguments run in this order: four strings (hostname, username, password, domain),
        /// then width, height, color depth and port as UInt32, then codec level and security as
        /// ints. The compiler cannot catch a swap within the UInt32 group at a call site.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_connection_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetConnectionInfo(IntPtr instance, string hostname, string username, string password, string domain, UInt32 width, UInt32 height, UInt32 color_depth, UInt32 port, int codecLevel, int security);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_console_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetConsoleMode(IntPtr instance, bool useConsoleMode, bool useRestrictedAdminMode);

        /// <summary>
        /// Unlike SetConnectionInfo, port comes second here, right after hostname and before the
        /// credentials.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_gateway_settings", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetGatewaySettings(IntPtr instance, string hostname, UInt32 port, string username, string password, string domain, bool bypassLocal);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_hyperv_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetHyperVInfo(IntPtr instance, string pcb);

        /// <summary>
        /// Sets the RDP client keyboard layout.
        /// </summary>
        /// <returns><c>true</c>, if keyboard layout was set, <c>false</c> otherwise.</returns>
        /// <param name="instance">The FreeRDP instance pointer</param>
        /// <param name="layoutID">Keyboard layout ID.</param>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_keyboard_layout", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetKeyboardLayout(IntPtr instance, int layoutID);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_log_output", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLogOutputFile(string path, string name);

        /// <summary>
        /// The delegate is marshaled to a native function pointer that the GC does not track. The
        /// caller must therefore keep the delegate object referenced for as long as the instance
        /// may invoke it, and this holds for every SetOn binding here.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_on_authenticate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnAuthenticate(IntPtr instance, AuthenticateCallback fn);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_on_clipboard_update", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnClipboardUpdate(IntPtr instance, ClipboardUpdateCallback fn);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_on_error", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnError(IntPtr instance, ErrorCallback fn);

        /// <summary>
        /// Gateway authentication reuses AuthenticateCallback, so one managed method of that shape
        /// can serve both prompts.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_on_gateway_authenticate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnGatewayAuthenticate(IntPtr instance, AuthenticateCallback fn);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_on_region_updated", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnRegionUpdated(IntPtr instance, RegionUpdatedCallback callback);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_on_verify_certificate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVerifyCertificate(IntPtr instance, VerifyCertificateCallback fn);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_on_verify_x509_certificate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVerifyX509Certificate(IntPtr instance, VerifyX509CertificateCallback fn);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_set_on_cursor_notifications", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnCursorNotifications(IntPtr instance, NewCursorCallback newCursor, FreeCursorCallback freeCursor, SetCursorCallback setCursor, DefaultCursorCallback defaultCursor);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_data_directory", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDataDirectory(IntPtr instance, string home);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_redirect_all_drives", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectAllDrives(IntPtr instance, bool redirect);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_redirect_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetRedirectClipboard(IntPtr instance, bool redirectClipboard);

        /// <summary>
        /// Sets Home drive redirection
        /// </summary>
        /// <param name="redirect">Redirect.</param>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_redirect_home_drive", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetRedirectHomeDrive(IntPtr instance, bool redirect);

        /// <summary>
        /// Sets audio redirection and hearing.
        /// </summary>
        /// <returns><c>True</c> shall redirect audio from server to client, <c>false</c> otherwise.</returns>
        /// <param name="instance">The freerdp instance pointer.</param>
        /// <param name="redirectAudio">sound redirection</param>
        /// <param name="redirectCapture">sound record from client to server</param>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_redirect_audio", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetRedirectAudio(IntPtr instance, int redirectAudio, bool redirectCapture);

        /// <summary>
        /// The desktop and device scale factors are separate UInt32 arguments, desktop first.
        /// </summary>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_scale_factor", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetScaleFactor(IntPtr instance, UInt32 desktopScaleFactor, UInt32 deviceScaleFactor);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_shall_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ShallDisconnect(IntPtr instance);

        /// <summary>
        /// Set smartsizing feature if supported
        /// </summary>
        /// <returns><c>true</c>, if smart sizing directive was set, <c>false</c> otherwise.</returns>
        /// <param name="instance">Instance.</param>
        /// <param name="smartSizing">If set to <c>true</c> smart sizing.</param>
        [DllImport("DaldevelRDP", EntryPoint = "csharp_freerdp_set_smart_sizing", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetSmartSizing(IntPtr instance, bool smartSizing);

        [DllImport("DaldevelRDP", EntryPoint = "csharp_waitforsingleobject", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WaitForSingleObject(IntPtr instance);

        /// <summary>
        /// Returns a virtual key code only for ASCII letters and digits, whose virtual key codes
        /// equal their uppercase character codes. For example 'a' becomes 'A' and yields 0x41, and
        /// '7' yields 0x37; '-' or 'é' return false with vkcode left at 0.
        /// </summary>
        public static bool TryGetVirtualKeyCodeFromChar(char chr, out VirtualKeyCode vkcode)
        {
            vkcode = (VirtualKeyCode)0;
            // char.ToUpper uses the current culture, so a lowercase letter whose uppercase form
            // lies outside ASCII fails the range check below.
            chr = char.ToUpper(chr);

            // The 0x80 bound rejects non-ASCII characters that IsLetterOrDigit accepts, such as
            // accented letters or digits from other scripts.
            if (chr < 0x80 && Char.IsLetterOrDigit(chr))
            {
                vkcode = (VirtualKeyCode)chr;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The ref strings let the managed handler read and replace the credentials, and its bool
        /// result goes back to the native caller.
        /// </summary>
        public delegate bool AuthenticateCallback(IntPtr context, ref string username, ref string password, ref string domain);
        /// <summary>
        /// Clipboard data arrives as a raw pointer and an int length, not as a marshaled string.
        /// </summary>
        public delegate void ClipboardUpdateCallback(IntPtr context, IntPtr buffer, int length);
        public delegate void DefaultCursorCallback(IntPtr context);
        public delegate void ErrorCallback(IntPtr context, int code);
        /// <summary>
        /// Unlike the other cursor callbacks, FreeCursorCallback returns an IntPtr to the native
        /// caller.
        /// </summary>
        public delegate IntPtr FreeCursorCallback(IntPtr context, UInt32 id);
        public delegate void NewCursorCallback(IntPtr context, UInt32 id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);
        public delegate void RegionUpdatedCallback (IntPtr context, int x, int y, int width, int height);
        public delegate void SetCursorCallback (IntPtr context, UInt32 id);
        /// <summary>
        /// There are two certificate callback shapes. This one receives subject, issuer and
        /// fingerprint strings and returns bool, while VerifyX509CertificateCallback receives raw
        /// data with its length, host, port and flags and returns int.
        /// </summary>
        public delegate bool VerifyCertificateCallback(IntPtr context, string subject, string issuer, string fingerprint);
        public delegate int VerifyX509CertificateCallback(IntPtr context, IntPtr data, int length, string hostname, int port, UInt32 flags);
    }
}
