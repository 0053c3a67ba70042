// Stand-in for WinSCP's .NET assembly (its session settings), which drives the Windows WinSCP.exe
// and isn't served. Only the settings FileShuffler sets; the transfer runs over SSH.NET (Session.cs).
namespace WinSCP
{
    public enum Protocol
    {
        Sftp
    }

    public sealed class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        /// <summary>0 means the protocol's default port (22).</summary>
        public int PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SshPrivateKeyPath { get; set; }
        /// <summary>"key-type bits hash", as ScanFingerprint gives it; the hash alone is accepted too.</summary>
        public string SshHostKeyFingerprint { get; set; }
    }
}
