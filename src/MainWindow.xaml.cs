/*
 * The main window: it hosts the profile and analysis panes, the grid view, the wave-train view
 * and the eccentricity and diameter curves, and binds every command of CustomCommands to the code
 * that does the job. Views call back through UpdateView, SwitchProfilePic, UpdateLeftSide and
 * ChangeRulerScale; their bubbling events (a depth chosen, data changed) keep the curves and the
 * results in step. The panes' edits are written to the file before a save, export or print.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarroRa.Control.Report;
using GarroRa.Model.Report.CustomTemplate;

namespace GarroRa
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Passed as the page layout to both the preview window and direct printing, so both
        /// produce the same pages.
        /// </summary>
        private const string ReportDocumentXaml = "\\Control\\Print\\ReportDocument.xaml";
        private const string SourceFileFilter = "AQO (*.AQO)|*.AQO";
        private const string WordFileFilter = "Word (*.doc)|*.doc|Word (*.docx)|*.docx";
        private const string BitmapFileFilter = "BMP (*.bmp)|*.bmp";
        private const string ExcelFileFilter = "Excel (*.xlsx)|*.xlsx";

        public MainWindow()
        {
            InitializeComponent();
            // Registers a CommandBinding for each CustomCommands entry before events and menu
            // state are set up; BindCommands decides which commands need an open file.
            BindCommands();

            // 剖面信息与分析信息的孔型互相通知
            profileInfoStaff.HoleTypeChangedEvent += analizedExportStaff.HandleHoleTypeChanged;
            // The two panes forward hole-type changes to each other, so a change made in either
            // one shows in both.
            analizedExportStaff.HoleTypeChangedEvent += profileInfoStaff.ChangeHoleShape;
            // 孔状图的误差修正菜单
            gridPicStaff.holelinepic1.ImproveErrorEvent += profileInfoStaff.DoImproveErr;
            // Both hole-line pictures raise the same error-correction request, and the profile
            // pane handles both.
            gridPicStaff.holelinepic2.ImproveErrorEvent += profileInfoStaff.DoImproveErr;

            // 视图里选中的深度和改变的数据（表格、孔状图、信号图、波列图、曲线），子控件处理过的也接收
            AddHandler(GridUnitStaff.MySelectItemChangedEvent, new RoutedPropertyChangedEventHandler<object>(OnSelectedDepthChanged), true);
            // The final true (handledEventsToo) makes the window receive these routed events even
            // after a child control has marked them handled. Both selection events share one
            // handler.
            AddHandler(MyBaseStaff.SelectedIndexChangedEvent, new RoutedPropertyChangedEventHandler<object>(OnSelectedDepthChanged), true);
            AddHandler(GridUnitStaff.DatasChangedEvent, new RoutedEventHandler(OnDatasChanged), true);
            // OnDatasChanged takes plain RoutedEventArgs, so it can also serve the
            // property-changed events; their old and new values are ignored.
            AddHandler(SingeWaveStaff.VoiceTChangedEvent, new RoutedPropertyChangedEventHandler<object>(OnDatasChanged), true);
            AddHandler(HoleLineStaff.HoleLineLstChangedEvent, new RoutedPropertyChangedEventHandler<object>(OnDatasChanged), true);

            // Fills the custom-report menu at start-up; ImportReportTemplate and
            // ReportTemplateManager later add items to this same menu and remove them from it.
            CCustomReportMenuItemManager.QueryCustomMenu(customReportMenu);
            // The check marks start from the helper's current flags, and the matching commands
            // copy the marks back when they are toggled.
            menuCurveSmooth.IsChecked = App.WaveHandleHelper.IsSmooth;
            menuTJoinA.IsChecked = App.WaveHandleHelper.IsTJoinA;
            menuWaveMagnify.IsChecked = App.WaveHandleHelper.IsEnableManigy;
            // Shows either the grid or the wave view according to the stored display mode, before
            // any file is loaded.
            ShowViewMode();
            // ContentRendered is raised after the window's first render, so the screen scale is
            // read once the window is actually on screen.
            ContentRendered += (s, e) => MyHelper.GetScreenScaleRate();
        }

        #region public

        /// <summary>
        /// 2：波形数据重新处理后；3：深度改变后；enumUpdatePara_OnlyWaveDataInterception：截取之后
        /// </summary>
        public void UpdateView(int what)
        {
            // With no file open there is nothing to redraw, so callers may call this at any time.
            if (!App.myAppFile.IsOpenFile)
            {
                return;
            }
            // This branch runs first so that the selected depth already lies inside the new range
            // before the grid reloads and the curves take their selection.
            if (what == (int)enumUpdateParm.enumUpdatePara_OnlyWaveDataInterception)
            {
                // 截取范围改变：选中的深度移入范围，两栏的测试长度随之改变
                UpdateInterception();
                profileInfoStaff.ChangedTestDepth(App.myAppFile.Analysizeres.TestLength);
                analizedExportStaff.ChangedTestDepth(App.myAppFile.Analysizeres.TestLength);
            }
            // Any code other than 2, including 3, reloads the grid; code 2 only redraws the rows
            // it already has.
            if (what != 2)
            {
                // 深度个数或截取范围改变，表格按新的范围重新装载
                gridPicStaff.HandleOpenFile();
            }
            gridPicStaff.UpdateView(2);
            deepPicStaff.UpdateView();

            // 偏心度与孔径曲线的深度范围随截取范围
            int head, tail;
            // HoleDeep spans only the exported range. For example, head 20, tail 220 and ShiftStep
            // 2 give (220 - 20) * 2 = 400.
            App.myAppFile.GetExportDepthRange(out head, out tail);
            eccentricityControl.ecctriStaff.HoleDeep = (tail - head) * App.myAppFile.ShiftStep;
            diameterControl.diaStaff.HoleDeep = (tail - head) * App.myAppFile.ShiftStep;
            // The selection is set before each curve's UpdateView, so each curve draws its marker
            // at the current depth.
            eccentricityControl.SetSelectIndex(App.myAppFile.SelectedIndex);
            diameterControl.SetSelectIndex(App.myAppFile.SelectedIndex);
            eccentricityControl.UpdateView();
            diameterControl.UpdateView();
            profileInfoStaff.UpdateResultAna();
        }

        /// <summary>
        /// 显示刻度比例（0~10）作用于波列图的幅值范围（GainArea，同为0~10）
        /// </summary>
        public void ChangeRulerScale()
        {
            App.DisplaySetting.GainArea = App.WaveHandleHelper.DisplayRulerScale;
            // Code 2 redraws the views with the new gain range without reloading the grid.
            UpdateView(2);
        }

        public void SwitchProfilePic(int index)
        {
            gridPicStaff.SwicthGrid(index);
            // The wave-train view is redrawn after the grid has switched to the profile at index.
            deepPicStaff.UpdateView();
        }

        /// <summary>
        /// 0：剖面信息，1：分析信息，其它：两者，均从文件重新读取
        /// </summary>
        public void UpdateLeftSide(int index)
        {
            if (index != 1)
            {
                // true reloads the pane from the file; ApplyPaneEdits passes false to write the
                // pane into the file instead.
                profileInfoStaff.UpdateProfileInfo(true);
            }
            if (index != 0)
            {
                analizedExportStaff.UpdateAnlizedInfo(true);
            }
        }

        #endregion

        #region commands

        private void BindCommands()
        {
            // Opening a raw .AQO file and opening a result file both go through OpenDataFile; they
            // differ only in the dialog title, the filter and the default extension.
            Bind(CustomCommands.OpenFileCommand, () => OpenDataFile(FileDialogHelper.GetOpenFilePath(CustomCommands.OpenFileCommand.Text, SourceFileFilter, "AQO")));
            Bind(CustomCommands.OpenResultCommand, () => OpenDataFile(FileDialogHelper.GetOpenFilePath(CustomCommands.OpenResultCommand.Text, ResultFileFilter, "AQD")));
            // The save commands are enabled only while a file is open; SaveResultCommand and
            // SaveAsCommand both run the same SaveAs.
            Bind(CustomCommands.QuickSaveCommand, QuickSave, IsOpenFile);
            Bind(CustomCommands.SaveResultCommand, SaveAs, IsOpenFile);
            Bind(CustomCommands.SaveAsCommand, SaveAs, IsOpenFile);
            // Close raises OnClosing, which writes the pane edits and lets the application deal
            // with an unsaved file.
            Bind(CustomCommands.QuitCommand, Close);

            Bind(CustomCommands.PrintContenCommand, () => ShowDialog(new PrintContextSetting()));
            Bind(CustomCommands.PrintPageSettingCommand, () => ShowDialog(new PrintPageSetting()));
            Bind(CustomCommands.PrintSettingCommand, PrintPreviewWindow.PrinterSetting);
            Bind(CustomCommands.PrintPreviewCommand, PrintPreview);
            Bind(CustomCommands.PrintCommand, Print);

            Bind(CustomCommands.LanguageZHCNCommand, () => SwitchLanguage("zh-CN"));
            Bind(CustomCommands.LanguageENUSCommand, () => SwitchLanguage("en-US"));

            // Undo and redo report whether they did anything, and AfterUndoOrRedo refreshes only
            // in that case. CanUndo and CanRedo disable the commands when there is nothing to undo
            // or redo.
            Bind(CustomCommands.UndoCommand, () => AfterUndoOrRedo(App.UndoOrRedo.Undo()), () => App.UndoOrRedo.CanUndo());
            Bind(CustomCommands.RedoCommand, () => AfterUndoOrRedo(App.UndoOrRedo.Redo()), () => App.UndoOrRedo.CanRedo());
            Bind(CustomCommands.GuanXieCommand, gridPicStaff.SureGuanXie, () => App.WaveHandleHelper.IsGuanXieOKEnable);

            Bind(CustomCommands.ToolBarCommand, () => ToggleVisibility(toolBar));
            Bind(CustomCommands.StatusBarCommand, () => ToggleVisibility(statusBar));
            Bind(CustomCommands.ProfileInfoBarCommand, () => ToggleVisibility(profileInfoStaff));
            Bind(CustomCommands.AnaliseInfoCommand, () => ToggleVisibility(analizedExportStaff));
            Bind(CustomCommands.SwitchViewModeCommand, SwitchViewMode);
            Bind(CustomCommands.Show3DCommand, Show3D, IsOpenFile);
            // The assignment flips the flag and passes its new value to ToVisibility, so the
            // stored flag and the curve's visibility change together.
            Bind(CustomCommands.EccentrityCommand, () => eccentricityControl.Visibility = ToVisibility(App.WaveHandleHelper.IsShowEccentrity = !App.WaveHandleHelper.IsShowEccentrity));
            Bind(CustomCommands.DimeterCommand, () => diameterControl.Visibility = ToVisibility(App.WaveHandleHelper.IsShowDimeter = !App.WaveHandleHelper.IsShowDimeter));
            // CanExecute keeps DisplayRulerScale within 0 to 10: increase is disabled at 10 and
            // decrease is disabled at 0.
            Bind(CustomCommands.IncreaseAreaCommand, () => App.WaveHandleHelper.DisplayRulerScale++, () => App.WaveHandleHelper.DisplayRulerScale < 10);
            Bind(CustomCommands.DecreaseAreaCommand, () => App.WaveHandleHelper.DisplayRulerScale--, () => App.WaveHandleHelper.DisplayRulerScale > 0);
            // The views are redrawn after the dialog closes, whatever the dialog returned.
            Bind(CustomCommands.DisplaySettingCommand, () => { ShowDialog(new WDisplaySetting()); UpdateView(2); });
            Bind(CustomCommands.DetectParaCommand, () => ShowDialog(new DetectParaShow()), IsOpenFile);

            // 波形处理：对话框自己入栈撤销并刷新视图
            Bind(CustomCommands.DigitalFilterCommand, DigitalFilter, IsOpenFile);
            Bind(CustomCommands.ExpAmplifyCommand, () => ShowDialog(new ExpAmplify()), IsOpenFile);
            Bind(CustomCommands.TimeAdjustCommand, () => ShowDialog(new VoiceTAdjust()), IsOpenFile);
            Bind(CustomCommands.VelocityAdjustCommand, () => ShowDialog(new AdjustSpeedTwo()), IsOpenFile);
            Bind(CustomCommands.CurveAdjustCommand, () => { ShowDialog(new CurveAdjust()); UpdateView(2); });
            Bind(CustomCommands.AutoJudgeSettingCommand, () => ShowDialog(new AutoJudgeSetting()), IsOpenFile);
            // Each of these runs through ProcessProfiles, so a single undo step holds every
            // profile as it was before the operation.
            Bind(CustomCommands.AutoJudgeCommand, () => ProcessProfiles(() => App.myAppFile.ExperimentData.AutoJudgeByMaxValue(App.WaveHandleHelper.JudgeVoiceT)), IsOpenFile);
            Bind(CustomCommands.AutoGainCommand, () => ProcessProfiles(() => ForEachProfile(p => p.AutoGain())), IsOpenFile);
            // For each profile, the result of AutoEliminateNearDisturbance is passed to
            // AutoCalculateHoleLine together with the current adjusted speed.
            Bind(CustomCommands.AutoHoleLineCommand, () => ProcessProfiles(() => ForEachProfile(p => p.AutoCalculateHoleLine(p.AutoEliminateNearDisturbance(), App.WaveHandleHelper.AdjustSpeed))), IsOpenFile);
            Bind(CustomCommands.MergeProfileCommand, () => ProcessProfiles(App.myAppFile.ExperimentData.MergeReferenceProfile), IsOpenFile);
            Bind(CustomCommands.CutMudNoiseCommand, () => ProcessProfiles(App.myAppFile.ExperimentData.CutMudNoise), IsOpenFile);
            // These copy the menu item's check state into the helper and redraw without reloading
            // the grid.
            Bind(CustomCommands.CurveSmoothCommand, () => { App.WaveHandleHelper.IsSmooth = menuCurveSmooth.IsChecked; UpdateView(2); });
            Bind(CustomCommands.TJoinACommand, () => { App.WaveHandleHelper.IsTJoinA = menuTJoinA.IsChecked; UpdateView(2); });
            Bind(CustomCommands.WaveMagnifyCommand, () => { App.WaveHandleHelper.IsEnableManigy = menuWaveMagnify.IsChecked; UpdateView(2); });

            // Word and bitmap export are not tied to an open file, whereas the Excel exports are.
            Bind(CustomCommands.ExportWordCommand, ExportWord);
            Bind(CustomCommands.ExportBMPCommand, ExportBitmap);
            Bind(CustomCommands.ExportExcelCommand, () => ExportExcel(false), IsOpenFile);
            Bind(CustomCommands.ExportSingleDeepDataToExcelCommand, () => ExportExcel(true), IsOpenFile);
            // Both count reports ask for result files; they differ only in the report mode, 0 or
            // 1, that is passed on to ExportCountInfo.
            Bind(CustomCommands.ExportCount1Command, () => ExportCount(0));
            Bind(CustomCommands.ExportCount2Command, () => ExportCount(1));
            Bind(CustomCommands.ProjectReportCommand, ProjectReport);
            Bind(CustomCommands.ImportReportTemplate, ImportReportTemplate);
            Bind(CustomCommands.ReportTemplateManager, ReportTemplateManager);
            // The custom-report command carries the menu name as its parameter, so one binding
            // serves every custom menu item.
            CommandBindings.Add(new CommandBinding(CustomCommands.CustomReportExport, (s, e) => CustomReportExport(e.Parameter as string)));
        }

        private void Bind(ICommand command, Action execute, Func<bool> canExecute = null)
        {
            // Wraps an action and an optional predicate in a CommandBinding; with no predicate the
            // command is always enabled.
            CommandBindings.Add(new CommandBinding(command, (s, e) => execute(),
                (s, e) => e.CanExecute = canExecute == null || canExecute()));
        }

        private static bool IsOpenFile()
        {
            return App.myAppFile.IsOpenFile;
        }

        private static string ResultFileFilter
        {
            // The filter is read from the resource dictionary on every use, so it follows the
            // current language.
            get { return CLanguageHelper.FromResourceDictionary("FileDialog.ResultFile.Filter"); }
        }

        private bool? ShowDialog(Window window)
        {
            // Makes this window the owner of the dialog and returns the dialog's result, which can
            // be null, true or false.
            window.Owner = this;
            return window.ShowDialog();
        }

        private static Visibility ToVisibility(bool isVisible)
        {
            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void ToggleVisibility(UIElement element)
        {
            // Any state other than Visible, including Hidden, becomes Visible; Visible becomes
            // Collapsed.
            element.Visibility = ToVisibility(element.Visibility != Visibility.Visible);
        }

        #endregion

        #region file

        private void OpenDataFile(string path)
        {
            // An empty or null path leaves the current file and the views untouched.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // Pane edits are written into the current file before HandleFileModified so that they
            // are part of what it handles. This happens even if the new file then fails to open.
            ApplyPaneEdits();
            ((App)Application.Current).HandleFileModified();
            // On failure, a message is shown and the undo history, the modified flag and the views
            // keep their former state.
            if (!App.myAppFile.OpenFile(path))
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("MessageBox.OpenFileFailed"));
                return;
            }

            // Undo entries from the previous file do not belong to the new data, so the history is
            // cleared and the new file starts out unmodified.
            App.UndoOrRedo.ClearAll();
            App.SetModifiedFlag(false);
            // 声速与时间校正从本文件开始：文件的空气声速，校正量为0（校正已写入波形）
            App.WaveHandleHelper.AdjustSpeed = App.myAppFile.Analysizeres.AirVelocity;
            App.WaveHandleHelper.AmendTime = 0;
            // 原始文件有罗盘数据时，按用户选择的起始位置（顶部/底部）修正方位
            if (Path.GetExtension(path).ToUpper() == ".AQO" && App.myAppFile.Experimentpara.IsAdjustCompass != 0)
            {
                // bFromTop is true unless the dialog returns true, so simply closing the dialog
                // counts as starting from the top.
                bool bFromTop = ShowDialog(new CompassStartPosWindow()) != true;
                float baseAzimuth = App.myAppFile.Experimentpara.CompassBaseAzimuth;
                // baseAzimuth is passed by reference; a nonzero value is flagged as already known.
                // Whatever ModifyByCompass leaves in it is stored back in the file's parameters.
                App.myAppFile.ExperimentData.ModifyByCompass(ref baseAzimuth, baseAzimuth != 0, bFromTop);
                App.myAppFile.Experimentpara.CompassBaseAzimuth = baseAzimuth;
                // Corrected azimuths change the analysis data, so every loaded profile
                // recalculates it.
                ForEachProfile(p => p.CalcAnalysisData(true));
            }
            // The interception range and the selection are set before the print context and the
            // views read them.
            UpdateInterception();
            App.InitPrintContext();
            App.PrintContentInfo.UpdateHeaderListValue(App.myAppFile);

            gridPicStaff.HandleOpenFile();
            deepPicStaff.HandleOpenFile();
            // The grid has just been loaded, so code 2 only redraws it; both side panes are then
            // refilled from the new file.
            UpdateView(2);
            UpdateLeftSide(2);
            statusFile.Content = path;
        }

        private void QuickSave()
        {
            ApplyPaneEdits();
            // The result is written next to the source under the same name with the .AQD
            // extension, without any dialog. For example, directory D and name P1 give D\P1.AQD.
            string path = Path.Combine(App.myAppFile.FileDir, App.myAppFile.FileName + ".AQD");
            App.myAppFile.Save(path);
            // Unlike SaveAs, this leaves the status bar path unchanged.
            App.SetModifiedFlag(false);
        }

        private void SaveAs()
        {
            ApplyPaneEdits();
            string path = GetSavePath(ResultFileFilter, "AQD");
            // A cancelled dialog leaves the file, the modified flag and the status bar as they
            // were.
            if (!string.IsNullOrEmpty(path))
            {
                App.myAppFile.Save(path);
                App.SetModifiedFlag(false);
                statusFile.Content = path;
            }
        }

        /// <summary>
        /// 两栏中编辑的值（剖面信息、分析信息与表头）写入文件和打印内容，在保存、导出、打印之前调用
        /// </summary>
        private void ApplyPaneEdits()
        {
            // With no file open, nothing is written.
            if (IsOpenFile())
            {
                profileInfoStaff.UpdateProfileInfo(false);
                analizedExportStaff.UpdateHeaderInfo();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Edits are written first so that HandleFileModified sees them; then the base class
            // raises Closing.
            ApplyPaneEdits();
            ((App)Application.Current).HandleFileModified();
            base.OnClosing(e);
        }

        private void SwitchLanguage(string culture)
        {
            ((App)Application.Current).SwitchLanguage(culture);
            // After the application has switched its resources, the analysis pane refreshes its
            // own language-dependent content.
            analizedExportStaff.UpdateLanguage();
        }

        private void OnAbout(object sender, RoutedEventArgs e)
        {
            AboutWindow.Show(this, "About", myAppVersionInfo.AppName, myAppVersionInfo.AppVersionString);
        }

        #endregion

        #region view

        private void AfterUndoOrRedo(bool bDone)
        {
            if (bDone)
            {
                // The restored data may change the depth range. So the cross sections are
                // recalculated, the interception is clamped and code 3 reloads the grid before
                // both panes are refilled.
                App.myAppFile.UpdateCrossSectionInfo(true);
                UpdateInterception();
                UpdateView(3);
                UpdateLeftSide(2);
            }
        }

        /// <summary>
        /// 截取范围取自文件，选中的深度限定在范围内
        /// </summary>
        private static void UpdateInterception()
        {
            int head, tail;
            App.myAppFile.GetExportDepthRange(out head, out tail);
            App.WaveHandleHelper.InterceptionHeadI = head;
            App.WaveHandleHelper.InterceptionTailI = tail;
            // An out-of-range selection jumps to the head, not to the nearest end. With the range
            // 10 to 90, a selected index of 95 becomes 10.
            if (App.myAppFile.SelectedIndex < head || App.myAppFile.SelectedIndex > tail)
            {
                App.myAppFile.SelectedIndex = head;
            }
        }

        /// <summary>
        /// 曲线上点选的深度由这里同步到表格、孔状图和波列图；任一视图选中深度后两条曲线随之选中
        /// </summary>
        private void OnSelectedDepthChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only the two curves send the new index in NewValue, and only for them are the grid
            // and wave views resynchronised here. For other sources, SelectedIndex must already
            // hold the chosen depth.
            if ((e.OriginalSource is EccentricityStaff || e.OriginalSource is DiameterStaff) && e.NewValue != null)
            {
                App.myAppFile.SelectedIndex = (int)e.NewValue;
                gridPicStaff.UpdateView(2);
                deepPicStaff.UpdateView();
            }
            // This runs for every source, including the curves themselves.
            eccentricityControl.SetSelectIndex(App.myAppFile.SelectedIndex);
            diameterControl.SetSelectIndex(App.myAppFile.SelectedIndex);
        }

        /// <summary>
        /// 粘贴、删除、首波点选、管斜确认之后重算截面结果，重画曲线和分析结果
        /// </summary>
        private void OnDatasChanged(object sender, RoutedEventArgs e)
        {
            // Only the cross-section results and what depends on them are refreshed; the grid and
            // the wave view are not redrawn here.
            App.myAppFile.UpdateCrossSectionInfo(true);
            eccentricityControl.UpdateView();
            diameterControl.UpdateView();
            profileInfoStaff.UpdateResultAna();
        }

        private void SwitchViewMode()
        {
            // Toggles between the two modes; ShowViewMode then makes exactly one of the two views
            // visible.
            App.DisplaySetting.DeepShowMode = App.DisplaySetting.DeepShowMode == DeepWaveShowMode.GridMode ? DeepWaveShowMode.WaveMode : DeepWaveShowMode.GridMode;
            ShowViewMode();
            UpdateView(2);
        }

        private void ShowViewMode()
        {
            bool bWave = App.DisplaySetting.DeepShowMode == DeepWaveShowMode.WaveMode;
            gridPicStaff.Visibility = ToVisibility(!bWave);
            deepPicStaff.Visibility = ToVisibility(bWave);
        }

        private void Show3D()
        {
            ShowDialog(new View._3D.Hole3DWindow());
        }

        #endregion

        #region process

        /// <summary>
        /// 四个剖面入栈撤销后处理，再刷新视图
        /// </summary>
        private void ProcessProfiles(Action process)
        {
            // A snapshot of every loaded profile is pushed as one group before the operation runs,
            // so a single undo restores all of them.
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            ForEachProfile(p => App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, p));
            App.UndoOrRedo.UndoBeginOrEndPush(false);
            process();
            // After the operation, results are recalculated, the file is marked modified and the
            // views are redrawn without reloading the grid.
            App.myAppFile.UpdateCrossSectionInfo(true);
            App.SetModifiedFlag(true);
            UpdateView(2);
        }

        private static void ForEachProfile(Action<ProfileDataCollections> action)
        {
            // Visits indices 0 to Profile_count - 1 and skips indices with no profile data, so
            // fewer profiles than Profile_count may be visited.
            for (int i = 0; i < (int)ConstFactor.Profile_count; i++)
            {
                ProfileDataCollections profileData = App.myAppFile.GetProfileDataByIndex(i);
                if (profileData != null)
                {
                    action(profileData);
                }
            }
        }

        private void DigitalFilter()
        {
            // The filter runs only when the dialog returns true. The cut-off values come from
            // WaveHandleHelper, scaled by ConstFactor.Kilo, and the exponential settings come from
            // DisplaySetting.
            if (ShowDialog(new DigitalFilter()) == true)
            {
                ProcessProfiles(() => App.myAppFile.HandleDigitalWave(App.myAppFile.Machinepara.Interval,
                    App.WaveHandleHelper.IsLowFilter, App.WaveHandleHelper.LowFilter * (int)ConstFactor.Kilo,
                    App.WaveHandleHelper.IsHighFilter, App.WaveHandleHelper.HighFilter * (int)ConstFactor.Kilo,
                    App.DisplaySetting.IsExpAmplify, App.DisplaySetting.ExpamplifyST, App.DisplaySetting.ExpamlifyValue));
            }
        }

        #endregion

        #region report

        private static string GetSavePath(string filter, string ext)
        {
            // The dialog opens in the current file's directory and suggests that file's name.
            return FileDialogHelper.GetSaveFilePath(CLanguageHelper.FromResourceDictionary("FileDialog.SaveFile"), filter,
                App.myAppFile.FileDir, App.myAppFile.FileName, ext);
        }

        private static string[] GetResultFiles()
        {
            return FileDialogHelper.GetOpenFilePathList(CustomCommands.OpenResultCommand.Text, ResultFileFilter, "AQD", true);
        }

        private void ExportWord()
        {
            ApplyPaneEdits();
            string path = GetSavePath(WordFileFilter, "doc");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The using block disposes the report whether or not PrepareData succeeds; nothing is
            // written when PrepareData returns false.
            using (ReportSingle report = new ReportSingle())
            {
                if (report.PrepareData(ReportCarrierTypes.ExportToWord, App.myAppFile))
                {
                    new ExportNormalToWord().DoExportWord(path, report.PageItems);
                }
            }
        }

        private void ExportBitmap()
        {
            ApplyPaneEdits();
            string path = GetSavePath(BitmapFileFilter, "bmp");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            using (ReportSingle report = new ReportSingle())
            {
                if (report.PrepareData(ReportCarrierTypes.ExportToBitmap, App.myAppFile))
                {
                    new ExportToPicture().DoExportToJpg(path, report.PageItems);
                }
            }
        }

        private void ExportExcel(bool bSingleDeep)
        {
            ApplyPaneEdits();
            string path = GetSavePath(ExcelFileFilter, "xlsx");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (bSingleDeep)
            {
                new ExportToExcel().ExportSingleDeep(path);
            }
            else
            {
                new ExportToExcel().DoExportToExcel(path);
            }
        }

        private void ExportCount(int nReportMode)
        {
            string[] files = GetResultFiles();
            if (files == null || files.Length == 0)
            {
                return;
            }
            ReportCountInfo info = new ReportCountInfo();
            // The save dialog appears only when CalculateCountInfo returns more than zero. Release
            // runs whenever files were chosen, even if nothing was saved.
            if (info.CalculateCountInfo(files) > 0)
            {
                string path = GetSavePath(WordFileFilter, "doc");
                if (!string.IsNullOrEmpty(path))
                {
                    new ExportToWord().ExportCountInfo(path, nReportMode, info.CrossSectionInfoLst);
                }
            }
            info.Release();
        }

        private void ProjectReport()
        {
            string[] files = GetResultFiles();
            if (files == null || files.Length == 0)
            {
                return;
            }
            List<myAppFile> lstAppFile = new List<myAppFile>();
            // Each file is opened into its own myAppFile, leaving the window's open file
            // untouched; files that fail to open are skipped silently.
            foreach (string file in files)
            {
                myAppFile appFile = new myAppFile();
                if (appFile.OpenFile(file))
                {
                    lstAppFile.Add(appFile);
                }
            }
            string path = GetSavePath(WordFileFilter, "doc");
            if (!string.IsNullOrEmpty(path))
            {
                using (ReportSingle report = new ReportSingle())
                {
                    if (report.PrepareListData(ReportCarrierTypes.ExportToWord, lstAppFile))
                    {
                        new ExportNormalToWord().DoExportWord(path, report.PageItems);
                    }
                }
            }
            // Every file that was opened is closed again, also when the save dialog was cancelled
            // or PrepareListData failed.
            lstAppFile.ForEach(appFile => appFile.Close());
        }

        private void ImportReportTemplate()
        {
            CDlgDotTemplateImport dlg = new CDlgDotTemplateImport();
            if (ShowDialog(dlg) == true)
            {
                // A menu item is added only when the import dialog returns true, under the name
                // that the dialog reports.
                CCustomReportMenuItemManager.AddNewCustomMenu(customReportMenu, dlg.ReportMenuItemName);
            }
        }

        private void ReportTemplateManager()
        {
            List<sDotTemplateInfo> lstDotTemplateInfo = new List<sDotTemplateInfo>();
            CCustomReportMenuItemManager.QueryDotTemplateInfo(lstDotTemplateInfo);
            CDlgDotTemplateManager dlg = new CDlgDotTemplateManager(lstDotTemplateInfo);
            // Each deletion in the manager removes the matching menu item at once, while the
            // dialog is still open.
            dlg.DeleteCustomReportMenuItemEvent += name => CCustomReportMenuItemManager.DelCustomMenu(customReportMenu, name);
            ShowDialog(dlg);
        }

        private void CustomReportExport(string strMenuName)
        {
            string[] files = GetResultFiles();
            if (files == null || files.Length == 0)
            {
                return;
            }
            ExportCustomReport report = new ExportCustomReport(files, strMenuName);
            // The export starts only when the template information for this menu name could be
            // read.
            if (report.ReadCustomReportInfo())
            {
                report.DoExportCustomReport();
            }
        }

        private void PrintPreview()
        {
            ApplyPaneEdits();
            using (ReportSingle report = new ReportSingle())
            {
                if (report.PrepareData(ReportCarrierTypes.PrintPreview, App.myAppFile))
                {
                    PrintPreviewWindow preview = new PrintPreviewWindow(ReportDocumentXaml, report.PageItems, new ReportDocumentRenderer());
                    // The preview is kept out of the taskbar and shown modally over this window
                    // through ShowDialog.
                    preview.ShowInTaskbar = false;
                    ShowDialog(preview);
                }
            }
        }

        private void Print()
        {
            ApplyPaneEdits();
            using (ReportSingle report = new ReportSingle())
            {
                if (report.PrepareData(ReportCarrierTypes.PrintDirect, App.myAppFile))
                {
                    // Uses the same page items and layout as the preview, but prints without
                    // showing a window.
                    PrintPreviewWindow.Print(ReportDocumentXaml, report.PageItems, new ReportDocumentRenderer());
                }
            }
        }

        #endregion
    }
}
