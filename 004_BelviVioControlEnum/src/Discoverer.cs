/*
 * Wraps a native discoverer behind a HandleRef; the public constructor creates it through
 * SyriTraPINVOKE and owns it, so Dispose or the finalizer deletes it. DiscoverControllers hands
 * the native side the handle of the caller's DiscoveryResponseList and rethrows any error left
 * pending.
 */
using System;
using System.Runtime.InteropServices;

namespace BelviVio.ControlEnum {

/// <summary>
/// Finds the controllers on the network; each one that answers is appended to the given list.
/// </summary>
public class Discoverer : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal Discoverer(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Discoverer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Discoverer() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // Clearing ownership before the delete and zeroing the handle after it make any later
      // Dispose, the finalizer's included, do nothing.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SyriTraPINVOKE.delete_Discoverer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public void DiscoverControllers(DiscoveryResponseList responses) {
    SyriTraPINVOKE.Discoverer_DiscoverControllers(swigCPtr, DiscoveryResponseList.getCPtr(responses));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  public Discoverer() : this(SyriTraPINVOKE.new_Discoverer(), true) {
  }

}

}
