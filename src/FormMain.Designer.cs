using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Media;

namespace KeitaiKeyBoard
{
    public partial class FormMain : System.Windows.Forms.Form
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.listView_History = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip_History = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_Paste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label_Status = new System.Windows.Forms.Label();
            this.button_Version = new System.Windows.Forms.Button();
            this.noFocusButton_Paste = new NoFocusButton();
            this.imeTextBox_Text = new IMETextBox();
            this.noFocusButton_AllClear = new FocusButton();
            this.noFocusButton_WebSearch = new NoFocusButton();
            this.noFocusButton_TextCopy = new NoFocusButton();
            this.noFocusButton_INPUTMODE = new NoFocusButton();
            this.noFocusButton_CLEAR = new NoFocusButton();
            this.noFocusButton_ENTER = new NoFocusButton();
            this.noFocusButton_DOWN = new NoFocusButton();
            this.noFocusButton_RIGHT = new NoFocusButton();
            this.noFocusButton_UP = new NoFocusButton();
            this.noFocusButton_LEFT = new NoFocusButton();
            this.noFocusButton_CONVERT = new NoFocusButton();
            this.noFocusButton_PREV = new NoFocusButton();
            this.noFocusButton_0 = new NoFocusButton();
            this.noFocusButton_DAKUTEN = new NoFocusButton();
            this.noFocusButton_9 = new NoFocusButton();
            this.noFocusButton_8 = new NoFocusButton();
            this.noFocusButton_7 = new NoFocusButton();
            this.noFocusButton_6 = new NoFocusButton();
            this.noFocusButton_5 = new NoFocusButton();
            this.noFocusButton_4 = new NoFocusButton();
            this.noFocusButton_3 = new NoFocusButton();
            this.noFocusButton_2 = new NoFocusButton();
            this.noFocusButton_1 = new NoFocusButton();
            this.noFocusButton_space = new NoFocusButton();
            this.contextMenuStrip_History.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(139, 398);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 28;
            this.label1.Text = "label1";
            this.label1.Visible = false;
            // 
            // listView_History
            // 
            this.listView_History.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView_History.ContextMenuStrip = this.contextMenuStrip_History;
            this.listView_History.FullRowSelect = true;
            this.listView_History.Location = new System.Drawing.Point(11, 169);
            this.listView_History.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.listView_History.Name = "listView_History";
            this.listView_History.Size = new System.Drawing.Size(183, 87);
            this.listView_History.TabIndex = 33;
            this.listView_History.UseCompatibleStateImageBehavior = false;
            this.listView_History.View = System.Windows.Forms.View.Details;
            this.listView_History.DoubleClick += new System.EventHandler(this.listView_History_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "履歴";
            this.columnHeader1.Width = 177;
            // 
            // contextMenuStrip_History
            // 
            this.contextMenuStrip_History.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Paste,
            this.toolStripMenuItem_Clear});
            this.contextMenuStrip_History.Name = "contextMenuStrip_History";
            this.contextMenuStrip_History.Size = new System.Drawing.Size(149, 48);
            this.contextMenuStrip_History.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_History_Opening);
            // 
            // toolStripMenuItem_Paste
            // 
            this.toolStripMenuItem_Paste.Name = "toolStripMenuItem_Paste";
            this.toolStripMenuItem_Paste.Size = new System.Drawing.Size(148, 22);
            this.toolStripMenuItem_Paste.Text = "貼り付け";
            this.toolStripMenuItem_Paste.Click += new System.EventHandler(this.toolStripMenuItem_Paste_Click);
            // 
            // toolStripMenuItem_Clear
            // 
            this.toolStripMenuItem_Clear.Name = "toolStripMenuItem_Clear";
            this.toolStripMenuItem_Clear.Size = new System.Drawing.Size(148, 22);
            this.toolStripMenuItem_Clear.Text = "履歴のクリア";
            this.toolStripMenuItem_Clear.Click += new System.EventHandler(this.toolStripMenuItem_Clear_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(208, 36);
            this.pictureBox1.TabIndex = 35;
            this.pictureBox1.TabStop = false;
            // 
            // label_Status
            // 
            this.label_Status.AutoSize = true;
            this.label_Status.Location = new System.Drawing.Point(9, 39);
            this.label_Status.Name = "label_Status";
            this.label_Status.Size = new System.Drawing.Size(35, 12);
            this.label_Status.TabIndex = 37;
            this.label_Status.Text = "label2";
            // 
            // button_Version
            // 
            this.button_Version.Location = new System.Drawing.Point(75, 602);
            this.button_Version.Name = "button_Version";
            this.button_Version.Size = new System.Drawing.Size(58, 22);
            this.button_Version.TabIndex = 38;
            this.button_Version.Text = "Version";
            this.button_Version.UseVisualStyleBackColor = true;
            this.button_Version.Click += new System.EventHandler(this.button_Version_Click);
            // 
            // noFocusButton_Paste
            // 
            this.noFocusButton_Paste.Location = new System.Drawing.Point(12, 260);
            this.noFocusButton_Paste.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_Paste.Name = "noFocusButton_Paste";
            this.noFocusButton_Paste.Size = new System.Drawing.Size(57, 28);
            this.noFocusButton_Paste.TabIndex = 20;
            this.noFocusButton_Paste.Text = "貼り付け";
            this.noFocusButton_Paste.UseVisualStyleBackColor = true;
            this.noFocusButton_Paste.Click += new System.EventHandler(this.noFocusButton_Paste_Click);
            // 
            // imeTextBox_Text
            // 
            this.imeTextBox_Text.Font = new System.Drawing.Font("MS UI Gothic", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.imeTextBox_Text.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.imeTextBox_Text.Location = new System.Drawing.Point(11, 53);
            this.imeTextBox_Text.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.imeTextBox_Text.Multiline = true;
            this.imeTextBox_Text.Name = "imeTextBox_Text";
            this.imeTextBox_Text.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.imeTextBox_Text.Size = new System.Drawing.Size(183, 112);
            this.imeTextBox_Text.TabIndex = 34;
            this.imeTextBox_Text.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.imeTextBox_Text_KeyPress);
            this.imeTextBox_Text.IMECompositionComplete += new IMETextBox.IMECompleteEventHandler(this.imeTextBox_Text_IMECompositionComplete);
            // 
            // noFocusButton_AllClear
            // 
            this.noFocusButton_AllClear.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.noFocusButton_AllClear.Location = new System.Drawing.Point(139, 260);
            this.noFocusButton_AllClear.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_AllClear.Name = "noFocusButton_AllClear";
            this.noFocusButton_AllClear.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_AllClear.TabIndex = 22;
            this.noFocusButton_AllClear.Text = "全クリア";
            this.noFocusButton_AllClear.UseVisualStyleBackColor = true;
            this.noFocusButton_AllClear.Click += new System.EventHandler(this.noFocusButton_AllClear_Click);
            // 
            // noFocusButton_WebSearch
            // 
            this.noFocusButton_WebSearch.Location = new System.Drawing.Point(139, 293);
            this.noFocusButton_WebSearch.Name = "noFocusButton_WebSearch";
            this.noFocusButton_WebSearch.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_WebSearch.TabIndex = 23;
            this.noFocusButton_WebSearch.Text = "Web検索";
            this.noFocusButton_WebSearch.UseVisualStyleBackColor = true;
            this.noFocusButton_WebSearch.Click += new System.EventHandler(this.noFocusButton_WebSearch_Click);
            // 
            // noFocusButton_TextCopy
            // 
            this.noFocusButton_TextCopy.Location = new System.Drawing.Point(75, 260);
            this.noFocusButton_TextCopy.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_TextCopy.Name = "noFocusButton_TextCopy";
            this.noFocusButton_TextCopy.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_TextCopy.TabIndex = 21;
            this.noFocusButton_TextCopy.Text = "コピー";
            this.noFocusButton_TextCopy.UseVisualStyleBackColor = true;
            this.noFocusButton_TextCopy.Click += new System.EventHandler(this.noFocusButton_TextCopy_Click);
            // 
            // noFocusButton_INPUTMODE
            // 
            this.noFocusButton_INPUTMODE.Location = new System.Drawing.Point(139, 423);
            this.noFocusButton_INPUTMODE.Name = "noFocusButton_INPUTMODE";
            this.noFocusButton_INPUTMODE.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_INPUTMODE.TabIndex = 7;
            this.noFocusButton_INPUTMODE.Text = "カタカナ";
            this.noFocusButton_INPUTMODE.UseVisualStyleBackColor = true;
            this.noFocusButton_INPUTMODE.Click += new System.EventHandler(this.noFocusButton_INPUTMODE_Click);
            // 
            // noFocusButton_CLEAR
            // 
            this.noFocusButton_CLEAR.Location = new System.Drawing.Point(75, 423);
            this.noFocusButton_CLEAR.Name = "noFocusButton_CLEAR";
            this.noFocusButton_CLEAR.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_CLEAR.TabIndex = 6;
            this.noFocusButton_CLEAR.Text = "クリア";
            this.noFocusButton_CLEAR.UseVisualStyleBackColor = true;
            this.noFocusButton_CLEAR.Click += new System.EventHandler(this.noFocusButton_CLEAR_Click);
            // 
            // noFocusButton_ENTER
            // 
            this.noFocusButton_ENTER.Location = new System.Drawing.Point(75, 358);
            this.noFocusButton_ENTER.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_ENTER.Name = "noFocusButton_ENTER";
            this.noFocusButton_ENTER.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_ENTER.TabIndex = 0;
            this.noFocusButton_ENTER.UseVisualStyleBackColor = true;
            this.noFocusButton_ENTER.Click += new System.EventHandler(this.noFocusButton_ENTER_Click);
            // 
            // noFocusButton_DOWN
            // 
            this.noFocusButton_DOWN.Location = new System.Drawing.Point(75, 390);
            this.noFocusButton_DOWN.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_DOWN.Name = "noFocusButton_DOWN";
            this.noFocusButton_DOWN.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_DOWN.TabIndex = 3;
            this.noFocusButton_DOWN.Text = "↓";
            this.noFocusButton_DOWN.UseVisualStyleBackColor = true;
            this.noFocusButton_DOWN.Click += new System.EventHandler(this.noFocusButton_DOWN_Click);
            // 
            // noFocusButton_RIGHT
            // 
            this.noFocusButton_RIGHT.Location = new System.Drawing.Point(139, 358);
            this.noFocusButton_RIGHT.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_RIGHT.Name = "noFocusButton_RIGHT";
            this.noFocusButton_RIGHT.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_RIGHT.TabIndex = 2;
            this.noFocusButton_RIGHT.Text = "→";
            this.noFocusButton_RIGHT.UseVisualStyleBackColor = true;
            this.noFocusButton_RIGHT.Click += new System.EventHandler(this.noFocusButton_RIGHT_Click);
            // 
            // noFocusButton_UP
            // 
            this.noFocusButton_UP.Location = new System.Drawing.Point(75, 326);
            this.noFocusButton_UP.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_UP.Name = "noFocusButton_UP";
            this.noFocusButton_UP.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_UP.TabIndex = 1;
            this.noFocusButton_UP.Text = "↑";
            this.noFocusButton_UP.UseVisualStyleBackColor = true;
            this.noFocusButton_UP.Click += new System.EventHandler(this.noFocusButton_UP_Click);
            // 
            // noFocusButton_LEFT
            // 
            this.noFocusButton_LEFT.Location = new System.Drawing.Point(11, 358);
            this.noFocusButton_LEFT.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_LEFT.Name = "noFocusButton_LEFT";
            this.noFocusButton_LEFT.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_LEFT.TabIndex = 4;
            this.noFocusButton_LEFT.Text = "←";
            this.noFocusButton_LEFT.UseVisualStyleBackColor = true;
            this.noFocusButton_LEFT.Click += new System.EventHandler(this.noFocusButton_LEFT_Click);
            // 
            // noFocusButton_CONVERT
            // 
            this.noFocusButton_CONVERT.Location = new System.Drawing.Point(11, 424);
            this.noFocusButton_CONVERT.Name = "noFocusButton_CONVERT";
            this.noFocusButton_CONVERT.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_CONVERT.TabIndex = 5;
            this.noFocusButton_CONVERT.Text = "変換";
            this.noFocusButton_CONVERT.UseVisualStyleBackColor = true;
            this.noFocusButton_CONVERT.Click += new System.EventHandler(this.noFocusButton_CONVERT_Click);
            // 
            // noFocusButton_PREV
            // 
            this.noFocusButton_PREV.Location = new System.Drawing.Point(139, 565);
            this.noFocusButton_PREV.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_PREV.Name = "noFocusButton_PREV";
            this.noFocusButton_PREV.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_PREV.TabIndex = 19;
            this.noFocusButton_PREV.Text = "前";
            this.noFocusButton_PREV.UseVisualStyleBackColor = true;
            this.noFocusButton_PREV.Click += new System.EventHandler(this.noFocusButton_PREV_Click);
            // 
            // noFocusButton_0
            // 
            this.noFocusButton_0.Location = new System.Drawing.Point(75, 565);
            this.noFocusButton_0.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_0.Name = "noFocusButton_0";
            this.noFocusButton_0.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_0.TabIndex = 18;
            this.noFocusButton_0.Text = "わをん";
            this.noFocusButton_0.UseVisualStyleBackColor = true;
            this.noFocusButton_0.Click += new System.EventHandler(this.noFocusButton0_Click);
            // 
            // noFocusButton_DAKUTEN
            // 
            this.noFocusButton_DAKUTEN.Font = new System.Drawing.Font("MS UI Gothic", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.noFocusButton_DAKUTEN.Location = new System.Drawing.Point(11, 565);
            this.noFocusButton_DAKUTEN.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_DAKUTEN.Name = "noFocusButton_DAKUTEN";
            this.noFocusButton_DAKUTEN.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_DAKUTEN.TabIndex = 17;
            this.noFocusButton_DAKUTEN.Text = "゛゜小文字 ";
            this.noFocusButton_DAKUTEN.UseVisualStyleBackColor = true;
            this.noFocusButton_DAKUTEN.Click += new System.EventHandler(this.noFocusButton_DAKUTEN_Click);
            // 
            // noFocusButton_9
            // 
            this.noFocusButton_9.Location = new System.Drawing.Point(139, 529);
            this.noFocusButton_9.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_9.Name = "noFocusButton_9";
            this.noFocusButton_9.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_9.TabIndex = 16;
            this.noFocusButton_9.Text = "ら";
            this.noFocusButton_9.UseVisualStyleBackColor = true;
            this.noFocusButton_9.Click += new System.EventHandler(this.noFocusButton9_Click);
            // 
            // noFocusButton_8
            // 
            this.noFocusButton_8.Location = new System.Drawing.Point(75, 529);
            this.noFocusButton_8.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_8.Name = "noFocusButton_8";
            this.noFocusButton_8.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_8.TabIndex = 15;
            this.noFocusButton_8.Text = "や";
            this.noFocusButton_8.UseVisualStyleBackColor = true;
            this.noFocusButton_8.Click += new System.EventHandler(this.noFocusButton8_Click);
            // 
            // noFocusButton_7
            // 
            this.noFocusButton_7.Location = new System.Drawing.Point(11, 529);
            this.noFocusButton_7.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_7.Name = "noFocusButton_7";
            this.noFocusButton_7.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_7.TabIndex = 14;
            this.noFocusButton_7.Text = "ま";
            this.noFocusButton_7.UseVisualStyleBackColor = true;
            this.noFocusButton_7.Click += new System.EventHandler(this.noFocusButton7_Click);
            // 
            // noFocusButton_6
            // 
            this.noFocusButton_6.Location = new System.Drawing.Point(139, 493);
            this.noFocusButton_6.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_6.Name = "noFocusButton_6";
            this.noFocusButton_6.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_6.TabIndex = 13;
            this.noFocusButton_6.Text = "は";
            this.noFocusButton_6.UseVisualStyleBackColor = true;
            this.noFocusButton_6.Click += new System.EventHandler(this.noFocusButton6_Click);
            // 
            // noFocusButton_5
            // 
            this.noFocusButton_5.Location = new System.Drawing.Point(75, 493);
            this.noFocusButton_5.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_5.Name = "noFocusButton_5";
            this.noFocusButton_5.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_5.TabIndex = 12;
            this.noFocusButton_5.Text = "な";
            this.noFocusButton_5.UseVisualStyleBackColor = true;
            this.noFocusButton_5.Click += new System.EventHandler(this.noFocusButton5_Click);
            // 
            // noFocusButton_4
            // 
            this.noFocusButton_4.Location = new System.Drawing.Point(11, 493);
            this.noFocusButton_4.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_4.Name = "noFocusButton_4";
            this.noFocusButton_4.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_4.TabIndex = 11;
            this.noFocusButton_4.Text = "た";
            this.noFocusButton_4.UseVisualStyleBackColor = true;
            this.noFocusButton_4.Click += new System.EventHandler(this.noFocusButton4_Click);
            // 
            // noFocusButton_3
            // 
            this.noFocusButton_3.Location = new System.Drawing.Point(139, 457);
            this.noFocusButton_3.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_3.Name = "noFocusButton_3";
            this.noFocusButton_3.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_3.TabIndex = 10;
            this.noFocusButton_3.Text = "さ";
            this.noFocusButton_3.UseVisualStyleBackColor = true;
            this.noFocusButton_3.Click += new System.EventHandler(this.noFocusButton3_Click);
            // 
            // noFocusButton_2
            // 
            this.noFocusButton_2.Location = new System.Drawing.Point(75, 457);
            this.noFocusButton_2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_2.Name = "noFocusButton_2";
            this.noFocusButton_2.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_2.TabIndex = 9;
            this.noFocusButton_2.Text = "か";
            this.noFocusButton_2.UseVisualStyleBackColor = true;
            this.noFocusButton_2.Click += new System.EventHandler(this.noFocusButton2_Click);
            // 
            // noFocusButton_1
            // 
            this.noFocusButton_1.Location = new System.Drawing.Point(11, 457);
            this.noFocusButton_1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.noFocusButton_1.Name = "noFocusButton_1";
            this.noFocusButton_1.Size = new System.Drawing.Size(58, 32);
            this.noFocusButton_1.TabIndex = 8;
            this.noFocusButton_1.Text = "あ";
            this.noFocusButton_1.UseVisualStyleBackColor = true;
            this.noFocusButton_1.Click += new System.EventHandler(this.noFocusButton1_Click);
            // 
            // noFocusButton_space
            // 
            this.noFocusButton_space.Location = new System.Drawing.Point(75, 293);
            this.noFocusButton_space.Name = "noFocusButton_space";
            this.noFocusButton_space.Size = new System.Drawing.Size(58, 28);
            this.noFocusButton_space.TabIndex = 39;
            this.noFocusButton_space.Text = "(空白)";
            this.noFocusButton_space.UseVisualStyleBackColor = true;
            this.noFocusButton_space.Click += new System.EventHandler(this.noFocusButton_space_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(208, 628);
            this.Controls.Add(this.noFocusButton_space);
            this.Controls.Add(this.button_Version);
            this.Controls.Add(this.label_Status);
            this.Controls.Add(this.noFocusButton_Paste);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.imeTextBox_Text);
            this.Controls.Add(this.listView_History);
            this.Controls.Add(this.noFocusButton_AllClear);
            this.Controls.Add(this.noFocusButton_TextCopy);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.noFocusButton_INPUTMODE);
            this.Controls.Add(this.noFocusButton_WebSearch);
            this.Controls.Add(this.noFocusButton_CLEAR);
            this.Controls.Add(this.noFocusButton_ENTER);
            this.Controls.Add(this.noFocusButton_DOWN);
            this.Controls.Add(this.noFocusButton_RIGHT);
            this.Controls.Add(this.noFocusButton_UP);
            this.Controls.Add(this.noFocusButton_LEFT);
            this.Controls.Add(this.noFocusButton_CONVERT);
            this.Controls.Add(this.noFocusButton_PREV);
            this.Controls.Add(this.noFocusButton_0);
            this.Controls.Add(this.noFocusButton_DAKUTEN);
            this.Controls.Add(this.noFocusButton_9);
            this.Controls.Add(this.noFocusButton_8);
            this.Controls.Add(this.noFocusButton_7);
            this.Controls.Add(this.noFocusButton_6);
            this.Controls.Add(this.noFocusButton_5);
            this.Controls.Add(this.noFocusButton_4);
            this.Controls.Add(this.noFocusButton_3);
            this.Controls.Add(this.noFocusButton_2);
            this.Controls.Add(this.noFocusButton_1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "cyvoDex けーたい きーぼーど";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyDown);
            this.contextMenuStrip_History.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region マウスボタンイベント
        /// <summary>
        /// Handles the さ key in hiragana mode: repeated presses cycle the last composed character
        /// through さしすせそ, and otherwise a new さ is appended.
        /// </summary>
        private void Press3Hiragana()
        {
            // IMEコンテキスト取得
            int imeCon = ImmGetContext(imeTextBox_Text.Handle);
            // 文字列取得
            int compLen = ImmGetCompositionString(imeCon, Consts.GCS_COMPSTR, null, 0);

            // Cycle only when the previous key was also さ and a composition string exists; a zero
            // or negative length means nothing is being composed, so a fresh さ is appended.
            if ((activeKey == ActiveLetter.AL_S) && (0 < compLen))
            {
                string lastStr1 = GetImeCompositionString(imeCon, compLen);
                label1.Text = lastStr1;
                char lastChar = getLastChar(lastStr1);
                StringBuilder comStr1 = new StringBuilder(lastStr1);

                // Only the five さ-row characters are replaced; any other last character leaves the
                // string unchanged but it is still written back.
                switch (lastChar)
                {
                    case 'さ':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('し');
                        break;
                    case 'し':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('す');
                        break;
                    case 'す':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('せ');
                        break;
                    case 'せ':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('そ');
                        break;
                    case 'そ':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('さ');
                        break;
                }

                //expense work around for Windows XP.  
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(imeCon, Consts.NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(imeCon, ConversionHiragana, SentencePhrasePredict);
                }

                // The length is in bytes, two per UTF-16 char, so a three-character string passes
                // 6.
                ImmSetCompositionString(imeCon, Consts.SCS_SETSTR, comStr1, comStr1.Length * 2, null, 0);
                // Every ImmGetContext is paired with this release on both branches; an early
                // return added above would leak the context.
                ImmReleaseContext(imeTextBox_Text.Handle, imeCon);
            }
            else
            {
                // 文字列を取得
                string lastStr1 = GetImeCompositionString(imeCon, compLen);
                StringBuilder comStr1 = new StringBuilder(lastStr1);
                comStr1.Append('さ');

                //expense work around for Windows XP.  
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(imeCon, Consts.NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(imeCon, ConversionHiragana, SentencePhrasePredict);
                }

                ImmSetCompositionString(imeCon, Consts.SCS_SETSTR, comStr1, comStr1.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, imeCon);
                // 右矢印キー
                KeySend.SendInputKeyUpDown(0x27);
                // Recording AL_S makes the next さ press cycle instead of appending; other keys are
                // expected to overwrite activeKey so the cycle ends.
                activeKey = ActiveLetter.AL_S;
            }
        }


        /// <summary>
        /// Katakana twin of Press3Hiragana; the cases and appended characters use サシスセソ, and the
        /// Windows XP branch passes a different conversion status value.
        /// </summary>
        private void Press3Katakana()
        {
            // IMEコンテキスト取得
            int imeCon = ImmGetContext(imeTextBox_Text.Handle);
            // 文字列取得
            int compLen = ImmGetCompositionString(imeCon, Consts.GCS_COMPSTR, null, 0);

            // The same rule as hiragana mode: cycle only on a repeated さ key with a non-empty
            // composition.
            if ((activeKey == ActiveLetter.AL_S) && (0 < compLen))
            {
                string lastStr1 = GetImeCompositionString(imeCon, compLen);
                label1.Text = lastStr1;
                char lastChar = getLastChar(lastStr1);
                StringBuilder comStr1 = new StringBuilder(lastStr1);

                switch (lastChar)
                {
                    case 'サ':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('シ');
                        break;
                    case 'シ':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('ス');
                        break;
                    case 'ス':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('セ');
                        break;
                    case 'セ':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('ソ');
                        break;
                    case 'ソ':
                        comStr1.Remove(comStr1.Length - 1, 1);
                        comStr1.Append('サ');
                        break;
                }

                //expense work around for Windows XP.  
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(imeCon, Consts.NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(imeCon, ConversionKatakana, SentencePhrasePredict);
                }

                // Byte length again, two per char.
                ImmSetCompositionString(imeCon, Consts.SCS_SETSTR, comStr1, comStr1.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, imeCon);
            }
            else
            {
                // 文字列を取得
                string lastStr1 = GetImeCompositionString(imeCon, compLen);
                StringBuilder comStr1 = new StringBuilder(lastStr1);
                comStr1.Append('サ');

                //expense work around for Windows XP.  
                if (Consts.WinXP == 1)
                {
                    ImmNotifyIME(imeCon, Consts.NI_COMPOSITIONSTR, CPS_CANCEL, 0);
                    ImmSetConversionStatus(imeCon, ConversionKatakana, SentencePhrasePredict);
                }

                ImmSetCompositionString(imeCon, Consts.SCS_SETSTR, comStr1, comStr1.Length * 2, null, 0);
                ImmReleaseContext(imeTextBox_Text.Handle, imeCon);
                // 右矢印キー
                KeySend.SendInputKeyUpDown(0x27);
                // Set after the new character is committed, so the next press cycles it.
                activeKey = ActiveLetter.AL_S;
            }
        }
        #endregion
    }
}
