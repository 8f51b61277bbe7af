using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalbeNia.Controller;

namespace TalbeNia.View
{
    public class RemoconView : Form
    {
        #region 디자인 관련 코드

        private IContainer components = null;
        public MultiSelectListView _uiUnitList;
        private GroupBox groupBox1;
        private UltraButton _uiOperAutoButton;
        private UltraButton _uiOperCoolButton;
        private UltraButton _uiOperHeatButton;
        private UltraButton _uiOperFanButton;
        private UltraButton _uiOperDryButton;
        private GroupBox groupBox2;
        private UltraButton _uiFanHighButton;
        private UltraButton _uiFanMiddleButton;
        private UltraButton _uiFanLowButton;
        private UltraButton _uiFanAutoButton;
        private GroupBox groupBox3;
        private UltraButton _uiTempUpButton;
        private UltraButton _uiTempDownButton;
        private RichTextBox _uiTempTextBox;
        private CheckBox checkBox_IndivisualAccess;
        private CheckBox CheckBox_AllSelect;
        private UltraButton _uiOnButton;
        private UltraButton _uiOffButton;
        private GroupBox groupBox4;
        private UltraButton _uiOperAutoVentButton;
        private UltraButton _uiOperSleepButton;
        private UltraButton _uiOperAirFreshButton;
        private UltraButton _uiOperExchangeVentButton;
        private UltraButton _uiOperNormalVentButton;

        private Operation _opMode = Operation.AUTO;

      private ArrayList _seletectDevice;
        private RemoconController _remoconController;
        private FanSpeed _fanSpeed;
        private int _setTemp;
        private bool _setIndivisual;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoconView));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._uiOperDryButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperFanButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperHeatButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperCoolButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperAutoButton = new Infragistics.Win.Misc.UltraButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._uiFanHighButton = new Infragistics.Win.Misc.UltraButton();
            this._uiFanMiddleButton = new Infragistics.Win.Misc.UltraButton();
            this._uiFanLowButton = new Infragistics.Win.Misc.UltraButton();
            this._uiFanAutoButton = new Infragistics.Win.Misc.UltraButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._uiTempTextBox = new System.Windows.Forms.RichTextBox();
            this._uiTempDownButton = new Infragistics.Win.Misc.UltraButton();
            this._uiTempUpButton = new Infragistics.Win.Misc.UltraButton();
            this.checkBox_IndivisualAccess = new System.Windows.Forms.CheckBox();
            this.CheckBox_AllSelect = new System.Windows.Forms.CheckBox();
            this._uiOnButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOffButton = new Infragistics.Win.Misc.UltraButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this._uiOperAutoVentButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperSleepButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperAirFreshButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperExchangeVentButton = new Infragistics.Win.Misc.UltraButton();
            this._uiOperNormalVentButton = new Infragistics.Win.Misc.UltraButton();
            this._uiUnitList = new TalbeNia.View.MultiSelectListView();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._uiOperDryButton);
            this.groupBox1.Controls.Add(this._uiOperFanButton);
            this.groupBox1.Controls.Add(this._uiOperHeatButton);
            this.groupBox1.Controls.Add(this._uiOperCoolButton);
            this.groupBox1.Controls.Add(this._uiOperAutoButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _uiOperDryButton
            // 
            this._uiOperDryButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperDryButton, "_uiOperDryButton");
            this._uiOperDryButton.Name = "_uiOperDryButton";
            this._uiOperDryButton.UseAppStyling = false;
            this._uiOperDryButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperDryButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperDryButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperFanButton
            // 
            this._uiOperFanButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperFanButton, "_uiOperFanButton");
            this._uiOperFanButton.Name = "_uiOperFanButton";
            this._uiOperFanButton.UseAppStyling = false;
            this._uiOperFanButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperFanButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperFanButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperHeatButton
            // 
            this._uiOperHeatButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperHeatButton, "_uiOperHeatButton");
            this._uiOperHeatButton.Name = "_uiOperHeatButton";
            this._uiOperHeatButton.UseAppStyling = false;
            this._uiOperHeatButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperHeatButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperHeatButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperCoolButton
            // 
            this._uiOperCoolButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperCoolButton, "_uiOperCoolButton");
            this._uiOperCoolButton.Name = "_uiOperCoolButton";
            this._uiOperCoolButton.UseAppStyling = false;
            this._uiOperCoolButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperCoolButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperCoolButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperAutoButton
            // 
            this._uiOperAutoButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperAutoButton, "_uiOperAutoButton");
            this._uiOperAutoButton.Name = "_uiOperAutoButton";
            this._uiOperAutoButton.UseAppStyling = false;
            this._uiOperAutoButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperAutoButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperAutoButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._uiFanHighButton);
            this.groupBox2.Controls.Add(this._uiFanMiddleButton);
            this.groupBox2.Controls.Add(this._uiFanLowButton);
            this.groupBox2.Controls.Add(this._uiFanAutoButton);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // _uiFanHighButton
            // 
            this._uiFanHighButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiFanHighButton, "_uiFanHighButton");
            this._uiFanHighButton.Name = "_uiFanHighButton";
            this._uiFanHighButton.UseAppStyling = false;
            this._uiFanHighButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanHighButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanHighButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiFanMiddleButton
            // 
            this._uiFanMiddleButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiFanMiddleButton, "_uiFanMiddleButton");
            this._uiFanMiddleButton.Name = "_uiFanMiddleButton";
            this._uiFanMiddleButton.UseAppStyling = false;
            this._uiFanMiddleButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanMiddleButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanMiddleButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiFanLowButton
            // 
            this._uiFanLowButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiFanLowButton, "_uiFanLowButton");
            this._uiFanLowButton.Name = "_uiFanLowButton";
            this._uiFanLowButton.UseAppStyling = false;
            this._uiFanLowButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanLowButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanLowButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiFanAutoButton
            // 
            this._uiFanAutoButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiFanAutoButton, "_uiFanAutoButton");
            this._uiFanAutoButton.Name = "_uiFanAutoButton";
            this._uiFanAutoButton.UseAppStyling = false;
            this._uiFanAutoButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanAutoButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiFanAutoButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this._uiTempTextBox);
            this.groupBox3.Controls.Add(this._uiTempDownButton);
            this.groupBox3.Controls.Add(this._uiTempUpButton);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // _uiTempTextBox
            // 
            resources.ApplyResources(this._uiTempTextBox, "_uiTempTextBox");
            this._uiTempTextBox.Name = "_uiTempTextBox";
            this._uiTempTextBox.ReadOnly = true;
            // 
            // _uiTempDownButton
            // 
            appearance1.ImageBackground = global::TalbeNia.Remocon.Properties.Resources.downArrow;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this._uiTempDownButton.Appearance = appearance1;
            this._uiTempDownButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
            resources.ApplyResources(this._uiTempDownButton, "_uiTempDownButton");
            this._uiTempDownButton.Name = "_uiTempDownButton";
            appearance3.ImageBackground = global::TalbeNia.Remocon.Properties.Resources.downArrowPressed;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            this._uiTempDownButton.PressedAppearance = appearance3;
            this._uiTempDownButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiTempDownButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiTempUpButton
            // 
            appearance2.ImageBackground = global::TalbeNia.Remocon.Properties.Resources.upArrow1;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this._uiTempUpButton.Appearance = appearance2;
            this._uiTempUpButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
            resources.ApplyResources(this._uiTempUpButton, "_uiTempUpButton");
            this._uiTempUpButton.Name = "_uiTempUpButton";
            appearance4.ImageBackground = global::TalbeNia.Remocon.Properties.Resources.upArrowPressed;
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            this._uiTempUpButton.PressedAppearance = appearance4;
            this._uiTempUpButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiTempUpButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // checkBox_IndivisualAccess
            // 
            resources.ApplyResources(this.checkBox_IndivisualAccess, "checkBox_IndivisualAccess");
            this.checkBox_IndivisualAccess.Name = "checkBox_IndivisualAccess";
            this.checkBox_IndivisualAccess.UseVisualStyleBackColor = true;
            this.checkBox_IndivisualAccess.CheckStateChanged += new System.EventHandler(this.checkBox_IndivisualAccess_CheckStateChanged);
            // 
            // CheckBox_AllSelect
            // 
            resources.ApplyResources(this.CheckBox_AllSelect, "CheckBox_AllSelect");
            this.CheckBox_AllSelect.Name = "CheckBox_AllSelect";
            this.CheckBox_AllSelect.UseVisualStyleBackColor = true;
            this.CheckBox_AllSelect.CheckedChanged += new System.EventHandler(this.CheckBox_AllSelect_CheckedChanged);
            this.CheckBox_AllSelect.CheckStateChanged += new System.EventHandler(this.CheckBox_AllSelect_CheckStateChanged);
            // 
            // _uiOnButton
            // 
            this._uiOnButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOnButton, "_uiOnButton");
            this._uiOnButton.Name = "_uiOnButton";
            this._uiOnButton.UseAppStyling = false;
            this._uiOnButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOnButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOffButton
            // 
            this._uiOffButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOffButton, "_uiOffButton");
            this._uiOffButton.Name = "_uiOffButton";
            this._uiOffButton.UseAppStyling = false;
            this._uiOffButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOffButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this._uiOperAutoVentButton);
            this.groupBox4.Controls.Add(this._uiOperSleepButton);
            this.groupBox4.Controls.Add(this._uiOperAirFreshButton);
            this.groupBox4.Controls.Add(this._uiOperExchangeVentButton);
            this.groupBox4.Controls.Add(this._uiOperNormalVentButton);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // _uiOperAutoVentButton
            // 
            this._uiOperAutoVentButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperAutoVentButton, "_uiOperAutoVentButton");
            this._uiOperAutoVentButton.Name = "_uiOperAutoVentButton";
            this._uiOperAutoVentButton.UseAppStyling = false;
            this._uiOperAutoVentButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperAutoVentButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperAutoVentButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperSleepButton
            // 
            this._uiOperSleepButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperSleepButton, "_uiOperSleepButton");
            this._uiOperSleepButton.Name = "_uiOperSleepButton";
            this._uiOperSleepButton.UseAppStyling = false;
            this._uiOperSleepButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperSleepButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperSleepButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperAirFreshButton
            // 
            this._uiOperAirFreshButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperAirFreshButton, "_uiOperAirFreshButton");
            this._uiOperAirFreshButton.Name = "_uiOperAirFreshButton";
            this._uiOperAirFreshButton.UseAppStyling = false;
            this._uiOperAirFreshButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperAirFreshButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperAirFreshButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperExchangeVentButton
            // 
            this._uiOperExchangeVentButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperExchangeVentButton, "_uiOperExchangeVentButton");
            this._uiOperExchangeVentButton.Name = "_uiOperExchangeVentButton";
            this._uiOperExchangeVentButton.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            this._uiOperExchangeVentButton.UseAppStyling = false;
            this._uiOperExchangeVentButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperExchangeVentButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperExchangeVentButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiOperNormalVentButton
            // 
            this._uiOperNormalVentButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsSoftCommand;
            resources.ApplyResources(this._uiOperNormalVentButton, "_uiOperNormalVentButton");
            this._uiOperNormalVentButton.Name = "_uiOperNormalVentButton";
            this._uiOperNormalVentButton.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            this._uiOperNormalVentButton.UseAppStyling = false;
            this._uiOperNormalVentButton.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperNormalVentButton.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._uiOperNormalVentButton.Click += new System.EventHandler(this.ControlButton_Click);
            // 
            // _uiUnitList
            // 
            this._uiUnitList.FullRowSelect = true;
            this._uiUnitList.HideSelection = false;
            resources.ApplyResources(this._uiUnitList, "_uiUnitList");
            this._uiUnitList.Name = "_uiUnitList";
            this._uiUnitList.UseCompatibleStateImageBehavior = false;
            this._uiUnitList.View = System.Windows.Forms.View.Details;
            this._uiUnitList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this._uiUnitList_ItemSelectionChanged);
            this._uiUnitList.Leave += new System.EventHandler(this._uiUnitList_Leave);
            // 
            // RemoconView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this._uiOffButton);
            this.Controls.Add(this._uiOnButton);
            this.Controls.Add(this.CheckBox_AllSelect);
            this.Controls.Add(this.checkBox_IndivisualAccess);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._uiUnitList);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoconView";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RemoteControllerUI_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion

        public int SetTemp
        {
            get { return _setTemp; }
            set
            {
                _setTemp = value;
                _uiTempTextBox.Text = _setTemp.ToString();
            }
        }

        public RemoconView(RemoconController remoconController)
        {
            InitializeComponent();

            _remoconController = remoconController;

            _seletectDevice = new ArrayList();
            _fanSpeed = FanSpeed.AUTO;
            _setTemp = 0;
            _setIndivisual = false;
            SetUnSelectAllButton();
        }

        public void Initialize()
        {
            _seletectDevice.Clear();
        }

        private void RemoteControllerUI_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing by the user only hides the window, so it can be shown again; the program's
            // own closing (application exit, shutdown) goes through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;

                this.Hide();
            }
        }

        private void TempButton_Click(object sender, EventArgs e)
        {
            if (sender == _uiTempUpButton)
            {
                SetTemp = _remoconController.SetTempUp(SetTemp);
            }
            else
            {
                SetTemp = _remoconController.SetTempDown(SetTemp);
            }
        }

        private void SetFanButtonAppearaceToHottracked(FanSpeed fanspeed)
        {
            _fanSpeed = fanspeed;

            switch (fanspeed)
            {
                case FanSpeed.AUTO:
                    _uiFanAutoButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiFanAutoButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiFanHighButton.Appearance.Reset();
                    _uiFanLowButton.Appearance.Reset();
                    _uiFanMiddleButton.Appearance.Reset();
                    break;
                case FanSpeed.HIGH:
                    _uiFanHighButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiFanHighButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiFanAutoButton.Appearance.Reset();
                    _uiFanLowButton.Appearance.Reset();
                    _uiFanMiddleButton.Appearance.Reset();
                    break;
                case FanSpeed.LOW:
                    _uiFanLowButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiFanLowButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiFanAutoButton.Appearance.Reset();
                    _uiFanHighButton.Appearance.Reset();
                    _uiFanMiddleButton.Appearance.Reset();
                    break;
                case FanSpeed.MIDDLE:
                    _uiFanMiddleButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiFanMiddleButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiFanAutoButton.Appearance.Reset();
                    _uiFanHighButton.Appearance.Reset();
                    _uiFanLowButton.Appearance.Reset();
                    break;
            }
        }

        private void SetOperButtonAppearaceToHottracked(Operation oper)
        {
            _opMode = oper;

            switch (oper)
            {
                case Operation.AUTO:
                    _uiOperAutoButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperAutoButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.COOL:
                    _uiOperCoolButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperCoolButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.DRY:
                    _uiOperDryButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperDryButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.FAN:
                    _uiOperFanButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperFanButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.HEAT:
                    _uiOperHeatButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperHeatButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.AIRFRESH:
                    _uiOperAirFreshButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperAirFreshButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.AUTOVENT:
                    _uiOperAutoVentButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperAutoVentButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.EXCHANGEVENT:
                    _uiOperExchangeVentButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperExchangeVentButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.NORMALVENT:
                    _uiOperNormalVentButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperNormalVentButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperSleepButton.Appearance.Reset();
                    break;
                case Operation.SLEEP:
                    _uiOperSleepButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOperSleepButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOperHeatButton.Appearance.Reset();
                    _uiOperAutoButton.Appearance.Reset();
                    _uiOperCoolButton.Appearance.Reset();
                    _uiOperDryButton.Appearance.Reset();
                    _uiOperFanButton.Appearance.Reset();
                    _uiOperAirFreshButton.Appearance.Reset();
                    _uiOperAutoVentButton.Appearance.Reset();
                    _uiOperExchangeVentButton.Appearance.Reset();
                    _uiOperNormalVentButton.Appearance.Reset();
                    break;
            }
        }

        private void SetOnOffButtonAppearaceToHottracked(bool isOn, bool isOper)
        {
            if( isOper )
            {
                if( isOn)
                {
                    _uiOnButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOnButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOffButton.Appearance.Reset();
                }
                else
                {
                    _uiOffButton.Appearance.BackColor = System.Drawing.Color.SkyBlue;
                    _uiOffButton.Appearance.BackColor2 = System.Drawing.Color.SkyBlue;

                    _uiOnButton.Appearance.Reset();
                }
            }
        }

        private void ControlButton_Click(object sender, EventArgs e)
        {
            bool _onOffState = true;
            bool _onOffFunction = false;

            if (sender == _uiOperAutoButton)
            {
                _opMode = Operation.AUTO;
            }
            else if (sender == _uiOperCoolButton)
            {
                _opMode = Operation.COOL;
                if (SetTemp < 18)
                    SetTemp = 18;
            }
            else if (sender == _uiOperDryButton)
            {
                _opMode = Operation.DRY;
            }
            else if (sender == _uiOperFanButton)
            {
                _opMode = Operation.FAN;
            }
            else if (sender == _uiOperHeatButton)
            {
                _opMode = Operation.HEAT;
            }
            else if (sender == _uiOperAirFreshButton)
            {
                _opMode = Operation.AIRFRESH;
            }
            else if (sender == _uiOperAutoVentButton)
            {
                _opMode = Operation.AUTOVENT;
            }
            else if (sender == _uiOperExchangeVentButton)
            {
                _opMode = Operation.EXCHANGEVENT;
            }
            else if (sender == _uiOperNormalVentButton)
            {
                _opMode = Operation.NORMALVENT;
            }
            else if (sender == _uiOperSleepButton)
            {
                _opMode = Operation.SLEEP;
            }
            else if (sender == _uiFanAutoButton)
            {
                _fanSpeed = FanSpeed.AUTO;
            }
            else if (sender == _uiFanHighButton)
            {
                _fanSpeed = FanSpeed.HIGH;
            }
            else if (sender == _uiFanLowButton)
            {
                _fanSpeed = FanSpeed.LOW;
            }
            else if (sender == _uiFanMiddleButton)
            {
                _fanSpeed = FanSpeed.MIDDLE;
            }
            else if (sender == _uiTempUpButton)
            {
                SetTemp = _remoconController.SetTempUp(SetTemp);
            }
            else if (sender == _uiTempDownButton)
            {
               SetTemp = _remoconController.SetTempDown(SetTemp);
            }
            else if (sender == _uiOnButton)
            {
               _onOffFunction = true;
               _onOffState = true;
            }
            else if (sender == _uiOffButton)
            {
                _onOffFunction = true;
                _onOffState = false;
            }

            if (_remoconController.ExecuteRemocon(_seletectDevice, _setIndivisual, _setTemp, _opMode, _fanSpeed, _onOffState, _onOffFunction) == true)
            {
                SetOperButtonAppearaceToHottracked(_opMode);
                SetFanButtonAppearaceToHottracked(_fanSpeed);
                SetOnOffButtonAppearaceToHottracked(_onOffState, _onOffFunction);
            }
        }

        private void _uiUnitList_ItemSelectionChanged(Object sender, ListViewItemSelectionChangedEventArgs e)
        {
            _seletectDevice.Clear();

            foreach (ListViewItem lvi in (sender as ListView).SelectedItems)
            {
                _seletectDevice.Add(lvi.Name);
            }

            DisplayDeviceStatus();

        }
        
        public void DisplayDeviceStatus()
        {
            if (_seletectDevice.Count > 0)
            {
                String deviceid;

                deviceid = (string)_seletectDevice[0];
                bool onOff = true;
                Operation operMode;
                FanSpeed fanSpeed;
                int setTemp = 0;

                _remoconController.GetDeviceStatus(deviceid, out onOff, out operMode, out setTemp, out fanSpeed);

                SetFanButtonAppearaceToHottracked(fanSpeed);
                SetOperButtonAppearaceToHottracked(operMode);
                SetOnOffButtonAppearaceToHottracked(onOff, true);
                SetTemp = setTemp;
            }
            else
            {
                SetUnSelectAllButton();
            }
        }

        private void SetUnSelectAllButton()
        {
            _uiFanAutoButton.Appearance.Reset();
            _uiFanHighButton.Appearance.Reset();
            _uiFanLowButton.Appearance.Reset();
            _uiFanMiddleButton.Appearance.Reset();

            _uiOperAutoButton.Appearance.Reset();
            _uiOperCoolButton.Appearance.Reset();
            _uiOperDryButton.Appearance.Reset();
            _uiOperFanButton.Appearance.Reset();
            _uiOperHeatButton.Appearance.Reset();

            _uiOperAirFreshButton.Appearance.Reset();
            _uiOperAutoVentButton.Appearance.Reset();
            _uiOperExchangeVentButton.Appearance.Reset();
            _uiOperNormalVentButton.Appearance.Reset();
            _uiOperSleepButton.Appearance.Reset();

            _uiOnButton.Appearance.Reset();
            _uiOffButton.Appearance.Reset();

            SetTemp = 0;
        }

        private void CheckBox_AllSelect_CheckStateChanged(object sender, EventArgs e)
        {
            if (CheckBox_AllSelect.Checked)
            {
                _remoconController.SelectAllIndoor();
            }
            else
            {
                _remoconController.DeSelectAllIndoor();
            }
        }

        private void checkBox_IndivisualAccess_CheckStateChanged(object sender, EventArgs e)
        {
            _setIndivisual = checkBox_IndivisualAccess.Checked;
        }

        private void checkBox_IndivisualAccess_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void CheckBox_AllSelect_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void _uiUnitList_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void _uiUnitList_Leave(object sender, EventArgs e)
        {
            _uiUnitList.Focus();
        }

}
}
