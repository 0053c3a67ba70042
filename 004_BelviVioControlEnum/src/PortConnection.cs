/*
 * Wraps a native port-connection record held behind a pointer, and exposes its controller port,
 * peer IP and peer port as properties that read and write straight through native calls. The
 * wrapper may or may not own the native memory, and only an owning wrapper frees it, once, on
 * Dispose or finalization. Every property access checks for an exception raised on the native side
 * and rethrows it in managed code.
 */
using System;
using System.Runtime.InteropServices;

namespace BelviVio.ControlEnum {

public class PortConnection : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must free the native object; it is cleared before the delete call so
  /// that a later Dispose or the finalizer cannot free it twice.
  /// </summary>
  private bool swigCMemOwnBase;

  internal PortConnection(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets other wrappers pass this object to native calls; a null wrapper becomes a zero handle.
  /// </summary>
  internal static HandleRef getCPtr(PortConnection obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PortConnection() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // A zero handle means the object is already disposed, so repeat calls do nothing beyond
      // suppressing finalization.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          SyriTraPINVOKE.delete_PortConnection(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public int controllerPort {
    set {
      SyriTraPINVOKE.PortConnection_controllerPort_set(swigCPtr, value);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = SyriTraPINVOKE.PortConnection_controllerPort_get(swigCPtr);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string peerIp {
    set {
      SyriTraPINVOKE.PortConnection_peerIp_set(swigCPtr, value);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      string ret = SyriTraPINVOKE.PortConnection_peerIp_get(swigCPtr);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public int peerPort {
    set {
      SyriTraPINVOKE.PortConnection_peerPort_set(swigCPtr, value);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      int ret = SyriTraPINVOKE.PortConnection_peerPort_get(swigCPtr);
      if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// The public constructor creates a new native object and takes ownership of it.
  /// </summary>
  public PortConnection() : this(SyriTraPINVOKE.new_PortConnection(), true) {
  }

}

}
