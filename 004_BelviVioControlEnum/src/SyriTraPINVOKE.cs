/*
 * Declares the native SyriTra entry points the proxies call, each taking a proxy's HandleRef and
 * returning plain values, strings or raw pointers. Loading the class builds two helpers whose
 * static constructors register managed callbacks with the library: one set for argument errors,
 * which become a pending exception, and one for returning strings. Each proxy call that can fail
 * checks SWIGPendingException.Pending afterwards and throws what Retrieve hands back. HandleRef
 * keeps the proxy object reachable until the native call returns.
 */
using System;
using System.Runtime.InteropServices;

namespace BelviVio.ControlEnum {

/// <summary>
/// The native entry points of the SyriTra library. A native error is handed back through a
/// registered callback and kept as a pending exception, which the proxies rethrow after the call.
/// </summary>
class SyriTraPINVOKE {

  /// <summary>
  /// Holds the three callbacks the library calls when it rejects an argument; each turns the
  /// message and parameter name into the matching .NET exception and parks it as pending.
  /// </summary>
  protected class SWIGExceptionHelper {

    public delegate void ExceptionArgumentDelegate(string message, string paramName);

    /// <summary>
    /// The delegates live in static fields so they stay reachable for as long as native code may
    /// call them; a collected delegate would leave the library calling into freed code.
    /// </summary>
    static ExceptionArgumentDelegate argumentDelegate = new ExceptionArgumentDelegate(SetPendingArgumentException);
    static ExceptionArgumentDelegate argumentNullDelegate = new ExceptionArgumentDelegate(SetPendingArgumentNullException);
    static ExceptionArgumentDelegate argumentOutOfRangeDelegate = new ExceptionArgumentDelegate(SetPendingArgumentOutOfRangeException);

    [DllImport("SyriTra", EntryPoint="SWIGRegisterExceptionArgumentCallbacks_SyriTra")]
    public static extern void SWIGRegisterExceptionArgumentCallbacks_SyriTra(
                                ExceptionArgumentDelegate argumentDelegate,
                                ExceptionArgumentDelegate argumentNullDelegate,
                                ExceptionArgumentDelegate argumentOutOfRangeDelegate);

    static void SetPendingArgumentException(string message, string paramName) {
      SWIGPendingException.Set(new ArgumentException(message, paramName));
    }
    static void SetPendingArgumentNullException(string message, string paramName) {
      // ArgumentNullException and ArgumentOutOfRangeException take the parameter name first, hence
      // the swapped order against ArgumentException above.
      SWIGPendingException.Set(new ArgumentNullException(paramName, message));
    }
    static void SetPendingArgumentOutOfRangeException(string message, string paramName) {
      SWIGPendingException.Set(new ArgumentOutOfRangeException(paramName, message));
    }

    /// <summary>
    /// Runs once, when the helper type is first touched by the instance created below, and hands
    /// all three delegates to the library in one call.
    /// </summary>
    static SWIGExceptionHelper() {
      SWIGRegisterExceptionArgumentCallbacks_SyriTra(argumentDelegate, argumentNullDelegate, argumentOutOfRangeDelegate);
    }
  }

  /// <summary>
  /// Creating an instance forces the helper's static constructor, so the error callbacks are
  /// registered as part of this class's own static setup.
  /// </summary>
  protected static SWIGExceptionHelper swigExceptionHelper = new SWIGExceptionHelper();

  public class SWIGPendingException {
    /// <summary>
    /// Each thread has its own slot, so an error raised during a native call is seen only by the
    /// thread that made that call.
    /// </summary>
    [ThreadStatic]
    private static Exception pendingException = null;

    public static bool Pending {
      get {
        return pendingException != null;
      }
    }

    /// <summary>
    /// Refuses to overwrite: if an earlier error was never retrieved, it throws
    /// ApplicationException with the old error's text and the new one as inner exception.
    /// </summary>
    public static void Set(Exception e) {
      if (pendingException != null)
        throw new ApplicationException("FATAL: An earlier pending exception from unmanaged code was missed and thus not thrown (" + pendingException.ToString() + ")", e);
      pendingException = e;
    }

    /// <summary>
    /// Clears the slot, so each pending error is thrown once; returns null when nothing is pending.
    /// </summary>
    public static Exception Retrieve() {
      Exception e = pendingException;
      pendingException = null;
      return e;
    }
  }

  // Native strings come back through this callback, so the marshaller owns (and frees) the copy.
  protected class SWIGStringHelper {

    /// <summary>
    /// The library calls this with native text and keeps the returned managed string.
    /// </summary>
    public delegate string SWIGStringDelegate(string message);
    static SWIGStringDelegate stringDelegate = new SWIGStringDelegate(CreateString);

    [DllImport("SyriTra", EntryPoint="SWIGRegisterStringCallback_SyriTra")]
    public static extern void SWIGRegisterStringCallback_SyriTra(SWIGStringDelegate stringDelegate);

    /// <summary>
    /// Returns its input unchanged; the conversion between native text and a .NET string happens in
    /// the marshaller on the way in and out.
    /// </summary>
    static string CreateString(string cString) {
      return cString;
    }

    static SWIGStringHelper() {
      SWIGRegisterStringCallback_SyriTra(stringDelegate);
    }
  }

  /// <summary>
  /// Same role as the exception helper instance: forces registration of the string callback during
  /// this class's static setup.
  /// </summary>
  static protected SWIGStringHelper swigStringHelper = new SWIGStringHelper();

  /// <summary>
  /// An explicit static constructor makes the field initializers above run right before the first
  /// use of any member, so both helpers are registered before the first native call.
  /// </summary>
  static SyriTraPINVOKE() {
  }

  /// <summary>
  /// The native record has no derived kinds in this library, so the proxy is always a PortConnection.
  /// </summary>
  internal static PortConnection instantiateConcretePortConnection(IntPtr cPtr, bool owner) {
    return new PortConnection(cPtr, owner);
  }

  /// <summary>
  /// PortConnection entry points: create and delete, plus a get and a set for each of
  /// controllerPort, peerIp and peerPort.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_new_PortConnection")]
  public static extern IntPtr new_PortConnection();

  [DllImport("SyriTra", EntryPoint="CSharp_delete_PortConnection")]
  public static extern void delete_PortConnection(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnection_controllerPort_set")]
  public static extern void PortConnection_controllerPort_set(HandleRef jarg1, int jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnection_controllerPort_get")]
  public static extern int PortConnection_controllerPort_get(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnection_peerIp_set")]
  public static extern void PortConnection_peerIp_set(HandleRef jarg1, string jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnection_peerIp_get")]
  public static extern string PortConnection_peerIp_get(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnection_peerPort_set")]
  public static extern void PortConnection_peerPort_set(HandleRef jarg1, int jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnection_peerPort_get")]
  public static extern int PortConnection_peerPort_get(HandleRef jarg1);

  /// <summary>
  /// Three list constructors told apart only by suffix: no argument, another list's handle, or an
  /// int; each returns a raw pointer for a proxy to wrap.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_new_PortConnectionList__SWIG_0")]
  public static extern IntPtr new_PortConnectionList__SWIG_0();

  [DllImport("SyriTra", EntryPoint="CSharp_new_PortConnectionList__SWIG_1")]
  public static extern IntPtr new_PortConnectionList__SWIG_1(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_new_PortConnectionList__SWIG_2")]
  public static extern IntPtr new_PortConnectionList__SWIG_2(int jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_delete_PortConnectionList")]
  public static extern void delete_PortConnectionList(HandleRef jarg1);

  /// <summary>
  /// Size and capacity come back unsigned; the proxies cast them to int.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_size")]
  public static extern uint PortConnectionList_size(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_capacity")]
  public static extern uint PortConnectionList_capacity(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_reserve")]
  public static extern void PortConnectionList_reserve(HandleRef jarg1, uint jarg2);

  /// <summary>
  /// Both item readers take an index and return a raw pointer that a proxy must wrap.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_getitemcopy")]
  public static extern IntPtr PortConnectionList_getitemcopy(HandleRef jarg1, int jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_getitem")]
  public static extern IntPtr PortConnectionList_getitem(HandleRef jarg1, int jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_setitem")]
  public static extern void PortConnectionList_setitem(HandleRef jarg1, int jarg2, HandleRef jarg3);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_AddRange")]
  public static extern void PortConnectionList_AddRange(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// GetRange and Repeat return raw pointers as well, which the caller must wrap in a proxy.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_GetRange")]
  public static extern IntPtr PortConnectionList_GetRange(HandleRef jarg1, int jarg2, int jarg3);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Insert")]
  public static extern void PortConnectionList_Insert(HandleRef jarg1, int jarg2, HandleRef jarg3);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_InsertRange")]
  public static extern void PortConnectionList_InsertRange(HandleRef jarg1, int jarg2, HandleRef jarg3);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_RemoveAt")]
  public static extern void PortConnectionList_RemoveAt(HandleRef jarg1, int jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_RemoveRange")]
  public static extern void PortConnectionList_RemoveRange(HandleRef jarg1, int jarg2, int jarg3);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Repeat")]
  public static extern IntPtr PortConnectionList_Repeat(HandleRef jarg1, int jarg2);

  /// <summary>
  /// Reverse has two forms: the whole list, or one given by two int arguments.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Reverse__SWIG_0")]
  public static extern void PortConnectionList_Reverse__SWIG_0(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Reverse__SWIG_1")]
  public static extern void PortConnectionList_Reverse__SWIG_1(HandleRef jarg1, int jarg2, int jarg3);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_SetRange")]
  public static extern void PortConnectionList_SetRange(HandleRef jarg1, int jarg2, HandleRef jarg3);

  /// <summary>
  /// The bool returns use the default marshalling, a four-byte Win32 BOOL; these lookups take the
  /// element's handle.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Contains")]
  public static extern bool PortConnectionList_Contains(HandleRef jarg1, HandleRef jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_IndexOf")]
  public static extern int PortConnectionList_IndexOf(HandleRef jarg1, HandleRef jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_LastIndexOf")]
  public static extern int PortConnectionList_LastIndexOf(HandleRef jarg1, HandleRef jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Remove")]
  public static extern bool PortConnectionList_Remove(HandleRef jarg1, HandleRef jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Add")]
  public static extern void PortConnectionList_Add(HandleRef jarg1, HandleRef jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_PortConnectionList_Clear")]
  public static extern void PortConnectionList_Clear(HandleRef jarg1);

  /// <summary>
  /// DiscoveryResponse has no constructor entry here, only delete and two string getters, so
  /// answers are created on the native side.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_delete_DiscoveryResponse")]
  public static extern void delete_DiscoveryResponse(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_DiscoveryResponse_oemString_get")]
  public static extern string DiscoveryResponse_oemString_get(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_DiscoveryResponse_eth0Ip_get")]
  public static extern string DiscoveryResponse_eth0Ip_get(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_new_DiscoveryResponseList")]
  public static extern IntPtr new_DiscoveryResponseList();

  [DllImport("SyriTra", EntryPoint="CSharp_delete_DiscoveryResponseList")]
  public static extern void delete_DiscoveryResponseList(HandleRef jarg1);

  /// <summary>
  /// The list offers only create, delete, size and getitem; it is filled through
  /// Discoverer_DiscoverControllers.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_DiscoveryResponseList_size")]
  public static extern uint DiscoveryResponseList_size(HandleRef jarg1);

  [DllImport("SyriTra", EntryPoint="CSharp_DiscoveryResponseList_getitem")]
  public static extern IntPtr DiscoveryResponseList_getitem(HandleRef jarg1, int jarg2);

  [DllImport("SyriTra", EntryPoint="CSharp_new_Discoverer")]
  public static extern IntPtr new_Discoverer();

  [DllImport("SyriTra", EntryPoint="CSharp_delete_Discoverer")]
  public static extern void delete_Discoverer(HandleRef jarg1);

  /// <summary>
  /// Takes the discoverer's handle and the list's handle; errors come back through the registered
  /// callbacks, not a return value.
  /// </summary>
  [DllImport("SyriTra", EntryPoint="CSharp_Discoverer_DiscoverControllers")]
  public static extern void Discoverer_DiscoverControllers(HandleRef jarg1, HandleRef jarg2);
}

}
