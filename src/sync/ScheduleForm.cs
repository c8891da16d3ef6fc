/*
 * Edits a TaskScheduleInfo in a dialog: the constructor loads it into SchedulePanel1, and Schedule
 * reads or replaces the panel's values.
 */
#region

using System.Windows.Forms;

#endregion

namespace sync
{
    public partial class ScheduleForm : Form
    {
        public ScheduleForm(TaskScheduleInfo schedule)
        {
            InitializeComponent();
            SchedulePanel1.SetScheduleInfo(schedule);
        }

        public TaskScheduleInfo Schedule
        {
            get { return SchedulePanel1.GetScheduleInfo(); }
            set { SchedulePanel1.SetScheduleInfo(value); }
        }
    }
}
