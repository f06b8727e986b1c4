/*
 * Defines the program's custom WPF routed commands as single shared instances and attaches
 * keyboard shortcuts to a few of them. Each command is created once in a static field. The static
 * constructor then adds Ctrl-key gestures, and a read-only static property returns the same
 * instance on every read. Windows and menus refer to these properties, typically through x:Static
 * in XAML, and their CommandBindings attach the handlers. Bindings match by command instance, so
 * every caller must go through these properties rather than building its own command with the same
 * name.
 */
using System.Windows.Input;
using System.Windows;

namespace GarroRa
{
    /// <summary>
    /// Holds no instance state: every member is static, so the class serves only as a holder and as
    /// the owner type given to each command.
    /// </summary>
    public class CustomCommands
    {
        /// <summary>
        /// For each RoutedUICommand the first argument becomes Text, which a MenuItem with no
        /// Header can show as its label; the second becomes Name; typeof(CustomCommands) becomes
        /// OwnerType. A command does nothing by itself: executing it only raises routed events, and
        /// nothing happens unless an element on the route has a CommandBinding for this exact
        /// instance.
        /// </summary>
        private static RoutedUICommand _openFileCommand = new RoutedUICommand("OpenFile", "OpenFile", typeof(CustomCommands));
        private static RoutedUICommand _quickSaveCommand = new RoutedUICommand("QuickSave", "QuickSave", typeof(CustomCommands));
        private static RoutedUICommand _openResultCommand = new RoutedUICommand("OpenResult", "OpenResult", typeof(CustomCommands));
        /// <summary>
        /// The strings here only set Text and Name. Code and XAML reach the command through the
        /// SaveResultCommand property, so how these strings are spelled or cased has no effect on
        /// binding.
        /// </summary>
        private static RoutedUICommand _saveResultCommand = new RoutedUICommand("saveResult", "saveResult", typeof(CustomCommands));
        private static RoutedUICommand _saveAsCommand = new RoutedUICommand("SaveAs", "SaveAs", typeof(CustomCommands));
        private static RoutedUICommand _printContentCommand = new RoutedUICommand("PrintContent", "PrintContent", typeof(CustomCommands));
        private static RoutedUICommand _printPageSettingCommand = new RoutedUICommand("PrintPageSetting", "PrintPageSetting", typeof(CustomCommands));
        private static RoutedUICommand _printSettingCommand = new RoutedUICommand("PrintSetting", "PrintSetting", typeof(CustomCommands));
        private static RoutedUICommand _printPreviewCommand = new RoutedUICommand("PrintPreview", "PrintPreview", typeof(CustomCommands));
        private static RoutedUICommand _printCommand = new RoutedUICommand("Print", "Print", typeof(CustomCommands));

        /// <summary>
        /// Quit gets no gesture in the static constructor, so a key can invoke it only through an
        /// InputBinding defined outside this class.
        /// </summary>
        private static RoutedUICommand _quitCommand = new RoutedUICommand("Quit", "Quit", typeof(CustomCommands));

        private static RoutedUICommand _detectParaCommand = new RoutedUICommand("DetectPara", "DetectPara", typeof(CustomCommands));

        private static RoutedUICommand _displaySettingCommand = new RoutedUICommand("DisplaySetting", "DisplaySetting", typeof(CustomCommands));

        /// <summary>
        /// The two language commands are separate instances, and a window needs a handler bound to
        /// each. They are told apart by instance, not by the strings passed here.
        /// </summary>
        private static RoutedUICommand _languageZhCNCommand = new RoutedUICommand("ZhCNLanguage", "ZhCNLanguage", typeof(CustomCommands));
        private static RoutedUICommand _languageEnUSCommand = new RoutedUICommand("EnUSLanguage", "ZhCNLanguage", typeof(CustomCommands));

        /// <summary>
        /// Undo and Redo are custom commands rather than the built-in ApplicationCommands ones.
        /// They carry the Ctrl+Z and Ctrl+Y gestures added in the static constructor, and only
        /// handlers bound to these instances respond to them.
        /// </summary>
        private static RoutedUICommand _undoCommand = new RoutedUICommand("Undo", "Undo", typeof(CustomCommands));
        private static RoutedUICommand _redoCommand = new RoutedUICommand("Redo", "Redo", typeof(CustomCommands));

        private static RoutedUICommand _guanxieCommand = new RoutedUICommand("GuanXie", "GuanXie", typeof(CustomCommands));

        private static RoutedUICommand _toolBarCommand = new RoutedUICommand("ToolBar", "ToolBar", typeof(CustomCommands));
        private static RoutedUICommand _statusBarCommand = new RoutedUICommand("StatusBar", "StatusBar", typeof(CustomCommands));
        private static RoutedUICommand _profileInfoCommand = new RoutedUICommand("ProfileInfo", "ProfileInfo", typeof(CustomCommands));
        private static RoutedUICommand _analiseInfoCommand = new RoutedUICommand("AnaliseInfo", "AnaliseInfo", typeof(CustomCommands));
        private static RoutedUICommand _switchViewModeCommand = new RoutedUICommand("SwitchViewMode", "SwitchViewMode", typeof(CustomCommands));
        private static RoutedUICommand _show3DCommand = new RoutedUICommand("Show3D", "Show3D", typeof(CustomCommands));


        /// <summary>
        /// IncreaseArea and DecreaseArea receive Ctrl+D and Ctrl+B in the static constructor;
        /// Eccentrity and Diameter get no gesture.
        /// </summary>
        private static RoutedUICommand _increaseAreaCommand = new RoutedUICommand("IncreaseArea", "IncreaseArea", typeof(CustomCommands));
        private static RoutedUICommand _decreaseAreaCommand = new RoutedUICommand("DecreaseArea", "DecreaseArea", typeof(CustomCommands));
        private static RoutedUICommand _eccentrityCommand = new RoutedUICommand("Eccentrity", "Eccentrity", typeof(CustomCommands));
        private static RoutedUICommand _diameterCommand = new RoutedUICommand("Diameter", "Diameter", typeof(CustomCommands));

        private static RoutedUICommand _digitalFilterCommand = new RoutedUICommand("DigitalFilter", "DigitalFilter", typeof(CustomCommands));
        private static RoutedUICommand _waveMagnifyCommand = new RoutedUICommand("WaveMagnify", "WaveMagnify", typeof(CustomCommands));
        private static RoutedUICommand _timeAdjustCommand = new RoutedUICommand("TimeAdjust", "TimeAdjust", typeof(CustomCommands));
        private static RoutedUICommand _velocityAdjustCommand = new RoutedUICommand("Velocity", "Velocity", typeof(CustomCommands));

        private static RoutedUICommand _partNormalizeCommand = new RoutedUICommand("PartNormalize", "PartNormalize", typeof(CustomCommands));
        private static RoutedUICommand _expAmplicyCommand = new RoutedUICommand("ExpAmplify", "ExpAmplify", typeof(CustomCommands));
        private static RoutedUICommand _autoHoleLineCommand = new RoutedUICommand("AutoHoleLine", "AutoHoleLine", typeof(CustomCommands));
        private static RoutedUICommand _autoGainCommand = new RoutedUICommand("AutoGain", "AutoGain", typeof(CustomCommands));
        private static RoutedUICommand _mergeProfileCommand = new RoutedUICommand("MergeProfile", "MergeProfile", typeof(CustomCommands));
        private static RoutedUICommand _cutMudNoiseCommand = new RoutedUICommand("CutMudNoise", "CutMudNoise", typeof(CustomCommands));
        /// <summary>
        /// AutoJudge receives Ctrl+E. AutojudgeSetting on the next line is a separate instance with
        /// no gesture, so binding a handler to one does not enable the other.
        /// </summary>
        private static RoutedUICommand _autojudgeCommand = new RoutedUICommand("AutoJudge", "AutoJudge", typeof(CustomCommands));
        private static RoutedUICommand _autojudgeSettingCommand = new RoutedUICommand("AutojudgeSetting", "AutojudgeSetting", typeof(CustomCommands));

        private static RoutedUICommand _curveAdjustCommand = new RoutedUICommand("CurveAdjust", "CurveAdjust", typeof(CustomCommands));
        private static RoutedUICommand _curveSmoothCommand = new RoutedUICommand("CurveSmooth", "CurveSmooth", typeof(CustomCommands));
        /// <summary>
        /// TJoinA receives Ctrl+T in the static constructor.
        /// </summary>
        private static RoutedUICommand _TjoinACommand = new RoutedUICommand("TJoinA", "TJoinA", typeof(CustomCommands));

        /// <summary>
        /// None of the export and report commands gets a gesture, so they fire only from a command
        /// source bound to them, such as a menu item or button.
        /// </summary>
        private static RoutedUICommand _exportWordCommand = new RoutedUICommand("ExportWord", "ExportWord", typeof(CustomCommands));
        private static RoutedUICommand _exportBMPCommand = new RoutedUICommand("ExportBMP", "ExportBMP", typeof(CustomCommands));
        private static RoutedUICommand _exportExcelCommand = new RoutedUICommand("ExportExcel", "ExportExcel", typeof(CustomCommands));
        private static RoutedUICommand _exportCount1Command = new RoutedUICommand("ExportCount1", "ExportCount1", typeof(CustomCommands));
        private static RoutedUICommand _exportCount2Command = new RoutedUICommand("ExportCount2", "ExportCount2", typeof(CustomCommands));
        private static RoutedUICommand _exportSingleDeepDataToExcelCommand = new RoutedUICommand("ExportSingleDeepDataToExcel", "ExportSingleDeepDataToExcel", typeof(CustomCommands));
        private static RoutedUICommand _projectReportCommand = new RoutedUICommand("ProjectReport", "ProjectReport", typeof(CustomCommands));
        private static RoutedUICommand _importReportTemplate = new RoutedUICommand("ImportReportTemplate", "ImportReportTemplate", typeof(CustomCommands));
        private static RoutedUICommand _reportTemplateManager = new RoutedUICommand("ReportTemplateManager", "ReportTemplateManager", typeof(CustomCommands));
        private static RoutedUICommand _customReportExport = new RoutedUICommand("CustomReportExport", "CustomReportExport", typeof(CustomCommands));
        /// <summary>
        /// Runs once, before any static member of the class is first used, and after all the static
        /// field initializers above have run in textual order, so every command touched here
        /// already exists. A KeyGesture added to a command's InputGestures takes effect wherever
        /// focus sits inside an element that has a CommandBinding for that command, with no
        /// separate KeyBinding needed. The third argument is the display text a MenuItem bound to
        /// the command shows as its shortcut.
        /// </summary>
        static CustomCommands()
        {
           
            _undoCommand.InputGestures.Add(new KeyGesture(Key.Z, ModifierKeys.Control, "Ctrl+Z"));
            _redoCommand.InputGestures.Add(new KeyGesture(Key.Y, ModifierKeys.Control, "Ctrl+Y"));

            // Each gesture pairs a letter key with Control; the KeyGesture constructor rejects a
            // plain letter key with no modifier, so any new shortcut needs one too.
            _increaseAreaCommand.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control, "Ctrl+D"));
            _decreaseAreaCommand.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control, "Ctrl+B"));
            _autojudgeCommand.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control, "Ctrl+E"));
            _TjoinACommand.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control, "Ctrl+T"));
        }

        /// <summary>
        /// Each property below is get-only and returns the instance built in the field
        /// initializers. Repeated reads therefore give the same object that CommandBindings compare
        /// against, and x:Static references in XAML must use these property names exactly as
        /// written.
        /// </summary>
        public static RoutedUICommand OpenFileCommand
        {
            get
            {
                return _openFileCommand;
            }
        }

        public static RoutedUICommand QuickSaveCommand
        {
            get
            {
                return _quickSaveCommand;
            }
        }

        public static RoutedUICommand OpenResultCommand
        {
            get
            {
                return _openResultCommand;
            }
        }

        public static RoutedUICommand SaveResultCommand
        {
            get
            {
                return _saveResultCommand;
            }
        }

        public static RoutedUICommand SaveAsCommand
        {
            get
            {
                return _saveAsCommand;
            }
        }

        /// <summary>
        /// References must use the property name PrintContenCommand as written; it returns the
        /// command whose Name is "PrintContent".
        /// </summary>
        public static RoutedUICommand PrintContenCommand
        {
            get
            {
                return _printContentCommand;
            }
        }
        public static RoutedUICommand PrintPageSettingCommand
        {
            get
            {
                return _printPageSettingCommand;
            }
        }
        public static RoutedUICommand PrintSettingCommand
        {
            get
            {
                return _printSettingCommand;
            }
        }
        public static RoutedUICommand PrintPreviewCommand
        {
            get
            {
                return _printPreviewCommand;
            }
        }
        public static RoutedUICommand PrintCommand
        {
            get
            {
                return _printCommand;
            }
        }


        public static RoutedUICommand QuitCommand
        {
            get
            {
                return _quitCommand;
            }
        }

        public static RoutedUICommand DetectParaCommand
        {
            get
            {
                return _detectParaCommand;
            }
        }

        public static RoutedUICommand DisplaySettingCommand
        {
            get
            {
                return _displaySettingCommand;
            }
        }

        public static RoutedUICommand LanguageZHCNCommand
        {
            get
            {
                return _languageZhCNCommand;
            }
        }

        /// <summary>
        /// Returns the instance held in _languageEnUSCommand; a handler tells it apart from
        /// LanguageZHCNCommand by comparing command instances.
        /// </summary>
        public static RoutedUICommand LanguageENUSCommand
        {
            get
            {
                return _languageEnUSCommand;
            }
        }
 
        
        /// <summary>
        /// Handlers bound to this command also receive Ctrl+Z, because the gesture is stored on the
        /// command itself.
        /// </summary>
        public static RoutedUICommand UndoCommand
        {
            get
            {
                return _undoCommand;
            }
        }

        public static RoutedUICommand RedoCommand
        {
            get
            {
                return _redoCommand;
            }
        }

        public static RoutedUICommand GuanXieCommand
        {
            get
            {
                return _guanxieCommand;
            }
        }

        public static RoutedUICommand ToolBarCommand
        {
            get
            {
                return _toolBarCommand;
            }
        }

       
        public static RoutedUICommand StatusBarCommand
        {
            get
            {
                return _statusBarCommand;
            }
        }

        /// <summary>
        /// Exposes the ProfileInfo command under the property name ProfileInfoBarCommand, which is
        /// the name callers must use.
        /// </summary>
        public static RoutedUICommand ProfileInfoBarCommand
        {
            get
            {
                return _profileInfoCommand;
            }
        }
        public static RoutedUICommand AnaliseInfoCommand
        {
            get
            {
                return _analiseInfoCommand;
            }
        }

        public static RoutedUICommand SwitchViewModeCommand
        {
            get
            {
                return _switchViewModeCommand;
            }
        }

        public static RoutedUICommand Show3DCommand
        {
            get
            {
                return _show3DCommand;
            }
        }


        /// <summary>
        /// Bound handlers also receive Ctrl+D.
        /// </summary>
        public static RoutedUICommand IncreaseAreaCommand
        {
            get
            {
                return _increaseAreaCommand;
            }
        }

        /// <summary>
        /// Bound handlers also receive Ctrl+B.
        /// </summary>
        public static RoutedUICommand DecreaseAreaCommand
        {
            get
            {
                return _decreaseAreaCommand;
            }
        }

        public static RoutedUICommand EccentrityCommand
        {
            get
            {
                return _eccentrityCommand;
            }
        }

        /// <summary>
        /// Exposes the Diameter command under the property name DimeterCommand.
        /// </summary>
        public static RoutedUICommand DimeterCommand
        {
            get
            {
                return _diameterCommand;
            }
        }

        
        public static RoutedUICommand DigitalFilterCommand
        {
            get
            {
                return _digitalFilterCommand;
            }
        }

        public static RoutedUICommand WaveMagnifyCommand
        {
            get
            {
                return _waveMagnifyCommand;
            }
        }
        public static RoutedUICommand TimeAdjustCommand
        {
            get
            {
                return _timeAdjustCommand;
            }
        }
        public static RoutedUICommand VelocityAdjustCommand
        {
            get
            {
                return _velocityAdjustCommand;
            }
        }

        public static RoutedUICommand PartNormalizeCommand
        {
            get
            {
                return _partNormalizeCommand;
            }
        }
        
        public static RoutedUICommand ExpAmplifyCommand
        {
            get
            {
                // The property is ExpAmplifyCommand while the backing field is _expAmplicyCommand;
                // only the property name matters to callers.
                return _expAmplicyCommand;
            }
        }

        public static RoutedUICommand AutoHoleLineCommand
        {
            get
            {
                return _autoHoleLineCommand;
            }
        }

        public static RoutedUICommand AutoGainCommand
        {
            get
            {
                return _autoGainCommand;
            }
        }
        
        public static RoutedUICommand MergeProfileCommand
        {
            get
            {
                return _mergeProfileCommand;
            }
        }
        #region CutMudNoise
        public static RoutedUICommand CutMudNoiseCommand
        {
            get
            {
                return _cutMudNoiseCommand;
            }
        }
        #endregion
        #region 自动判读命令
        /// <summary>
        /// Carries Ctrl+E from the static constructor.
        /// </summary>
        public static RoutedUICommand AutoJudgeCommand
        {
            get
            {
                return _autojudgeCommand;
            }
        }
        #endregion
        #region 自动判读设置
        /// <summary>
        /// Returns the instance held in _autojudgeSettingCommand, which has no gesture.
        /// </summary>
        public static RoutedUICommand AutoJudgeSettingCommand
        {
            get
            {
                return _autojudgeSettingCommand;
            }
        }
        #endregion
        public static RoutedUICommand CurveAdjustCommand
        {
            get
            {
                return _curveAdjustCommand;
            }
        }

        public static RoutedUICommand CurveSmoothCommand
        {
            get
            {
                return _curveSmoothCommand;
            }
        }
        /// <summary>
        /// Carries Ctrl+T from the static constructor.
        /// </summary>
        public static RoutedUICommand TJoinACommand
        {
            get
            {
                return _TjoinACommand;
            }
        }
        public static RoutedUICommand ExportWordCommand
        {
            get
            {
                return _exportWordCommand;
            }
        }

        public static RoutedUICommand ExportBMPCommand
        {
            get
            {
                return _exportBMPCommand;
            }
        }
        public static RoutedUICommand ExportExcelCommand
        {
            get
            {
                return _exportExcelCommand;
            }
        }

        
        public static RoutedUICommand ExportCount1Command
        {
            get
            {
                return _exportCount1Command;
            }
        }

        public static RoutedUICommand ExportCount2Command
        {
            get
            {
                return _exportCount2Command;
            }
        }

        public static RoutedUICommand ExportSingleDeepDataToExcelCommand
        {
            get
            {
                return _exportSingleDeepDataToExcelCommand;
            }
        }

        public static RoutedUICommand ProjectReportCommand
        {
            get
            {
                return _projectReportCommand;
            }
        }
        /// <summary>
        /// These last three properties have no Command suffix. References must use
        /// ImportReportTemplate, ReportTemplateManager and CustomReportExport exactly.
        /// </summary>
        public static RoutedUICommand ImportReportTemplate
        {
            get
            {
                return _importReportTemplate;
            }
        }

        public static RoutedUICommand ReportTemplateManager
        {
            get
            {
                return _reportTemplateManager;
            }
        }
        

        public static RoutedUICommand CustomReportExport
        {
            get
            {
                return _customReportExport;
            }
        }
    }
}
