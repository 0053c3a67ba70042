/*
 * Writes and reads log rows, grouping the rows of one run under a shared transaction id. Add
 * starts a new group when given 0 and returns the log with its ids, so a caller passes the same
 * Transaction_Id on the rows that follow. GetForTransaction reads a group back in insert order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace FileShuffler
{
    /// <summary>A row of the program's log (table logs). The rows of one rule run share a transaction id.</summary>
    public class Log
    {
        public Log()
        {
            // Empty strings keep From, To and Note out of SQL NULL when a row is written.
            From = "";
            To = "";
            Note = "";
        }

        public Log(int rule_id) : this()
        {
            Rule_Id = rule_id;
        }

        public int Id { get; set; }
        public int Rule_Id { get; set; }
        public int Transaction_Id { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Note { get; set; }
        public DateTime Date { get; set; }

        /// <summary>Stores the row and returns it with its Id; a Transaction_Id of 0 gets a new transaction id.</summary>
        public static Log Add(Log log)
        {
            using (SQLiteConnection conn = DbManager.GetConnection())
            using (SQLiteTransaction transaction = conn.BeginTransaction())
            {
                if (log.Transaction_Id == 0)
                {
                    // On an empty table MAX is NULL, so IFNULL starts numbering at 1; otherwise a
                    // largest id of 41 gives 42.
                    using (SQLiteCommand next = DbManager.Command(conn, "SELECT IFNULL(MAX(transaction_id), 0) + 1 FROM logs"))
                    {
                        log.Transaction_Id = Convert.ToInt32(next.ExecuteScalar());
                    }
                }
                // The time is local and is stored to the second by ToDbDate.
                log.Date = DateTime.Now;
                using (SQLiteCommand insert = DbManager.Command(conn, "INSERT INTO logs (rule_id, transaction_id, from_path, to_path, note, created) VALUES (@rule_id, @transaction_id, @from, @to, @note, @created)",
                    "@rule_id", log.Rule_Id, "@transaction_id", log.Transaction_Id, "@from", log.From, "@to", log.To, "@note", log.Note, "@created", DbManager.ToDbDate(log.Date)))
                {
                    insert.ExecuteNonQuery();
                }
                // The id is read on the same connection before the commit, so it is this insert's
                // row id.
                log.Id = (int)conn.LastInsertRowId;
                transaction.Commit();
            }
            return log;
        }

        public static List<Log> GetForTransaction(int transaction_id)
        {
            return DbManager.Query("SELECT * FROM logs WHERE transaction_id = @transaction_id ORDER BY id", "@transaction_id", transaction_id).Rows.Cast<DataRow>()
                .Select(row => new Log(Convert.ToInt32(row["rule_id"]))
                {
                    Id = Convert.ToInt32(row["id"]),
                    Transaction_Id = transaction_id,
                    From = row["from_path"] as string ?? "",
                    To = row["to_path"] as string ?? "",
                    Note = row["note"] as string ?? "",
                    Date = DbManager.FromDbDate(row["created"], DateTimeKind.Local)
                }).ToList();
        }

        /// <summary>Deletes the rows written before the day yyyyMMdd.</summary>
        public static void DeleteEntriesOlderThan(string yyyyMMdd)
        {
            // The first ten characters of created are yyyy-MM-dd, and dropping the dashes gives
            // yyyyMMdd. As fixed-width digits, text order equals date order, so rows from the
            // given day itself are kept.
            DbManager.Execute("DELETE FROM logs WHERE replace(substr(created, 1, 10), '-', '') < @day", "@day", yyyyMMdd);
        }
    }
}
