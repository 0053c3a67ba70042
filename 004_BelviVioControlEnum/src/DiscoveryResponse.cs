/*
 * Wraps one native discovery answer and reads its two strings through SyriTraPINVOKE, rethrowing
 * any native error left pending after each read. DiscoveryResponseList builds these wrappers with
 * ownership false, so Dispose then only drops the handle and never deletes the native answer.
 */
using System;
using System.Runtime.InteropServices;

namespace BelviVio.ControlEnum {

/// <summary>
/// One controller's answer to a discovery: its OEM string and its eth0 address.
/// </summary>
public class DiscoveryResponse : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal DiscoveryResponse(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(DiscoveryResponse obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DiscoveryResponse() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SyriTraPINVOKE.delete_DiscoveryResponse(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public string oemString {
    get {
      // Every read crosses into native code again; nothing is cached, and a disposed wrapper
      // passes a zero handle.
      string ret = SyriTraPINVOKE.DiscoveryResponse_oemString_get(swigCPtr);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string eth0Ip {
    get {
      string ret = SyriTraPINVOKE.DiscoveryResponse_eth0Ip_get(swigCPtr);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

}

}
