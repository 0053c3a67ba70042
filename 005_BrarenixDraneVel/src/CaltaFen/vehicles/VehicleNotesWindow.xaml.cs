/*
 * Shows the vehicle's factory note, read once at construction, and a note list that PopulateNotes
 * reloads from the database after every add, delete and push. Add and Submit share AddNote and
 * differ only in the submitted flag they store; Submit then pushes on a separate thread and
 * returns to the UI thread to reload the list. The vehicle_id and password given at construction
 * are used for every read and write.
 */
using System.Threading;
using System.Windows;
using Brarenix.DraneVel.Common;

namespace Brarenix.DraneVel.CaltaFen.vehicles
{
    /// <summary>
    /// The customer notes of the vehicle on the canvas, below its factory note. A note is added
    /// either saved (kept on this machine) or submitted; submitted notes are sent to the server
    /// by the manager's PushVehicleNotes, right away on a thread and again after each import.
    /// </summary>
    public partial class VehicleNotesWindow : Window
    {
        private CaltaFenManager manager;
        private string password;
        private int vehicle_id;

        public VehicleNotesWindow(CaltaFenManager manager_in, string password_in, int vehicle_id_in)
        {
            manager = manager_in;
            password = password_in;
            vehicle_id = vehicle_id_in;

            InitializeComponent();

            Title = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_VEHICLE_NOTES);
            FactoryNoteLabel.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_FACTORY_NOTE);
            CustomerNoteLabel.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_CUSTOMER_NOTE);
            AddNoteButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_ADD_NOTE);
            SubmitButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.SUBMIT);
            DeleteButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_DELETE);
            CloseButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CLOSE);
            CreatedColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_CREATED);
            NoteColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_NOTES);
            StatusColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_STATUS);

            VehicleController vController = new VehicleController();
            // The factory note is read here only; it is not reloaded when notes change.
            FactoryNote.Text = vController.GetById(vehicle_id, false, password).Software_notes;

            PopulateNotes();
        }

        private void PopulateNotes()
        {
            VehicleController vController = new VehicleController();
            NotesList.ItemsSource = vController.GetVehicleNotes(vehicle_id, password);
        }

        private bool AddNote(int is_submitted)
        {
            // A blank or whitespace-only note is refused without a message, so neither click
            // handler shows its confirmation.
            if (CustomerNote.Text.Trim() == "") return false;

            VehicleController vController = new VehicleController();
            // The trimmed text is stored; when the store fails, the text box keeps the note so the
            // user can try again.
            if (!vController.AddCustomerNotes(vehicle_id, CustomerNote.Text.Trim(), is_submitted, 0, password)) return false;

            CustomerNote.Text = "";
            PopulateNotes();
            return true;
        }

        private void Add_Note_Click(object sender, RoutedEventArgs e)
        {
            if (AddNote(0))
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_CUSTOMER_NOTE_SAVED));
            }
        }

        private void Submit_Note_Click(object sender, RoutedEventArgs e)
        {
            if (AddNote(1))
            {
                // PushVehicleNotes talks to the server, so it runs off the UI thread; the list is
                // reloaded through the Dispatcher because ItemsSource may only be set on the UI
                // thread, and the reload shows the statuses as they stand after the push.
                new Thread(() =>
                {
                    manager.PushVehicleNotes();
                    Dispatcher.BeginInvoke(new System.Action(PopulateNotes));
                }).Start();
                // The confirmation appears while the push may still be running; it does not wait
                // for the thread.
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_CUSTOMER_NOTE_SUBMITTED));
            }
        }

        private void Delete_Note_Click(object sender, RoutedEventArgs e)
        {
            VehicleNote note = NotesList.SelectedItem as VehicleNote;
            if (note == null) return;

            // The note is removed only after a Yes; the list is then read again rather than edited
            // in place.
            if (MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_CONFIRM_DELETE_NOTE),
                LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_CONFIRM), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                VehicleController vController = new VehicleController();
                vController.DeleteVehicleNote(note.Id, password);
                PopulateNotes();
            }
        }
    }
}
