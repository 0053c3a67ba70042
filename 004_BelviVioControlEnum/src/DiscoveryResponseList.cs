/*
 * Proxy for a native list of discovery answers: the public constructor creates an empty native
 * list it owns, which Discoverer.DiscoverControllers fills. Count and the indexer call the native
 * size and getitem, and getitem wraps each pointer in a non-owning DiscoveryResponse, or returns
 * null for a null pointer. Enumeration goes through the nested enumerator, which reads items by
 * index and stops once the size changes.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace BelviVio.ControlEnum {

/// <summary>
/// Every member forwards to a native list of discovery answers.
/// </summary>
public class DiscoveryResponseList : IDisposable, System.Collections.Generic.IEnumerable<DiscoveryResponse> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// The public constructor passes true; Dispose deletes the native list only while this flag is
  /// set.
  /// </summary>
  internal DiscoveryResponseList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(DiscoveryResponseList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DiscoveryResponseList() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SyriTraPINVOKE.delete_DiscoveryResponseList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public DiscoveryResponse this[int index]  {
    get {
      return getitem(index);
    }
  }

  /// <summary>
  /// Asks the native side on each read, so it reflects answers added since the last read.
  /// </summary>
  public int Count {
    get {
      return (int)size();
    }
  }

  System.Collections.Generic.IEnumerator<DiscoveryResponse> System.Collections.Generic.IEnumerable<DiscoveryResponse>.GetEnumerator() {
    return new DiscoveryResponseListEnumerator(this);
  }

  IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new DiscoveryResponseListEnumerator(this);
  }

  public DiscoveryResponseListEnumerator GetEnumerator() {
    return new DiscoveryResponseListEnumerator(this);
  }

  // Type-safe enumerator, as for PortConnectionList.
  public sealed class DiscoveryResponseListEnumerator : System.Collections.Generic.IEnumerator<DiscoveryResponse>
  {
    private DiscoveryResponseList collectionRef;
    private int currentIndex;
    private object currentObject;
    /// <summary>
    /// Size when the enumerator was made; MoveNext stops advancing as soon as the live Count
    /// differs from it.
    /// </summary>
    private int currentSize;

    public DiscoveryResponseListEnumerator(DiscoveryResponseList collection) {
      collectionRef = collection;
      currentIndex = -1;
      currentObject = null;
      currentSize = collectionRef.Count;
    }

    public DiscoveryResponse Current {
      get {
        if (currentIndex == -1)
          throw new InvalidOperationException("Enumeration not started.");
        if (currentIndex > currentSize - 1)
          throw new InvalidOperationException("Enumeration finished.");
        if (currentObject == null)
          throw new InvalidOperationException("Collection modified.");
        return (DiscoveryResponse)currentObject;
      }
    }

    object System.Collections.IEnumerator.Current {
      get {
        return Current;
      }
    }

    /// <summary>
    /// With three answers, calls return true for indices 0, 1 and 2 and false on the fourth; if an
    /// answer is added meanwhile, size is 4 against 3 and it returns false at once.
    /// </summary>
    public bool MoveNext() {
      int size = collectionRef.Count;
      bool moveOkay = (currentIndex+1 < size) && (size == currentSize);
      if (moveOkay) {
        currentIndex++;
        currentObject = collectionRef[currentIndex];
      } else {
        currentObject = null;
      }
      return moveOkay;
    }

    /// <summary>
    /// The index is rewound before the size check, so even when this throws the enumerator is back
    /// before the first item.
    /// </summary>
    public void Reset() {
      currentIndex = -1;
      currentObject = null;
      if (collectionRef.Count != currentSize) {
        throw new InvalidOperationException("Collection modified.");
      }
    }

    public void Dispose() {
      currentIndex = -1;
      currentObject = null;
    }
  }

  private uint size() {
    uint ret = SyriTraPINVOKE.DiscoveryResponseList_size(swigCPtr);
    return ret;
  }

  public DiscoveryResponseList() : this(SyriTraPINVOKE.new_DiscoveryResponseList(), true) {
  }

  /// <summary>
  /// Builds a new non-owning proxy on every call, so two reads of one index give two distinct
  /// objects around the same native pointer.
  /// </summary>
  private DiscoveryResponse getitem(int index) {
    IntPtr cPtr = SyriTraPINVOKE.DiscoveryResponseList_getitem(swigCPtr, index);
    DiscoveryResponse ret = (cPtr == IntPtr.Zero) ? null : new DiscoveryResponse(cPtr, false);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
