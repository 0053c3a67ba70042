/*
 * Polls rule source folders on local disks, network shares, FTP and SFTP servers, picks the files
 * that meet each rule's conditions, and copies or moves them into each action's target folder,
 * optionally writing a .jhdr header beside them or splitting PDFs with an external program.
 * ProcessAutomatedTasks and RunManual are the two entry points: the first runs a rule when one of
 * its automated folders holds files, the second trims a scanned barcode and runs every manual rule
 * with it. Both reach ProcessRule(Rule, string), which takes a static mutex, builds the matching
 * set folder by folder, merges the sets, works out rename targets and then handles each action and
 * file pair in turn. Log entries written during a run are given the Transaction_Id returned by
 * earlier Log.Add calls, and the method returns the last one it holds. Pause adds the configured
 * delay between pairs and between rules, and the sources of move actions are deleted only after
 * the actions have run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;
using WinSCP;

namespace FileShuffler
{
    /// <summary>
    /// Constructor settings are read by every run. The one piece of state shared between runs, and
    /// between instances, is the static mutex, so one rule is processed at a time however many
    /// threads call in.
    /// </summary>
    public class RuleProcessor
    {
        /// <summary>
        /// Used only to call ReloadRules through the WPF dispatcher after an SFTP failure has
        /// deactivated a rule, so the rule list on screen shows the change.
        /// </summary>
        public MainWindow mainWin;
        /// <summary>
        /// Seconds slept by Pause between copied files and between rules. The same value is passed
        /// to the PDF split program, capped at 60. The constructor falls back to 10 if anything in
        /// it throws.
        /// </summary>
        public int file_copy_delay_seconds = 10;
        /// <summary>
        /// Unnamed, so it serializes ProcessRule within this process only. A Mutex belongs to the
        /// thread that acquired it and must be released from that same thread, which is why each
        /// early return in ProcessRule calls ReleaseMutex itself before leaving.
        /// </summary>
        static System.Threading.Mutex mutexProcess = new System.Threading.Mutex();
        /// <summary>
        /// Compared against "result" at the end of ProcessRule. With that value a summary log entry
        /// is written for timer runs too; with any other value, the default "none" included, a
        /// summary is written only when a barcode was given.
        /// </summary>
        public string barcode_result_display_type = "none";
        public bool CopyDuplicates;
        /// <summary>
        /// "modified_date" lists local files newest LastWriteTime first; any other value lists them
        /// by CreationTime, oldest first. The order decides which file is copied first and, for
        /// condition type 7, which header template is picked.
        /// </summary>
        public string CopyOrder = "modified_date";
        /// <summary>
        /// Folder of the running assembly plus "\tmp\". The trailing backslash lets names be
        /// appended directly, as with the PDF split's temporary XML path, and the same folder is
        /// handed to Checksum.Calculate for each pair.
        /// </summary>
        public string localPathTempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\tmp\\";
        /// <summary>
        /// Folder of the running assembly plus "\Actions\". Condition type 7 searches its .jhdr
        /// files, and the predefined header action copies its template from here.
        /// </summary>
        public string ActionPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Actions\\";

        /// <summary>
        /// Number of characters RunManual cuts from the front of each scanned barcode;
        /// barcodescannerIgnoreEnd below is the number cut from the end.
        /// </summary>
        public int barcodescannerIgnoreStart;
        public int barcodescannerIgnoreEnd;
        /// <summary>
        /// When false, any rule with a PDF split condition stops at that condition with a log entry
        /// and returns before copying anything.
        /// </summary>
        public bool allowPDFSplitting;
        /// <summary>
        /// Path of the executable started with the "split_pdf" arguments for each file marked
        /// IsPDFSplit.
        /// </summary>
        public string ownPDFLocation = "";

        /// <summary>
        /// Takes all settings from the caller and makes sure the temporary folder exists before any
        /// run writes into it.
        /// </summary>
        public RuleProcessor(MainWindow mainWin_in, int file_copy_delay_seconds_in, string barcode_result_display_type_in, bool allowPDFSplitting_, string ownPDFLocation_, string copyOrder, int barcodescannerIgnoreStart_in, int barcodescannerIgnoreEnd_in)
        {

            try
            {
                mainWin = mainWin_in;
                file_copy_delay_seconds = file_copy_delay_seconds_in;
                barcode_result_display_type = barcode_result_display_type_in;
                allowPDFSplitting = allowPDFSplitting_;
                ownPDFLocation = ownPDFLocation_;
                CopyOrder = copyOrder;
                barcodescannerIgnoreStart = barcodescannerIgnoreStart_in;
                barcodescannerIgnoreEnd = barcodescannerIgnoreEnd_in;

                // Directory.CreateDirectory also creates missing parent folders; the folder has to
                // exist before Checksum and the PDF split write into it.
                if (!Directory.Exists(localPathTempPath))
                {
                    Directory.CreateDirectory(localPathTempPath);
                }
            }
            catch (Exception)
            {
                // Fields assigned before the failure keep their new values and only the delay is
                // reset, so a failed folder creation, which comes after every assignment, leaves
                // all the caller's settings in place except this one.
                file_copy_delay_seconds = 10;
            }
        }

        /// <summary>
        /// Walks the automated active folders, lists each one, and runs the folder's rule by id
        /// when the listing is not empty. last_rule_id holds only the rule that last ran, so two
        /// folders of one rule that follow each other and both hold files trigger it once, while
        /// the same rule reached again after another rule has run is run again. HTTP folders,
        /// failed listings and empty folders trigger nothing.
        /// </summary>
        public void ProcessAutomatedTasks() //on timer goes through each rule and checks to see if there is automated process defined in the folders
        {
            // The order of this list matters, because last_rule_id below only compares against the
            // rule that ran last.
            List<Folder> folders = Folder.GetAutomatedActiveFolders();
            int last_rule_id = 0;

            foreach (Folder folder in folders)
            {
                // Starts empty so that HTTP folders, skipped FTP failures and listing exceptions
                // leave Length at 0, which the check at the end of the loop reads as nothing to
                // do.
                string[] files = new string[0];
                try
                {
                    // A path starting with "https" also starts with "http", so the first test
                    // alone catches both; these folders leave files empty and never start a run.
                    if (folder.Path.ToLower().StartsWith("http") || folder.Path.ToLower().StartsWith("https"))
                    {
                        // http paths are not polled
                    }
                    else if (folder.Path.ToLower().StartsWith("ftp"))
                    {

                        string uri = folder.Path;
                        if (!uri.EndsWith("/") && !uri.EndsWith("\\")) uri += "/";

                        // Username & Password from fields
                        string password = "";
                        // The stored password is decrypted only when both a username and a
                        // password are set; otherwise an empty password is used.
                        if (folder.Username != "" && folder.Password != "")
                        {
                            password = DbManager.Decrypt(folder.Password);
                        }
                        try
                        {
                            files = folder.FTPQuery(folder.Path, password).ToArray();
                        }
                        catch (System.Exception ex)
                        {
                            // An FTP listing failure moves straight to the next folder with no log
                            // entry, unlike the other errors in this loop, which reach the outer
                            // catch and are logged.
                            continue;
                        }
                    }
                    else if (folder.Path.ToLower().StartsWith("sftp"))
                    {
                        Uri uri = new Uri(folder.Path);
                        String hostname = uri.Host;
                        String path = Uri.UnescapeDataString(uri.AbsolutePath);
                        if (!path.EndsWith("/") && !path.EndsWith("\\")) path += "/";

                        // Username & Password from fields
                        String password = "";
                        if (folder.Username != "" && folder.Password != "")
                        {
                            password = DbManager.Decrypt(folder.Password);
                        }

                        bool stop = false;
                        // A missing host key fingerprint is generated first, because the session
                        // options below take folder.SshHostKeyFingerprint.
                        if (folder.SshHostKeyFingerprint == null || folder.SshHostKeyFingerprint == "")
                        {
                            try
                            {
                                folder.GenerateSftpFingerPrint();
                            }
                            catch(Exception ex)
                            {
                                // A failed connection setup switches the rule off, logs the error
                                // against the folder, clears the stored fingerprint so it is
                                // generated afresh next time, and refreshes the rule list; stop
                                // then keeps the later steps from running.
                                Rule.Deactivate(folder.Rule_id);
                                Log.Add(new Log { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + ex.Message });
                                Folder.UpdateFingerprint(folder.Id, "");
                                // The timer calls in on a worker thread and WPF controls may only
                                // be touched on their own thread, so ReloadRules goes through
                                // Dispatcher.Invoke, which waits until the UI thread has run it.
                                Application.Current.Dispatcher.Invoke(delegate {
                                    mainWin.ReloadRules();
                                });
                                stop = true;
                            }
                        }
                        
                        // Setup session options
                        SessionOptions sessionOptions = new SessionOptions();

                        // The two option sets differ only in SshPrivateKeyPath, which is set only
                        // when the folder names a private key file.
                        if (!stop)
                        {
                            try
                            {
                                if (folder.PrivateKeyFile != null && folder.PrivateKeyFile != "")
                                {
                                    sessionOptions = new SessionOptions
                                    {
                                        Protocol = Protocol.Sftp,
                                        HostName = hostname,
                                        PortNumber = Math.Max(uri.Port, 0),
                                        UserName = folder.Username,
                                        Password = password,
                                        SshPrivateKeyPath = folder.PrivateKeyFile,
                                        SshHostKeyFingerprint = folder.SshHostKeyFingerprint
                                    };
                                }
                                else
                                {
                                    sessionOptions = new SessionOptions
                                    {
                                        Protocol = Protocol.Sftp,
                                        HostName = hostname,
                                        PortNumber = Math.Max(uri.Port, 0),
                                        UserName = folder.Username,
                                        Password = password,
                                        SshHostKeyFingerprint = folder.SshHostKeyFingerprint
                                    };
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Rule.Deactivate(folder.Rule_id);
                                Log.Add(new Log { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + ex.Message});
                                Folder.UpdateFingerprint(folder.Id, "");
                                Application.Current.Dispatcher.Invoke(delegate {
                                    mainWin.ReloadRules();
                                });
                                stop = true;
                            }
                        }

                        if (!stop)
                        {
                            List<String> list = new List<string>();
                            List<String> dirs = new List<string>();

                            // Connect to the remote server
                            using (Session session = new Session())
                            {

                                try
                                {
                                    // A failed Open also switches the rule off and refreshes the
                                    // rule list, but the stored fingerprint is kept.
                                    session.Open(sessionOptions);
                                }
                                catch (Exception ex)
                                {
                                    Rule.Deactivate(folder.Rule_id);
                                    Log.Add(new Log { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error accessing sftp") + ". " + ex.Message });
                                    Application.Current.Dispatcher.Invoke(delegate {
                                        mainWin.ReloadRules();
                                    });
                                    stop = true;
                                    break;
                                }

                                if (!stop)
                                {
                                    RemoteDirectoryInfo directory = session.ListDirectory(path);

                                    foreach (RemoteFileInfo fileInfo in directory.Files)
                                    {
                                        // The "." and ".." entries some servers report are dropped
                                        // so they are not taken for subfolders.
                                        if (fileInfo.Name != "." && fileInfo.Name != "..")
                                        {
                                            if ( !fileInfo.IsDirectory)
                                            {
                                                list.Add("sftp://" + hostname + path + fileInfo.Name);
                                            }
                                            else
                                            {
                                                dirs.Add(fileInfo.Name);
                                            }
                                        }
                                    }
                                }
                            }
                            files = list.ToArray();
                        }
                    }
                    else //local & network path
                    {
                        // Local and network folders use Directory.GetFiles; IncudeSubFolders
                        // decides whether nested folders are searched too, and a missing or
                        // unreachable folder throws into the catch below.
                        if (folder.IncudeSubFolders)
                        {
                            files = Directory.GetFiles(folder.Path, "*", SearchOption.AllDirectories);
                        }
                        else
                        {
                            files = Directory.GetFiles(folder.Path, "*", SearchOption.TopDirectoryOnly);
                        }
                    }
                }
                catch(Exception ex)//http or ftp bad link
                {
                    // Records the failure against the folder path; files keeps what it held, which
                    // for a throwing GetFiles is still the empty start array.
                    Log l = new Log();
                    l.From = folder.Path;
                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error reading from folder") + ". " + ex.Message;
                    Log.Add(l);
                }

                // last_rule_id is updated only when a rule actually runs, so an empty folder does
                // not stop a later folder of the same rule from triggering it.
                if (files.Length > 0 && last_rule_id != folder.Rule_id)
                {
                    last_rule_id = folder.Rule_id;
                    ProcessRule(folder.Rule_id);
                }
            }
        }

        /// <summary>
        /// Trims the scanned barcode, then runs each rule fetched as "manual" with it, provided
        /// that rule was not processed within the last second. The result lists the ids of the
        /// rules that were run and the non-zero transaction ids they returned; if none returned
        /// one, a "found 0 files" entry is logged.
        /// </summary>
        public ProcessResult RunManual(string barcode_in)
        {
            string barcode = barcode_in;

            // Stays empty when trimming fails, which tells the caller no rule was run.
            ProcessResult return_results = new ProcessResult();

            try
            {
                // Cuts barcodescannerIgnoreStart characters from the front and
                // barcodescannerIgnoreEnd from the end: with 2 and 1, "XX12345Z" becomes "12345".
                // Asking for more characters than exist, such as 1 and 2 on "AB", makes Substring
                // throw, as does a null barcode.
                barcode = barcode_in.Substring(@barcodescannerIgnoreStart);
                barcode = barcode.Substring(0, barcode.Length - barcodescannerIgnoreEnd);
            }
            catch(Exception)
            {
                // Log(0) ties the entry to no rule, and the empty ProcessResult returned tells the
                // caller nothing ran.
                Log newLog = new Log(0);
                newLog.Transaction_Id = 0;
                newLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode scan event failed. The settings for ignoring characters reduced the string to less than zero characters") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode") + ": " + barcode_in;
                newLog = Log.Add(newLog);
                return return_results;
            }

            List<int> rule_ids = new List<int>();
            List<Rule> rules = Rule.GetAllForProcessing("manual");
            int minSecondsBetweenRuns = 1;
            bool is_successful = false;
            foreach (Rule r in rules)
            {
                DateTime now = DateTime.UtcNow;
                // minSecondsBetweenRuns stays at 1, so a manual rule is skipped if it was
                // processed within the last second.
                if (r.LastProcessedDate.AddSeconds(minSecondsBetweenRuns) < now)
                {
                    // The rule id is recorded before processing, so rules that find nothing still
                    // appear in Rule_Ids.
                    return_results.Rule_Ids.Add(r.Id);
                    // A non-zero transaction id counts as success here; each success also waits
                    // with Pause before the next rule runs.
                    int transactionId = ProcessRule(r, barcode);
                    if (transactionId != 0)
                    {
                        return_results.Transaction_Ids.Add(transactionId);
                        is_successful = true;
                        Pause();
                    }
                }
            }

            // The "found 0 files" message carries the trimmed barcode, not the raw scan.
            if (!is_successful)
            {
                Log newLog = new Log(0);
                newLog.Transaction_Id = 0;
                newLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode scan event found 0 files") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode") + ": " + barcode;
                newLog = Log.Add(newLog);
            }
            return return_results;
        }

        /// <summary>
        /// Looks up one rule by id and processes it without a barcode, then waits with Pause
        /// outside the mutex, so the delay also separates this run from the next. An empty lookup
        /// does nothing.
        /// </summary>
        public void ProcessRule(int rule_id)
        {
            List<Rule> rules = Rule.GetAllForProcessing("single", rule_id);
            if (rules.Count > 0)
            {
                ProcessRule(rules[0]);
                Pause();
            }
        }

        /// <summary>
        /// Holds mutexProcess for the whole run. It first collects, per source folder, the files
        /// that pass the rule's conditions and merges them across folders; then it computes rename
        /// targets; then, for each non-header action in order, it handles every matching file with
        /// a header step and a PDF split or copy. ProcessedFile records and deletion of moved
        /// sources follow once the actions are done, and a summary log and Rule.Processed close the
        /// run. Errors while reading folders or building conditions return early and skip the later
        /// steps, Rule.Processed included.
        /// </summary>
        public int ProcessRule(Rule rule, string barcode = null)
        {
            mutexProcess.WaitOne();
            List<ShufflerFile> matchingFiles = new List<ShufflerFile>();
            List<ShufflerFile> MergedFiles = new List<ShufflerFile>();
            // Holds the path of a .jhdr template in ActionPath chosen by a type 7 condition; the
            // AUTO_MATCHING header action copies it and logs a failure when it is still empty.
            string matchingFile = "";

            // Counts action and file pairs handled by non-header actions, not distinct files: 2
            // actions and 3 files give 6. It decides whether the summary at the end is written.
            int totalFilesFound = 0;
            // Stays 0 until a Log.Add result is taken up; from then on entries of this run are
            // created with the current value and the returned value replaces it.
            int transaction_id = 0;

            try
            {
                foreach (Folder f in rule.Folders)
                {
                    // Each folder gets its own list, filled by the remote or local branch and
                    // merged into MergedFiles at the end of the iteration.
                    List<ShufflerFile> fileMatches = new List<ShufflerFile>();

                    // ftp and sftp folders are first listed into list and modified, and the
                    // conditions then run over those bare names.
                    if (f.Path.ToLower().StartsWith("sftp")
                        || f.Path.ToLower().StartsWith("ftp"))
                    {
                        try
                        {
                            String path = f.Path;
                            if (!path.EndsWith("/") && !path.EndsWith("\\")) path += "/";

                            String username = f.Username;
                            String password = "";

                            // Here a non-empty password alone is enough for decryption, whether or
                            // not a username is set.
                            if (f.Password != "")
                            {
                                password = DbManager.Decrypt(f.Password);
                            }

                            String privateKeyFile = f.PrivateKeyFile;

                            // list and modified are filled in step: modified[i] is the timestamp
                            // for list[i], and later lookups rely on that pairing through
                            // list.IndexOf(name).
                            List<String> list = new List<string>();
                            List<DateTime> modified = new List<DateTime>();

                            // "sftp" does not start with "ftp", so the two branches below never
                            // overlap.
                            if (f.Path.ToLower().StartsWith("ftp"))
                            {
                                // The ListDirectory method sends NLST, which returns bare entry
                                // names, one per line, with no dates.
                                var requestDir = (FtpWebRequest)WebRequest.Create(path);

                                if (f.Username != "")
                                {
                                    requestDir.Credentials = new NetworkCredential(username, password);
                                }
                                requestDir.Method = WebRequestMethods.Ftp.ListDirectory;

                                // A failed request throws into the catch at the end of the remote
                                // branch, which ends the run.
                                FtpWebResponse responseF = (FtpWebResponse)requestDir.GetResponse();
                                StreamReader reader = new StreamReader(responseF.GetResponseStream());

                                string file = reader.ReadLine();
                                // Reading stops at the end of the stream or at the first empty
                                // line.
                                while (!string.IsNullOrEmpty(file))
                                {
                                    list.Add("" + file);
                                    // FTP listings carry no dates, so each name gets
                                    // default(DateTime) as a placeholder; date conditions fetch
                                    // the real time per file further down.
                                    modified.Add(default(DateTime));
                                    file = reader.ReadLine();
                                }
                                // The reader and response are closed before conditions run, since
                                // date conditions open new requests of their own.
                                reader.Close();
                                reader.Dispose();
                                responseF.Dispose();
                            }
                            else if (f.Path.ToLower().StartsWith("sftp"))
                            {
                                // The SFTP branch repeats the connection setup of
                                // ProcessAutomatedTasks, with the same deactivate, log and reload
                                // steps on each failure.
                                Uri uri = new Uri(f.Path);
                                String hostname = uri.Host;
                                String pathAbsolute = Uri.UnescapeDataString(uri.AbsolutePath);

                                bool stop = false;
                                // Generating a fingerprint here has the same failure handling as
                                // in ProcessAutomatedTasks: the rule is switched off and stop
                                // skips the listing.
                                if (f.SshHostKeyFingerprint == null || f.SshHostKeyFingerprint == "")
                                {
                                    try
                                    {
                                        f.GenerateSftpFingerPrint();
                                    }
                                    catch (Exception ex)
                                    {
                                        Rule.Deactivate(f.Rule_id);
                                        Log.Add(new Log { From = f.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + ex.Message });
                                        Folder.UpdateFingerprint(f.Id, "");
                                        Application.Current.Dispatcher.Invoke(delegate {
                                            mainWin.ReloadRules();
                                        });
                                        stop = true;
                                    }
                                }

                                // Setup session options
                                SessionOptions sessionOptions = new SessionOptions();
                                if (!stop)
                                {
                                    try
                                    {
                                        if (f.PrivateKeyFile != null && f.PrivateKeyFile != "")
                                        {
                                            sessionOptions = new SessionOptions
                                            {
                                                Protocol = Protocol.Sftp,
                                                HostName = hostname,
                                                PortNumber = Math.Max(uri.Port, 0),
                                                UserName = f.Username,
                                                Password = password,
                                                SshPrivateKeyPath = f.PrivateKeyFile,
                                                SshHostKeyFingerprint = f.SshHostKeyFingerprint
                                            };
                                        }
                                        else
                                        {
                                            sessionOptions = new SessionOptions
                                            {
                                                Protocol = Protocol.Sftp,
                                                HostName = hostname,
                                                PortNumber = Math.Max(uri.Port, 0),
                                                UserName = f.Username,
                                                Password = password,
                                                SshHostKeyFingerprint = f.SshHostKeyFingerprint
                                            };
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Rule.Deactivate(f.Rule_id);
                                        Log.Add(new Log { From = f.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + ex.Message });
                                        Folder.UpdateFingerprint(f.Id, "");
                                        Application.Current.Dispatcher.Invoke(delegate {
                                            mainWin.ReloadRules();
                                        });
                                        stop = true;
                                    }
                                }

                                // When stop is set, list stays empty, so the conditions below find
                                // nothing for this folder.
                                if (!stop)
                                {
                                    List<String> dirs = new List<string>();

                                    // Connect to the remote server, via SFTP;
                                    using (Session session = new Session())
                                    {
                                        try
                                        {
                                            session.Open(sessionOptions);
                                        }
                                        catch (Exception ex)
                                        {
                                            Rule.Deactivate(f.Rule_id);
                                            Log.Add(new Log { From = f.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + ex.Message });
                                            Application.Current.Dispatcher.Invoke(delegate {
                                                mainWin.ReloadRules();
                                            });
                                            stop = true;
                                            break;
                                        }

                                        RemoteDirectoryInfo directory = session.ListDirectory(pathAbsolute);

                                        foreach (RemoteFileInfo fileInfo in directory.Files)
                                        {
                                            if (fileInfo.Name != "." && fileInfo.Name != ".." )
                                            {
                                                if (!fileInfo.IsDirectory)
                                                {
                                                    // Only the bare name is stored; path + name builds
                                                    // the full location when a ShufflerFile is made.
                                                    list.Add("" + fileInfo.Name);
                                                    modified.Add(fileInfo.LastWriteTime);
                                                }
                                                else
                                                {
                                                    dirs.Add(fileInfo.Name);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Walks alongside list so modified[fileCntr] stays paired with each
                            // name.
                            int fileCntr = 0;

                            // Rule type 1 takes every listed file and does not look at the
                            // conditions.
                            if (rule.Type.Id == 1)
                            {
                                List<String> matchingFilesNames = new List<string>();

                                foreach (string name in list)
                                {
                                    // The remote ShufflerFile carries username, decrypted
                                    // password, host fingerprint and key file so the file can be
                                    // fetched later, plus the listing's timestamp.
                                    fileMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[fileCntr]));

                                    fileCntr++;
                                }
                            }
                            else
                            {
                                // Counts the conditions already combined, so the first one can
                                // seed fileMatches instead of being combined with an empty list.
                                int conditionLoopCounter = 0;
                                foreach (RuleCondition c in rule.Conditions)
                                {
                                    List<ShufflerFile> conditionMatches = new List<ShufflerFile>();
                                    string[] conditionMatchingFiles = new string[0];
                                    // Condition types handled for remote folders: 1 name text, 2
                                    // extension, 3 and 4 dates, 5 scanned barcode, 6 PDF split.
                                    switch (c.Type.Id)
                                    {
                                        case 1:
                                            foreach (string name in list)
                                            {
                                                // "contains" and "starts with" test the whole name
                                                // with its extension, "equal" and "ends with" test
                                                // it without, all ignoring case: c.Text "report"
                                                // passes all four for "Report.PDF", while c.Text
                                                // "report.pdf" passes contains and starts with but
                                                // not equal or ends with.
                                                switch (c.ConditionType.Id)
                                                {
                                                    case 1: //contains
                                                        if (name.ToLower().IndexOf(c.Text.ToLower()) > -1)
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                    case 2: //equal
                                                        // GetFileNameWithoutExtension drops only the last
                                                        // extension, so "a.tar.gz" is compared as "a.tar".
                                                        if (System.IO.Path.GetFileNameWithoutExtension(name).ToLower() == c.Text.ToLower())
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                    case 3: //starts with
                                                        if (name.ToLower().StartsWith(c.Text.ToLower()))
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                    case 4: //ends with
                                                        // Ends with also works on the name without
                                                        // extension: c.Text "_final" matches
                                                        // "plan_final.pdf".
                                                        if (System.IO.Path.GetFileNameWithoutExtension(name).ToLower().EndsWith(c.Text.ToLower()))
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                }
                                            }
                                            break;
                                        // Only names that have an extension are tested, so
                                        // extension-less files never match a remote extension
                                        // condition.
                                        case 2: //file extension
                                            foreach (string name in list)
                                            {
                                                // GetExtension returns ".pdf" with its dot, or ""
                                                // when the name has none.
                                                string fileExtension = System.IO.Path.GetExtension(name);
                                                if (fileExtension != null && fileExtension != "")
                                                {
                                                    // Drops the leading dot: ".pdf" becomes "pdf".
                                                    fileExtension = fileExtension.Substring(1, fileExtension.Length - 1);

                                                    // The rule text loses one dot at each end, so
                                                    // ".PDF", "pdf." and "pdf" all compare as "pdf".
                                                    string checkExtension = c.Text.ToLower();
                                                    if (checkExtension.EndsWith(".")) { checkExtension = checkExtension.Substring(0, checkExtension.Length - 1); }
                                                    if (checkExtension.StartsWith(".")) { checkExtension = checkExtension.Substring(1, checkExtension.Length - 1); }

                                                    if (fileExtension.ToLower() == checkExtension)
                                                    {
                                                        conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                    }
                                                }
                                            }
                                            break;
                                        case 3:
                                        case 4:
                                            // Types 3 and 4 share one path for remote files: both
                                            // compare the listing or MDTM modified time, as no
                                            // creation time is read.
                                            DateTime from_date;
                                            try
                                            {
                                                switch (c.DateType.Id)
                                                {
                                                    // DateType picks the unit of DateValue: 1 minutes, 2
                                                    // hours, 3 days, 4 weeks, 5 months, anything else an
                                                    // absolute date. With DateType 3 and DateValue "2",
                                                    // from_date is two days before now.
                                                    case 1: from_date = DateTime.Now.AddMinutes(-(System.Convert.ToInt32(c.DateValue))); break;
                                                    case 2: from_date = DateTime.Now.AddHours(-(System.Convert.ToInt32(c.DateValue))); break;
                                                    case 3: from_date = DateTime.Now.AddDays(-(System.Convert.ToInt32(c.DateValue))); break;
                                                    // Weeks become days: DateValue "3" subtracts 21
                                                    // days.
                                                    case 4: from_date = DateTime.Now.AddDays(-((System.Convert.ToInt32(c.DateValue))) * 7); break;
                                                    case 5: from_date = DateTime.Now.AddMonths(-(System.Convert.ToInt32(c.DateValue))); break;
                                                    // DateTime.Parse reads the value with the current
                                                    // culture's date format.
                                                    default: from_date = DateTime.Parse(c.DateValue); break;
                                                }
                                            }
                                            catch (System.Exception ex) //bad date
                                            {
                                                Log l = new Log(rule.Id);
                                                l.From = f.Path;
                                                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed create date condition") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                                                Log.Add(l);

                                                // A bad date value ends the whole run here, before
                                                // any action, with the mutex released and the
                                                // current transaction id returned.
                                                mutexProcess.ReleaseMutex();
                                                return transaction_id;
                                            }

                                            // to_date is now, so a file stamped in the future
                                            // passes neither test.
                                            DateTime to_date = DateTime.Now; // ftp does not have the creation date / file, but has modified date

                                            foreach (string name in list)
                                            {
                                                // SFTP: the modified date the listing gave.
                                                DateTime fileDate = modified[list.IndexOf(name)];
                                                // For FTP the placeholder is replaced by the
                                                // server's answer to a GetDateTimestamp request; a
                                                // rule with two date conditions asks for each file
                                                // twice.
                                                if (f.Path.ToLower().StartsWith("ftp"))
                                                {
                                                    // Each file costs one MDTM request.
                                                    FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(path + name);
                                                    if (f.Username != "") ftpRequest.Credentials = new NetworkCredential(username, password);
                                                    ftpRequest.Method = WebRequestMethods.Ftp.GetDateTimestamp; //using the MDTM FTP command
                                                    FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse();
                                                    fileDate = response.LastModified;
                                                    response.Close();
                                                    response.Dispose();
                                                }

                                                // Older than means strictly before from_date: with a
                                                // two-day window, a file modified three days ago
                                                // passes and one modified yesterday does not.
                                                if (c.OlderThan)
                                                {
                                                    if (fileDate < from_date
                                                        && fileDate <= to_date)
                                                    {
                                                        conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                    }
                                                }
                                                else // newer than
                                                {
                                                    // Newer than means after from_date and not after
                                                    // now.
                                                    if (fileDate > from_date
                                                        && fileDate <= to_date)
                                                    {
                                                        conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                    }
                                                }
                                            }

                                            break;
                                        case 5:
                                            // Type 5 matches names against the scanned barcode
                                            // with the same four tests, and the same handling of
                                            // extensions, as type 1.
                                            foreach (string name in list)
                                            {
                                                switch (c.ConditionType.Id)
                                                {
                                                    case 1: //contains
                                                        if (name.ToLower().IndexOf(barcode.ToLower()) > -1)
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                    case 2: //equal
                                                        if (System.IO.Path.GetFileNameWithoutExtension(name).ToLower() == barcode.ToLower())
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                    case 3: //starts with
                                                        if (name.ToLower().StartsWith(barcode.ToLower()))
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                    case 4: //ends with
                                                        if (System.IO.Path.GetFileNameWithoutExtension(name).ToLower().EndsWith(barcode.ToLower()))
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]));
                                                        }
                                                        break;
                                                }
                                            }
                                            break;
                                        case 6: //PDF splitting
                                            // With PDF splitting turned off the rule logs the
                                            // problem and returns before copying anything.
                                            if (!allowPDFSplitting)
                                            {
                                                Log l = new Log(rule.Id);
                                                l.Transaction_Id = transaction_id;
                                                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)PDF splitting exe can not be located.") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name;
                                                l = Log.Add(l);
                                                transaction_id = l.Transaction_Id;

                                                mutexProcess.ReleaseMutex();
                                                return transaction_id;
                                            }

                                            int pageCount = 0;
                                            // A non-numeric c.Text leaves pageCount at 0, which is
                                            // passed on to the split program as it is.
                                            int.TryParse(c.Text, out pageCount);

                                            foreach (string name in list)
                                            {
                                                string fileExtension = System.IO.Path.GetExtension(name);
                                                if (fileExtension != null && fileExtension != "")
                                                {
                                                    fileExtension = fileExtension.Substring(1, fileExtension.Length - 1);
                                                    if (fileExtension.ToLower() == "pdf")
                                                    {
                                                        // Each PDF in the listing is flagged IsPDFSplit and
                                                        // carries the page count; the action loop later runs
                                                        // the split program for it instead of copying it.
                                                        ShufflerFile splitFile = new ShufflerFile(path + name, username, password, f.SshHostKeyFingerprint, privateKeyFile, modified[list.IndexOf(name)]);
                                                        splitFile.pdfPageCount = pageCount;
                                                        splitFile.IsPDFSplit = true;
                                                        conditionMatches.Add(splitFile);
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                    // A barcode condition is intersected with what came before
                                    // whatever the rule type, so in an OR rule the scanned code
                                    // still narrows the result; as the first condition it seeds
                                    // the list.
                                    if (c.Type.Id == 5)
                                    {
                                        if (fileMatches.Count == 0 && conditionLoopCounter == 0)
                                        {
                                            fileMatches = conditionMatches;
                                        }
                                        else
                                        {
                                            fileMatches = ShufflerFile.Intersect(fileMatches, conditionMatches);
                                        }
                                    }
                                    else
                                    {
                                        switch (rule.Type.Id)
                                        {
                                            case 2: //PULL and
                                                // The first condition's matches become the list
                                                // directly; later ones go through
                                                // ShufflerFile.Intersect with the list built so far.
                                                if (fileMatches.Count == 0 && conditionLoopCounter == 0)
                                                {
                                                    fileMatches = conditionMatches;
                                                }
                                                else
                                                {
                                                    fileMatches = ShufflerFile.Intersect(fileMatches, conditionMatches);
                                                }
                                                break;
                                            case 3: //PULL or
                                                // Rule type 3 hands every condition's matches to
                                                // ShufflerFile.Merge with the running list.
                                                fileMatches = ShufflerFile.Merge(fileMatches, conditionMatches);
                                                break;
                                        }
                                    }
                                    conditionLoopCounter++;
                                }
                            }
                        }
                        catch (System.Exception ex)//catching for any Bad / Not able to connect to ftpserver
                        {
                            // A connection, listing or condition error ends the whole run: it is
                            // logged against the folder and the method returns without running any
                            // action.
                            Log l = new Log(rule.Id);
                            l.From = f.Path;
                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error reading from ftp path") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                            Log.Add(l);

                            mutexProcess.ReleaseMutex();
                            return transaction_id;
                        }
                    }
                    else //local/network path
                    {

                        try
                        {
                            // A folder that does not exist adds no files and logs nothing.
                            if (Directory.Exists(f.Path)) //make sure that the source folder exists
                            {
                                DirectoryInfo di = new DirectoryInfo(f.Path);

                                // Rule type 1 takes every file in the folder, in CopyOrder order,
                                // without looking at the conditions.
                                if (rule.Type.Id == 1) //Pull rule
                                {
                                    FileInfo[] files;
                                    if (f.IncudeSubFolders)
                                    {
                                        // "modified_date" lists newest first, so files written at
                                        // 10:00 and 11:00 come out 11:00 then 10:00; otherwise the
                                        // oldest created file comes first.
                                        if (CopyOrder == "modified_date")
                                        {
                                            files = (from p in di.GetFiles("*", SearchOption.AllDirectories)
                                                     orderby p.LastWriteTime descending
                                                     select p).ToArray();
                                        }
                                        else
                                        {
                                            files = (from p in di.GetFiles("*", SearchOption.AllDirectories)
                                                     orderby p.CreationTime ascending
                                                     select p).ToArray();
                                        }
                                    }
                                    else //top folder only
                                    {
                                        if (CopyOrder == "modified_date")
                                        {
                                            files = (from p in di.GetFiles("*", SearchOption.TopDirectoryOnly)
                                                     orderby p.LastWriteTime descending
                                                     select p).ToArray();
                                        }
                                        else
                                        {
                                            files = (from p in di.GetFiles("*", SearchOption.TopDirectoryOnly)
                                                     orderby p.CreationTime ascending
                                                     select p).ToArray();
                                        }
                                    }

                                    foreach (FileInfo file in files)
                                    {
                                        // Local files carry empty credentials through the
                                        // four-argument ShufflerFile constructor.
                                        fileMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                    }
                                }
                                else
                                {
                                    int conditionLoopCounter = 0;
                                    foreach (RuleCondition c in rule.Conditions)
                                    {
                                        List<ShufflerFile> conditionMatches = new List<ShufflerFile>();
                                        string[] conditionMatchingFiles = new string[0];

                                        switch (c.Type.Id)
                                        {
                                            // For local files all four tests use the lower-cased
                                            // name without extension, unlike the remote branch,
                                            // where contains and starts with include the
                                            // extension.
                                            case 1:
                                                if (f.IncudeSubFolders)
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }

                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        // Lower-cased once per file; each test lower-cases
                                                        // c.Text to match.
                                                        string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(file.FullName).ToLower();
                                                        switch (c.ConditionType.Id)
                                                        {
                                                            case 1: //contains
                                                                if (fileNameWithoutExtension.Contains(c.Text.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 2: //equal
                                                                if (fileNameWithoutExtension == c.Text.ToLower())
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 3: //starts with
                                                                // IndexOf(...) == 0 is a starts-with test.
                                                                if (fileNameWithoutExtension.IndexOf(c.Text.ToLower()) == 0)
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 4: //ends with
                                                                if (fileNameWithoutExtension.EndsWith(c.Text.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }
                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(file.FullName).ToLower();
                                                        switch (c.ConditionType.Id)
                                                        {
                                                            case 1: //contains
                                                                if (fileNameWithoutExtension.Contains(c.Text.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 2: //equal
                                                                if (fileNameWithoutExtension == c.Text.ToLower())
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 3: //starts with
                                                                if (fileNameWithoutExtension.IndexOf(c.Text.ToLower()) == 0)
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 4: //ends with
                                                                if (fileNameWithoutExtension.EndsWith(c.Text.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                break;
                                            case 2:
                                                // Same normalization as for remote folders: ".pdf",
                                                // "pdf." and "pdf" all become "pdf". A condition
                                                // text of "." or "" becomes "", which matches files
                                                // whose Extension is empty.
                                                string checkExtension = c.Text.ToLower();
                                                if (checkExtension.EndsWith(".")) { checkExtension = checkExtension.Substring(0, checkExtension.Length - 1); }
                                                if (checkExtension.StartsWith(".")) { checkExtension = checkExtension.Substring(1, checkExtension.Length - 1); }

                                                if (f.IncudeSubFolders)
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }

                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        // FileInfo.Extension keeps the dot, as ".PDF", and
                                                        // is "" for a name without one.
                                                        string fileExtension = file.Extension.ToLower();
                                                        if (fileExtension.StartsWith(".")) { fileExtension = fileExtension.Substring(1, fileExtension.Length - 1); }

                                                        if (checkExtension == fileExtension)
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }

                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        string fileExtension = file.Extension.ToLower();
                                                        if (fileExtension.StartsWith(".")) { fileExtension = fileExtension.Substring(1, fileExtension.Length - 1); }

                                                        if (checkExtension == fileExtension)
                                                        {
                                                            conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                        }
                                                    }
                                                }
                                                break;
                                            case 3:
                                            case 4:
                                                // Date conditions on local folders read
                                                // dinfo.GetFiles() without a pattern or search
                                                // option, so only the folder's top level is tested,
                                                // in the order the directory returns it.
                                                DirectoryInfo dinfo = new DirectoryInfo(f.Path);
                                                DateTime from_date;
                                                try
                                                {
                                                    switch (c.DateType.Id)
                                                    {
                                                        case 1: from_date = DateTime.Now.AddMinutes(-(System.Convert.ToInt32(c.DateValue))); break;
                                                        case 2: from_date = DateTime.Now.AddHours(-(System.Convert.ToInt32(c.DateValue))); break;
                                                        case 3: from_date = DateTime.Now.AddDays(-(System.Convert.ToInt32(c.DateValue))); break;
                                                        case 4: from_date = DateTime.Now.AddDays(-((System.Convert.ToInt32(c.DateValue))) * 7); break;
                                                        case 5: from_date = DateTime.Now.AddMonths(-(System.Convert.ToInt32(c.DateValue))); break;
                                                        default: from_date = DateTime.Parse(c.DateValue); break;
                                                    }
                                                }
                                                catch (System.Exception ex) //bad date
                                                {
                                                    Log l = new Log(rule.Id);
                                                    l.From = f.Path;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed create date condition") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                                                    Log.Add(l);

                                                    mutexProcess.ReleaseMutex();
                                                    return transaction_id;
                                                }

                                                DateTime to_date = DateTime.Now;
                                                IEnumerable<FileInfo> validFileInfos;
                                                // Type 3 compares CreationTime and type 4
                                                // LastWriteTime; to_date again keeps out files
                                                // stamped in the future.
                                                if (c.OlderThan)
                                                {
                                                    switch (c.Type.Id)
                                                    {
                                                        case 3:
                                                            validFileInfos = dinfo.GetFiles()
                                                            .Where(file_ => file_.CreationTime < from_date && file_.CreationTime <= to_date);//older than
                                                            break;
                                                        case 4:
                                                        default:
                                                            validFileInfos = dinfo.GetFiles()
                                                            .Where(file_ => file_.LastWriteTime < from_date && file_.LastWriteTime <= to_date);//older than
                                                            break;
                                                    }
                                                }
                                                else
                                                {

                                                    switch (c.Type.Id)
                                                    {
                                                        case 3:
                                                            validFileInfos = dinfo.GetFiles()
                                                            .Where(file_ => file_.CreationTime > from_date && file_.CreationTime <= to_date);//Newer than
                                                            break;
                                                        case 4:
                                                        default:
                                                            validFileInfos = dinfo.GetFiles()
                                                            .Where(file_ => file_.LastWriteTime > from_date && file_.LastWriteTime <= to_date);//Newer than
                                                            break;
                                                    }
                                                }


                                                // Matching files are wrapped with empty credentials,
                                                // as elsewhere in the local branch.
                                                foreach (FileInfo file in validFileInfos)
                                                {
                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                }

                                                break;
                                            case 5:
                                                // Barcode tests on local files mix full paths and
                                                // names: contains looks at the whole lower-cased
                                                // path, so a barcode found in a folder name matches
                                                // every file below it; equal accepts the name
                                                // without extension or the full path; starts with
                                                // uses the name with its extension.
                                                if (f.IncudeSubFolders)
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }
                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        // Used by equal and ends with only; contains and
                                                        // starts with read FullName and Name instead.
                                                        string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(file.FullName).ToLower();
                                                        switch (c.ConditionType.Id)
                                                        {
                                                            case 1: //contains
                                                                if (file.FullName.ToLower().Contains(barcode.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 2: //equal
                                                                if (fileNameWithoutExtension == barcode.ToLower() || file.FullName.ToLower() == barcode.ToLower())
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 3: //starts with
                                                                // file.Name keeps the extension, so barcode "123"
                                                                // matches "123.pdf" and "1234.pdf".
                                                                if (file.Name.ToLower().StartsWith(barcode.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 4: //ends with
                                                                // This also accepts a full path that starts with the
                                                                // barcode.
                                                                if (fileNameWithoutExtension.EndsWith(barcode.ToLower()) || file.FullName.ToLower().IndexOf(barcode.ToLower())==0)
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }
                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(file.FullName).ToLower();
                                                        switch (c.ConditionType.Id)
                                                        {
                                                            case 1: //contains
                                                                if (file.FullName.ToLower().Contains(barcode.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 2: //equal
                                                                if (fileNameWithoutExtension == barcode.ToLower() || file.FullName.ToLower() == barcode.ToLower())
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 3: //starts with
                                                                if (file.Name.ToLower().StartsWith(barcode.ToLower()))
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                            case 4: //ends with
                                                                if (fileNameWithoutExtension.EndsWith(barcode.ToLower()) || file.FullName.ToLower().IndexOf(barcode.ToLower()) == 0)
                                                                {
                                                                    conditionMatches.Add(new ShufflerFile(file.FullName, "", "", ""));
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                break;
                                            case 6:
                                                // Same stop as for remote folders: the rule logs and
                                                // returns before any copy.
                                                if (!allowPDFSplitting)
                                                {
                                                    Log l = new Log(rule.Id);
                                                    l.Transaction_Id = transaction_id;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)PDF splitting exe can not be located.") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name;
                                                    l = Log.Add(l);
                                                    transaction_id = l.Transaction_Id;

                                                    mutexProcess.ReleaseMutex();
                                                    return transaction_id;
                                                }

                                                int pageCount = 0;
                                                int.TryParse(c.Text, out pageCount);

                                                if (f.IncudeSubFolders)
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.AllDirectories)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }

                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        string fileExtension = file.Extension.ToLower();
                                                        if (fileExtension.StartsWith(".")) { fileExtension = fileExtension.Substring(1, fileExtension.Length - 1); }

                                                        // Extension compared without its dot and ignoring
                                                        // case, so "A.PDF" is split too.
                                                        if ("pdf" == fileExtension)
                                                        {
                                                            ShufflerFile splitFile = new ShufflerFile(file.FullName, "", "", "");
                                                            splitFile.pdfPageCount = pageCount;
                                                            splitFile.IsPDFSplit = true;
                                                            conditionMatches.Add(splitFile);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    FileInfo[] FILES;
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.LastWriteTime descending
                                                                 select p).ToArray();
                                                    }
                                                    else
                                                    {
                                                        FILES = (from p in di.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                                                                 orderby p.CreationTime ascending
                                                                 select p).ToArray();
                                                    }
                                                    foreach (FileInfo file in FILES)
                                                    {
                                                        string fileExtension = file.Extension.ToLower();
                                                        if (fileExtension.StartsWith(".")) { fileExtension = fileExtension.Substring(1, fileExtension.Length - 1); }

                                                        if ("pdf" == fileExtension)
                                                        {
                                                            ShufflerFile splitFile = new ShufflerFile(file.FullName, "", "", "");
                                                            splitFile.pdfPageCount = pageCount;
                                                            splitFile.IsPDFSplit = true;
                                                            conditionMatches.Add(splitFile);
                                                        }
                                                    }
                                                }
                                                break;
                                            case 7:
                                                // Type 7 searches ActionPath, not the source folder,
                                                // for a .jhdr template whose name passes the text
                                                // test, and stores its path in matchingFile for the
                                                // AUTO_MATCHING header action; conditionMatches
                                                // stays empty.
                                                DirectoryInfo di2 = new DirectoryInfo(ActionPath);
                                                FileInfo[] folderFiles;
                                                if (CopyOrder == "modified_date")
                                                {
                                                    folderFiles = (from p in di2.GetFiles("*.jhdr", SearchOption.TopDirectoryOnly)
                                                                   orderby p.LastWriteTime descending
                                                                   select p).ToArray();
                                                }
                                                else
                                                {
                                                    folderFiles = (from p in di2.GetFiles("*.jhdr", SearchOption.TopDirectoryOnly)
                                                                   orderby p.CreationTime ascending
                                                                   select p).ToArray();
                                                }
                                                foreach (FileInfo file in folderFiles)
                                                {
                                                    // The test runs on the template's name without
                                                    // ".jhdr".
                                                    string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(file.FullName).ToLower();
                                                    switch (c.ConditionType.Id)
                                                    {
                                                        case 1: //contains
                                                            if (fileNameWithoutExtension.Contains(c.Text.ToLower()))
                                                            {
                                                                matchingFile = file.FullName;
                                                            }
                                                            break;
                                                        case 2: //equal
                                                            if (fileNameWithoutExtension == c.Text.ToLower())
                                                            {
                                                                matchingFile = file.FullName;
                                                            }
                                                            break;
                                                        case 3: //starts with
                                                            if (fileNameWithoutExtension.IndexOf(c.Text.ToLower()) == 0)
                                                            {
                                                                matchingFile = file.FullName;
                                                            }
                                                            break;
                                                        case 4: //ends with
                                                            if (fileNameWithoutExtension.EndsWith(c.Text.ToLower()))
                                                            {
                                                                matchingFile = file.FullName;
                                                            }
                                                            break;
                                                    }
                                                    // Once matchingFile is set the loop stops, so when
                                                    // it starts empty the first match in CopyOrder order
                                                    // wins; with "modified_date" that is the newest
                                                    // template.
                                                    if (matchingFile != "") break;
                                                }
                                                // Lowering the counter here and raising it after the
                                                // combine step leaves it where it was, so a type 7
                                                // condition does not take the first-condition
                                                // position from the conditions that follow.
                                                conditionLoopCounter--;
                                                break;

                                        }

                                        // Same combine rule as for remote folders: a barcode
                                        // condition always intersects, and the rule type decides
                                        // for the others.
                                        if (c.Type.Id == 5)
                                        {
                                            if (fileMatches.Count == 0 && conditionLoopCounter == 0)
                                            {
                                                fileMatches = conditionMatches;
                                            }
                                            else
                                            {
                                                fileMatches = ShufflerFile.Intersect(fileMatches, conditionMatches);
                                            }
                                        }
                                        else
                                        {
                                            switch (rule.Type.Id)
                                            {
                                                case 2: //PULL and
                                                    if (fileMatches.Count == 0 && conditionLoopCounter == 0)
                                                    {
                                                        fileMatches = conditionMatches;
                                                    }
                                                    else
                                                    {
                                                        fileMatches = ShufflerFile.Intersect(fileMatches, conditionMatches);
                                                    }
                                                    break;
                                                case 3: //PULL or
                                                    fileMatches = ShufflerFile.Merge(fileMatches, conditionMatches);
                                                    break;
                                            }
                                        }
                                        conditionLoopCounter++;

                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Log l = new Log(rule.Id);
                            l.From = f.Path;
                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error reading from folder") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                            Log.Add(l);

                            mutexProcess.ReleaseMutex();
                            return transaction_id;
                        }
                    }

                    // Each folder's matches are added to the running total with
                    // ShufflerFile.Merge, so a rule with several folders acts on their files
                    // together.
                    MergedFiles = ShufflerFile.Merge(fileMatches, MergedFiles);
                }

                matchingFiles = MergedFiles;
                // Keyed by the action and file objects; the action loop looks up the same pair
                // with Tuple.Create, and a missing entry means no rename for that pair.
                Dictionary<Tuple<ActionType, ShufflerFile>, string> renameTo = new Dictionary<Tuple<ActionType, ShufflerFile>, string>();

                foreach (ActionType t in rule.Actions)
                {
                    // This pre-pass runs before anything is copied. It picks, per action, a new
                    // target for files whose target already exists under the "rename" action; the
                    // action's loop below puts it in RenameToFilename, so the header step can name
                    // the header after the renamed file.
                    foreach (ShufflerFile sourceFile in matchingFiles)
                    {
                        // The action folder is turned into backslashes with one trailing
                        // backslash: "D:/out" becomes "D:\out\". An empty Folder makes the index
                        // throw, which the outer catch logs.
                        string targetFolder = t.Folder;
                        targetFolder = targetFolder.Replace("/", "\\");
                        if (targetFolder[targetFolder.Length - 1] != '\\') targetFolder += "\\";
                        string filename = System.IO.Path.GetFileName(sourceFile.Filename);
                        string fileExtension = System.IO.Path.GetExtension(sourceFile.Filename);
                        string toPath = targetFolder + filename;

                        // Header actions write .jhdr files, not the source file, so an existing
                        // file at their path needs no new name.
                        if (File.Exists(toPath) && !t.Type.IsHeaderFile())
                        {
                            // Only "rename" stores anything; "skip" and "overwrite" are handled in
                            // the action loop.
                            switch (t.FileExistsAction)
                            {
                                case "skip":
                                    break;
                                case "rename":
                                    FileInfo fi = new FileInfo(toPath);
                                    // rootName starts with the target's directory, so the finished
                                    // name is a full path the action loop copies to directly.
                                    StringBuilder rootName = new StringBuilder(fi.DirectoryName + "\\");
                                    string[] chunks = fi.Name.Split('.');
                                    // Every chunk but the extension goes into the base name:
                                    // "a.b.c.pdf" becomes "a.b.c - Copy.pdf".
                                    for (int i = 0; i < chunks.Length - 1 || i == 0; i++)
                                    {
                                        if (i > 0) rootName.Append(".");
                                        rootName.Append(chunks[i]);
                                    }
                                    // A name without a dot still gets its base through the i == 0
                                    // clause: "readme" becomes "readme - Copy", with no extension.
                                    rootName.Append(" - Copy");
                                    int copyCount = 1;
                                    string newName = rootName.ToString() + fi.Extension;
                                    while (File.Exists(newName))
                                    {
                                        newName = rootName.ToString() + copyCount + fi.Extension;
                                        copyCount++;
                                    }
                                    // Indexing assigns rather than adds, so a repeated pair
                                    // replaces its entry instead of throwing.
                                    renameTo[Tuple.Create(t, sourceFile)] = newName;
                                    break;
                            }
                        }
                    }
                }

                // Paths of local sources to remove after all actions have run; deleting later
                // keeps a move action listed before a copy action from taking the file away from
                // the copy.
                List<string> sourceFilesToDelete = new List<string>();

                // One Checksum serves every pair; Calculate fills it for the current source and
                // Cleanup is called as each pair finishes.
                Checksum cs = new Checksum();

                // With no matches nothing below runs, totalFilesFound stays 0 and no summary is
                // written.
                if (matchingFiles.Count > 0)
                {
                    /*** Create Header Files ***/
                    ActionType headerType = new ActionType();
                    List<ProcessedFile> processedFiles = new List<ProcessedFile>();
                    // Number of action and file pairs, header action included; a pair is followed
                    // by Pause only while total + 1 is below it, so with 2 non-header actions and
                    // 3 files the sixth pair has no pause after it.
                    int last = rule.Actions.Count * matchingFiles.Count;

                    int total = 0;
                    foreach (ActionType t in rule.Actions)
                    {
                        // headerType keeps the value from new ActionType() until this loop reaches
                        // the header action, so only actions listed after it see the header
                        // settings.
                        if (t.Type.IsHeaderFile()) headerType = t; //Have to create it last, because the filename is in the {LabelFilename}
                        else
                        {
                            // One Log object per action, reused for each file until a header step
                            // or Log.Add replaces it.
                            Log fileLog = new Log(rule.Id);
                            fileLog.Transaction_Id = transaction_id;

                            foreach (ShufflerFile sourceFile in matchingFiles)
                            {
                                try
                                {
                                    string renamed;
                                    // The same ShufflerFile objects go through every action, so
                                    // the rename target is set afresh for each pair; without the
                                    // reset to "" a target from an earlier action would carry
                                    // over.
                                    sourceFile.RenameToFilename = renameTo.TryGetValue(Tuple.Create(t, sourceFile), out renamed) ? renamed : "";
                                    // Counted before any work on the pair, so pairs that fail or
                                    // are skipped by a header error still count as found.
                                    totalFilesFound++;
                                    string targetFolder = t.Folder;
                                    targetFolder = targetFolder.Replace("/", "\\");
                                    if (targetFolder[targetFolder.Length - 1] != '\\') targetFolder += "\\";

                                    bool isRemote = false;
                                    // Paths from FTP and SFTP folders keep their scheme, so the
                                    // prefix tells remote files from local ones; remote sources
                                    // are copied from cs.Filename and are not queued for deletion.
                                    if (sourceFile.Filename.ToLower().StartsWith("https") || sourceFile.Filename.ToLower().StartsWith("http") || sourceFile.Filename.ToLower().StartsWith("ftp") || sourceFile.Filename.ToLower().StartsWith("sftp"))
                                    {
                                        isRemote = true;
                                    }

                                    string filename = System.IO.Path.GetFileName(sourceFile.Filename);
                                    string fileExtension = System.IO.Path.GetExtension(sourceFile.Filename);

                                    // The action folder is created on demand, parent folders
                                    // included.
                                    if (!Directory.Exists(targetFolder))
                                    {
                                        Directory.CreateDirectory(targetFolder);
                                    }

                                    fileLog.From = sourceFile.Filename;
                                    // Calculate runs before any copy; its Hash and FileModified go
                                    // into the ProcessedFile record, and for a remote source
                                    // cs.Filename is what File.Copy reads.
                                    cs.Calculate(sourceFile, localPathTempPath);
                                    // generating header file:
                                    string filenameOnly = System.IO.Path.GetFileNameWithoutExtension(sourceFile.Filename);
                                    // A renamed copy gets its header under the new name: with
                                    // target "D:\out\a - Copy.pdf" the header is "a - Copy.jhdr".
                                    if(sourceFile.RenameToFilename != "")
                                    {
                                        filenameOnly = System.IO.Path.GetFileNameWithoutExtension(sourceFile.RenameToFilename);
                                    }
                                    // The header is written once per non-header action, so a rule
                                    // with two copy actions writes each header twice, the second
                                    // replacing the first.
                                    if (headerType.Id != -1)
                                    {
                                        string destHeaderFile;
                                        string headerContents;

                                        string[] fileDetails = new string[0];
                                        switch (headerType.Type.Id)
                                        {
                                            case (int)HEADER_FILETYPE.PREDEFINED: //Pre-Defined.jhdr
                                                string dest_folder_predefined = NormalizeDirectory(headerType.Folder);
                                                // The header goes into the header action's own
                                                // folder, named after the source and not after the
                                                // template.
                                                destHeaderFile = dest_folder_predefined + filenameOnly + ".jhdr";
                                                fileLog = new Log(rule.Id);
                                                // The template name comes from Action_filename with
                                                // ".jhdr" added, read from ActionPath.
                                                fileLog.From = ActionPath + headerType.Action_filename + ".jhdr"; //original filename for pre-configured header files in actions
                                                fileLog.Transaction_Id = transaction_id;
                                                fileLog.To = destHeaderFile;
                                                fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Copied Header File from") + ":" + " " + fileLog.From;
                                                // File.Copy without the overwrite flag throws when
                                                // the target exists, so an older header is deleted
                                                // first; the same is done in the other header
                                                // branches and in CopyActionFile.
                                                if (File.Exists(fileLog.To))
                                                {
                                                    File.Delete(fileLog.To);
                                                }
                                                File.Copy(fileLog.From, fileLog.To);

                                                fileLog = Log.Add(fileLog);
                                                transaction_id = fileLog.Transaction_Id;

                                                Pause();
                                                break;

                                            case (int)HEADER_FILETYPE.NORDEVIK: // Nordevik.xml
                                                // The header content is built from fields parsed out
                                                // of the file name, or out of the renamed name when
                                                // one was set.
                                                fileDetails = HeaderFileGenerator.ParseNordevikFilename(filenameOnly);
                                                headerContents = "";
                                                try
                                                {
                                                    headerContents = HeaderFileGenerator.GenerateNordevikHeaderFile(fileDetails);
                                                }
                                                catch (Exception ex2)
                                                {
                                                    fileLog = new Log(rule.Id);
                                                    fileLog.From = sourceFile.Filename;
                                                    fileLog.Transaction_Id = transaction_id;
                                                    fileLog.To = "";
                                                    fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to create Nordevik Header File for") + ":" + " " + fileLog.From;
                                                    fileLog = Log.Add(fileLog);
                                                    transaction_id = fileLog.Transaction_Id;
                                                    // continue skips the rest of this pair, the copy and
                                                    // Cleanup included, so a file whose header fails is
                                                    // not delivered by this action; the next file
                                                    // follows without a pause.
                                                    continue;
                                                }
                                                string dest_folder_nordevik = NormalizeDirectory(headerType.Folder);
                                                // Written under the same base name as the copied
                                                // file, with ".jhdr" in place of the extension.
                                                destHeaderFile = dest_folder_nordevik + filenameOnly + ".jhdr";
                                                if (File.Exists(destHeaderFile))
                                                {
                                                    File.Delete(destHeaderFile);
                                                }
                                                File.WriteAllText(destHeaderFile, headerContents);

                                                fileLog = new Log(rule.Id);
                                                fileLog.From = sourceFile.Filename;
                                                fileLog.Transaction_Id = transaction_id;
                                                fileLog.To = destHeaderFile;
                                                fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Created Nordevik Header File for") + ":" + " " + fileLog.From;
                                                fileLog = Log.Add(fileLog);
                                                transaction_id = fileLog.Transaction_Id;

                                                Pause();
                                                break;

                                            case (int)HEADER_FILETYPE.AUTO_MATCHING: // Copy *.Jhdr from actions folder if matches pattern
                                                // matchingFile is only set by a type 7 condition on
                                                // a local folder; without one each file of this
                                                // action is skipped with a log entry.
                                                if (matchingFile == "")
                                                {
                                                    transaction_id = Log.Add(new Log(rule.Id) { Transaction_Id = transaction_id, To = "", From = ActionPath, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to find matching action header file") + " " + 
                                                        Brarenix.Localize.LocalizationManager.Localize("(*v*)based on rule conditions") }).Transaction_Id;
                                                    continue;
                                                }

                                                // NormalizeDirectory also creates the header folder
                                                // when it is missing.
                                                string dest_folder = NormalizeDirectory(headerType.Folder);
                                                destHeaderFile = dest_folder + filenameOnly + ".jhdr";

                                                // CopyActionFile logs the copy and hands back the
                                                // transaction id to carry on.
                                                transaction_id = CopyActionFile(rule.Id, transaction_id, matchingFile, destHeaderFile);

                                                Pause();
                                                break;

                                            case (int)HEADER_FILETYPE.BRARENIX: // BrareNix.xml
                                                // Mirrors the NORDEVIK branch, except that its
                                                // failure entry also carries the exception message.
                                                fileDetails = HeaderFileGenerator.ParseBrarenixFilename(filenameOnly);
                                                headerContents = "";
                                                try
                                                {
                                                    headerContents = HeaderFileGenerator.GenerateBrarenixHeaderFile(fileDetails);
                                                }
                                                catch (Exception ex1)
                                                {
                                                    fileLog = new Log(rule.Id);
                                                    fileLog.From = sourceFile.Filename;
                                                    fileLog.Transaction_Id = transaction_id;
                                                    fileLog.To = "";
                                                    fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to create BrareNix Header file for") + ":" + " " + fileLog.From + " . " + ex1.Message;
                                                    fileLog = Log.Add(fileLog);
                                                    transaction_id = fileLog.Transaction_Id;
                                                    continue;
                                                }
                                                string dest_folder2 = NormalizeDirectory(headerType.Folder);
                                                destHeaderFile = dest_folder2 + filenameOnly + ".jhdr";
                                                if (File.Exists(destHeaderFile))
                                                {
                                                    File.Delete(destHeaderFile);
                                                }
                                                File.WriteAllText(destHeaderFile, headerContents);

                                                fileLog = new Log(rule.Id);
                                                fileLog.From = sourceFile.Filename;
                                                fileLog.Transaction_Id = transaction_id;
                                                fileLog.To = destHeaderFile;
                                                fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Created BrareNix Header File for") + ":" + " " + fileLog.From;
                                                fileLog = Log.Add(fileLog);
                                                transaction_id = fileLog.Transaction_Id;

                                                Pause();
                                                break;
                                        }
                                    }
                                    // done generating header file

                                    fileLog.From = sourceFile.Filename;
                                    // generating copy or move file
                                    filenameOnly = System.IO.Path.GetFileNameWithoutExtension(sourceFile.Filename);
                                    // The base name is worked out again from the source and the
                                    // rename target before the copy step.
                                    if (sourceFile.RenameToFilename != "")
                                    {
                                        filenameOnly = System.IO.Path.GetFileNameWithoutExtension(sourceFile.RenameToFilename);
                                    }

                                    // A split replaces the copy: the program writes the parts
                                    // straight into the target folder, and each part named in its
                                    // result XML gets a log entry.
                                    if (sourceFile.IsPDFSplit)
                                    {
                                        try
                                        {
                                            // The random suffix keeps result files of different
                                            // pairs and runs apart in the shared tmp folder.
                                            string xmlPath = localPathTempPath + "tmpPDF-" + ProcessedFile.RandomString(10, true) + ".xml";

                                            Process splitProcess = new System.Diagnostics.Process();
                                            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                                            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                                            startInfo.FileName = ownPDFLocation;

                                            // The wait passed to the program is capped at 60
                                            // seconds: a delay of 90 gives 60, a delay of 10 gives
                                            // 10.
                                            int waitSecs = file_copy_delay_seconds;
                                            if (file_copy_delay_seconds > 60) waitSecs = 60;
                                            string fileName = sourceFile.Filename;
                                            // For a remote source the program gets cs.Filename
                                            // instead of the remote URL.
                                            if (isRemote) fileName = cs.Filename;

                                            // The arguments are: page count, source, result XML
                                            // path, target folder, and wait seconds. targetFolder
                                            // already ends with a backslash, so another "\\" is
                                            // added before the closing quote. Without it, the
                                            // trailing backslash would escape the quote.
                                            startInfo.Arguments = "split_pdf " + sourceFile.pdfPageCount + " \"" + fileName + "\" \"" + xmlPath + "\" \"" + targetFolder + "\\\" " + waitSecs;
                                            // Run hidden, so no console window appears on each
                                            // split.
                                            splitProcess.StartInfo = startInfo;
                                            splitProcess.Start();

                                            // WaitForExit has no timeout, so the run, and the
                                            // mutex with it, waits as long as the split program
                                            // runs.
                                            splitProcess.WaitForExit();

                                            // A missing result file gives an empty list, which
                                            // logs no parts but still records the source as
                                            // processed.
                                            List<string> pdfFiles = GetPDFSplitFiles(xmlPath);
                                            // One ProcessedFile record stands for the source
                                            // however many parts it was split into.
                                            ProcessedFile p = new ProcessedFile(rule.Id, fileLog.From, isRemote, cs.Hash, cs.FileModified);
                                            // Each entry is a path; only its file name is joined
                                            // to targetFolder for the log.
                                            foreach (string file in pdfFiles)
                                            {
                                                string simpleFilename = Path.GetFileName(file);
                                                fileLog = new Log(rule.Id);
                                                fileLog.From = sourceFile.Filename;
                                                fileLog.Transaction_Id = transaction_id;
                                                fileLog.To = targetFolder + simpleFilename;
                                                fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Create PDF file(split)");
                                                fileLog = Log.Add(fileLog);
                                                transaction_id = fileLog.Transaction_Id;
                                            }
                                            // Only a move action queues a local PDF for deletion;
                                            // fileLog.From holds the source path here.
                                            if (t.Type.Id == (int)ACTION_TYPES.MOVE && !isRemote) sourceFilesToDelete.Add(fileLog.From);
                                            p.Log_Id = fileLog.Id;
                                            processedFiles.Add(p);

                                            // The result XML is removed once read, so tmp does not
                                            // fill with them.
                                            File.Delete(xmlPath);
                                        }
                                        catch (Exception ex)
                                        {
                                            // The failure is logged on the current fileLog, whose
                                            // From is the source file.
                                            fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)PDF file") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                                            fileLog = Log.Add(fileLog);
                                            transaction_id = fileLog.Transaction_Id;
                                        }

                                        cs.Cleanup();

                                        // Same pause rule as after a copy; continue then skips the
                                        // copy path for this pair.
                                        if ((total + 1) < last) Pause();
                                        total++;
                                        continue;
                                    }


                                    // A precomputed rename target replaces the plain target folder
                                    // path.
                                    if (sourceFile.RenameToFilename != "")
                                    {
                                        fileLog.To = sourceFile.RenameToFilename;
                                    }
                                    else
                                    {
                                        fileLog.To = targetFolder + filename;
                                    }
                                    // Read once; the three branches below are chosen from this
                                    // value, FileExistsAction and RenameToFilename.
                                    bool fileExists = File.Exists(fileLog.To);
                                    // "overwrite" and precomputed renames both write to
                                    // fileLog.To; an existing file there is deleted first, since
                                    // File.Copy will not replace it.
                                    if (t.FileExistsAction == "overwrite" || sourceFile.RenameToFilename != "")
                                    {
                                        ProcessedFile p = new ProcessedFile(rule.Id, fileLog.From, isRemote, cs.Hash, cs.FileModified);

                                        if (fileExists)
                                        {
                                            File.Delete(fileLog.To);
                                            fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File replaced");
                                        }
                                        else if (t.Type.Id != (int)ACTION_TYPES.COPY && !isRemote) fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File moved");
                                        else fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File copied");

                                        // Remote sources are copied from cs.Filename, local ones
                                        // straight from their path.
                                        if (isRemote)
                                        {
                                            File.Copy(cs.Filename, fileLog.To);
                                        }
                                        else
                                        {
                                            File.Copy(fileLog.From, fileLog.To);
                                        }

                                        if (t.Type.Id != (int)ACTION_TYPES.COPY && !isRemote) sourceFilesToDelete.Add(fileLog.From);

                                        // The copy is logged only after it succeeded; a throwing
                                        // copy goes to the catch below instead.
                                        fileLog = Log.Add(fileLog);
                                        transaction_id = fileLog.Transaction_Id;
                                        p.Log_Id = fileLog.Id;
                                        processedFiles.Add(p);
                                    }
                                    else if (!fileExists)
                                    {
                                        // The target is free: a plain copy, and a move action also
                                        // queues the local source for deletion.
                                        ProcessedFile p = new ProcessedFile(rule.Id, fileLog.From, isRemote, cs.Hash, cs.FileModified);

                                        if (isRemote)
                                        {
                                            File.Copy(cs.Filename, fileLog.To);
                                        }
                                        else
                                        {
                                            File.Copy(fileLog.From, fileLog.To);
                                        }

                                        if (t.Type.Id == (int)ACTION_TYPES.MOVE && !isRemote)
                                        {
                                            sourceFilesToDelete.Add(fileLog.From);
                                            fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File moved");
                                        }
                                        else fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File copied");

                                        fileLog = Log.Add(fileLog);
                                        transaction_id = fileLog.Transaction_Id;
                                        p.Log_Id = fileLog.Id;
                                        processedFiles.Add(p);
                                    }
                                    else
                                    {
                                        // The target is taken and no rename was precomputed:
                                        // "skip" records the file as processed without copying,
                                        // "rename" picks a free name now, and any other value
                                        // copies nothing and writes no log entry.
                                        switch (t.FileExistsAction)
                                        {
                                            // A skipped file still gets a ProcessedFile record.
                                            case "skip":
                                                fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File skipped");
                                                ProcessedFile p = new ProcessedFile(rule.Id, fileLog.From, isRemote, cs.Hash, cs.FileModified);
                                                fileLog = Log.Add(fileLog);
                                                transaction_id = fileLog.Transaction_Id;
                                                p.Log_Id = fileLog.Id;
                                                processedFiles.Add(p);
                                                break;
                                            // Reached when the target appeared after the pre-pass,
                                            // for example because an earlier file of this run was
                                            // copied there.
                                            case "rename":
                                                FileInfo fi = new FileInfo(fileLog.To);
                                                StringBuilder rootName = new StringBuilder(fi.DirectoryName + "\\");
                                                string[] chunks = fi.Name.Split('.');
                                                // As in the pre-pass above, "a.b.c.pdf" gives the
                                                // base "a.b.c" before " - Copy" is added. The while
                                                // loop then counts up until the name is free:
                                                // " - Copy", then " - Copy1", " - Copy2".
                                                for (int i = 0; i < chunks.Length - 1 || i == 0; i++)
                                                {
                                                    if (i > 0) rootName.Append(".");
                                                    rootName.Append(chunks[i]);
                                                }
                                                rootName.Append(" - Copy");
                                                int copyCount = 1;
                                                string newName = rootName.ToString() + fi.Extension;
                                                while (File.Exists(newName))
                                                {
                                                    newName = rootName.ToString() + copyCount + fi.Extension;
                                                    copyCount++;
                                                }
                                                // The new full path replaces the taken target before
                                                // copying.
                                                fileLog.To = newName;
                                                ProcessedFile p2 = new ProcessedFile(rule.Id, fileLog.From, isRemote, cs.Hash, cs.FileModified);
                                                if (isRemote)
                                                {
                                                    File.Copy(cs.Filename, fileLog.To);
                                                }
                                                else
                                                {
                                                    File.Copy(fileLog.From, fileLog.To);
                                                }

                                                if (t.Type.Id == (int)ACTION_TYPES.MOVE && !isRemote)
                                                {
                                                    sourceFilesToDelete.Add(fileLog.From);
                                                    fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File moved");
                                                }
                                                else fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File copied");

                                                fileLog = Log.Add(fileLog);
                                                transaction_id = fileLog.Transaction_Id;
                                                p2.Log_Id = fileLog.Id;
                                                processedFiles.Add(p2);
                                                break;
                                        }
                                    }

                                    // Called for each finished pair, before the pause.
                                    cs.Cleanup();

                                    // With 2 actions and 3 files, none of them headers, last is 6,
                                    // so pairs 1 to 5 are followed by Pause and pair 6 is not.
                                    if ((total + 1) < last) Pause();
                                    total++;

                                }
                                catch (Exception ex)
                                {

                                    // The failed pair is cleaned up and logged with its from and
                                    // to paths; action types other than MOVE and COPY get no entry
                                    // here.
                                    cs.Cleanup();

                                    // fileLog.To may still hold the target computed before the
                                    // failure, so the message shows where the file was headed.
                                    switch (t.Type.Id)//export
                                    {
                                        case (int)ACTION_TYPES.MOVE: //move
                                            fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to move file:") + " " + fileLog.From + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)To") + ": " + fileLog.To + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                                            fileLog = Log.Add(fileLog);
                                            transaction_id = fileLog.Transaction_Id;
                                            break;
                                        case (int)ACTION_TYPES.COPY: //copy
                                            fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to copy file:") + " " + fileLog.From + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)To") + ": " + fileLog.To + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                                            fileLog = Log.Add(fileLog);
                                            transaction_id = fileLog.Transaction_Id;
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // A pair that a header failure skipped still holds its downloaded copy.
                    cs.Cleanup();

                    // Processed-file records are stored only after the actions have run; an
                    // exception in the outer try before this point stores none of them.
                    foreach (ProcessedFile p in processedFiles)
                    {
                        ProcessedFile.Add(p);
                    }

                    // The HashSet drops duplicates, as when two move actions queue the same
                    // source.
                    HashSet<string> hashSet = new HashSet<string>(sourceFilesToDelete);
                    foreach (string s in hashSet)
                    {
                        try
                        {
                            // A failed delete is logged and the remaining paths are still tried.
                            File.Delete(s);
                        }
                        catch (Exception ex)
                        {
                            Log l = new Log(rule.Id);
                            l.Transaction_Id = transaction_id;
                            // The entry is logged against the source path that could not be
                            // removed.
                            l.From = s;
                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Unable to delete file.") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message;
                            l = Log.Add(l);
                            transaction_id = l.Transaction_Id;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other error is logged; the run still writes the summary, marks the rule
                // processed and releases the mutex.
                transaction_id = Log.Add(new Log(rule.Id)
                {
                    Transaction_Id = transaction_id,
                    Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message
                }).Transaction_Id;
            }

            if (totalFilesFound > 0)
            {
                // Barcode runs get a summary every time files were found; timer runs only when
                // barcode_result_display_type is "result".
                if ((barcode != null && barcode != "") || barcode_result_display_type == "result")
                {
                    // Waits one second, with the mutex still held, before writing the summary.
                    Thread.Sleep(1000);
                    Log l = new Log(rule.Id);
                    l.Transaction_Id = transaction_id;
                    if (barcode != null && barcode != "")
                    {
                        // totalFilesFound is the pair count, so 3 files and 2 actions are reported
                        // as 6.
                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Processed:") + rule.Name + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode") + ": " + barcode + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Number of files found:") +" " + totalFilesFound;
                    }
                    else
                    {
                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Processed:") + rule.Name + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Number of files found:") + " " + totalFilesFound;
                    }
                    l = Log.Add(l);
                    transaction_id = l.Transaction_Id;
                }
            }

            // Runs that returned early above are not marked as processed.
            Rule.Processed(rule.Id);

            // Released on the same thread that called WaitOne at the start of the method, as a
            // Mutex requires.
            mutexProcess.ReleaseMutex();


            return transaction_id;
        }

        /// <summary>
        /// Appends a backslash unless the path already ends in a slash of either kind, and creates
        /// the folder if needed: "D:\hdr" becomes "D:\hdr\", while "D:/hdr/" is returned as it is.
        /// Used for header destinations.
        /// </summary>
        public string NormalizeDirectory(string folder_in)
        {
            string t = folder_in;
            if (!t.EndsWith("/") && !t.EndsWith("\\"))
            {
                t += "\\";
            }
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(t))
            {
                Directory.CreateDirectory(t);
            }

            return t;
        }

        /// <summary>
        /// Blocks the calling thread for file_copy_delay_seconds; 0 gives no delay. The product is
        /// an int, so more than 2147483 seconds overflows, and a negative setting makes
        /// Thread.Sleep throw.
        /// </summary>
        public void Pause()
        {
            System.Threading.Thread.Sleep((file_copy_delay_seconds * 1000));
        }

        /// <summary>
        /// Copies a .jhdr template over any file at toFile, logs it under the given transaction id
        /// and returns the id from Log.Add for the caller to carry on.
        /// </summary>
        public static int CopyActionFile(int rule_id, int transaction_id, string fromFile, string toFile)
        {
            Log fileLog = new Log(rule_id);
            fileLog.From = fromFile;
            fileLog.Transaction_Id = transaction_id;
            fileLog.To = toFile;
            fileLog.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Copied Action File") + ":" + " " + fileLog.From;
            // File.Copy without the overwrite flag would throw on an existing target, hence the
            // delete first.
            if (File.Exists(toFile))
            {
                File.Delete(toFile);
            }
            File.Copy(fromFile, toFile);

            fileLog = Log.Add(fileLog);

            return fileLog.Transaction_Id;
        }

        /// <summary>
        /// Drops ProcessedFile and Log entries older than the given number of months before now;
        /// the cutoff is passed as an eight-digit yyyyMMdd string.
        /// </summary>
        public static void Cleanup(int months)
        {
            // AddMonths keeps the day of month where it can and clips it to the last day of a
            // shorter month.
            string cutoffDay = DateTime.Now.AddMonths(-months).ToString("yyyyMMdd");
            ProcessedFile.DeleteEntriesOlderThan(cutoffDay);
            Log.DeleteEntriesOlderThan(cutoffDay);
        }

        /// <summary>
        /// Reads the split program's result XML and returns the text of each element named File, in
        /// document order. A missing file gives an empty list, and a parse error ends reading with
        /// whatever was collected so far.
        /// </summary>
        public static List<string> GetPDFSplitFiles(string path_xml)
        {
            List<string> list = new List<string>();
            // No result file means the program wrote no parts list; the caller then logs no parts.
            if (!File.Exists(path_xml)) return list;

            try
            {
                XmlTextReader reader = new XmlTextReader(path_xml);
                // A null XmlResolver stops the reader from fetching external entities or DTDs
                // named in the file.
                reader.XmlResolver = null;
                // This first Read only moves onto the first node, usually the XML declaration; the
                // loop handles the rest.
                reader.Read();
                string lastName = "";
                // Each Read moves to the next node; text is taken only while the latest element
                // opened was File.
                while (reader.Read())
                {
                    XmlNodeType nType = reader.NodeType;
                    if (nType == XmlNodeType.Element)
                    {
                        // lastName keeps the most recent start element's name, so
                        // "<File>D:\out\a_1.pdf</File>" adds "D:\out\a_1.pdf".
                        lastName = reader.Name.ToString();
                    }
                    if (nType == XmlNodeType.Text && lastName == "File")
                    {
                        list.Add(reader.Value.ToString());
                    }
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception ex)
            {

            }

            // Whatever was read before an error is returned; the caller cannot tell a partial list
            // from a full one.
            return list;
        }
    }
}
