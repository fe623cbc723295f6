/*
 * Builds a modal form whose public controls the caller reads after it closes, so every list is
 * filled in the constructor before anything is shown. One TalkToServer supplies the priorities,
 * the minute interval of the day's time slots and the users a task can be assigned to. The
 * assignee that matches Options.m_sUserID is preselected and its value is kept in currentUserKey.
 * The controls are stacked top-down on one panel, and DialogButtons.AddOkCancel then appends OK
 * and Cancel and places the panel on the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>
    /// The task to create from an e-mail: its text, due date and time, alarm, priority and the user it is
    /// assigned to (priorities and users as the server lists them).
    /// </summary>
    public class CreateTaskEditDlg : Form
    {
        public TextBox textActivities = new TextBox { Multiline = true, Width = 360, Height = 100 };
        public DateTimePicker taskDate = new DateTimePicker { Format = DateTimePickerFormat.Short };
        public ComboBox taskTime = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public CheckBox ckBoxAlarm = new CheckBox { AutoSize = true };
        /// <summary>
        /// The alarm offset can be 0 to 999 and starts at 15. With the first unit preselected, the
        /// default alarm reads as 15 minutes.
        /// </summary>
        public NumericUpDown alarmTime = new NumericUpDown { Minimum = 0, Maximum = 999, Value = 15 };
        public ComboBox alarmTimeUnit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public ComboBox comboBoxPriority = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public ComboBox comboBoxAssign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 240 };
        /// <summary>The key of the current user among the users tasks can be assigned to.</summary>
        public string currentUserKey = "";

        public CreateTaskEditDlg(string contact, string subject, bool multiple, bool personal)
        {
            Text = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_TASK");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ckBoxAlarm.Text = UtilitiesResString.ResString("TASK_EDIT_DLG_ALARM");
            textActivities.Text = subject;

            TalkToServer talk = new TalkToServer();
            // An empty time is an all-day task; then every interval of the server's day.
            taskTime.Items.Add(new ComboItem("", ""));
            int interval;
            ArrayList priorities = talk.GetPriorities();
            // A timesInterval that is not an integer, or is zero or negative, falls back to 30
            // minutes. That gives 48 slots from 00:00 to 23:30.
            if (!int.TryParse(talk.timesInterval, out interval) || interval <= 0)
                interval = 30;
            // Each slot shows the local short time and carries a 24-hour "HH:mm" value. The loop
            // stops before the next midnight, so an interval of 45 yields 00:00, 00:45 … 23:15,
            // which is 32 slots.
            for (DateTime t = DateTime.Today; t < DateTime.Today.AddDays(1); t = t.AddMinutes(interval))
                taskTime.Items.Add(new ComboItem(t.ToShortTimeString(), t.ToString("HH:mm")));
            // Index 0 is the empty all-day entry, so a new task starts with no time.
            taskTime.SelectedIndex = 0;
            foreach (string unit in new[] { "minute", "hour", "day", "week" })
                alarmTimeUnit.Items.Add(new ComboItem(UtilitiesResString.ResString("GEN_TEXT_" + unit.ToUpperInvariant() + "S"), unit));
            alarmTimeUnit.SelectedIndex = 0;
            // Each element of the priority list is cast to string, so any non-string element
            // throws InvalidCastException here.
            foreach (string p in priorities)
                comboBoxPriority.Items.Add(new ComboItem(p, p));
            // An empty priority list leaves nothing selected, which is SelectedIndex -1.
            if (comboBoxPriority.Items.Count > 0)
                comboBoxPriority.SelectedIndex = 0;
            // The server lists each user as name -> "key|uid".
            foreach (KeyValuePair<string, string> user in talk.GetAvailableUsers())
            {
                // Items.Add returns the new item's index, which is used below to select it.
                int index = comboBoxAssign.Items.Add(new ComboItem(user.Key, user.Value));
                // The uid is the text after the first '|', so "k1|jsmith" gives "jsmith". A value
                // without '|' makes IndexOf return -1, so the whole value is used.
                string uid = user.Value.Substring(user.Value.IndexOf('|') + 1);
                // The match ignores case. If several users match, the last one wins for both the
                // selection and currentUserKey.
                if (string.Equals(uid, Options.m_sUserID, StringComparison.OrdinalIgnoreCase))
                {
                    currentUserKey = user.Value;
                    comboBoxAssign.SelectedIndex = index;
                }
            }
            // When no user matched, the first user is selected. An empty list leaves no assignee
            // and currentUserKey stays "".
            if (comboBoxAssign.SelectedIndex < 0 && comboBoxAssign.Items.Count > 0)
                comboBoxAssign.SelectedIndex = 0;

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            // A personal task shows a localized heading instead of the contact's name.
            panel.Controls.Add(new Label { Text = personal ? UtilitiesResString.ResString("TASK_EDIT_DLG_PERSONAL") : contact, AutoSize = true });
            panel.Controls.Add(textActivities);
            panel.Controls.Add(taskDate);
            panel.Controls.Add(taskTime);
            panel.Controls.Add(ckBoxAlarm);
            panel.Controls.Add(alarmTime);
            panel.Controls.Add(alarmTimeUnit);
            panel.Controls.Add(comboBoxPriority);
            panel.Controls.Add(comboBoxAssign);
            // This must come after every field is on the panel, because it appends the buttons
            // after them and only then adds the panel to the form.
            DialogButtons.AddOkCancel(this, panel);
        }
    }
}
