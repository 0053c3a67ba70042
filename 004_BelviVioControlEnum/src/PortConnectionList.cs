/*
 * Presents a native list of port connections as a managed IList, forwarding each operation to
 * native calls through one pointer. Reads, writes, ranges and searches each go to a native entry
 * point and then rethrow any pending native exception. Element access comes in two forms: the
 * indexer hands back a wrapper that does not own the element, while CopyTo hands back owning
 * wrappers built from the native copy call. A nested enumerator walks the list by index and stops
 * once the count differs from the count seen at its creation. Ownership and disposal follow the
 * same once-only pattern as the element wrapper.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace BelviVio.ControlEnum {

public class PortConnectionList : IDisposable, System.Collections.Generic.IList<PortConnection> {
  private HandleRef swigCPtr;
  /// <summary>
  /// Ownership flag; it is protected, so a derived type can see whether this instance will free the
  /// native list.
  /// </summary>
  protected bool swigCMemOwn;

  internal PortConnectionList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(PortConnectionList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PortConnectionList() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // A zero handle means the list is already disposed, so repeat calls do nothing; the flag is
      // cleared before the native delete so the list is never freed twice.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SyriTraPINVOKE.delete_PortConnectionList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

/// <summary>
/// Builds an empty owning list, then adds each element in order; the foreach casts each item, so a
/// non-PortConnection element raises InvalidCastException.
/// </summary>
public PortConnectionList(System.Collections.ICollection c) : this() {
  if (c == null)
    throw new ArgumentNullException("c");
  foreach (PortConnection element in c) {
    this.Add(element);
  }
}

  public bool IsFixedSize {
    get {
      return false;
    }
  }

  public bool IsReadOnly {
    get {
      return false;
    }
  }

  /// <summary>
  /// Get returns a wrapper made with ownership false, so the element stays owned by the list; set
  /// forwards the wrapper's pointer, which is a zero handle for null.
  /// </summary>
  public PortConnection this[int index]  {
    get {
      return getitemWrapped(index);
    }
    set {
      setitem(index, value);
    }
  }

  /// <summary>
  /// Setting a value below the current count throws; for a list of 5, Capacity = 3 fails while
  /// Capacity = 8 reserves room for 8.
  /// </summary>
  public int Capacity {
    get {
      return (int)capacity();
    }
    set {
      if (value < size())
        throw new ArgumentOutOfRangeException("Capacity");
      reserve((uint)value);
    }
  }

  /// <summary>
  /// The native size is unsigned and is cast to int here.
  /// </summary>
  public int Count {
    get {
      return (int)size();
    }
  }

  public bool IsSynchronized {
    get {
      return false;
    }
  }

  public void CopyTo(PortConnection[] array)
  {
    CopyTo(0, array, 0, this.Count);
  }

  public void CopyTo(PortConnection[] array, int arrayIndex)
  {
    CopyTo(0, array, arrayIndex, this.Count);
  }

  /// <summary>
  /// All arguments are checked before any copying, so a failing call copies nothing; for a list of
  /// 4, index 2 with count 3 fails because 2+3 exceeds 4.
  /// </summary>
  public void CopyTo(int index, PortConnection[] array, int arrayIndex, int count)
  {
    if (array == null)
      throw new ArgumentNullException("array");
    if (index < 0)
      throw new ArgumentOutOfRangeException("index", "Value is less than zero");
    if (arrayIndex < 0)
      throw new ArgumentOutOfRangeException("arrayIndex", "Value is less than zero");
    if (count < 0)
      throw new ArgumentOutOfRangeException("count", "Value is less than zero");
    if (array.Rank > 1)
      throw new ArgumentException("Multi dimensional array.", "array");
    if (index+count > Count || arrayIndex+count > array.Length)
      throw new ArgumentException("Number of elements to copy is too large.");
    // Each slot gets a wrapper made with ownership true, so disposing it frees that native object.
    for (int i=0; i<count; i++)
      array.SetValue(getitemcopyWrapped(index+i), arrayIndex+i);
  }

  System.Collections.Generic.IEnumerator<PortConnection> System.Collections.Generic.IEnumerable<PortConnection>.GetEnumerator() {
    return new PortConnectionListEnumerator(this);
  }

  IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new PortConnectionListEnumerator(this);
  }

  /// <summary>
  /// All three enumerator accessors return the same type; this public one lets foreach bind to it
  /// directly instead of going through the interface.
  /// </summary>
  public PortConnectionListEnumerator GetEnumerator() {
    return new PortConnectionListEnumerator(this);
  }

  // Type-safe enumerator
  /// Note that the IEnumerator documentation requires an InvalidOperationException to be thrown
  /// whenever the collection is modified. This has been done for changes in the size of the
  /// collection but not when one of the elements of the collection is modified as it is a bit
  /// tricky to detect unmanaged code that modifies the collection under our feet.
  public sealed class PortConnectionListEnumerator : System.Collections.Generic.IEnumerator<PortConnection>
  {
    private PortConnectionList collectionRef;
    /// <summary>
    /// Holds -1 before the first MoveNext and after Reset or Dispose.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Holds the element read by the last successful MoveNext; it is null after a failed move,
    /// which Current reports as a modification.
    /// </summary>
    private object currentObject;
    /// <summary>
    /// Holds the count captured at creation; any later difference ends enumeration.
    /// </summary>
    private int currentSize;

    public PortConnectionListEnumerator(PortConnectionList collection) {
      collectionRef = collection;
      currentIndex = -1;
      currentObject = null;
      currentSize = collectionRef.Count;
    }

    // Type-safe iterator Current
    public PortConnection Current {
      get {
        if (currentIndex == -1)
          throw new InvalidOperationException("Enumeration not started.");
        if (currentIndex > currentSize - 1)
          throw new InvalidOperationException("Enumeration finished.");
        if (currentObject == null)
          throw new InvalidOperationException("Collection modified.");
        return (PortConnection)currentObject;
      }
    }

    // IEnumerator.Current
    object System.Collections.IEnumerator.Current {
      get {
        return Current;
      }
    }

    // Type-safe IEnumerator.MoveNext
    public bool MoveNext() {
      int size = collectionRef.Count;
      // Moves only while a next index exists and the count is unchanged; with 3 elements, an Add
      // makes the count 4, and the next MoveNext returns false even mid-walk.
      bool moveOkay = (currentIndex+1 < size) && (size == currentSize);
      if (moveOkay) {
        currentIndex++;
        // Reads through the indexer, so Current is a non-owning wrapper.
        currentObject = collectionRef[currentIndex];
      } else {
        currentObject = null;
      }
      return moveOkay;
    }

    // Type-safe IEnumerator.Reset
    public void Reset() {
      currentIndex = -1;
      currentObject = null;
      // The position is reset first, then the count is checked, so after a size change it throws
      // and leaves an enumerator whose MoveNext keeps returning false.
      if (collectionRef.Count != currentSize) {
        throw new InvalidOperationException("Collection modified.");
      }
    }

    public void Dispose() {
      currentIndex = -1;
      currentObject = null;
    }
  }
  

  /// <summary>
  /// The private size, capacity and reserve helpers back Count and Capacity.
  /// </summary>
  private uint size() {
    uint ret = SyriTraPINVOKE.PortConnectionList_size(swigCPtr);
    return ret;
  }

  private uint capacity() {
    uint ret = SyriTraPINVOKE.PortConnectionList_capacity(swigCPtr);
    return ret;
  }

  private void reserve(uint n) {
    SyriTraPINVOKE.PortConnectionList_reserve(swigCPtr, n);
  }

  public PortConnectionList() : this(SyriTraPINVOKE.new_PortConnectionList__SWIG_0(), true) {
  }

  /// <summary>
  /// Passes the other list's pointer to a native copy constructor; a null argument becomes a zero
  /// handle, and any native error is rethrown.
  /// </summary>
  public PortConnectionList(PortConnectionList other) : this(SyriTraPINVOKE.new_PortConnectionList__SWIG_1(PortConnectionList.getCPtr(other)), true) {
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Creates an owning list from a native constructor that takes the capacity argument, and
  /// rethrows any native error.
  /// </summary>
  public PortConnectionList(int capacity) : this(SyriTraPINVOKE.new_PortConnectionList__SWIG_2(capacity), true) {
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  private PortConnection getitemcopy(int index) {
    IntPtr cPtr = SyriTraPINVOKE.PortConnectionList_getitemcopy(swigCPtr, index);
    PortConnection ret = (cPtr == IntPtr.Zero) ? null : new PortConnection(cPtr, true);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  private PortConnection getitem(int index) {
    IntPtr cPtr = SyriTraPINVOKE.PortConnectionList_getitem(swigCPtr, index);
    PortConnection ret = (cPtr == IntPtr.Zero) ? null : new PortConnection(cPtr, true);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Passes ownership true to the factory, so the returned wrapper frees its native object when
  /// disposed.
  /// </summary>
  private PortConnection getitemcopyWrapped(int index) {
    IntPtr cPtr = SyriTraPINVOKE.PortConnectionList_getitemcopy(swigCPtr, index);
    PortConnection ret = (cPtr == IntPtr.Zero) ? null : SyriTraPINVOKE.instantiateConcretePortConnection(cPtr, true);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Passes ownership false, so disposing the returned wrapper leaves the list's element in place.
  /// </summary>
  private PortConnection getitemWrapped(int index) {
    IntPtr cPtr = SyriTraPINVOKE.PortConnectionList_getitem(swigCPtr, index);
    PortConnection ret = (cPtr == IntPtr.Zero) ? null : SyriTraPINVOKE.instantiateConcretePortConnection(cPtr, false);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  private void setitem(int index, PortConnection val) {
    SyriTraPINVOKE.PortConnectionList_setitem(swigCPtr, index, PortConnection.getCPtr(val));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AddRange(PortConnectionList values) {
    SyriTraPINVOKE.PortConnectionList_AddRange(swigCPtr, PortConnectionList.getCPtr(values));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns a new owning list, or null if the native call yields a zero pointer.
  /// </summary>
  public PortConnectionList GetRange(int index, int count) {
    IntPtr cPtr = SyriTraPINVOKE.PortConnectionList_GetRange(swigCPtr, index, count);
    PortConnectionList ret = (cPtr == IntPtr.Zero) ? null : new PortConnectionList(cPtr, true);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Insert(int index, PortConnection x) {
    SyriTraPINVOKE.PortConnectionList_Insert(swigCPtr, index, PortConnection.getCPtr(x));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  public void InsertRange(int index, PortConnectionList values) {
    SyriTraPINVOKE.PortConnectionList_InsertRange(swigCPtr, index, PortConnectionList.getCPtr(values));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  public void RemoveAt(int index) {
    SyriTraPINVOKE.PortConnectionList_RemoveAt(swigCPtr, index);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  public void RemoveRange(int index, int count) {
    SyriTraPINVOKE.PortConnectionList_RemoveRange(swigCPtr, index, count);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// This static method builds a new owning list of count entries from value; native code gets a
  /// zero handle if value is null.
  /// </summary>
  public static PortConnectionList Repeat(PortConnection value, int count) {
    IntPtr cPtr = SyriTraPINVOKE.PortConnectionList_Repeat(PortConnection.getCPtr(value), count);
    PortConnectionList ret = (cPtr == IntPtr.Zero) ? null : new PortConnectionList(cPtr, true);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Reverse() {
    SyriTraPINVOKE.PortConnectionList_Reverse__SWIG_0(swigCPtr);
  }

  public void Reverse(int index, int count) {
    SyriTraPINVOKE.PortConnectionList_Reverse__SWIG_1(swigCPtr, index, count);
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetRange(int index, PortConnectionList values) {
    SyriTraPINVOKE.PortConnectionList_SetRange(swigCPtr, index, PortConnectionList.getCPtr(values));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Contains, IndexOf, LastIndexOf and Remove hand only the wrapper's native pointer to native
  /// code, which performs the comparison.
  /// </summary>
  public bool Contains(PortConnection value) {
    bool ret = SyriTraPINVOKE.PortConnectionList_Contains(swigCPtr, PortConnection.getCPtr(value));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int IndexOf(PortConnection value) {
    int ret = SyriTraPINVOKE.PortConnectionList_IndexOf(swigCPtr, PortConnection.getCPtr(value));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int LastIndexOf(PortConnection value) {
    int ret = SyriTraPINVOKE.PortConnectionList_LastIndexOf(swigCPtr, PortConnection.getCPtr(value));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Remove(PortConnection value) {
    bool ret = SyriTraPINVOKE.PortConnectionList_Remove(swigCPtr, PortConnection.getCPtr(value));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Appends through the element's native pointer, then rethrows any native error.
  /// </summary>
  public void Add(PortConnection x) {
    SyriTraPINVOKE.PortConnectionList_Add(swigCPtr, PortConnection.getCPtr(x));
    if (SyriTraPINVOKE.SWIGPendingException.Pending) throw SyriTraPINVOKE.SWIGPendingException.Retrieve();
  }

  public void Clear() {
    SyriTraPINVOKE.PortConnectionList_Clear(swigCPtr);
  }

}

}
