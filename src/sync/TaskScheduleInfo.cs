/*
 * Stores when a job should run: a frequency, event triggers (startup, shutdown, disk insert, real
 * time), a start time, a run period and a flag for each weekday. It only stores these values and
 * copies itself; nothing here computes a run time.
 */
using System;

namespace sync
{
    [Serializable()]
    public class TaskScheduleInfo : ICloneable
    {
        public enum ScheduleFrequency
        {
            Manual,
            Minute,
            Hour,
            Day,
            Week,
            OnTime
        }

        /// <summary>
        /// The four event triggers, all set by the constructor from its arguments.
        /// </summary>
        private bool _runatstartup, _runatshutdown, _runondiskinsert, _realtime;
        /// <summary>
        /// Weekday flags; the constructor sets none of them, so all seven start false until a
        /// property sets one.
        /// </summary>
        private bool _donotrunonMonday, _donotrunonTuesday, _donotrunonWednesday, _donotrunonThursday, _donotrunonFriday, _donotrunonSaturday, _donotrunonSunday;
        /// <summary>
        /// Not set by the constructor, so it starts at DateTime's default value until StartDateTime
        /// is assigned.
        /// </summary>
        private DateTime _startdatetime;
        /// <summary>
        /// Also left by the constructor, so it starts at 0 until RunPeriod is set.
        /// </summary>
        private int _runperiod;
        private TaskScheduleInfo.ScheduleFrequency _frequency;

        /// <summary>
        /// There is no parameterless constructor: frequency and the four triggers are required, and
        /// everything else is set through the properties afterwards. The asstartup argument becomes
        /// OnStartup.
        /// </summary>
        public TaskScheduleInfo(TaskScheduleInfo.ScheduleFrequency frequency, bool asstartup, bool atshutdown, bool ondiskinsert, bool realtime)
        {
            _frequency = frequency;
            _runatstartup = asstartup;
            _runatshutdown = atshutdown;
            _runondiskinsert = ondiskinsert;
            _realtime = realtime;
        }

        public TaskScheduleInfo.ScheduleFrequency Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        public bool OnStartup
        {
            get { return _runatstartup; }
            set { _runatstartup = value; }
        }

        public bool OnShutdown
        {
            get { return _runatshutdown; }
            set { _runatshutdown = value; }
        }

        public bool OnDiskInsert
        {
            get { return _runondiskinsert; }
            set { _runondiskinsert = value; }
        }

        public bool RealTime
        {
            get { return _realtime; }
            set { _realtime = value; }
        }

        public bool DontRunOnMonday
        {
            get { return _donotrunonMonday; }
            set { _donotrunonMonday = value; }
        }

        public bool DontRunOnTuesday
        {
            get { return _donotrunonTuesday; }
            set { _donotrunonTuesday = value; }
        }

        public bool DontRunOnWednesday
        {
            get { return _donotrunonWednesday; }
            set { _donotrunonWednesday = value; }
        }

        public bool DontRunOnThursday
        {
            get { return _donotrunonThursday; }
            set { _donotrunonThursday = value; }
        }

        public bool DontRunOnFriday
        {
            get { return _donotrunonFriday; }
            set { _donotrunonFriday = value; }
        }

        public bool DontRunOnSaturday
        {
            get { return _donotrunonSaturday; }
            set { _donotrunonSaturday = value; }
        }

        public bool DontRunOnSunday
        {
            get { return _donotrunonSunday; }
            set { _donotrunonSunday = value; }
        }

        public DateTime StartDateTime
        {
            get { return _startdatetime; }
            set { _startdatetime = value; }
        }

        public int RunPeriod
        {
            get { return _runperiod; }
            set { _runperiod = value; }
        }

        public object Clone()
        {
            // Passes frequency and triggers through the constructor, then copies the rest. Every
            // field is a bool, int, enum or DateTime, so the copy shares no state with this
            // instance and either can change freely.
            TaskScheduleInfo rtn = new TaskScheduleInfo(this.Frequency, this.OnStartup, this.OnShutdown, this.OnDiskInsert, this.RealTime);
            rtn.DontRunOnMonday = this.DontRunOnMonday;
            rtn.DontRunOnTuesday = this.DontRunOnTuesday;
            rtn.DontRunOnWednesday = this.DontRunOnWednesday;
            rtn.DontRunOnThursday = this.DontRunOnThursday;
            rtn.DontRunOnFriday = this.DontRunOnFriday;
            rtn.DontRunOnSaturday = this.DontRunOnSaturday;
            rtn.DontRunOnSunday = this.DontRunOnSunday;
            rtn.RunPeriod = this.RunPeriod;
            rtn.StartDateTime = this.StartDateTime;

            return rtn;
        }
    }
}
