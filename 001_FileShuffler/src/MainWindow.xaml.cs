using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileShuffler
{
    /// <summary>
    /// Holds the rule engine, set up from the program's settings (FileShuffler.exe.config). It polls
    /// the automated rules' folders on a timer, runs the manual rules for each scanned barcode and
    /// lists the rules, each with a button that runs it.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly RuleProcessor ruleProcessor;
        private readonly Timer pollTimer;
        private readonly int pollMilliseconds;

        public MainWindow()
        {
            InitializeComponent();

            string ownPDFLocation = Setting("pdf_splitter_location", "");
            ruleProcessor = new RuleProcessor(this,
                int.Parse(Setting("file_copy_delay_seconds", "10")),
                Setting("barcode_result_display_type", "none"),
                File.Exists(ownPDFLocation),
                ownPDFLocation,
                Setting("copy_order", "modified_date"),
                int.Parse(Setting("barcodescanner_ignore_start", "0")),
                int.Parse(Setting("barcodescanner_ignore_end", "0")));

            RuleProcessor.Cleanup(int.Parse(Setting("log_retention_months", "3")));
            ReloadRules();

            // One poll at a time, off the UI thread: the next is scheduled when the last has ended.
            pollMilliseconds = int.Parse(Setting("poll_interval_seconds", "30")) * 1000;
            pollTimer = new Timer(Poll, null, pollMilliseconds, Timeout.Infinite);
        }

        private static string Setting(string key, string fallback)
        {
            return ConfigurationManager.AppSettings[key] ?? fallback;
        }

        private void Poll(object state)
        {
            try
            {
                ruleProcessor.ProcessAutomatedTasks();
            }
            catch (Exception ex)
            {
                Log.Add(new Log { Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + ex.Message });
            }
            pollTimer.Change(pollMilliseconds, Timeout.Infinite);
        }

        /// <summary>Reads the rule list again (the engine calls it after turning a rule off).</summary>
        public void ReloadRules()
        {
            RulesList.ItemsSource = Rule.GetAllForProcessing("all");
        }

        private async void Barcode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;

            string barcode = BarcodeBox.Text;
            BarcodeBox.Clear();
            ProcessResult result = await Task.Run(() => ruleProcessor.RunManual(barcode));

            if (ruleProcessor.barcode_result_display_type == "result")
            {
                ResultList.ItemsSource = result.Transaction_Ids.SelectMany(Log.GetForTransaction)
                    .Select(l => l.Date.ToString("HH:mm:ss") + "  " + l.Note + "  " + l.To).ToList();
            }
            ReloadRules();
        }

        private async void RunRule_Click(object sender, RoutedEventArgs e)
        {
            int rule_id = (int)((Button)sender).Tag;
            await Task.Run(() => ruleProcessor.ProcessRule(rule_id));
            ReloadRules();
        }
    }
}
