using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrivoRia
{
    partial class MaxSyncOptionsDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaxSyncOptionsDlg));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbSyncFrequency = new System.Windows.Forms.GroupBox();
            this.dtSyncTime = new System.Windows.Forms.DateTimePicker();
            this.cbSyncIntervalUnits = new System.Windows.Forms.ComboBox();
            this.tbSyncInterval = new BrivoRia.NumBox();
            this.rbManualSync = new System.Windows.Forms.RadioButton();
            this.rbDailySync = new System.Windows.Forms.RadioButton();
            this.rbHourlySync = new System.Windows.Forms.RadioButton();
            this.gbSyncOptions = new System.Windows.Forms.GroupBox();
            this.checkBoxIgnoreMachineName = new System.Windows.Forms.CheckBox();
            this.chbCarryForwardTasks = new System.Windows.Forms.CheckBox();
            this.chbIncludePrivateTasks = new System.Windows.Forms.CheckBox();
            this.labelSyncTasksToSufffix = new System.Windows.Forms.Label();
            this.cbSyncTasksToUnits = new System.Windows.Forms.ComboBox();
            this.SyncTasksTo = new System.Windows.Forms.NumericUpDown();
            this.labelSyncTasksToPrefix = new System.Windows.Forms.Label();
            this.labelSyncTasksFromSuffix = new System.Windows.Forms.Label();
            this.cbSyncTasksFromUnits = new System.Windows.Forms.ComboBox();
            this.SyncTasksFrom = new System.Windows.Forms.NumericUpDown();
            this.labelSyncTasksFromPrefix = new System.Windows.Forms.Label();
            this.chbSyncTasks = new System.Windows.Forms.CheckBox();
            this.btnPhoneMapping = new System.Windows.Forms.Button();
            this.tbSyncCategory = new System.Windows.Forms.TextBox();
            this.labelSyncCategory = new System.Windows.Forms.Label();
            this.cbSyncFavoriteList = new System.Windows.Forms.ComboBox();
            this.labelSyncFavoriteList = new System.Windows.Forms.Label();
            this.chbSyncContacts = new System.Windows.Forms.CheckBox();
            this.chbIncludePrivate = new System.Windows.Forms.CheckBox();
            this.labelSyncToSufffix = new System.Windows.Forms.Label();
            this.cbSyncAppToUnits = new System.Windows.Forms.ComboBox();
            this.SyncAppointmentsTo = new System.Windows.Forms.NumericUpDown();
            this.labelSyncToPrefix = new System.Windows.Forms.Label();
            this.labelSyncFromSuffix = new System.Windows.Forms.Label();
            this.cbSyncAppFromUnits = new System.Windows.Forms.ComboBox();
            this.SyncAppointmentsFrom = new System.Windows.Forms.NumericUpDown();
            this.labelSyncFromPrefix = new System.Windows.Forms.Label();
            this.chbSyncAppointments = new System.Windows.Forms.CheckBox();
            this.gbConflictResolution = new System.Windows.Forms.GroupBox();
            this.rbOutlookWins = new System.Windows.Forms.RadioButton();
            this.rbMaxWins = new System.Windows.Forms.RadioButton();
            this.chbDeleteOutlookContact = new System.Windows.Forms.CheckBox();
            this.gbSyncFrequency.SuspendLayout();
            this.gbSyncOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksFrom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsFrom)).BeginInit();
            this.gbConflictResolution.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(394, 477);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(475, 477);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "&Cancel";
            // 
            // gbSyncFrequency
            // 
            this.gbSyncFrequency.Controls.Add(this.dtSyncTime);
            this.gbSyncFrequency.Controls.Add(this.cbSyncIntervalUnits);
            this.gbSyncFrequency.Controls.Add(this.tbSyncInterval);
            this.gbSyncFrequency.Controls.Add(this.rbManualSync);
            this.gbSyncFrequency.Controls.Add(this.rbDailySync);
            this.gbSyncFrequency.Controls.Add(this.rbHourlySync);
            this.gbSyncFrequency.Location = new System.Drawing.Point(12, 12);
            this.gbSyncFrequency.Name = "gbSyncFrequency";
            this.gbSyncFrequency.Size = new System.Drawing.Size(348, 125);
            this.gbSyncFrequency.TabIndex = 0;
            this.gbSyncFrequency.TabStop = false;
            this.gbSyncFrequency.Text = "Frequency";
            // 
            // dtSyncTime
            // 
            this.dtSyncTime.Enabled = false;
            this.dtSyncTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtSyncTime.Location = new System.Drawing.Point(184, 55);
            this.dtSyncTime.Name = "dtSyncTime";
            this.dtSyncTime.ShowUpDown = true;
            this.dtSyncTime.Size = new System.Drawing.Size(117, 20);
            this.dtSyncTime.TabIndex = 5;
            // 
            // cbSyncIntervalUnits
            // 
            this.cbSyncIntervalUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncIntervalUnits.FormattingEnabled = true;
            this.cbSyncIntervalUnits.Items.AddRange(new object[] {
            "Minute(s)",
            "Hour(s)"});
            this.cbSyncIntervalUnits.Location = new System.Drawing.Point(221, 28);
            this.cbSyncIntervalUnits.Name = "cbSyncIntervalUnits";
            this.cbSyncIntervalUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncIntervalUnits.TabIndex = 4;
            // 
            // tbSyncInterval
            // 
            this.tbSyncInterval.Location = new System.Drawing.Point(184, 28);
            this.tbSyncInterval.MaxLength = 2;
            this.tbSyncInterval.MaxValue = 99;
            this.tbSyncInterval.MinValue = 1;
            this.tbSyncInterval.Name = "tbSyncInterval";
            this.tbSyncInterval.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tbSyncInterval.Size = new System.Drawing.Size(30, 20);
            this.tbSyncInterval.TabIndex = 3;
            this.tbSyncInterval.Text = "1";
            this.tbSyncInterval.Value = 1;
            // 
            // rbManualSync
            // 
            this.rbManualSync.AutoSize = true;
            this.rbManualSync.Location = new System.Drawing.Point(15, 87);
            this.rbManualSync.Name = "rbManualSync";
            this.rbManualSync.Size = new System.Drawing.Size(173, 17);
            this.rbManualSync.TabIndex = 2;
            this.rbManualSync.TabStop = true;
            this.rbManualSync.Text = "Never (&manual synchronization)";
            this.rbManualSync.UseVisualStyleBackColor = true;
            // 
            // rbDailySync
            // 
            this.rbDailySync.AutoSize = true;
            this.rbDailySync.Location = new System.Drawing.Point(15, 58);
            this.rbDailySync.Name = "rbDailySync";
            this.rbDailySync.Size = new System.Drawing.Size(139, 17);
            this.rbDailySync.TabIndex = 1;
            this.rbDailySync.TabStop = true;
            this.rbDailySync.Text = "Synchronization &daily at:";
            this.rbDailySync.UseVisualStyleBackColor = true;
            this.rbDailySync.CheckedChanged += new System.EventHandler(this.rbDailySync_CheckedChanged);
            // 
            // rbHourlySync
            // 
            this.rbHourlySync.AutoSize = true;
            this.rbHourlySync.Checked = true;
            this.rbHourlySync.Location = new System.Drawing.Point(15, 29);
            this.rbHourlySync.Name = "rbHourlySync";
            this.rbHourlySync.Size = new System.Drawing.Size(132, 17);
            this.rbHourlySync.TabIndex = 0;
            this.rbHourlySync.TabStop = true;
            this.rbHourlySync.Text = "Synchroni&zation every:";
            this.rbHourlySync.UseVisualStyleBackColor = true;
            this.rbHourlySync.CheckedChanged += new System.EventHandler(this.rbHourlySync_CheckedChanged);
            // 
            // gbSyncOptions
            // 
            this.gbSyncOptions.Controls.Add(this.chbDeleteOutlookContact);
            this.gbSyncOptions.Controls.Add(this.checkBoxIgnoreMachineName);
            this.gbSyncOptions.Controls.Add(this.chbCarryForwardTasks);
            this.gbSyncOptions.Controls.Add(this.chbIncludePrivateTasks);
            this.gbSyncOptions.Controls.Add(this.labelSyncTasksToSufffix);
            this.gbSyncOptions.Controls.Add(this.cbSyncTasksToUnits);
            this.gbSyncOptions.Controls.Add(this.SyncTasksTo);
            this.gbSyncOptions.Controls.Add(this.labelSyncTasksToPrefix);
            this.gbSyncOptions.Controls.Add(this.labelSyncTasksFromSuffix);
            this.gbSyncOptions.Controls.Add(this.cbSyncTasksFromUnits);
            this.gbSyncOptions.Controls.Add(this.SyncTasksFrom);
            this.gbSyncOptions.Controls.Add(this.labelSyncTasksFromPrefix);
            this.gbSyncOptions.Controls.Add(this.chbSyncTasks);
            this.gbSyncOptions.Controls.Add(this.btnPhoneMapping);
            this.gbSyncOptions.Controls.Add(this.tbSyncCategory);
            this.gbSyncOptions.Controls.Add(this.labelSyncCategory);
            this.gbSyncOptions.Controls.Add(this.cbSyncFavoriteList);
            this.gbSyncOptions.Controls.Add(this.labelSyncFavoriteList);
            this.gbSyncOptions.Controls.Add(this.chbSyncContacts);
            this.gbSyncOptions.Controls.Add(this.chbIncludePrivate);
            this.gbSyncOptions.Controls.Add(this.labelSyncToSufffix);
            this.gbSyncOptions.Controls.Add(this.cbSyncAppToUnits);
            this.gbSyncOptions.Controls.Add(this.SyncAppointmentsTo);
            this.gbSyncOptions.Controls.Add(this.labelSyncToPrefix);
            this.gbSyncOptions.Controls.Add(this.labelSyncFromSuffix);
            this.gbSyncOptions.Controls.Add(this.cbSyncAppFromUnits);
            this.gbSyncOptions.Controls.Add(this.SyncAppointmentsFrom);
            this.gbSyncOptions.Controls.Add(this.labelSyncFromPrefix);
            this.gbSyncOptions.Controls.Add(this.chbSyncAppointments);
            this.gbSyncOptions.Location = new System.Drawing.Point(12, 143);
            this.gbSyncOptions.Name = "gbSyncOptions";
            this.gbSyncOptions.Size = new System.Drawing.Size(539, 328);
            this.gbSyncOptions.TabIndex = 2;
            this.gbSyncOptions.TabStop = false;
            this.gbSyncOptions.Text = "Options";
            // 
            // checkBoxIgnoreMachineName
            // 
            this.checkBoxIgnoreMachineName.AutoSize = true;
            this.checkBoxIgnoreMachineName.Location = new System.Drawing.Point(20, 19);
            this.checkBoxIgnoreMachineName.Name = "checkBoxIgnoreMachineName";
            this.checkBoxIgnoreMachineName.Size = new System.Drawing.Size(132, 17);
            this.checkBoxIgnoreMachineName.TabIndex = 0;
            this.checkBoxIgnoreMachineName.Text = "Ig&nore computer name";
            this.checkBoxIgnoreMachineName.UseVisualStyleBackColor = true;
            // 
            // chbCarryForwardTasks
            // 
            this.chbCarryForwardTasks.AutoSize = true;
            this.chbCarryForwardTasks.Location = new System.Drawing.Point(302, 173);
            this.chbCarryForwardTasks.Name = "chbCarryForwardTasks";
            this.chbCarryForwardTasks.Size = new System.Drawing.Size(167, 17);
            this.chbCarryForwardTasks.TabIndex = 20;
            this.chbCarryForwardTasks.Text = "Carry &forward unfinished tasks";
            this.chbCarryForwardTasks.UseVisualStyleBackColor = true;
            // 
            // chbIncludePrivateTasks
            // 
            this.chbIncludePrivateTasks.AutoSize = true;
            this.chbIncludePrivateTasks.Location = new System.Drawing.Point(302, 150);
            this.chbIncludePrivateTasks.Name = "chbIncludePrivateTasks";
            this.chbIncludePrivateTasks.Size = new System.Drawing.Size(124, 17);
            this.chbIncludePrivateTasks.TabIndex = 19;
            this.chbIncludePrivateTasks.Text = "Include private ta&sks";
            this.chbIncludePrivateTasks.UseVisualStyleBackColor = true;
            // 
            // labelSyncTasksToSufffix
            // 
            this.labelSyncTasksToSufffix.AutoSize = true;
            this.labelSyncTasksToSufffix.Location = new System.Drawing.Point(197, 180);
            this.labelSyncTasksToSufffix.Name = "labelSyncTasksToSufffix";
            this.labelSyncTasksToSufffix.Size = new System.Drawing.Size(57, 13);
            this.labelSyncTasksToSufffix.TabIndex = 18;
            this.labelSyncTasksToSufffix.Text = "after today";
            // 
            // cbSyncTasksToUnits
            // 
            this.cbSyncTasksToUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncTasksToUnits.FormattingEnabled = true;
            this.cbSyncTasksToUnits.Location = new System.Drawing.Point(110, 177);
            this.cbSyncTasksToUnits.Name = "cbSyncTasksToUnits";
            this.cbSyncTasksToUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncTasksToUnits.TabIndex = 17;
            // 
            // SyncTasksTo
            // 
            this.SyncTasksTo.Location = new System.Drawing.Point(56, 178);
            this.SyncTasksTo.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncTasksTo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncTasksTo.Name = "SyncTasksTo";
            this.SyncTasksTo.Size = new System.Drawing.Size(48, 20);
            this.SyncTasksTo.TabIndex = 16;
            this.SyncTasksTo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncTasksToPrefix
            // 
            this.labelSyncTasksToPrefix.Location = new System.Drawing.Point(15, 180);
            this.labelSyncTasksToPrefix.Name = "labelSyncTasksToPrefix";
            this.labelSyncTasksToPrefix.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelSyncTasksToPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncTasksToPrefix.TabIndex = 15;
            this.labelSyncTasksToPrefix.Text = "To:";
            this.labelSyncTasksToPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelSyncTasksFromSuffix
            // 
            this.labelSyncTasksFromSuffix.AutoSize = true;
            this.labelSyncTasksFromSuffix.Location = new System.Drawing.Point(197, 153);
            this.labelSyncTasksFromSuffix.Name = "labelSyncTasksFromSuffix";
            this.labelSyncTasksFromSuffix.Size = new System.Drawing.Size(66, 13);
            this.labelSyncTasksFromSuffix.TabIndex = 14;
            this.labelSyncTasksFromSuffix.Text = "before today";
            // 
            // cbSyncTasksFromUnits
            // 
            this.cbSyncTasksFromUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncTasksFromUnits.FormattingEnabled = true;
            this.cbSyncTasksFromUnits.Location = new System.Drawing.Point(110, 151);
            this.cbSyncTasksFromUnits.Name = "cbSyncTasksFromUnits";
            this.cbSyncTasksFromUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncTasksFromUnits.TabIndex = 13;
            // 
            // SyncTasksFrom
            // 
            this.SyncTasksFrom.Location = new System.Drawing.Point(56, 152);
            this.SyncTasksFrom.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncTasksFrom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncTasksFrom.Name = "SyncTasksFrom";
            this.SyncTasksFrom.Size = new System.Drawing.Size(48, 20);
            this.SyncTasksFrom.TabIndex = 12;
            this.SyncTasksFrom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncTasksFromPrefix
            // 
            this.labelSyncTasksFromPrefix.Location = new System.Drawing.Point(17, 154);
            this.labelSyncTasksFromPrefix.Name = "labelSyncTasksFromPrefix";
            this.labelSyncTasksFromPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncTasksFromPrefix.TabIndex = 11;
            this.labelSyncTasksFromPrefix.Text = "From:";
            this.labelSyncTasksFromPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // chbSyncTasks
            // 
            this.chbSyncTasks.AutoSize = true;
            this.chbSyncTasks.Checked = true;
            this.chbSyncTasks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbSyncTasks.Location = new System.Drawing.Point(20, 129);
            this.chbSyncTasks.Name = "chbSyncTasks";
            this.chbSyncTasks.Size = new System.Drawing.Size(112, 17);
            this.chbSyncTasks.TabIndex = 10;
            this.chbSyncTasks.Text = "Synchronize &tasks";
            this.chbSyncTasks.UseVisualStyleBackColor = true;
            this.chbSyncTasks.CheckedChanged += new System.EventHandler(this.chbSyncTasks_CheckedChanged);
            // 
            // btnPhoneMapping
            // 
            this.btnPhoneMapping.Location = new System.Drawing.Point(290, 212);
            this.btnPhoneMapping.Name = "btnPhoneMapping";
            this.btnPhoneMapping.Size = new System.Drawing.Size(101, 23);
            this.btnPhoneMapping.TabIndex = 22;
            this.btnPhoneMapping.Text = "Phone &Mapping...";
            this.btnPhoneMapping.UseVisualStyleBackColor = true;
            this.btnPhoneMapping.Click += new System.EventHandler(this.btnPhoneMapping_Click);
            // 
            // tbSyncCategory
            // 
            this.tbSyncCategory.Location = new System.Drawing.Point(290, 266);
            this.tbSyncCategory.Name = "tbSyncCategory";
            this.tbSyncCategory.Size = new System.Drawing.Size(241, 20);
            this.tbSyncCategory.TabIndex = 26;
            // 
            // labelSyncCategory
            // 
            this.labelSyncCategory.Location = new System.Drawing.Point(5, 269);
            this.labelSyncCategory.Name = "labelSyncCategory";
            this.labelSyncCategory.Size = new System.Drawing.Size(280, 13);
            this.labelSyncCategory.TabIndex = 25;
            this.labelSyncCategory.Text = "Synchronize Contacts from Outloo&k Category:";
            this.labelSyncCategory.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbSyncFavoriteList
            // 
            this.cbSyncFavoriteList.CausesValidation = false;
            this.cbSyncFavoriteList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncFavoriteList.FormattingEnabled = true;
            this.cbSyncFavoriteList.Location = new System.Drawing.Point(290, 239);
            this.cbSyncFavoriteList.Name = "cbSyncFavoriteList";
            this.cbSyncFavoriteList.Size = new System.Drawing.Size(241, 21);
            this.cbSyncFavoriteList.Sorted = true;
            this.cbSyncFavoriteList.TabIndex = 24;
            // 
            // labelSyncFavoriteList
            // 
            this.labelSyncFavoriteList.Location = new System.Drawing.Point(5, 242);
            this.labelSyncFavoriteList.Name = "labelSyncFavoriteList";
            this.labelSyncFavoriteList.Size = new System.Drawing.Size(280, 13);
            this.labelSyncFavoriteList.TabIndex = 23;
            this.labelSyncFavoriteList.Text = "Synchronize Address Book entries from Favorite &List:";
            this.labelSyncFavoriteList.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chbSyncContacts
            // 
            this.chbSyncContacts.AutoSize = true;
            this.chbSyncContacts.Checked = true;
            this.chbSyncContacts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbSyncContacts.Location = new System.Drawing.Point(20, 216);
            this.chbSyncContacts.Name = "chbSyncContacts";
            this.chbSyncContacts.Size = new System.Drawing.Size(187, 17);
            this.chbSyncContacts.TabIndex = 21;
            this.chbSyncContacts.Text = "Synchronize Address &Book entries";
            this.chbSyncContacts.UseVisualStyleBackColor = true;
            this.chbSyncContacts.CheckedChanged += new System.EventHandler(this.chbSyncContacts_CheckedChanged);
            // 
            // chbIncludePrivate
            // 
            this.chbIncludePrivate.AutoSize = true;
            this.chbIncludePrivate.Location = new System.Drawing.Point(302, 66);
            this.chbIncludePrivate.Name = "chbIncludePrivate";
            this.chbIncludePrivate.Size = new System.Drawing.Size(162, 17);
            this.chbIncludePrivate.TabIndex = 9;
            this.chbIncludePrivate.Text = "Include &private appointments";
            this.chbIncludePrivate.UseVisualStyleBackColor = true;
            // 
            // labelSyncToSufffix
            // 
            this.labelSyncToSufffix.AutoSize = true;
            this.labelSyncToSufffix.Location = new System.Drawing.Point(197, 93);
            this.labelSyncToSufffix.Name = "labelSyncToSufffix";
            this.labelSyncToSufffix.Size = new System.Drawing.Size(57, 13);
            this.labelSyncToSufffix.TabIndex = 8;
            this.labelSyncToSufffix.Text = "after today";
            // 
            // cbSyncAppToUnits
            // 
            this.cbSyncAppToUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncAppToUnits.FormattingEnabled = true;
            this.cbSyncAppToUnits.Location = new System.Drawing.Point(110, 90);
            this.cbSyncAppToUnits.Name = "cbSyncAppToUnits";
            this.cbSyncAppToUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncAppToUnits.TabIndex = 7;
            // 
            // SyncAppointmentsTo
            // 
            this.SyncAppointmentsTo.Location = new System.Drawing.Point(56, 91);
            this.SyncAppointmentsTo.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncAppointmentsTo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncAppointmentsTo.Name = "SyncAppointmentsTo";
            this.SyncAppointmentsTo.Size = new System.Drawing.Size(48, 20);
            this.SyncAppointmentsTo.TabIndex = 6;
            this.SyncAppointmentsTo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncToPrefix
            // 
            this.labelSyncToPrefix.Location = new System.Drawing.Point(15, 93);
            this.labelSyncToPrefix.Name = "labelSyncToPrefix";
            this.labelSyncToPrefix.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelSyncToPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncToPrefix.TabIndex = 5;
            this.labelSyncToPrefix.Text = "To:";
            this.labelSyncToPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelSyncFromSuffix
            // 
            this.labelSyncFromSuffix.AutoSize = true;
            this.labelSyncFromSuffix.Location = new System.Drawing.Point(197, 67);
            this.labelSyncFromSuffix.Name = "labelSyncFromSuffix";
            this.labelSyncFromSuffix.Size = new System.Drawing.Size(66, 13);
            this.labelSyncFromSuffix.TabIndex = 4;
            this.labelSyncFromSuffix.Text = "before today";
            // 
            // cbSyncAppFromUnits
            // 
            this.cbSyncAppFromUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncAppFromUnits.FormattingEnabled = true;
            this.cbSyncAppFromUnits.Location = new System.Drawing.Point(110, 64);
            this.cbSyncAppFromUnits.Name = "cbSyncAppFromUnits";
            this.cbSyncAppFromUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncAppFromUnits.TabIndex = 3;
            // 
            // SyncAppointmentsFrom
            // 
            this.SyncAppointmentsFrom.Location = new System.Drawing.Point(56, 65);
            this.SyncAppointmentsFrom.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncAppointmentsFrom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncAppointmentsFrom.Name = "SyncAppointmentsFrom";
            this.SyncAppointmentsFrom.Size = new System.Drawing.Size(48, 20);
            this.SyncAppointmentsFrom.TabIndex = 2;
            this.SyncAppointmentsFrom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncFromPrefix
            // 
            this.labelSyncFromPrefix.Location = new System.Drawing.Point(15, 67);
            this.labelSyncFromPrefix.Name = "labelSyncFromPrefix";
            this.labelSyncFromPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncFromPrefix.TabIndex = 1;
            this.labelSyncFromPrefix.Text = "From:";
            this.labelSyncFromPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // chbSyncAppointments
            // 
            this.chbSyncAppointments.AutoSize = true;
            this.chbSyncAppointments.Checked = true;
            this.chbSyncAppointments.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbSyncAppointments.Location = new System.Drawing.Point(20, 42);
            this.chbSyncAppointments.Name = "chbSyncAppointments";
            this.chbSyncAppointments.Size = new System.Drawing.Size(150, 17);
            this.chbSyncAppointments.TabIndex = 1;
            this.chbSyncAppointments.Text = "Synchronize &appointments";
            this.chbSyncAppointments.UseVisualStyleBackColor = true;
            this.chbSyncAppointments.CheckedChanged += new System.EventHandler(this.chbSyncAppointments_CheckedChanged);
            // 
            // gbConflictResolution
            // 
            this.gbConflictResolution.Controls.Add(this.rbOutlookWins);
            this.gbConflictResolution.Controls.Add(this.rbMaxWins);
            this.gbConflictResolution.Location = new System.Drawing.Point(366, 12);
            this.gbConflictResolution.Name = "gbConflictResolution";
            this.gbConflictResolution.Size = new System.Drawing.Size(185, 125);
            this.gbConflictResolution.TabIndex = 1;
            this.gbConflictResolution.TabStop = false;
            this.gbConflictResolution.Text = "Conflict resolution";
            // 
            // rbOutlookWins
            // 
            this.rbOutlookWins.AutoSize = true;
            this.rbOutlookWins.Location = new System.Drawing.Point(15, 55);
            this.rbOutlookWins.Name = "rbOutlookWins";
            this.rbOutlookWins.Size = new System.Drawing.Size(108, 17);
            this.rbOutlookWins.TabIndex = 1;
            this.rbOutlookWins.Text = "O&utlook overrides";
            this.rbOutlookWins.UseVisualStyleBackColor = true;
            // 
            // rbMaxWins
            // 
            this.rbMaxWins.Checked = true;
            this.rbMaxWins.Location = new System.Drawing.Point(15, 22);
            this.rbMaxWins.Name = "rbMaxWins";
            this.rbMaxWins.Size = new System.Drawing.Size(160, 30);
            this.rbMaxWins.TabIndex = 0;
            this.rbMaxWins.TabStop = true;
            this.rbMaxWins.Text = "Valraria C&RM overrides";
            this.rbMaxWins.UseVisualStyleBackColor = true;
            // 
            // chbDeleteOutlookContact
            // 
            this.chbDeleteOutlookContact.AutoSize = true;
            this.chbDeleteOutlookContact.Location = new System.Drawing.Point(20, 292);
            this.chbDeleteOutlookContact.Name = "chbDeleteOutlookContact";
            this.chbDeleteOutlookContact.Size = new System.Drawing.Size(447, 17);
            this.chbDeleteOutlookContact.TabIndex = 27;
            this.chbDeleteOutlookContact.Text = "D&elete the matching Outlook Contact when the Valraria entry is no longer synchr" +
    "onized";
            this.chbDeleteOutlookContact.UseVisualStyleBackColor = true;
            // 
            // MaxSyncOptionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(562, 513);
            this.Controls.Add(this.gbConflictResolution);
            this.Controls.Add(this.gbSyncOptions);
            this.Controls.Add(this.gbSyncFrequency);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MaxSyncOptionsDlg";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Synchronization Options";
            this.gbSyncFrequency.ResumeLayout(false);
            this.gbSyncFrequency.PerformLayout();
            this.gbSyncOptions.ResumeLayout(false);
            this.gbSyncOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksFrom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsFrom)).EndInit();
            this.gbConflictResolution.ResumeLayout(false);
            this.gbConflictResolution.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox gbSyncFrequency;
        private NumBox tbSyncInterval;
        private System.Windows.Forms.RadioButton rbManualSync;
        private System.Windows.Forms.RadioButton rbDailySync;
        private System.Windows.Forms.RadioButton rbHourlySync;
        private System.Windows.Forms.ComboBox cbSyncIntervalUnits;
        private System.Windows.Forms.DateTimePicker dtSyncTime;
        private System.Windows.Forms.GroupBox gbSyncOptions;
        private System.Windows.Forms.CheckBox chbIncludePrivate;
        private System.Windows.Forms.Label labelSyncToSufffix;
        private System.Windows.Forms.ComboBox cbSyncAppToUnits;
        private System.Windows.Forms.NumericUpDown SyncAppointmentsTo;
        private System.Windows.Forms.Label labelSyncToPrefix;
        private System.Windows.Forms.Label labelSyncFromSuffix;
        private System.Windows.Forms.ComboBox cbSyncAppFromUnits;
        private System.Windows.Forms.NumericUpDown SyncAppointmentsFrom;
        private System.Windows.Forms.Label labelSyncFromPrefix;
        private System.Windows.Forms.CheckBox chbSyncAppointments;
        private System.Windows.Forms.GroupBox gbConflictResolution;
        private System.Windows.Forms.RadioButton rbOutlookWins;
        private System.Windows.Forms.RadioButton rbMaxWins;
        private System.Windows.Forms.ComboBox cbSyncFavoriteList;
        private System.Windows.Forms.Label labelSyncFavoriteList;
        private System.Windows.Forms.CheckBox chbSyncContacts;
        private System.Windows.Forms.Label labelSyncCategory;
        private System.Windows.Forms.TextBox tbSyncCategory;
        private System.Windows.Forms.Button btnPhoneMapping;
        private System.Windows.Forms.Label labelSyncTasksToSufffix;
        private System.Windows.Forms.ComboBox cbSyncTasksToUnits;
        private System.Windows.Forms.NumericUpDown SyncTasksTo;
        private System.Windows.Forms.Label labelSyncTasksToPrefix;
        private System.Windows.Forms.Label labelSyncTasksFromSuffix;
        private System.Windows.Forms.ComboBox cbSyncTasksFromUnits;
        private System.Windows.Forms.NumericUpDown SyncTasksFrom;
        private System.Windows.Forms.Label labelSyncTasksFromPrefix;
        private System.Windows.Forms.CheckBox chbSyncTasks;
        private System.Windows.Forms.CheckBox chbCarryForwardTasks;
        private System.Windows.Forms.CheckBox chbIncludePrivateTasks;
        private System.Windows.Forms.CheckBox checkBoxIgnoreMachineName;
        private System.Windows.Forms.CheckBox chbDeleteOutlookContact;
    }
}
