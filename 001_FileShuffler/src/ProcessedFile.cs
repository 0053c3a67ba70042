/*
 * Records a source file's hash and modified time against the rule and log row that handled it, and
 * clears old records by day. RandomString also supplies the folder names that Checksum downloads
 * into.
 */
using System;
using System.Text;

namespace FileShuffler
{
    /// <summary>A source file a rule has handed on (table processed_files), with its hash and date.</summary>
    public class ProcessedFile
    {
        /// <summary>
        /// All callers share this instance; System.Random is not thread-safe, so RandomString locks
        /// on it.
        /// </summary>
        private static readonly Random random = new Random();

        public ProcessedFile(int rule_id, string filename, bool isRemote, string hash, DateTime fileModified)
        {
            Rule_Id = rule_id;
            Filename = filename;
            IsRemote = isRemote;
            Hash = hash;
            FileModified = fileModified;
        }

        public int Id { get; set; }
        public int Rule_Id { get; set; }
        public string Filename { get; set; }
        public bool IsRemote { get; set; }
        public string Hash { get; set; }
        public DateTime FileModified { get; set; }
        public int Log_Id { get; set; }

        public static void Add(ProcessedFile p)
        {
            // IsRemote is stored as 1 or 0, and both dates pass through ToDbDate, so created can
            // be compared by day in DeleteEntriesOlderThan.
            DbManager.Execute("INSERT INTO processed_files (rule_id, filename, is_remote, hash, file_modified, log_id, created) "
                + "VALUES (@rule_id, @filename, @is_remote, @hash, @file_modified, @log_id, @created)",
                "@rule_id", p.Rule_Id, "@filename", p.Filename, "@is_remote", p.IsRemote ? 1 : 0, "@hash", p.Hash,
                "@file_modified", DbManager.ToDbDate(p.FileModified), "@log_id", p.Log_Id, "@created", DbManager.ToDbDate(DateTime.Now));
        }

        /// <summary>length random letters, lower case or upper case.</summary>
        public static string RandomString(int length, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            lock (random)
            {
                for (int i = 0; i < length; i++)
                {
                    // random.Next(26) gives 0 to 25, added to 'a' or 'A'; a draw of 2 gives 'c' or
                    // 'C'.
                    builder.Append((char)((lowerCase ? 'a' : 'A') + random.Next(26)));
                }
            }
            return builder.ToString();
        }

        /// <summary>Deletes the rows written before the day yyyyMMdd.</summary>
        public static void DeleteEntriesOlderThan(string yyyyMMdd)
        {
            // The day comparison matches Log.DeleteEntriesOlderThan: rows created on the given day
            // are kept.
            DbManager.Execute("DELETE FROM processed_files WHERE replace(substr(created, 1, 10), '-', '') < @day", "@day", yyyyMMdd);
        }
    }
}
