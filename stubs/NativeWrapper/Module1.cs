// Stand-in for the rest of the wrapper module that PeldeliaWrapper.cs calls but does not hold: the ATL CString, string
// resource and registrar helpers, and the C++/CLI start-up (mstartup, msilexit) state and calls. Like the file itself it
// runs only inside a 32-bit native host: handles and pointers are 32-bit ints, and ATL's CStringData (string manager,
// data length, alloc length, refs) is the 16 bytes before a CString's characters.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal enum __scrt_native_startup_state
    {
        uninitialized,
        initialized
    }

    [FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    [FixedAddressValueType]
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    [FixedAddressValueType]
    internal static bool nilStringDataInitialized;
    [FixedAddressValueType]
    internal static bool initializationFlag;
    [FixedAddressValueType]
    internal static bool defaultDomainInitializedPerProcess;
    [FixedAddressValueType]
    internal static int domainCount;
    [FixedAddressValueType]
    internal static bool defaultDomainInitializedNativeFromCctor;
    [FixedAddressValueType]
    internal static bool defaultDomainInitializedNative;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_m;
    [FixedAddressValueType]
    internal static uint __exit_list_size;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_m;
    [FixedAddressValueType]
    internal static ATL.CAtlComModule _AtlComModule;
    [FixedAddressValueType]
    internal static ATL.CAtlBaseModule _AtlBaseModule;
    [FixedAddressValueType]
    internal static unsafe ATL.CNilStringData* _NilStringData;

    // the method in vtable slot `slot` of a string's IAtlStringMgr (Allocate 0, Free 1, Reallocate 2, GetNilString 3, Clone 4)
    private static unsafe void* StringManagerMethod(void* manager, int slot)
    {
        return (void*)(*(int*)(*(int*)manager + slot * 4));
    }

    // CSimpleStringT::SetString
    internal static unsafe void SetString(ATL.CSimpleStringT* self, char* pszSrc, int nLength)
    {
        // Unlike ATL, which throws E_INVALIDARG for a null source with a nonzero length and
        // re-points a source lying inside this string's own buffer, this stub does neither.
        char* buffer = PrepareWrite(self, nLength);
        CopyChars(buffer, nLength, pszSrc, nLength);
        *(int*)(*(int*)self - 12) = nLength;
        buffer[nLength] = '\0';
    }

    // CSimpleStringT::operator=(const CSimpleStringT&)
    internal static unsafe void AssignString(ATL.CSimpleStringT* self, ATL.CSimpleStringT* src)
    {
        SetString(self, (char*)(*(int*)src), *(int*)(*(int*)src - 12));
    }

    // CStringData::Release: the string manager frees the data with the last reference
    internal static unsafe void ReleaseStringData(ATL.CSimpleStringT* self)
    {
        ATL.CStringData* data = (ATL.CStringData*)(*(int*)self - 16);
        if (System.Threading.Interlocked.Decrement(ref *(int*)((nint)data + 12)) <= 0)
        {
            void* manager = (void*)(*(int*)data);
            ((delegate* unmanaged[Thiscall]<void*, ATL.CStringData*, void>)StringManagerMethod(manager, 1))(manager, data);
        }
    }

    // CSimpleStringT::Fork: a private copy of shared data, for nLength characters
    internal static unsafe void Fork(ATL.CSimpleStringT* self, int nLength)
    {
        ATL.CStringData* oldData = (ATL.CStringData*)(*(int*)self - 16);
        int oldLength = *(int*)((nint)oldData + 4);
        void* manager = (void*)(*(int*)oldData);
        void* clone = ((delegate* unmanaged[Thiscall]<void*, void*>)StringManagerMethod(manager, 4))(manager);
        ATL.CStringData* newData = ((delegate* unmanaged[Thiscall]<void*, int, int, ATL.CStringData*>)StringManagerMethod(clone, 0))(clone, nLength, 2);
        if (newData == null)
        {
            ThrowOutOfMemory();
        }
        int count = ((oldLength < nLength) ? oldLength : nLength) + 1;
        CopyChars((char*)((nint)newData + 16), count, (char*)((nint)oldData + 16), count);
        *(int*)((nint)newData + 4) = oldLength;
        ReleaseStringData(self);
        *(int*)self = (int)newData + 16;
    }

    // CSimpleStringT::Reallocate: room for nLength characters
    internal static unsafe void Reallocate(ATL.CSimpleStringT* self, int nLength)
    {
        ATL.CStringData* oldData = (ATL.CStringData*)(*(int*)self - 16);
        if (*(int*)((nint)oldData + 8) >= nLength || nLength <= 0)
        {
            ThrowOutOfMemory();
        }
        void* manager = (void*)(*(int*)oldData);
        ATL.CStringData* newData = ((delegate* unmanaged[Thiscall]<void*, ATL.CStringData*, int, int, ATL.CStringData*>)StringManagerMethod(manager, 2))(manager, oldData, nLength, 2);
        if (newData == null)
        {
            ThrowOutOfMemory();
        }
        *(int*)self = (int)newData + 16;
    }

    internal static void AtlThrow(int hr)
    {
        // ATL throws a CAtlException carrying hr; this stub throws a COMException instead.
        throw new COMException(null, hr);
    }

    // the shared nil string data, built once
    internal static unsafe void CreateNilStringData()
    {
        _NilStringData = InitNilStringData((ATL.CNilStringData*)Marshal.AllocHGlobal(20));
    }

    // the module's exit cleanup: its ATL COM module ends
    internal static unsafe void DestroyAtlComModule()
    {
        fixed (ATL.CAtlComModule* module = &_AtlComModule)
        {
            TermComModule(module);
        }
    }

    // CStringT::LoadString
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LoadString(ATL.CStringT* self, HINSTANCE__* hInstance, uint nID)
    {
        ATL.ATLSTRINGRESOURCEIMAGE* image = GetStringResourceImage(hInstance, nID);
        if (image == null)
        {
            return false;
        }
        SetString((ATL.CSimpleStringT*)self, (char*)((nint)image + 2), *(ushort*)image);
        return true;
    }

    // AtlFindStringResourceInstance: the module's first resource instance that holds string nID
    internal static unsafe HINSTANCE__* AtlFindStringResourceInstance(uint nID, ushort wLanguage)
    {
        // wLanguage is ignored here, while ATL looks for the string resource in that language.
        fixed (ATL.CAtlBaseModule* module = &_AtlBaseModule)
        {
            HINSTANCE__* instance;
            for (int i = 0; (instance = GetHInstanceAt(module, i)) != null; i++)
            {
                if (GetStringResourceImage(instance, nID) != null)
                {
                    return instance;
                }
            }
        }
        return null;
    }

    // AtlGetStringResourceImage: a string table block holds 16 length-prefixed strings, nID's is at nID & 15
    internal static unsafe ATL.ATLSTRINGRESOURCEIMAGE* GetStringResourceImage(HINSTANCE__* hInstance, HRSRC__* hResource, uint nID)
    {
        void* resource = LoadResource(hInstance, hResource);
        byte* image = (resource == null) ? null : (byte*)LockResource(resource);
        if (image == null)
        {
            return null;
        }
        byte* end = image + SizeofResource(hInstance, hResource);
        for (uint index = nID & 15u; index > 0u && image < end; index--)
        {
            image = image + 2 + *(ushort*)image * 2;
        }
        if (image >= end || *(ushort*)image == 0)
        {
            return null;
        }
        return (ATL.ATLSTRINGRESOURCEIMAGE*)image;
    }

    // CExpansionVector::ClearReplacements: frees every key and value, then empties the map
    internal static unsafe int ClearReplacements(ATL.CExpansionVector* self)
    {
        ATL.CSimpleMap* map = (ATL.CSimpleMap*)self;
        for (int i = 0; i < *(int*)((nint)map + 8); i++)
        {
            deleteArray((void*)(*(int*)(*(int*)map + i * 4)));
            deleteArray((void*)(*(int*)(*(int*)((nint)map + 4) + i * 4)));
        }
        RemoveAll(map);
        return 0;
    }

    // DefaultDomain::HasPerProcess: the module's per-process start-up, the atexit table, is always there
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasPerProcess()
    {
        return true;
    }

    // DefaultDomain::HasNative: native start-up is there when a native DllMain loaded the module
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNative()
    {
        return __scrt_native_dllmain_reason != uint.MaxValue;
    }

    // DefaultDomain::Initialize
    internal static void InitializeDefaultDomain()
    {
        if (HasPerProcess() && !defaultDomainInitializedPerProcess)
        {
            _initatexit_m();
            defaultDomainInitializedPerProcess = true;
        }
        if (HasNative() && !defaultDomainInitializedNative && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)
        {
            __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
            defaultDomainInitializedNativeFromCctor = true;
            defaultDomainInitializedNative = true;
        }
    }

    // LanguageSupport::_Initialize
    internal static unsafe void _Initialize(CrtImplementationDetails.LanguageSupport* self)
    {
        isDefaultDomain = System.AppDomain.CurrentDomain.IsDefaultAppDomain();
        if (IsInitializationNeeded())
        {
            InitializeDefaultAppDomain(self);
        }
        _initatexit_app_domain();
        InitializeUninitializer(self);
        initialized = 1;
    }

    // the default domain ends
    internal static unsafe void UninitializeDefaultDomain()
    {
        UninitializeDefaultDomain(null);
    }

    internal static unsafe void AllocLockHandle(object value)
    {
        lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static object GetLockObject()
    {
        object handle = GetLockHandle();
        return (handle == null) ? null : ((GCHandle)handle).Target;
    }

    internal static unsafe void FreeLockHandle()
    {
        object handle = GetLockHandle();
        if (handle != null)
        {
            ((GCHandle)handle).Free();
            lockHandle = null;
        }
    }

    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        fixed (uint* size = &__exit_list_size)
        fixed (delegate*<void>** end = &__onexitend_m)
        fixed (delegate*<void>** begin = &__onexitbegin_m)
        {
            return _atexit_helper(func, size, end, begin);
        }
    }

    // runs an atexit table that _atexit_helper filled (4-byte slots, begin and end encoded), last first, then frees it
    private static unsafe void RunExitList(delegate*<void>** begin, delegate*<void>** end)
    {
        if (*begin != null)
        {
            byte* first = (byte*)DecodePointer(*begin);
            for (byte* slot = (byte*)DecodePointer(*end) - 4; slot >= first; slot -= 4)
            {
                ((delegate*<void>)(*(int*)slot))();
            }
            Marshal.FreeHGlobal((nint)first);
            *begin = null;
            *end = null;
            UninitializeLock();
        }
    }

    internal static unsafe void _exit_callback()
    {
        fixed (delegate*<void>** begin = &__onexitbegin_m)
        fixed (delegate*<void>** end = &__onexitend_m)
        {
            RunExitList(begin, end);
        }
    }

    internal static unsafe void _app_exit_callback()
    {
        fixed (delegate*<void>** begin = &__onexitbegin_app_domain)
        fixed (delegate*<void>** end = &__onexitend_app_domain)
        {
            RunExitList(begin, end);
        }
    }
}
