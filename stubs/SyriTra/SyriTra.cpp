// Stand-in for the native SyriTra library behind 004's SWIG glue (BelviVio.ControlEnum), which can't
// be had. Built by g++ into libSyriTra.so during the build of 004 (see its csproj). The records and
// lists are real native objects. Finding controllers on the network is a device's job: here the
// controllers are read from the file named by the SYRITRA_CONTROLLERS environment variable, one a
// line: the OEM string, then whitespace, then the eth0 IP address.
#include <algorithm>
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <stdexcept>
#include <string>
#include <vector>

struct PortConnection {
  int controllerPort = 0;
  std::string peerIp;
  int peerPort = 0;
  bool operator==(const PortConnection &o) const {
    return controllerPort == o.controllerPort && peerIp == o.peerIp && peerPort == o.peerPort;
  }
};

struct DiscoveryResponse {
  std::string oemString;
  std::string eth0Ip;
};

typedef std::vector<PortConnection> PortConnectionList;
typedef std::vector<DiscoveryResponse> DiscoveryResponseList;

struct Discoverer {
  void DiscoverControllers(DiscoveryResponseList &responses) {
    const char *file = getenv("SYRITRA_CONTROLLERS");
    if (!file) return;
    std::ifstream in(file);
    std::string line;
    while (std::getline(in, line)) {
      size_t end = line.find_last_not_of(" \t\r");
      if (end == std::string::npos) continue;
      line.erase(end + 1);
      size_t gap = line.find_last_of(" \t");
      if (gap == std::string::npos) continue;
      size_t oemEnd = line.find_last_not_of(" \t", gap);
      size_t oemStart = line.find_first_not_of(" \t");
      if (oemEnd == std::string::npos) continue;
      DiscoveryResponse r;
      r.oemString = line.substr(oemStart, oemEnd + 1 - oemStart);
      r.eth0Ip = line.substr(gap + 1);
      responses.push_back(r);
    }
  }
};

// Callbacks into the managed side: errors become pending exceptions, strings managed copies.
typedef void (*ExceptionArgumentCallback)(const char *message, const char *paramName);
typedef char *(*StringCallback)(const char *);
static ExceptionArgumentCallback argumentCallback, argumentNullCallback, argumentOutOfRangeCallback;
static StringCallback stringCallback;

#define API extern "C" __attribute__((visibility("default")))
// Runs a body, turning the C++ range errors into the pending .NET exceptions SWIG raises.
#define GUARDED(...) \
  try { __VA_ARGS__ } \
  catch (std::out_of_range &e) { argumentOutOfRangeCallback(0, e.what()); } \
  catch (std::invalid_argument &e) { argumentCallback(e.what(), 0); }
#define NOT_NULL(p, T, ret) \
  if (!p) { argumentNullCallback(T " const & type is null", 0); return ret; }

API void SWIGRegisterExceptionArgumentCallbacks_SyriTra(ExceptionArgumentCallback argument,
    ExceptionArgumentCallback argumentNull, ExceptionArgumentCallback argumentOutOfRange) {
  argumentCallback = argument;
  argumentNullCallback = argumentNull;
  argumentOutOfRangeCallback = argumentOutOfRange;
}

API void SWIGRegisterStringCallback_SyriTra(StringCallback callback) { stringCallback = callback; }

// PortConnection
API void *CSharp_new_PortConnection() { return new PortConnection(); }
API void CSharp_delete_PortConnection(void *self) { delete (PortConnection *)self; }
API void CSharp_PortConnection_controllerPort_set(void *self, int v) { ((PortConnection *)self)->controllerPort = v; }
API int CSharp_PortConnection_controllerPort_get(void *self) { return ((PortConnection *)self)->controllerPort; }
API void CSharp_PortConnection_peerIp_set(void *self, const char *v) {
  if (!v) { argumentNullCallback("null string", 0); return; }
  ((PortConnection *)self)->peerIp = v;
}
API char *CSharp_PortConnection_peerIp_get(void *self) { return stringCallback(((PortConnection *)self)->peerIp.c_str()); }
API void CSharp_PortConnection_peerPort_set(void *self, int v) { ((PortConnection *)self)->peerPort = v; }
API int CSharp_PortConnection_peerPort_get(void *self) { return ((PortConnection *)self)->peerPort; }

// PortConnectionList: the rules of a .NET List over std::vector.
static void checkRange(PortConnectionList &l, int index, int count) {
  if (index < 0) throw std::out_of_range("index");
  if (count < 0) throw std::out_of_range("count");
  if (index >= (int)l.size() + 1 || index + count > (int)l.size()) throw std::invalid_argument("invalid range");
}

API void *CSharp_new_PortConnectionList__SWIG_0() { return new PortConnectionList(); }
API void *CSharp_new_PortConnectionList__SWIG_1(void *other) {
  NOT_NULL(other, "std::vector< PortConnection >", 0);
  return new PortConnectionList(*(PortConnectionList *)other);
}
API void *CSharp_new_PortConnectionList__SWIG_2(int capacity) {
  GUARDED(
    if (capacity < 0) throw std::out_of_range("capacity");
    PortConnectionList *l = new PortConnectionList();
    l->reserve(capacity);
    return l;
  )
  return 0;
}
API void CSharp_delete_PortConnectionList(void *self) { delete (PortConnectionList *)self; }
API unsigned int CSharp_PortConnectionList_size(void *self) { return ((PortConnectionList *)self)->size(); }
API unsigned int CSharp_PortConnectionList_capacity(void *self) { return ((PortConnectionList *)self)->capacity(); }
API void CSharp_PortConnectionList_reserve(void *self, unsigned int n) { ((PortConnectionList *)self)->reserve(n); }

API void *CSharp_PortConnectionList_getitem(void *self, int index) {
  PortConnectionList &l = *(PortConnectionList *)self;
  GUARDED(
    if (index < 0 || index >= (int)l.size()) throw std::out_of_range("index");
    return &l[index];
  )
  return 0;
}
API void *CSharp_PortConnectionList_getitemcopy(void *self, int index) {
  PortConnection *item = (PortConnection *)CSharp_PortConnectionList_getitem(self, index);
  return item ? new PortConnection(*item) : 0;
}
API void CSharp_PortConnectionList_setitem(void *self, int index, void *val) {
  PortConnectionList &l = *(PortConnectionList *)self;
  NOT_NULL(val, "PortConnection", );
  GUARDED(
    if (index < 0 || index >= (int)l.size()) throw std::out_of_range("index");
    l[index] = *(PortConnection *)val;
  )
}
API void CSharp_PortConnectionList_Add(void *self, void *x) {
  NOT_NULL(x, "PortConnection", );
  ((PortConnectionList *)self)->push_back(*(PortConnection *)x);
}
API void CSharp_PortConnectionList_AddRange(void *self, void *values) {
  NOT_NULL(values, "std::vector< PortConnection >", );
  PortConnectionList &l = *(PortConnectionList *)self, v = *(PortConnectionList *)values;
  l.insert(l.end(), v.begin(), v.end());
}
API void *CSharp_PortConnectionList_GetRange(void *self, int index, int count) {
  PortConnectionList &l = *(PortConnectionList *)self;
  GUARDED(
    checkRange(l, index, count);
    return new PortConnectionList(l.begin() + index, l.begin() + index + count);
  )
  return 0;
}
API void CSharp_PortConnectionList_Insert(void *self, int index, void *x) {
  PortConnectionList &l = *(PortConnectionList *)self;
  NOT_NULL(x, "PortConnection", );
  GUARDED(
    if (index < 0 || index > (int)l.size()) throw std::out_of_range("index");
    l.insert(l.begin() + index, *(PortConnection *)x);
  )
}
API void CSharp_PortConnectionList_InsertRange(void *self, int index, void *values) {
  PortConnectionList &l = *(PortConnectionList *)self;
  NOT_NULL(values, "std::vector< PortConnection >", );
  PortConnectionList v = *(PortConnectionList *)values;
  GUARDED(
    if (index < 0 || index > (int)l.size()) throw std::out_of_range("index");
    l.insert(l.begin() + index, v.begin(), v.end());
  )
}
API void CSharp_PortConnectionList_RemoveAt(void *self, int index) {
  PortConnectionList &l = *(PortConnectionList *)self;
  GUARDED(
    if (index < 0 || index >= (int)l.size()) throw std::out_of_range("index");
    l.erase(l.begin() + index);
  )
}
API void CSharp_PortConnectionList_RemoveRange(void *self, int index, int count) {
  PortConnectionList &l = *(PortConnectionList *)self;
  GUARDED(
    checkRange(l, index, count);
    l.erase(l.begin() + index, l.begin() + index + count);
  )
}
API void *CSharp_PortConnectionList_Repeat(void *value, int count) {
  NOT_NULL(value, "PortConnection", 0);
  GUARDED(
    if (count < 0) throw std::out_of_range("count");
    return new PortConnectionList(count, *(PortConnection *)value);
  )
  return 0;
}
API void CSharp_PortConnectionList_Reverse__SWIG_0(void *self) {
  PortConnectionList &l = *(PortConnectionList *)self;
  std::reverse(l.begin(), l.end());
}
API void CSharp_PortConnectionList_Reverse__SWIG_1(void *self, int index, int count) {
  PortConnectionList &l = *(PortConnectionList *)self;
  GUARDED(
    checkRange(l, index, count);
    std::reverse(l.begin() + index, l.begin() + index + count);
  )
}
API void CSharp_PortConnectionList_SetRange(void *self, int index, void *values) {
  PortConnectionList &l = *(PortConnectionList *)self;
  NOT_NULL(values, "std::vector< PortConnection >", );
  PortConnectionList v = *(PortConnectionList *)values;
  GUARDED(
    if (index < 0) throw std::out_of_range("index");
    if (index + v.size() > l.size()) throw std::out_of_range("index");
    std::copy(v.begin(), v.end(), l.begin() + index);
  )
}
API int CSharp_PortConnectionList_IndexOf(void *self, void *value) {
  NOT_NULL(value, "PortConnection", -1);
  PortConnectionList &l = *(PortConnectionList *)self;
  PortConnectionList::iterator it = std::find(l.begin(), l.end(), *(PortConnection *)value);
  return it == l.end() ? -1 : (int)(it - l.begin());
}
API int CSharp_PortConnectionList_LastIndexOf(void *self, void *value) {
  NOT_NULL(value, "PortConnection", -1);
  PortConnectionList &l = *(PortConnectionList *)self;
  PortConnectionList::reverse_iterator it = std::find(l.rbegin(), l.rend(), *(PortConnection *)value);
  return it == l.rend() ? -1 : (int)(l.rend() - it - 1);
}
API unsigned int CSharp_PortConnectionList_Contains(void *self, void *value) {
  return CSharp_PortConnectionList_IndexOf(self, value) >= 0;
}
API unsigned int CSharp_PortConnectionList_Remove(void *self, void *value) {
  int index = CSharp_PortConnectionList_IndexOf(self, value);
  if (index < 0) return 0;
  PortConnectionList &l = *(PortConnectionList *)self;
  l.erase(l.begin() + index);
  return 1;
}
API void CSharp_PortConnectionList_Clear(void *self) { ((PortConnectionList *)self)->clear(); }

// DiscoveryResponse and its list
API void CSharp_delete_DiscoveryResponse(void *self) { delete (DiscoveryResponse *)self; }
API char *CSharp_DiscoveryResponse_oemString_get(void *self) { return stringCallback(((DiscoveryResponse *)self)->oemString.c_str()); }
API char *CSharp_DiscoveryResponse_eth0Ip_get(void *self) { return stringCallback(((DiscoveryResponse *)self)->eth0Ip.c_str()); }
API void *CSharp_new_DiscoveryResponseList() { return new DiscoveryResponseList(); }
API void CSharp_delete_DiscoveryResponseList(void *self) { delete (DiscoveryResponseList *)self; }
API unsigned int CSharp_DiscoveryResponseList_size(void *self) { return ((DiscoveryResponseList *)self)->size(); }
API void *CSharp_DiscoveryResponseList_getitem(void *self, int index) {
  DiscoveryResponseList &l = *(DiscoveryResponseList *)self;
  if (index < 0 || index >= (int)l.size()) { argumentOutOfRangeCallback(0, "index"); return 0; }
  return &l[index];
}

// Discoverer
API void *CSharp_new_Discoverer() { return new Discoverer(); }
API void CSharp_delete_Discoverer(void *self) { delete (Discoverer *)self; }
API void CSharp_Discoverer_DiscoverControllers(void *self, void *responses) {
  NOT_NULL(responses, "DiscoveryResponseList", );
  ((Discoverer *)self)->DiscoverControllers(*(DiscoveryResponseList *)responses);
}
