// Stand-in for WinSCP's .NET assembly (its session and listings), which drives the Windows
// WinSCP.exe and isn't served. It does the same SFTP work over SSH.NET: host-key scan and check,
// password or key login, directory listing and a file download.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace WinSCP
{
    /// <summary>
    /// Calling ListDirectory or GetFileToDirectory before Open dereferences a null client and
    /// throws NullReferenceException in this stub, where WinSCP throws InvalidOperationException
    /// for a session that is not opened.
    /// </summary>
    public sealed class RemoteFileInfo
    {
        public string Name { get; internal set; }
        public bool IsDirectory { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
    }

    public sealed class RemoteDirectoryInfo
    {
        public IList<RemoteFileInfo> Files { get; internal set; }
    }

    public sealed class Session : IDisposable
    {
        private SftpClient client;

        private static ConnectionInfo Connection(SessionOptions options)
        {
            List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
            if (!string.IsNullOrEmpty(options.SshPrivateKeyPath))
                methods.Add(new PrivateKeyAuthenticationMethod(options.UserName, new PrivateKeyFile(options.SshPrivateKeyPath)));
            if (!string.IsNullOrEmpty(options.Password))
                methods.Add(new PasswordAuthenticationMethod(options.UserName, options.Password));
            if (methods.Count == 0)
                methods.Add(new NoneAuthenticationMethod(options.UserName));
            int port = options.PortNumber > 0 ? options.PortNumber : 22;
            return new ConnectionInfo(options.HostName, port, options.UserName ?? "", methods.ToArray());
        }

        private static string Fingerprint(HostKeyEventArgs e, string algorithm)
        {
            string hash = algorithm == "MD5" ? e.FingerPrintMD5 : e.FingerPrintSHA256;
            return e.HostKeyName + " " + e.KeyLength + " " + hash;
        }

        /// <summary>Connects only to fetch the server's host key and returns its fingerprint.</summary>
        public string ScanFingerprint(SessionOptions sessionOptions, string algorithm)
        {
            string fingerprint = null;
            using (SftpClient scan = new SftpClient(Connection(sessionOptions)))
            {
                scan.HostKeyReceived += (s, e) => { fingerprint = Fingerprint(e, algorithm); e.CanTrust = false; };
                try { scan.Connect(); } catch (SshConnectionException) { }
            }
            if (fingerprint == null) throw new SessionRemoteException("Cannot get host key fingerprint of " + sessionOptions.HostName);
            return fingerprint;
        }

        public void Open(SessionOptions sessionOptions)
        {
            string expected = (sessionOptions.SshHostKeyFingerprint ?? "").Trim();
            if (expected == "") throw new ArgumentException("SessionOptions.SshHostKeyFingerprint is not set");
            string expectedHash = expected.Split(' ').Last().TrimEnd('=');
            bool rejected = false;
            client = new SftpClient(Connection(sessionOptions));
            client.HostKeyReceived += (s, e) =>
                rejected = !(e.CanTrust = expectedHash == e.FingerPrintSHA256.TrimEnd('=') || expectedHash == e.FingerPrintMD5);
            try
            {
                client.Connect();
            }
            catch (SshConnectionException ex) when (rejected)
            {
                throw new SessionRemoteException("Host key does not match the configured fingerprint " + expected, ex);
            }
        }

        public RemoteDirectoryInfo ListDirectory(string path)
        {
            return new RemoteDirectoryInfo
            {
                Files = client.ListDirectory(path).Select(f => new RemoteFileInfo { Name = f.Name, IsDirectory = f.IsDirectory, LastWriteTime = f.LastWriteTime }).ToList()
            };
        }

        /// <summary>Downloads one remote file into a local folder, keeping its name.</summary>
        public void GetFileToDirectory(string remoteFilePath, string localDirectory)
        {
            string target = Path.Combine(localDirectory, remoteFilePath.Substring(remoteFilePath.LastIndexOf('/') + 1));
            using (FileStream stream = File.Create(target))
            {
                client.DownloadFile(remoteFilePath, stream);
            }
        }

        public void Dispose()
        {
            if (client != null) client.Dispose();
            client = null;
        }
    }

    public class SessionRemoteException : Exception
    {
        public SessionRemoteException(string message, Exception inner = null) : base(message, inner) { }
    }
}
