// Stand-ins for the native types that PeldeliaWrapper.cs names (ATL, the C++/CLI start-up's <CrtImplementationDetails>,
// the C++ library, Win32 and the wrapper's own handles). The wrapper only holds pointers to them and reads them by offset,
// on the 32-bit layout, so each is a plain struct, enum or class.
using System;

namespace ATL
{
    public struct CStringT { }
    public struct CSimpleStringT { }
    public struct CStringData { }
    public struct CNilStringData { }
    public struct CComCriticalSection { }
    public struct CAtlException { }
    public struct CComBSTR { }
    public struct ATLSTRINGRESOURCEIMAGE { }
    public struct CComCritSecLock { }
    public struct CRegObject { }
    public struct CExpansionVector { }
    public struct CAutoVectorPtr { }
    public struct CTempBufferChar1 { }
    public struct CTempBufferChar2 { }
    public struct CTempBufferByte { }
    public struct CRegKey { }
    public struct CAtlComModule { }
    public struct CAtlBaseModule { }

    public struct CSimpleMap
    {
        public struct Wrapper { }
    }

    public struct CRegParser
    {
        public struct CParseBuffer { }
    }
}

namespace CrtImplementationDetails
{
    public enum Progress
    {
        NotStarted
    }

    public struct LanguageSupport { }

    public class ThisModule { }

    public class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public Exception NestedException { get; }
    }

    public class ModuleUninitializer
    {
        public static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        // the handlers run when the process ends, as the module is unloaded with it
        public void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }
}

namespace std
{
    public struct nothrow_t { }
}

public struct _GUID { }
public struct HKEY__ { }
public struct HINSTANCE__ { }
public struct HRSRC__ { }
public struct _RTL_CRITICAL_SECTION { }
public struct _FILETIME { }
public struct _SECURITY_ATTRIBUTES { }
public struct _EXCEPTION_POINTERS { }
public struct _s__ThrowInfo { }
public struct __std_exception_data { }
public struct IUnknown { }
public struct ITypeLib { }

public struct CAnalyticsWrapper { }
public struct CSDKError { }
public struct ManagerHandle { }
public struct MessageHandle { }
