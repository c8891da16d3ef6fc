/*
 * Builds the schedule editor in code at fixed positions and moves a TaskScheduleInfo into and out
 * of it. SetScheduleInfo spreads one over the controls, and GetScheduleInfo builds a new one from
 * them. The frequency list's index is cast straight to and from ScheduleFrequency, so the order of
 * its items must follow that enum. The constructor hooks the frequency change before showing the
 * default schedule, so the period box starts enabled or disabled to match.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace sync
{
    /// <summary>
    /// Shows and edits a task's TaskScheduleInfo: how often it runs, from when, the events that
    /// start it and the days it does not run on.
    /// </summary>
    public class SchedulePanel : UserControl
    {
        private readonly ComboBox _frequency = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 6), Width = 150 };
        private readonly NumericUpDown _period = new NumericUpDown { Minimum = 1, Maximum = 999, Location = new Point(100, 34), Width = 60 };
        private readonly DateTimePicker _date = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(100, 62), Width = 110 };
        private readonly DateTimePicker _time = new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true, Location = new Point(220, 62), Width = 100 };
        private readonly CheckBox _startup = new CheckBox { Text = "Run when the program starts", Location = new Point(6, 96), AutoSize = true };
        private readonly CheckBox _shutdown = new CheckBox { Text = "Run when the program ends", Location = new Point(6, 118), AutoSize = true };
        private readonly CheckBox _diskinsert = new CheckBox { Text = "Run when its removable drive is inserted", Location = new Point(6, 140), AutoSize = true };
        private readonly CheckBox _realtime = new CheckBox { Text = "Real time (run again after every change)", Location = new Point(6, 162), AutoSize = true };
        private readonly CheckBox[] _days = new CheckBox[7];

        public SchedulePanel()
        {
            // Index order is enum order: the item at position n is read back as the frequency
            // whose value is n.
            _frequency.Items.AddRange(new object[] { "Manually", "Every minute(s)", "Every hour(s)", "Every day(s)", "Every week(s)", "Once, at the start time" });
            Controls.Add(new Label { Text = "Run:", Location = new Point(6, 9), AutoSize = true });
            Controls.Add(new Label { Text = "Period:", Location = new Point(6, 37), AutoSize = true });
            Controls.Add(new Label { Text = "Start at:", Location = new Point(6, 65), AutoSize = true });
            Controls.Add(new Label { Text = "Don't run on:", Location = new Point(6, 192), AutoSize = true });
            Controls.AddRange(new Control[] { _frequency, _period, _date, _time, _startup, _shutdown, _diskinsert, _realtime });
            string[] names = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
            for (int i = 0; i < 7; i++)
            {
                // Four boxes per row, 80 pixels apart: Mon to Thu at y 212, Fri to Sun at y 234,
                // so Sat (i = 5) lands at x 86.
                _days[i] = new CheckBox { Text = names[i], Location = new Point(6 + (i % 4) * 80, 212 + (i / 4) * 22), AutoSize = true };
                Controls.Add(_days[i]);
            }
            // The period only counts for the Minute through Week frequencies; for any other it is
            // greyed out but still read by GetScheduleInfo.
            _frequency.SelectedIndexChanged += (s, e) => _period.Enabled = _frequency.SelectedIndex >= (int)TaskScheduleInfo.ScheduleFrequency.Minute && _frequency.SelectedIndex <= (int)TaskScheduleInfo.ScheduleFrequency.Week;
            // SelectedIndex starts at -1, so the first assignment changes it and this handler runs
            // here as well.
            SetScheduleInfo(null);
        }

        /// <summary>Shows the schedule; null shows a manual one starting now.</summary>
        public void SetScheduleInfo(TaskScheduleInfo info)
        {
            if (info == null)
            {
                info = new TaskScheduleInfo(TaskScheduleInfo.ScheduleFrequency.Manual, false, false, false, false);
                info.RunPeriod = 1;
                info.StartDateTime = DateTime.Now;
            }
            _frequency.SelectedIndex = (int)info.Frequency;
            // NumericUpDown throws on a value outside 1..999, so the stored period is clamped
            // first: 0 shows as 1 and 5000 as 999.
            _period.Value = Math.Max(_period.Minimum, Math.Min(_period.Maximum, info.RunPeriod));
            // A start before the picker's MinDate, such as an unset DateTime, would make the
            // pickers throw, so now is shown in its place.
            DateTime start = info.StartDateTime < _date.MinDate ? DateTime.Now : info.StartDateTime;
            _date.Value = start;
            _time.Value = start;
            _startup.Checked = info.OnStartup;
            _shutdown.Checked = info.OnShutdown;
            _diskinsert.Checked = info.OnDiskInsert;
            _realtime.Checked = info.RealTime;
            bool[] days = { info.DontRunOnMonday, info.DontRunOnTuesday, info.DontRunOnWednesday, info.DontRunOnThursday, info.DontRunOnFriday, info.DontRunOnSaturday, info.DontRunOnSunday };
            for (int i = 0; i < 7; i++)
                _days[i].Checked = days[i];
        }

        public TaskScheduleInfo GetScheduleInfo()
        {
            var info = new TaskScheduleInfo((TaskScheduleInfo.ScheduleFrequency)_frequency.SelectedIndex, _startup.Checked, _shutdown.Checked, _diskinsert.Checked, _realtime.Checked);
            info.RunPeriod = (int)_period.Value;
            // The date picker gives the day and the time picker the time, with its own date part
            // dropped, so the chosen day at midnight plus a 14:30 time gives that day at 14:30.
            info.StartDateTime = _date.Value.Date + _time.Value.TimeOfDay;
            // Box 0 is Monday, matching the order SetScheduleInfo filled them in.
            info.DontRunOnMonday = _days[0].Checked;
            info.DontRunOnTuesday = _days[1].Checked;
            info.DontRunOnWednesday = _days[2].Checked;
            info.DontRunOnThursday = _days[3].Checked;
            info.DontRunOnFriday = _days[4].Checked;
            info.DontRunOnSaturday = _days[5].Checked;
            info.DontRunOnSunday = _days[6].Checked;
            return info;
        }
    }
}
