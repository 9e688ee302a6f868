internal partial class Module1 {
    /// <summary>
    /// Progress markers for the vtable, native, per-process and per-app-domain startup phases; the
    /// Reset helpers further down return each one to NotStarted. FixedAddressValueType keeps each
    /// of these statics at one address for its lifetime, so unmanaged code can hold a pointer to
    /// it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedVtables;
    /// <summary>
    /// Set to 1 by DomainUnload through Interlocked.Exchange, so only the first unload notification
    /// that finds it at 0 tears the domain down; ResetUninitialized puts it back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int uninitialized;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedNative;
    /// <summary>
    /// While this stays 0, DomainUnload does nothing at all; ResetInitialized clears it again.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int initialized;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedPerProcess;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool isDefaultDomain;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedPerAppDomain;
    /// <summary>
    /// End of the app-domain exit table, kept in EncodePointer form like its begin pointer; begin
    /// equal to end means the table holds no callbacks yet.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw GCHandle value for the object that EnterLock and ExitLock monitor; null means no lock
    /// object exists, which is the state IsLockInitialized reports as false.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void* lockHandle;
    /// <summary>
    /// Number of InitializeLock calls not yet matched by UninitializeLock; the lock handle is freed
    /// when it drops back to 0. It is changed with plain increments and decrements, not interlocked
    /// ones.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockRefCount;
    /// <summary>
    /// Capacity of the app-domain exit table counted in entries, not bytes; _initatexit_app_domain
    /// starts it at 32 and _atexit_helper grows it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// The exit-table pointers are stored only in encoded form: every read of a begin or end
    /// pointer goes through DecodePointer and every write goes back through EncodePointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GetProcessHeap();
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int HeapDestroy(void* p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
    /// <summary>
    /// Returns 0 on failure, after which the Win32 error is available from GetLastError;
    /// InitCriticalSection depends on both.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint p0);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int* _errno();
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo();
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void deleteArray(void* p0, uint p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, uint p1);
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void TermComModule(ATL.CAtlComModule* p0);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);
    [System.Runtime.InteropServices.DllImport("oleaut32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SysFreeString(char* p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void RaiseException(uint p0, uint p1, uint p2, uint* p3);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* GetHInstanceAt(ATL.CAtlBaseModule* p0, int p1);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HRSRC__* FindResourceExW(HINSTANCE__* p0, char* p1, char* p2, ushort p3);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LockResource(void* p0);
    /// <summary>
    /// Second binding of the same kernel32 entry points under different managed names, declared
    /// with StdCall and SetLastError like the other kernel32 imports.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "EncodePointer", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* EncodePointerImport(void* p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "DecodePointer", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* DecodePointerImport(void* p0);
    [System.Runtime.InteropServices.DllImport("oleaut32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SysStringLen(char* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegisterServer(ATL.CAtlComModule* p0, int p1, _GUID* p2);
    [System.Runtime.InteropServices.DllImport("ole32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);
    [System.Runtime.InteropServices.DllImport("ole32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringFromGUID2(_GUID* p0, char* p1, int p2);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wcscat_s(char* p0, uint p1, char* p2);
    [System.Runtime.InteropServices.DllImport("oleaut32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int LoadTypeLib(char* p0, ITypeLib** p1);
    [System.Runtime.InteropServices.DllImport("oleaut32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* SysAllocString(char* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int UnregisterServer(ATL.CAtlComModule* p0, int p1, _GUID* p2);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int SetThreadLocale(uint p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern uint GetThreadLocale();
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint wcsnlen(char* p0, uint p1);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wcscpy_s(char* p0, uint p1, char* p2);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _wcsnicmp(char* p0, char* p1, uint p2);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wmemcpy_s(char* p0, uint p1, char* p2, uint p3);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* newNoThrow(uint p0, std.nothrow_t* p1);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void deleteArray(void* p0);
    /// <summary>
    /// AddPair uses this to grow its key and value arrays by one element while keeping the existing
    /// contents.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _recalloc(void* p0, uint p1, uint p2);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* LoadLibraryExW(char* p0, void* p1, uint p2);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HRSRC__* FindResourceW(HINSTANCE__* p0, char* p1, char* p2);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);
    [System.Runtime.InteropServices.DllImport("ole32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* CoTaskMemAlloc(uint p0);
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* wcsstr(char* p0, char* p1);
    [System.Runtime.InteropServices.DllImport("ole32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* CoTaskMemRealloc(void* p0, uint p1);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegDeleteValueW(HKEY__* p0, char* p1);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegCreateKeyExW(HKEY__* p0, char* p1, uint p2, char* p3, uint p4, uint p5, _SECURITY_ATTRIBUTES* p6, HKEY__** p7, uint* p8);
    [System.Runtime.InteropServices.DllImport("oleaut32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int VarUI4FromStr(char* p0, uint p1, uint p2, uint* p3);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* malloc(uint p0);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegSetValueExW(HKEY__* p0, char* p1, uint p2, uint p3, byte* p4, uint p5);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wcsncpy_s(char* p0, uint p1, char* p2, uint p3);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int lstrcmpiW(char* p0, char* p1);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegEnumKeyExW(HKEY__* p0, uint p1, char* p2, uint* p3, uint* p4, char* p5, uint* p6, _FILETIME* p7);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegQueryInfoKeyW(HKEY__* p0, char* p1, uint* p2, uint* p3, uint* p4, uint* p5, uint* p6, uint* p7, uint* p8, uint* p9, uint* p10, _FILETIME* p11);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegCloseKey(HKEY__* p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int RegDeleteKeyW(HKEY__* p0, char* p1);
    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* CharNextW(char* p0);
    [System.Runtime.InteropServices.DllImport("ole32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CoTaskMemFree(void* p0);
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FreeLibrary(HINSTANCE__* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void abort();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();
    [System.Runtime.InteropServices.DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern bool _Init_thread_wait(uint p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();
    [System.Runtime.InteropServices.DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();
    /// <summary>
    /// AssemblyResolve handler that looks for a missing assembly as a DLL file beside the executing
    /// assembly. Returning null tells the runtime the name could not be resolved here.
    /// </summary>
    internal static System.Reflection.Assembly ResolveAssembly(object sender, System.ResolveEventArgs args) {
        string path;
        string[] parts;
        string directory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        parts = args.Name.Split(',');
        if (parts.Length > 0) {
            // Search order: the executing assembly's own folder, then its x86 subfolder, then its
            // x64 subfolder. The x64 path is kept without a check here because the Exists test
            // below decides for all three.
            path = System.IO.Path.Combine(directory, string.Concat(parts[0], ".dll"));
            if (!System.IO.File.Exists(path)) {
                path = System.IO.Path.Combine(directory, "x86", string.Concat(parts[0], ".dll"));
                if (!System.IO.File.Exists(path)) {
                    path = System.IO.Path.Combine(directory, "x64", string.Concat(parts[0], ".dll"));
                }
            }
            if (System.IO.File.Exists(path)) {
                return System.Reflection.Assembly.LoadFrom(path);
            }
        }
        return null;
    }
    /// <summary>
    /// Counts UTF-16 units up to the first zero, not counting the zero itself. A null pointer
    /// counts as 0, which also covers the IntPtr.Zero that StringToHGlobalUni returns for a null
    /// string. Example: "abc\0" gives 3.
    /// </summary>
    private static unsafe int NativeLength(char* text) {
        if (text == null) {
            return 0;
        }
        char* end = text;
        while (*end != '\0') {
            end++;
        }
        return (int)(end - text);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool OnLogOut(CAnalyticsWrapper* self, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool deleteUserHistory, ATL.CStringT* error) {
        // Reads the GCHandle stored in the wrapper's first field; the returned manager is not
        // used, and the call below goes through AnalyticsManager.Instance instead.
        GetManager((ManagerHandle*)self);
        // The second argument is always true here; only deleteUserHistory comes from the native
        // caller.
        System.Tuple<bool, string> result = Peldelia.AnalyticsManager.Instance.OnLogOut(deleteUserHistory, true).Result;
        bool succeeded = result.Item1;
        // The message is copied into a temporary unmanaged UTF-16 buffer so SetString can copy it
        // into the ATL string. The buffer is freed straight afterwards, so the ATL string has to
        // hold its own copy by then. A null message yields a zero pointer and a length of 0.
        System.IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(result.Item2);
        char* errorText = (char*)errorBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)error, errorText, NativeLength(errorText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);
        return succeeded;
    }
    /// <summary>
    /// Asks the manager synchronously whether a user is logged in. The logged-in flag goes out
    /// through IsLoggedIn, the message through strError, and the success flag is the return value.
    /// IsLoggedIn is written without a null check, so the caller has to pass a valid pointer.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsUserLoggedIn(CAnalyticsWrapper* self, bool* IsLoggedIn, ATL.CStringT* strError) {
        GetManager((ManagerHandle*)self);
        System.Tuple<bool, string, bool> result = Peldelia.AnalyticsManager.Instance.IsUserLoggedIn();
        bool succeeded = result.Item1;
        string error = result.Item2;
        *IsLoggedIn = result.Item3;
        System.IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(error);
        char* errorText = (char*)errorBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)strError, errorText, NativeLength(errorText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);
        return succeeded;
    }
    /// <summary>
    /// Checks token validity and blocks on the task through Result. Two out flags are filled,
    /// logged-in and online, before the message is copied. Both pointers are written without a null
    /// check.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsUserTokenValid(CAnalyticsWrapper* self, bool* isLoggedIn, bool* isOnline, ATL.CStringT* strError) {
        GetManager((ManagerHandle*)self);
        System.Tuple<bool, string, bool, bool> result = Peldelia.AnalyticsManager.Instance.IsUserTokenValid().Result;
        bool succeeded = result.Item1;
        string error = result.Item2;
        *isLoggedIn = result.Item3;
        *isOnline = result.Item4;
        System.IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(error);
        char* errorText = (char*)errorBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)strError, errorText, NativeLength(errorText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);
        return succeeded;
    }
    /// <summary>
    /// Fetches hardware information as JSON synchronously. The error text is copied and its buffer
    /// freed before the JSON buffer is allocated, so at most one temporary unmanaged copy exists at
    /// a time. Both ATL strings are assigned whether or not the call reports success.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool GetHardwareInfo(CAnalyticsWrapper* self, ATL.CStringT* strJsonResult, ATL.CStringT* strError) {
        GetManager((ManagerHandle*)self);
        System.Tuple<bool, string, string> result = Peldelia.AnalyticsManager.Instance.GetHardwareInfo();
        bool succeeded = result.Item1;
        string error = result.Item2;
        string json = result.Item3;
        System.IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(error);
        char* errorText = (char*)errorBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)strError, errorText, NativeLength(errorText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);
        System.IntPtr jsonBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(json);
        char* jsonText = (char*)jsonBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)strJsonResult, jsonText, NativeLength(jsonText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(jsonBuffer);
        return succeeded;
    }
    /// <summary>
    /// Same marshalling pattern as GetHardwareInfo, but the manager call is asynchronous and Result
    /// blocks the calling native thread until the send results are available.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool GetSendEventResults(CAnalyticsWrapper* self, ATL.CStringT* strJsonResult, ATL.CStringT* strError) {
        GetManager((ManagerHandle*)self);
        System.Tuple<bool, string, string> result = Peldelia.AnalyticsManager.Instance.GetSendEventResultsAsync().Result;
        bool succeeded = result.Item1;
        string error = result.Item2;
        string json = result.Item3;
        System.IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(error);
        char* errorText = (char*)errorBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)strError, errorText, NativeLength(errorText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);
        System.IntPtr jsonBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(json);
        char* jsonText = (char*)jsonBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)strJsonResult, jsonText, NativeLength(jsonText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(jsonBuffer);
        return succeeded;
    }
    /// <summary>
    /// The wrapper keeps a message string 4 bytes in, right after the handle field at offset 0;
    /// AssignString copies it into the caller's string.
    /// </summary>
    internal static unsafe void GetWrapperMessage(CAnalyticsWrapper* self, ATL.CStringT* value) {
        AssignString((ATL.CSimpleStringT*)value, (ATL.CSimpleStringT*)((nint)self + 4));
    }
    /// <summary>
    /// Reports through bResult whether the analytics queue is empty. The success flag and message
    /// work the same way as in the other wrapper entry points. bResult is written before the
    /// message is converted.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsAnalyticsQueueEmpty(CAnalyticsWrapper* self, bool* bResult, ATL.CStringT* error) {
        GetManager((ManagerHandle*)self);
        System.Tuple<bool, string, bool> result = Peldelia.AnalyticsManager.Instance.IsAnalyticsQueueEmpty();
        bool succeeded = result.Item1;
        string errorMessage = result.Item2;
        *bResult = result.Item3;
        System.IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(errorMessage);
        char* errorText = (char*)errorBuffer.ToPointer();
        SetString((ATL.CSimpleStringT*)error, errorText, NativeLength(errorText));
        System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);
        return succeeded;
    }
    /// <summary>
    /// Releases the string's data block, which frees it once no other string shares it.
    /// </summary>
    internal static unsafe void DestroyString(ATL.CStringT* self) {
        ReleaseStringData((ATL.CSimpleStringT*)self);
    }
    /// <summary>
    /// The first 32-bit field of the wrapper holds a GCHandle value, so this layout only fits
    /// 32-bit pointers. The target is cast to AnalyticsManager, and that cast throws
    /// InvalidCastException if the handle points to something else.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe Peldelia.AnalyticsManager GetManager(ManagerHandle* self) {
        nint handle = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        return (Peldelia.AnalyticsManager)gcHandle.Target;
    }
    /// <summary>
    /// Frees the GCHandle held in the first field and zeroes the field, so the old handle value is
    /// not left behind in native memory.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeManagerHandle(ManagerHandle* self) {
        nint handle = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        gcHandle.Free();
        *(int*)self = 0;
    }
    /// <summary>
    /// Follows the CRT secure-copy contract. A zero size succeeds before any pointer is checked. A
    /// null destination or source gives 22 (EINVAL), and a destination smaller than the source
    /// gives 34 (ERANGE); each failure also sets errno and calls the invalid-parameter handler.
    /// Example: destination 4 bytes, source 8 bytes returns 34 and copies nothing.
    /// </summary>
    internal static unsafe int memcpy_s(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize) {
        if (_SourceSize == 0u) {
            return 0;
        }
        if (_Destination == null) {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_Source == null) {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_DestinationSize < _SourceSize) {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }
        // memmove rather than memcpy, so overlapping source and destination ranges still copy
        // correctly.
        memmove(_Destination, _Source, _SourceSize);
        return 0;
    }
    /// <summary>
    /// Slow path of PrepareWrite: either forks shared data or grows the buffer so that at least
    /// nLength characters fit.
    /// </summary>
    internal static unsafe void PrepareWrite2(ATL.CSimpleStringT* self, int nLength) {
        // The character pointer in the string's first field sits 16 bytes after its data header.
        // Offsets 4, 8 and 12 of that header hold the current length, the allocated length and the
        // reference count.
        ATL.CStringData* data = (ATL.CStringData*)(*(int*)self - 16);
        int currentLength = *(int*)((nint)data + 4);
        // The requested length is never allowed below the current length, so a fork or
        // reallocation keeps all existing characters.
        if (currentLength > nLength) {
            nLength = currentLength;
        }
        // More than one reference means the buffer is shared, so Fork gives this string a private
        // copy before anything is written. The other holders keep their text.
        if (*(int*)((nint)data + 12) > 1) {
            Fork(self, nLength);
        } else {
            int allocLength = *(int*)((nint)data + 8);
            if (allocLength < nLength) {
                int newLength = allocLength;
                // Growth rule: above 1 GiB allocated, add 1 MiB; otherwise grow by half. Example:
                // allocated 100, need 120, gives 150. With need 200, 150 is still too small, so
                // exactly 200 is used.
                if (newLength > 1073741824) {
                    newLength = newLength + 1048576;
                } else {
                    newLength = newLength / 2 + newLength;
                }
                if (newLength < nLength) {
                    newLength = nLength;
                }
                Reallocate(self, newLength);
            }
        }
    }
    /// <summary>
    /// Returns a writable pointer with room for at least nLength characters. A negative length
    /// throws E_INVALIDARG through AtlThrow.
    /// </summary>
    internal static unsafe char* PrepareWrite(ATL.CSimpleStringT* self, int nLength) {
        if (nLength < 0) {
            AtlThrow(-2147024809);
        }
        ATL.CStringData* data = (ATL.CStringData*)(*(int*)self - 16);
        // The OR of two differences is negative when either one is. That happens when the
        // reference count is above 1, since 1 - refs is then negative, or when the allocated
        // length is below nLength. Example: refs 1, allocated 10, need 20 gives -10, so the slow
        // path runs. Refs 1, allocated 30 stays non-negative and writes in place.
        if ((1 - *(int*)((nint)data + 12) | *(int*)((nint)data + 8) - nLength) < 0) {
            PrepareWrite2(self, nLength);
        }
        // The first field is read again because Fork or Reallocate may have replaced the buffer.
        return (char*)(*(int*)self);
    }
    /// <summary>
    /// Throws E_OUTOFMEMORY through AtlThrow.
    /// </summary>
    internal static void ThrowOutOfMemory() {
        AtlThrow(-2147024882);
    }
    /// <summary>
    /// Builds the shared empty-string header: all lengths 0 and an empty terminator at offset 16.
    /// The reference count of 2 makes PrepareWrite treat it as shared, so any write forks into new
    /// storage instead of writing into this common block.
    /// </summary>
    internal static unsafe ATL.CNilStringData* InitNilStringData(ATL.CNilStringData* self) {
        *(int*)self = 0;
        *(int*)((nint)self + 12) = 2;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(short*)((nint)self + 16) = 0;
        *(short*)((nint)self + 18) = 0;
        return self;
    }
    /// <summary>
    /// The flag is set only after CreateNilStringData returns, so an exception during creation
    /// leaves it false.
    /// </summary>
    internal static unsafe void InitializeOnce() {
        CreateNilStringData();
        nilStringDataInitialized = true;
    }
    internal static unsafe void ConstructCriticalSection(ATL.CComCriticalSection* self) {
    }
    /// <summary>
    /// Returns 0 on success, or the failing Win32 error converted to an HRESULT. Example: error 8
    /// becomes 0x80070008. A value that is already 0 or negative as a signed int is passed through
    /// unchanged.
    /// </summary>
    internal static unsafe int InitCriticalSection(ATL.CComCriticalSection* self) {
        int hr = 0;
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0) {
            uint error = GetLastError();
            uint result;
            if ((int)error <= 0) {
                result = error;
            } else {
                result = error & 65535u | 2147942400u;
            }
            hr = (int)result;
        }
        return hr;
    }
    /// <summary>
    /// An ATL exception is just its HRESULT in the first field.
    /// </summary>
    internal static unsafe ATL.CAtlException* ConstructAtlException(ATL.CAtlException* self, int hr) {
        *(int*)self = hr;
        return self;
    }
    /// <summary>
    /// A CSDKError starts with a critical section that guards every field read below. Each getter
    /// holds the section only for one copy. Offset 24 is the first byte after the 24-byte 32-bit
    /// critical section.
    /// </summary>
    internal static unsafe void GetSdkHasError(CSDKError* self, bool* value) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
        *(byte*)value = *(byte*)((nint)self + 24);
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    /// <summary>
    /// The message string at offset 28 is copied while the section is held, so a writer that takes
    /// the same section cannot change it halfway through the copy.
    /// </summary>
    internal static unsafe void GetSdkErrorMessage(CSDKError* self, ATL.CStringT* value) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
        AssignString((ATL.CSimpleStringT*)value, (ATL.CSimpleStringT*)((nint)self + 28));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    /// <summary>
    /// Offsets 32, 33 and 34 hold three single-byte flags, each read under the same lock as the
    /// other fields.
    /// </summary>
    internal static unsafe void GetSdkFirstFlag(CSDKError* self, bool* value) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
        *(byte*)value = *(byte*)((nint)self + 32);
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    internal static unsafe void GetSdkSecondFlag(CSDKError* self, bool* value) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
        *(byte*)value = *(byte*)((nint)self + 33);
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    internal static unsafe void GetSdkThirdFlag(CSDKError* self, bool* value) {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
        *(byte*)value = *(byte*)((nint)self + 34);
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }
    /// <summary>
    /// Raises a structured exception with no argument array, so handlers get only the code and the
    /// flags.
    /// </summary>
    internal static unsafe void RaiseNativeException(uint dwExceptionCode, uint dwExceptionFlags) {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }
    /// <summary>
    /// The BSTR pointer is the object's only field; SysFreeString releases it.
    /// </summary>
    internal static unsafe void FreeBstr(ATL.CComBSTR* self) {
        SysFreeString((char*)(*(int*)self));
    }
    /// <summary>
    /// Puts DestroyAtlComModule on the managed exit list, so the ATL COM module is torn down when
    /// that list runs.
    /// </summary>
    internal static unsafe void RegisterExitCleanup() {
        _atexit_m(&DestroyAtlComModule);
    }
    /// <summary>
    /// Decides whether pv is a resource ID rather than a string pointer, and if so loads that
    /// string resource into self.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CheckImplicitLoad(ATL.CStringT* self, void* pv) {
        bool isResourceId = false;
        // Under the MAKEINTRESOURCE convention, a non-null pointer with its upper 16 bits clear is
        // an ID, not text. Example: 0x0000007B means string ID 123. The result is true for any
        // such ID, even when no module holds the string, and in that case self is left unchanged.
        if (pv != null && ((nint)pv & -65536) == 0) {
            uint id = (ushort)(nint)pv;
            HINSTANCE__* instance = AtlFindStringResourceInstance(id, 0);
            if (instance != null) {
                LoadString(self, instance, id);
            }
            isResourceId = true;
        }
        return isResourceId;
    }
    /// <summary>
    /// A source length of -1 means the length is measured here and includes the terminator.
    /// Example: "ab" copies 3 characters.
    /// </summary>
    internal static unsafe void CopyChars(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength) {
        if (nSrcLength == -1) {
            nSrcLength = NativeLength(pszSrc) + 1;
        }
        // Both sizes are counts of characters, not bytes.
        int error = wmemcpy_s(pszDest, (uint)nDestLength, pszSrc, (uint)nSrcLength);
        // 80 is STRUNCATE; a truncated copy is accepted as success.
        if (error == 0 || error == 80) {
            return;
        }
        // CRT error codes map to HRESULTs: 12 (ENOMEM) gives E_OUTOFMEMORY, 22 (EINVAL) and 34
        // (ERANGE) give E_INVALIDARG, and anything else gives E_FAIL.
        if (error == 12) {
            AtlThrow(-2147024882);
        }
        if (error == 12 || error == 22 || error == 34) {
            AtlThrow(-2147024809);
        }
        AtlThrow(-2147467259);
    }
    /// <summary>
    /// String resources are stored 16 per block, and block n holds IDs 16(n-1) through 16n-1. So
    /// the block name is id/16 + 1, and type 6 is RT_STRING. Example: ID 35 is looked up in block
    /// 3. If the block is missing, the result is null.
    /// </summary>
    internal static unsafe ATL.ATLSTRINGRESOURCEIMAGE* GetStringResourceImage(HINSTANCE__* hInstance, uint id) {
        HRSRC__* resource = FindResourceW(hInstance, (char*)(ushort)((id >> 4) + 1u), (char*)6);
        if (resource == null) {
            return null;
        }
        return GetStringResourceImage(hInstance, resource, id);
    }
    /// <summary>
    /// The lock object holds the critical section pointer at offset 0 and an "is locked" byte at
    /// offset 4. The byte is set only after EnterCriticalSection returns, so UnlockCritSecLock
    /// never leaves a section this object did not enter.
    /// </summary>
    internal static unsafe ATL.CComCritSecLock* ConstructCritSecLock(ATL.CComCritSecLock* self, ATL.CComCriticalSection* cs, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bInitialLock) {
        *(int*)self = (int)cs;
        *(sbyte*)((nint)self + 4) = 0;
        if (bInitialLock) {
            EnterCriticalSection((_RTL_CRITICAL_SECTION*)cs);
            *(sbyte*)((nint)self + 4) = 1;
        }
        return self;
    }
    /// <summary>
    /// Clearing the flag after leaving makes a second unlock call do nothing.
    /// </summary>
    internal static unsafe void UnlockCritSecLock(ATL.CComCritSecLock* self) {
        if (*(byte*)((nint)self + 4) != 0) {
            LeaveCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)self));
            *(sbyte*)((nint)self + 4) = 0;
        }
    }
    /// <summary>
    /// Returns how many characters precede the file name: everything up to and including the last
    /// backslash, slash or colon. A null path, or a path without separators, gives 0.
    /// </summary>
    internal static unsafe uint GetDirLength(char* lpszPathName) {
        if (lpszPathName == null) {
            return 0u;
        }
        char* directoryEnd = lpszPathName;
        char* current = lpszPathName;
        while (*(ushort*)current != 0) {
            char* next = CharNextW(current);
            ushort c = *(ushort*)current;
            // 92, 47 and 58 are '\\', '/' and ':'. Each one moves the directory end to just after
            // itself, so the last separator wins.
            if (c == 92 || c == 47 || c == 58) {
                directoryEnd = next;
            }
            current = next;
        }
        // The pointer difference is in bytes, and shifting by 1 turns it into UTF-16 units.
        // Example: "C:\\dir\\file.txt" ends its directory after index 6, so the result is 7.
        return (uint)(int)((nint)directoryEnd - (nint)lpszPathName >> 1);
    }
    /// <summary>
    /// Compares all 16 bytes one at a time; returns 1 if equal and 0 at the first difference.
    /// </summary>
    internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2) {
        byte* left = (byte*)rguid1;
        byte* right = (byte*)rguid2;
        for (uint i = 0u; i < 16u; i++) {
            if (left[i] != right[i]) {
                return 0;
            }
        }
        return 1;
    }
    /// <summary>
    /// Same result as IsEqualGUID, reached with four 32-bit comparisons instead of sixteen byte
    /// comparisons.
    /// </summary>
    internal static unsafe int InlineIsEqualGUID(_GUID* rguid1, _GUID* rguid2) {
        int equal;
        if (*(int*)rguid1 == *(int*)rguid2 && *(int*)((nint)rguid1 + 4) == *(int*)((nint)rguid2 + 4) && *(int*)((nint)rguid1 + 8) == *(int*)((nint)rguid2 + 8) && *(int*)((nint)rguid1 + 12) == *(int*)((nint)rguid2 + 12)) {
            equal = 1;
        } else {
            equal = 0;
        }
        return equal;
    }
    /// <summary>
    /// Returns a pointer to the last '.' that comes after the last backslash. If there is none, it
    /// returns the terminating zero, which reads as an empty string. Example: "dir\\x.tar.gz" gives
    /// ".gz", while "a.b\\c" gives "". Only backslash resets the search, not '/'.
    /// </summary>
    internal static unsafe char* FindExtension(char* psz) {
        if (psz == null) {
            return null;
        }
        char* extension = null;
        ushort c = *(ushort*)psz;
        while (c != 0) {
            if (c == 46) {
                extension = psz;
            } else if (c == 92) {
                extension = null;
            }
            psz = CharNextW(psz);
            c = *(ushort*)psz;
        }
        if (extension != null) {
            return extension;
        }
        return psz;
    }
    /// <summary>
    /// These COM methods are stubs. QueryInterface always returns E_NOTIMPL and never writes
    /// ppvObject. AddRef and Release return fixed counts and free nothing, so reference counting
    /// never ends this object's lifetime.
    /// </summary>
    internal static unsafe int QueryInterface(ATL.CRegObject* self, _GUID* riid, void** ppvObject) {
        return -2147467263;
    }
    internal static unsafe uint AddRef(ATL.CRegObject* self) {
        return 1u;
    }
    internal static unsafe uint Release(ATL.CRegObject* self) {
        return 0u;
    }
    internal static unsafe void DestroyMap(ATL.CSimpleMap* self) {
        RemoveAll(self);
    }
    /// <summary>
    /// The key array pointer is at offset 0, the value array pointer at 4 and the element count at
    /// 8. Each array is freed only if present, and its field is zeroed so a repeated call is
    /// harmless.
    /// </summary>
    internal static unsafe void RemoveAll(ATL.CSimpleMap* self) {
        uint keys = (uint)(*(int*)self);
        if (keys != 0u) {
            free((void*)keys);
            *(int*)self = 0;
        }
        uint values = (uint)(*(int*)((nint)self + 4));
        if (values != 0u) {
            free((void*)values);
            *(int*)((nint)self + 4) = 0;
        }
        *(int*)((nint)self + 8) = 0;
    }
    /// <summary>
    /// Forwards to the replacement list stored 4 bytes into the registrar object.
    /// </summary>
    internal static unsafe int ClearReplacements(ATL.CRegObject* self) {
        return ClearReplacements((ATL.CExpansionVector*)((nint)self + 4));
    }
    /// <summary>
    /// Copies lp into lpDest, doubling every single quote (39), and always terminates the result
    /// when destSizeInChars is above 0. The size counts the terminator. A second quote that would
    /// not fit is dropped. Example: size 6 and "it's" give "it''s" plus the terminator. A size of 0
    /// writes nothing.
    /// </summary>
    internal static unsafe void EscapeSingleQuote(char* lpDest, uint destSizeInChars, char* lp) {
        if (destSizeInChars != 0u) {
            uint count = 0u;
            while (count < destSizeInChars - 1u) {
                ushort c = *(ushort*)lp;
                if (c == 0) {
                    break;
                }
                *(ushort*)lpDest = c;
                lpDest++;
                if (*(ushort*)lp == 39) {
                    count = count + 1u;
                    if (count < destSizeInChars - 1u) {
                        *(short*)lpDest = 39;
                        lpDest++;
                    }
                }
                lp++;
                count = count + 1u;
            }
            *(short*)lpDest = 0;
        }
    }
    /// <summary>
    /// Copies src including its terminator. maxSize is in characters and is shifted into bytes for
    /// memcpy_s. The result is true only if the whole string fits; if it does not, dest is left
    /// untouched.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CopyWideString(char* dest, uint maxSize, char* src) {
        int length = NativeLength(src);
        return 0 == memcpy_s((void*)dest, maxSize << 1, (void*)src, (uint)(length * 2 + 2));
    }
    /// <summary>
    /// Frees the array with delete[] and clears the pointer, so a second call passes null.
    /// </summary>
    internal static unsafe void FreeVector(ATL.CAutoVectorPtr* self) {
        deleteArray((void*)(*(int*)self));
        *(int*)self = 0;
    }
    internal static unsafe void PlacementDelete(void* memory, char** place) {
    }
    /// <summary>
    /// Appends one key/value pair of pointer-sized entries and returns 1, or returns 0 if either
    /// array cannot grow.
    /// </summary>
    internal static unsafe int AddPair(ATL.CSimpleMap* self, char** key, char** val) {
        ATL.CSimpleMap* sizeField = (ATL.CSimpleMap*)((nint)self + 8);
        // The key array is grown to count+1 four-byte entries. If this fails, nothing has changed
        // yet.
        char** keys = (char**)_recalloc((void*)(*(int*)self), (uint)(*(int*)sizeField + 1), 4u);
        if (keys == null) {
            return 0;
        }
        *(int*)self = (int)keys;
        ATL.CSimpleMap* valuesField = (ATL.CSimpleMap*)((nint)self + 4);
        // If this fails, the key array has already grown, but the count stays as it was, so the
        // extra key slot is never counted.
        char** values = (char**)_recalloc((void*)(*(int*)valuesField), (uint)(*(int*)sizeField + 1), 4u);
        if (values == null) {
            return 0;
        }
        *(int*)valuesField = (int)values;
        // The new pair goes at index count, which is a byte offset of count*4 in both arrays. The
        // count itself is incremented only after both slots are written, so the count never covers
        // a half-written pair.
        int index = *(int*)sizeField;
        int offset = index * 4;
        ATL.CSimpleMap.Wrapper* keySlot = (ATL.CSimpleMap.Wrapper*)(offset + *(int*)self);
        bool keyStored = false;
        try {
            if (keySlot != null) {
                *(int*)keySlot = *(int*)key;
            }
            keyStored = true;
        } finally {
            if (!keyStored) {
                PlacementDelete((void*)keySlot, (char**)(*(int*)self + index * 4));
            }
        }
        ATL.CSimpleMap.Wrapper* valueSlot = (ATL.CSimpleMap.Wrapper*)(*(int*)valuesField + offset);
        bool valueStored = false;
        try {
            if (valueSlot != null) {
                *(int*)valueSlot = *(int*)val;
            }
            valueStored = true;
        } finally {
            if (!valueStored) {
                PlacementDelete((void*)valueSlot, (char**)(*(int*)((nint)self + 4) + index * 4));
            }
        }
        *(int*)sizeField = *(int*)sizeField + 1;
        return 1;
    }
    internal static unsafe void FreeHeap(ATL.CTempBufferChar1* self) {
        free((void*)(*(int*)self));
    }
    /// <summary>
    /// The pointer at offset 0 either points to the inline buffer that starts at offset 4 or to a
    /// malloc block. Only the malloc block is freed.
    /// </summary>
    internal static unsafe void DestroyTempBuffer(ATL.CTempBufferChar1* self) {
        if (*(int*)self != (nint)self + 4) {
            FreeHeap(self);
        }
    }
    /// <summary>
    /// Throws E_OUTOFMEMORY when malloc fails, so the stored pointer is replaced only on success.
    /// </summary>
    internal static unsafe void AllocateHeap(ATL.CTempBufferChar1* self, uint nBytes) {
        char* buffer = (char*)malloc(nBytes);
        if (buffer == null) {
            AtlThrow(-2147024882);
        }
        *(int*)self = (int)buffer;
    }
    /// <summary>
    /// Same conversion as InitCriticalSection. Example: error 5 becomes 0x80070005.
    /// </summary>
    internal static int HresultFromLastError() {
        uint error = GetLastError();
        uint result;
        if ((int)error <= 0) {
            result = error;
        } else {
            result = error & 65535u | 2147942400u;
        }
        return (int)result;
    }
    /// <summary>
    /// Multiplies in 64 bits so an overflowing product returns null instead of wrapping. Example:
    /// 65536 × 65536 is 2^32, which is larger than 4294967295, so the result is null.
    /// </summary>
    internal static unsafe void* CoTaskMemCAlloc(uint nCount, uint nSize) {
        ulong total = (ulong)nCount * (ulong)nSize;
        if (total > 4294967295ul) {
            return null;
        }
        return CoTaskMemAlloc((uint)total);
    }
    /// <summary>
    /// The parse buffer holds the current position at offset 0, the capacity in characters at 4 and
    /// the buffer pointer at 8. Any initial size below 100 is replaced by 1000.
    /// </summary>
    internal static unsafe ATL.CRegParser.CParseBuffer* ConstructParseBuffer(ATL.CRegParser.CParseBuffer* self, int nInitial) {
        if (nInitial < 100) {
            nInitial = 1000;
        }
        *(int*)self = 0;
        *(int*)((nint)self + 4) = nInitial;
        // Allocates two bytes per character. On failure the null pointer is stored as is, so users
        // must check offset 8 before writing. On success the buffer starts as an empty string.
        void* buffer = CoTaskMemCAlloc((uint)nInitial, 2u);
        *(int*)((nint)self + 8) = (int)buffer;
        if (buffer != null) {
            *(short*)buffer = 0;
        }
        return self;
    }
    internal static unsafe void DestroyParseBuffer(ATL.CRegParser.CParseBuffer* self) {
        CoTaskMemFree((void*)(*(int*)((nint)self + 8)));
    }
    /// <summary>
    /// On overflow it returns null without calling CoTaskMemRealloc, so the original block stays
    /// valid and owned by the caller.
    /// </summary>
    internal static unsafe void* CoTaskMemRecalloc(void* pvMemory, uint nCount, uint nSize) {
        ulong total = (ulong)nCount * (ulong)nSize;
        if (total > 4294967295ul) {
            return null;
        }
        return CoTaskMemRealloc(pvMemory, (uint)total);
    }
    /// <summary>
    /// A null value returns 13 (ERROR_INVALID_DATA) without touching the registry. The byte count
    /// includes the terminator. Example: "abc" is written as 8 bytes.
    /// </summary>
    internal static unsafe int SetStringValue(ATL.CRegKey* self, char* pszValueName, char* pszValue, uint dwType) {
        if (pszValue == null) {
            return 13;
        }
        int length = NativeLength(pszValue);
        return RegSetValueExW((HKEY__*)(*(int*)self), pszValueName, 0u, dwType, (byte*)pszValue, (uint)(length * 2 + 2));
    }
    internal static unsafe void FreeHeap(ATL.CTempBufferChar2* self) {
        free((void*)(*(int*)self));
    }
    internal static unsafe void DestroyTempBuffer(ATL.CTempBufferChar2* self) {
        if (*(int*)self != (nint)self + 4) {
            FreeHeap(self);
        }
    }
    internal static unsafe void AllocateHeap(ATL.CTempBufferChar2* self, uint nBytes) {
        char* buffer = (char*)malloc(nBytes);
        if (buffer == null) {
            AtlThrow(-2147024882);
        }
        *(int*)self = (int)buffer;
    }
    /// <summary>
    /// Writes a list of strings ended by an empty string as a REG_MULTI_SZ value (type 7); null
    /// returns 13.
    /// </summary>
    internal static unsafe int SetMultiStringValue(ATL.CRegKey* self, char* pszValueName, char* pszValue) {
        if (pszValue == null) {
            return 13;
        }
        char* current = pszValue;
        uint length;
        uint totalBytes = 0u;
        // Walks the list one string at a time. Each step adds (length+1)*2 bytes, and the loop
        // stops after the final empty string, whose length+1 is 1. Example: "a\0bc\0\0" gives 4 +
        // 6 + 2 = 12 bytes.
        do {
            length = (uint)NativeLength(current) + 1u;
            current = current + length;
            totalBytes = length * 2u + totalBytes;
        } while (length != 1u);
        return RegSetValueExW((HKEY__*)(*(int*)self), pszValueName, 0u, 7u, (byte*)pszValue, totalBytes);
    }
    internal static unsafe void FreeHeap(ATL.CTempBufferByte* self) {
        free((void*)(*(int*)self));
    }
    internal static unsafe void DestroyTempBuffer(ATL.CTempBufferByte* self) {
        if (*(int*)self != (nint)self + 4) {
            FreeHeap(self);
        }
    }
    internal static unsafe void AllocateHeap(ATL.CTempBufferByte* self, uint nBytes) {
        byte* buffer = (byte*)malloc(nBytes);
        if (buffer == null) {
            AtlThrow(-2147024882);
        }
        *(int*)self = (int)buffer;
    }
    /// <summary>
    /// Computes the product in 64 bits. If it does not fit in 32 bits, it throws
    /// HRESULT_FROM_WIN32(ERROR_ARITHMETIC_OVERFLOW) instead of wrapping. Example: 65536 × 65536
    /// throws.
    /// </summary>
    internal static uint MultiplyThrow(uint tLeft, uint tRight) {
        ulong product = (ulong)tLeft * (ulong)tRight;
        uint result = default;
        if (product <= 4294967295ul) {
            result = (uint)product;
        } else {
            AtlThrow(-2147024362);
        }
        return result;
    }
    /// <summary>
    /// Converts one hex digit in either case to its value 0 to 15. Any other character yields 0,
    /// which cannot be told apart from '0'.
    /// </summary>
    internal static byte CharToByte([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char ch) {
        if (ch >= '0' && ch <= '9') {
            return (byte)(ch - 48);
        }
        if (ch >= 'A' && ch <= 'F') {
            return (byte)(ch - 55);
        }
        if (ch >= 'a' && ch <= 'f') {
            return (byte)(ch - 87);
        }
        return 0;
    }
    /// <summary>
    /// Closes the key only if one is open, then zeroes it. The second field is cleared in every
    /// case.
    /// </summary>
    internal static unsafe void CloseKey(ATL.CRegKey* self) {
        uint key = (uint)(*(int*)self);
        if (key != 0u) {
            RegCloseKey((HKEY__*)key);
            *(int*)self = 0;
        }
        *(int*)((nint)self + 4) = 0;
    }
    /// <summary>
    /// Success values and values that are already negative stay unchanged; a positive Win32 code
    /// gets the 0x8007 prefix. Example: 2 becomes 0x80070002.
    /// </summary>
    internal static int HresultFromWin32(uint nError) {
        uint result;
        if ((int)nError <= 0) {
            result = nError;
        } else {
            result = nError & 65535u | 2147942400u;
        }
        return (int)result;
    }
    /// <summary>
    /// Keeps both the exception that stopped the module load and the one thrown later during
    /// cleanup.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException) {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    internal static void ThrowModuleLoadException(string errorMessage) {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }
    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException) {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }
    /// <summary>
    /// The handler is called when the module is uninitialized; InitializeUninitializer uses this
    /// for DomainUnload.
    /// </summary>
    internal static void RegisterModuleUninitializer(System.EventHandler handler) {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    /// <summary>
    /// Reads the native GUID layout field by field: a 32-bit Data1, 16-bit Data2 and Data3, then
    /// eight single bytes. This gives the same value as the native GUID regardless of how
    /// System.Guid stores it.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Guid FromGuid(_GUID* guid) {
        return new System.Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
    }
    /// <summary>
    /// Compares the stored DllMain reason code. Reasons 0 and 1, process detach and process attach,
    /// give false, and any higher code gives true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() {
        return __scrt_native_dllmain_reason > 1u;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe int DoNothing(void* cookie) {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }
    /// <summary>
    /// Initialization is needed when per-process setup exists and the default domain has not done
    /// it, or when native setup exists, has not been done by the default domain, and native startup
    /// is still uninitialized.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsInitializationNeeded() {
        return HasPerProcess() && !defaultDomainInitializedPerProcess || HasNative() && !defaultDomainInitializedNative && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool GetInitializationFlag() {
        return initializationFlag;
    }
    /// <summary>
    /// Each Reset helper returns one startup marker to its initial value, so a later initialization
    /// pass starts from scratch.
    /// </summary>
    internal static void ResetInitialized() {
        initialized = 0;
    }
    internal static void ResetUninitialized() {
        uninitialized = 0;
    }
    internal static void ResetIsDefaultDomain() {
        isDefaultDomain = false;
    }
    internal static void ResetInitializedPerAppDomain() {
        initializedPerAppDomain = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetInitializedPerProcess() {
        initializedPerProcess = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetInitializedVtables() {
        initializedVtables = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetInitializedNative() {
        initializedNative = CrtImplementationDetails.Progress.NotStarted;
    }
    /// <summary>
    /// The load-error message is set before the work starts, so a failure during default-domain
    /// setup reports this phase.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* self) {
        SetLoadErrorMessage((MessageHandle*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomain();
    }
    /// <summary>
    /// Registers DomainUnload as the module's unload handler, after setting the message that names
    /// this phase in case registration fails.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* self) {
        SetLoadErrorMessage((MessageHandle*)self, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new System.EventHandler(DomainUnload));
    }
    /// <summary>
    /// Runs the callbacks registered for this app domain.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static void UninitializeAppDomain() {
        _app_exit_callback();
    }
    /// <summary>
    /// Runs the process-wide exit callbacks and clears the per-process flag. The native CRT is shut
    /// down with _cexit, and its startup state reset, only when the static constructor was the one
    /// that started it.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe int UninitializeDefaultDomain(void* cookie) {
        _exit_callback();
        defaultDomainInitializedPerProcess = false;
        if (defaultDomainInitializedNativeFromCctor) {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            defaultDomainInitializedNativeFromCctor = false;
        }
        defaultDomainInitializedNative = false;
        return 0;
    }
    /// <summary>
    /// Tears down this domain's module state once, when the domain unloads.
    /// </summary>
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static void DomainUnload(object source, System.EventArgs arguments) {
        // Does nothing before initialization. The exchange makes sure only one caller per domain
        // gets past this test, even if notifications arrive twice.
        if (initialized != 0 && System.Threading.Interlocked.Exchange(ref uninitialized, 1) == 0) {
            // The domain count is shared across domains. The caller that brings it to 0 also runs
            // the default-domain teardown.
            bool lastDomain = System.Threading.Interlocked.Decrement(ref domainCount) == 0;
            UninitializeAppDomain();
            if (lastDomain) {
                UninitializeDefaultDomain();
            }
        }
    }
    /// <summary>
    /// Undoes the domain-count increment after a failed Initialize. If cleanup throws, the
    /// exception is wrapped together with the original one, so the first cause is not lost.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* self, System.Exception innerException) {
        try {
            bool lastDomain = System.Threading.Interlocked.Decrement(ref domainCount) == 0;
            UninitializeAppDomain();
            if (lastDomain) {
                UninitializeDefaultDomain();
            }
        } catch (System.Exception nestedException) {
            ThrowNestedModuleLoadException(innerException, nestedException);
        } catch {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }
    /// <summary>
    /// Gives the language-support object a GCHandle slot for its load-error message;
    /// DestroyLanguageSupport frees it.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* self) {
        AllocMessageHandle((MessageHandle*)self);
        return self;
    }
    [System.Security.SecurityCritical]
    internal static unsafe void DestroyLanguageSupport(CrtImplementationDetails.LanguageSupport* self) {
        FreeMessageHandle((MessageHandle*)self);
    }
    /// <summary>
    /// Runs module startup. On any failure it undoes the domain count and throws a
    /// ModuleLoadException carrying the message of the phase that failed.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void Initialize(CrtImplementationDetails.LanguageSupport* self) {
        bool countIncremented = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetLoadErrorMessage((MessageHandle*)self, "The C++ module failed to load.\n");
            // The increment sits in the finally of an empty try inside a constrained region, so a
            // thread abort cannot separate the increment from setting countIncremented.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                System.Threading.Interlocked.Increment(ref domainCount);
                countIncremented = true;
            }
            // Later phases replace the load-error message, so the message thrown on failure names
            // the last phase that started.
            _Initialize(self);
        } catch (System.Exception exception) {
            // Cleanup runs only if the count was raised, so the decrement always matches an
            // increment.
            if (countIncremented) {
                Cleanup(self, exception);
            }
            ThrowModuleLoadException(GetLoadErrorMessage((MessageHandle*)self), exception);
        } catch {
            if (countIncremented) {
                Cleanup(self, null);
            }
            ThrowModuleLoadException(GetLoadErrorMessage((MessageHandle*)self), null);
        }
    }
    /// <summary>
    /// The message object's first field holds a GCHandle value; its target is the current
    /// load-error text.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetLoadErrorMessage(MessageHandle* self) {
        nint handle = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        return (string)gcHandle.Target;
    }
    /// <summary>
    /// Replaces the handle's target in place, so no new handle is allocated each time the phase
    /// changes.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe MessageHandle* SetLoadErrorMessage(MessageHandle* self, string message) {
        nint handle = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        gcHandle.Target = message;
        return self;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeMessageHandle(MessageHandle* self) {
        nint handle = new System.IntPtr(*(int*)self);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        gcHandle.Free();
        *(int*)self = 0;
    }
    /// <summary>
    /// The handle starts with a null target, and SetLoadErrorMessage fills it in later. The handle
    /// value is truncated to 32 bits to fit the field.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe MessageHandle* AllocMessageHandle(MessageHandle* self) {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(int*)self = (int)handle.ToPointer();
        return self;
    }
    /// <summary>
    /// Returns the GCHandle boxed as a value, or null when no lock handle exists.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe System.ValueType GetLockHandle() {
        if (lockHandle != null) {
            nint handle = new System.IntPtr(lockHandle);
            return System.Runtime.InteropServices.GCHandle.FromIntPtr(handle);
        }
        return null;
    }
    /// <summary>
    /// Clears the old pointer before AllocLockHandle creates a handle for the new object.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void SetLockObject(object value) {
        lockHandle = null;
        AllocLockHandle(value);
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLockInitialized() {
        return GetLockObject() != null;
    }
    /// <summary>
    /// Creates the lock object on the first reference and resets the count to 0 before counting
    /// this call. Calls are not synchronized, so concurrent first calls can each create an object.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void AddLockReference() {
        if (!IsLockInitialized()) {
            SetLockObject(new object());
            lockRefCount = 0;
        }
        lockRefCount = lockRefCount + 1;
    }
    /// <summary>
    /// The handle is freed when the last reference goes away.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void RemoveLockReference() {
        lockRefCount = lockRefCount - 1;
        if (lockRefCount == 0) {
            FreeLockHandle();
        }
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void EnterLock() {
        System.Threading.Monitor.Enter(GetLockObject());
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ExitLock() {
        System.Threading.Monitor.Exit(GetLockObject());
    }
    /// <summary>
    /// Enters the monitor only if a lock object exists, and reports whether it did, so callers can
    /// skip locked work when there is no lock.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        bool entered = false;
        if (IsLockInitialized()) {
            EnterLock();
            entered = true;
        }
        return entered;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitLock() {
        bool exited = false;
        if (IsLockInitialized()) {
            ExitLock();
            exited = true;
        }
        return exited;
    }
    /// <summary>
    /// Adds a reference, creating the lock if needed, and reports whether a lock object now exists.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool InitializeLock() {
        AddLockReference();
        return IsLockInitialized();
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void UninitializeLock() {
        RemoveLockReference();
    }
    /// <summary>
    /// Appends func to an exit table held only as encoded begin and end pointers with a capacity
    /// counted in entries. Returns 0 on success. Returns -1 for a null func, for a missing lock, or
    /// when memory runs out.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e) {
        delegate*<void> registered = null;
        if (func == null) {
            return -1;
        }
        if (TryEnterLock()) {
            try {
                // The stored pointers are encoded, so they are decoded before any arithmetic and
                // encoded again before being written back.
                delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
                delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
                int usedBytes = (int)((nint)end - (nint)begin);
                // The table grows when the used entry count (bytes/4) has reached the capacity.
                // Example: capacity 32 with 32 entries in use means 31 < 32, so it grows before
                // the 33rd entry is written.
                if (*__pexit_list_size - 1u < (uint)(usedBytes >>> 2)) {
                    try {
                        uint currentBytes = *__pexit_list_size * 4u;
                        uint growBytes;
                        // The byte size doubles, but by at most 2048 bytes (512 entries) per
                        // growth. Example: 32 entries (128 bytes) grow to 256 bytes and a capacity
                        // of 64.
                        if (currentBytes < 2048u) {
                            growBytes = currentBytes;
                        } else {
                            growBytes = 2048u;
                        }
                        // The end pointer is rebuilt from the new base plus the used byte count,
                        // because the reallocated block may have moved.
                        nint reallocated = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr((void*)begin), new System.IntPtr((int)(currentBytes + growBytes)));
                        end = (delegate*<void>*)(reallocated + usedBytes);
                        begin = (delegate*<void>*)reallocated;
                        uint size = *__pexit_list_size;
                        uint growEntries;
                        if (512u < size) {
                            growEntries = 512u;
                        } else {
                            growEntries = size;
                        }
                        *__pexit_list_size = size + growEntries;
                    } catch (System.OutOfMemoryException) {
                        // If the large growth fails, a second, smaller reallocation is tried. If
                        // that one also runs out of memory, the outer handler catches it.
                        nint reallocated = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr((void*)begin), new System.IntPtr((int)(*__pexit_list_size * 4u + 8u)));
                        end = (delegate*<void>*)(reallocated - (nint)begin + (nint)end);
                        begin = (delegate*<void>*)reallocated;
                        *__pexit_list_size = *__pexit_list_size + 4u;
                    }
                }
                *end = func;
                // The new entry goes at the old end, and the end then moves 4 bytes, one 32-bit
                // function pointer.
                end = (delegate*<void>*)((nint)end + 4);
                registered = func;
                *__ponexitbegin_e = (delegate*<void>*)EncodePointer((void*)begin);
                *__ponexitend_e = (delegate*<void>*)EncodePointer((void*)end);
            } catch (System.OutOfMemoryException) {
            } finally {
                TryExitLock();
            }
            // registered is set only after the entry is written and both pointers are stored. An
            // out-of-memory failure that was caught therefore still ends in -1.
            if (registered != null) {
                return 0;
            }
        }
        return -1;
    }
    /// <summary>
    /// Starts the process-wide exit table with 128 bytes, 32 four-byte entries. Begin and end are
    /// equal, so the table is empty. Returns 1 only when the lock exists; otherwise it returns 0
    /// and allocates nothing.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        int result = 0;
        if (InitializeLock()) {
            System.IntPtr table = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(table.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32u;
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Same setup for this app domain's exit table. It returns 1 even when the lock could not be
    /// initialized, and in that case the table is not allocated.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain() {
        if (InitializeLock()) {
            System.IntPtr table = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(table.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }
    /// <summary>
    /// Identifies this module through a type defined in it; ResolveMethodPointer resolves tokens
    /// against this module.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle() {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }
    /// <summary>
    /// The argument is used as a metadata method token, not as a callable pointer. It is resolved
    /// within this module, and the method's native entry point is returned.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
        System.ModuleHandle module = GetThisModuleHandle();
        System.RuntimeMethodHandle method = module.ResolveMethodHandle((int)methodToken);
        System.IntPtr pointer = method.GetFunctionPointer();
        return (delegate*<void*>)pointer.ToPointer();
    }
}
