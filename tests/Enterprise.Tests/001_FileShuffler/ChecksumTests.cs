/*
 * Starts a throwaway OpenSSH server as an xUnit class fixture, then checks Checksum.Calculate on
 * two kinds of source. A local file is hashed where it lies and is kept. An SFTP file first gets
 * its folder's host-key fingerprint scanned and stored. It is then downloaded with the fixture's
 * user key into a temp folder, hashed, and removed by Cleanup. Each test builds its own temp tree,
 * and the fixture's Error makes the SFTP test skip when sshd cannot run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using FileShuffler;
using Xunit;

namespace Enterprise.Tests.FileShufflerTests
{
    /// <summary>Debian's OpenSSH server on 127.0.0.1 and a free port, with its own host key and a key for this user.</summary>
    public sealed class SshServer : IDisposable
    {
        /// <summary>
        /// Holds both key pairs, authorized_keys, sshd_config and the pid file, so Dispose can
        /// remove everything with one recursive delete.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "fs-sshd-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        public readonly string UserKey;
        /// <summary>
        /// Stays null when sshd is listening. Otherwise it holds the reason, and the SFTP test
        /// skips with that message.
        /// </summary>
        public readonly string Error;
        private readonly Process sshd;

        /// <summary>
        /// Every failure is caught and stored in Error rather than thrown, so a machine without
        /// sshd still runs the local-file test instead of failing the whole class at fixture
        /// construction.
        /// </summary>
        public SshServer()
        {
            Directory.CreateDirectory(Root);
            UserKey = Path.Combine(Root, "user_key");
            try
            {
                if (!File.Exists("/usr/sbin/sshd")) throw new Exception("/usr/sbin/sshd is not installed");
                // -N with an empty argument creates the key without a passphrase, so it can be
                // loaded as a plain private key file.
                Run("/usr/bin/ssh-keygen", "-q -t ed25519 -N \"\" -f " + Path.Combine(Root, "host_key"));
                Run("/usr/bin/ssh-keygen", "-q -t ed25519 -N \"\" -f " + UserKey);
                File.Copy(UserKey + ".pub", Path.Combine(Root, "authorized_keys"));
                Port = Ports.Free();
                string config = Path.Combine(Root, "sshd_config");
                // Listens on loopback only and allows key login only. StrictModes no stops sshd
                // rejecting key files in the world-writable temp folder, and internal-sftp serves
                // SFTP from inside sshd itself.
                File.WriteAllText(config, "Port " + Port + "\nListenAddress 127.0.0.1\nHostKey " + Path.Combine(Root, "host_key")
                    + "\nAuthorizedKeysFile " + Path.Combine(Root, "authorized_keys") + "\nPidFile " + Path.Combine(Root, "sshd.pid")
                    + "\nStrictModes no\nUsePAM no\nPasswordAuthentication no\nPermitRootLogin prohibit-password\nSubsystem sftp internal-sftp\n");
                // As root, sshd needs its privilege-separation directory to exist before it will
                // start.
                if (Environment.UserName == "root") Directory.CreateDirectory("/run/sshd");
                // -D keeps sshd in the foreground so this Process is the server that Dispose
                // kills. -e sends its log to stderr, which is drained and discarded on the next
                // two lines so the pipe cannot fill.
                sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + config) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
                sshd.ErrorDataReceived += (s, e) => { };
                sshd.BeginErrorReadLine();
                // Polls up to 50 times, 100 ms apart, for about 5 seconds. The constructor returns
                // as soon as a TCP connection to the port is accepted.
                for (int i = 0; i < 50; i++)
                {
                    if (sshd.HasExited) throw new Exception("sshd exited with " + sshd.ExitCode);
                    try
                    {
                        using (TcpClient probe = new TcpClient("127.0.0.1", Port)) return;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                throw new Exception("sshd did not listen on port " + Port);
            }
            catch (Exception ex)
            {
                Error = "sshd could not be started: " + ex.Message;
            }
        }

        private static void Run(string exe, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(exe, arguments) { UseShellExecute = false }))
            {
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(exe + " failed");
            }
        }

        public void Dispose()
        {
            if (sshd != null && !sshd.HasExited) sshd.Kill();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Sharing this collection name stops xUnit from running these tests in parallel with the other
    /// classes that write to the same FileShuffler database.
    /// </summary>
    [Collection("FileShuffler database")]
    public class ChecksumTests : IClassFixture<SshServer>, IDisposable
    {
        private readonly SshServer server;
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own fresh folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "fs-" + Guid.NewGuid().ToString("N"));

        public ChecksumTests(SshServer server)
        {
            this.server = server;
            Directory.CreateDirectory(Path.Combine(dir, "source folder"));
            Directory.CreateDirectory(Path.Combine(dir, "tmp"));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static string Sha256(string path)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Gives lowercase hex without dashes, the form that cs.Hash is compared against.
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(path))).Replace("-", "").ToLowerInvariant();
            }
        }

        [Fact]
        public void LocalSourceIsHashedInPlaceAndKept()
        {
            string source = Path.Combine(dir, "source folder", "job.pdf");
            File.WriteAllText(source, "%PDF-1.4 local");

            Checksum cs = new Checksum();
            cs.Calculate(new ShufflerFile(source, "", "", ""), Path.Combine(dir, "tmp"));

            Assert.Equal(source, cs.Filename);
            Assert.Equal(Sha256(source), cs.Hash);
            Assert.Equal(File.GetLastWriteTime(source), cs.FileModified);
            cs.Cleanup();
            Assert.True(File.Exists(source));
        }

        [SkippableFact]
        public void SftpSourceIsDownloadedWithTheFoldersHostKeyAndUserKey()
        {
            Skip.If(server.Error != null, server.Error);
            string source = Path.Combine(dir, "source folder", "job 1.pdf");
            File.WriteAllText(source, "%PDF-1.4 remote");
            string folderPath = "sftp://127.0.0.1:" + server.Port + dir + "/source folder";

            int rule_id = TestDb.AddRule("sftp " + Guid.NewGuid().ToString("N"), 1, "automated", true);
            // Logs in as the current user, whose public key the fixture placed in authorized_keys.
            Folder folder = new Folder { Id = TestDb.AddFolder(rule_id, folderPath), Rule_id = rule_id, Path = folderPath, Username = Environment.UserName };
            folder.GenerateSftpFingerPrint();
            // Stub fingerprints read as "host-key-name bits hash", and the fixture's host key is
            // ed25519.
            Assert.StartsWith("ssh-ed25519 256 ", folder.SshHostKeyFingerprint);
            // Reading the folder back through GetForRule shows that the scanned fingerprint was
            // saved to the database, not only set on the object.
            Assert.Equal(folder.SshHostKeyFingerprint, Folder.GetForRule(rule_id)[0].SshHostKeyFingerprint);

            DateTime modified = new DateTime(2026, 1, 2, 3, 4, 5);
            // The modification time passed here is what FileModified must report, rather than the
            // remote file's own timestamp.
            ShufflerFile remote = new ShufflerFile(folderPath + "/job 1.pdf", Environment.UserName, "", folder.SshHostKeyFingerprint, server.UserKey, modified);
            Checksum cs = new Checksum();
            cs.Calculate(remote, Path.Combine(dir, "tmp") + Path.DirectorySeparatorChar);

            Assert.StartsWith(Path.Combine(dir, "tmp"), cs.Filename);
            Assert.Equal("job 1.pdf", Path.GetFileName(cs.Filename));
            Assert.Equal("%PDF-1.4 remote", File.ReadAllText(cs.Filename));
            Assert.Equal(Sha256(source), cs.Hash);
            Assert.Equal(modified, cs.FileModified);
            cs.Cleanup();
            Assert.False(File.Exists(cs.Filename));
            // Cleanup must delete the downloaded copy and leave the temp folder completely empty.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dir, "tmp")));
        }
    }
}
