/*
 * Runs the WPF application lifecycle and holds process-wide shared state in static members. On
 * startup it first merges three theme dictionaries. It then merges a language dictionary and fills
 * global string lists, then creates the shared models (file, wave helper, display, print, undo)
 * and the Temp and CustomReport folders under the current directory. The order of these steps
 * matters because the language dictionary's position in MergedDictionaries is counted from the
 * theme dictionaries. Hole type names are also read from whichever language dictionary is loaded
 * at the time. On exit the open file is closed, undo history cleared, the lists reset and the Temp
 * folder emptied.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Globalization;
using System.ComponentModel;

namespace GarroRa
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        #region app_contant

        public const float MAX_COMPASS_ANGLE = 360f;
        public const int MAX_PROFILE = 5;

        #endregion

        /// <summary>
        /// These lists stay null until startup fills them and are set back to null on exit, so they
        /// must not be read outside that window.
        /// </summary>
        private static string[] _profileName = null;
        private static string[] _myHoleTypes = null;
        private static string[] _testStandards = null;

        #region app_varaible

        public static string AppPath = ""; //当前执行exe的路径
        public static string TempPath = "";
        public static string CustomReportDirectory = "";
        public static string sAppName = "IXREMEX-HGT(B)";
        private static bool ModifiedFlag = false; //标记文件数据是否已经修改
        public static myAppFile myAppFile { get; set; } = null;
        public static WaveHandleHelper WaveHandleHelper { get; set; } = null;
        public static DisplaySetting DisplaySetting { get; set; } = null;

        public static PrintContentInfo PrintContentInfo { get; set; } = null;

        public static PrintPageInfo PrintPageInfo { get; set; } = null;

        public static UndoOrRedo UndoOrRedo { get; set; } = null;

        public static string[] ProfileName
        {
            get { return _profileName; }
        }
        public static string[] myHoleTypes
        {
            get { return _myHoleTypes; }
        }
        public static string[] TestStandards
        {
            get { return _testStandards; }
        }

        /// <summary>
        /// Index in MergedDictionaries where the language dictionary lives. It starts at 0 and
        /// InitializeTheme adds 3, so after startup the language dictionary sits at index 3.
        /// </summary>
        private static int _nDictionaryCount = 0;   // 语言Xaml的资源词典前面的个数（App.xaml 不合并词典，InitializeTheme 再加上3个主题词典）
        private static ELanguage _language = ELanguage.Chinese;

        public static ELanguage AppLanguage
        {
            get { return _language; }
        }

        #endregion

        #region app_public_function

        public App()
        {
            // Registered in the constructor so that every unhandled exception on the UI
            // dispatcher, including ones raised during startup, reaches the handler below.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.App_DispatcherUnhandledException);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("Error encountered! Please contact support." + System.Environment.NewLine + e.Exception.Message);
            // Marking the exception handled keeps the application running after the message box
            // instead of terminating.
            e.Handled = true;
        }

        /// <summary>
        /// 应用程序 开始 事件
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // first initialize language config data
            ConfigManage.IsLoadTheme = true;
            // This must run before LoadLanguage, because SwitchLanguage uses _nDictionaryCount,
            // which only counts the theme dictionaries once they have been added.
            InitializeTheme();

            LoadLanguage();   // 会在ResourceDictionary中读取字符串资源，这时才可以初始化globalList

            InitializeGlobalList();   // 又得再次初始化globalList，因为可能在ResourceDictionary中读到的list为空

            // initialize base variable
            myAppFile = new myAppFile();
            // These are created after LoadLanguage, so on the first language load the null checks
            // in ResetLanguage skip PrintContentInfo and PrintPageInfo.
            WaveHandleHelper = new WaveHandleHelper();
            DisplaySetting = new DisplaySetting();
            PrintContentInfo = new PrintContentInfo();
            PrintPageInfo = new PrintPageInfo();
            UndoOrRedo = new UndoOrRedo();
            WaveHandleHelper.PropertyChanged += new PropertyChangedEventHandler(ModelPropertyChanged);

            // CreateUserFolder builds its paths from AppPath, so AppPath has to be assigned before
            // that call.
            AppPath = System.Environment.CurrentDirectory;

            CreateUserFolder();
        }
        #endregion

        public static void SetModifiedFlag(bool bModified = false)
        {
            ModifiedFlag = bModified;
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            myAppFile.Close();
            UndoOrRedo.ClearAll();

            _profileName = null;
            _myHoleTypes = null;
            _testStandards = null;

            // Temp files are removed at exit; TempPath was set by CreateUserFolder during startup.
            ShareElement.EmptyDirectory(TempPath, false);
        }

        private void InitializeTheme()
        {
            // The flag is cleared after loading, so a second call adds no duplicate theme
            // dictionaries and does not bump the count again.
            if (ConfigManage.IsLoadTheme)
            {
                string sThemeName = ConfigManage.CurrentTheme;
                // The theme name is substituted into each path; a theme named Gray would load
                // "../Theme/Gray/GrayTheme.xaml".
                Application.Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(string.Format("../Theme/{0}/GrayTheme.xaml", sThemeName), UriKind.Relative)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(string.Format("../Theme/{0}/WindowBaseStyle.xaml", sThemeName), UriKind.Relative)) as ResourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(string.Format("../Theme/{0}/UserControlBaseStyle.xaml", sThemeName), UriKind.Relative)) as ResourceDictionary);

                _nDictionaryCount += 3;

                ConfigManage.IsLoadTheme = false;
            }
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the ruler scale change is acted on; other WaveHandleHelper property changes are
            // ignored here.
            if(e.PropertyName  == "DisplayRulerScale")
            {
                (MainWindow as MainWindow).ChangeRulerScale();
            }
        }

        public static void InitPrintContext()
        {
            // With no file open, the print settings keep their previous values.
            if (!myAppFile.IsOpenFile)
            {
                return;
            }

            int n = 0;
            string sTestShape = CLanguageHelper.FromResourceDictionary("Parameter.PileForm.Square");

            // The shape is compared with the localized square text, so a match only works when the
            // stored shape uses the current language's wording; any other value gives 0.
            if (myAppFile.Analysizeres.HoleShape == sTestShape)
            {
                n = 1;
            }

            PrintContentInfo.nTestShape = n;    // 圆孔0，方孔1

            PrintContentInfo.PrintAngle = myAppFile.Experimentpara.DeviateAngle;
            // The clock direction comes from the sign of DeviateAngle. An angle of 0 or 12.5 gives
            // 0, while -3 gives 1.
            PrintContentInfo.nClockDirectI = myAppFile.Experimentpara.DeviateAngle >= 0 ? 0 : 1;
        }


        private static void CreateUserFolder()
        {
            TempPath = AppPath + "\\Temp";

            if (!Directory.Exists(TempPath))
            {
                // Create the folder, if it is not exist.  
                Directory.CreateDirectory(TempPath);
            }

            CustomReportDirectory = AppPath + "\\CustomReport";

            if (!Directory.Exists(CustomReportDirectory))
            {
                Directory.CreateDirectory(CustomReportDirectory);
            }
        }

        public static int HoleTypeIndex(string sHoleShape) //孔型索引
        {
            // Only the first two entries are checked; an unmatched shape falls back to index 0,
            // the circle type. The localized square text returns 1.
            for (int i = 0; i < 2; i++)
            {
                if (sHoleShape == myHoleTypes[i])
                {
                    return i;
                }
            }

            return 0;
        }

        // 自定义报告导出Excel表头的 XML 文件名
        public static string SelfHeadConfigPath
        {
            // The file lives in the current directory and is chosen by language; English and any
            // non-Chinese setting use the en-US file.
            get { return System.Environment.CurrentDirectory + (AppLanguage == ELanguage.Chinese ? "\\seldefhead_zh-CN.xml" : "\\seldefhead_en-US.xml"); }
        }

        // 自定义报告导出Excel表头的 XML 的版本
        public static string SelfHeadVersion
        {
            get { return "2.0.0"; }
        }

        private void InitializeGlobalList()
        {
            // These lists are fixed and not taken from the resource dictionary, so a language
            // switch does not change them.
            _profileName = new string[] { "X", "X'", "Y", "Y'" };

            _testStandards = new string[] {
                "DB/T29-112-2010", "DGJ32TJ 117-2011", "JGJ94-2008", "GB50007-2011",
                "JTG/T 3512―2020", "DG/TJ 08-218-2017", "T/CECS 596-2019", "T/CECS 597-2019" };
        }

        private void ResetGlobalListFromResource()
        {
            // The array is allocated once and its entries are overwritten on each language switch,
            // so callers holding the array see the new names.
            if (_myHoleTypes == null)
            {
                _myHoleTypes = new string[2];
            }

            _myHoleTypes[0] = CLanguageHelper.FromResourceDictionary("Parameter.PileForm.Circle");
            _myHoleTypes[1] = CLanguageHelper.FromResourceDictionary("Parameter.PileForm.Square");
        }

        private void LoadLanguage()
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // Singapore and Indonesia versions are forced to en-US. Any culture other than "zh-CN"
            // also ends up English in SwitchLanguage, so "zh-TW" loads the English dictionary.
            string sLanguageName = (myAppVersionInfo.AppVersionType == myAppVersionInfo.eVersionType.VER_SINGAPORE || myAppVersionInfo.AppVersionType == myAppVersionInfo.eVersionType.VER_INDONESIA) ? "en-US" : culture.Name;
            SwitchLanguage(sLanguageName);//切换语言
        }

        private void ResetLanguage()
        {
            // 重置相关设置，包括字符串常量也该清除，然后重新获取
            ResetGlobalListFromResource();
            if (PrintContentInfo != null)
            {
                PrintContentInfo.UpdateLanguage();
            }
            if (PrintPageInfo != null)
            {
                PrintPageInfo.SetDefault();
            }
        }

        /// <summary>
        /// 用户转换语言版本
        /// </summary>
        /// <param name="strCultureName">语言版本标识，如"zh-CN"</param>
        public void SwitchLanguage(string strCultureName)
        {
            ResourceDictionary rd;
            // A load failure is caught and leaves rd null. The previous language dictionary then
            // stays merged and only a prompt is shown.
            try
            {
                string sLanguageXaml = "";
                if (strCultureName == "zh-CN")
                {
                    sLanguageXaml = "language/zh-CN.xaml";
                    _language = ELanguage.Chinese;
                }
                else
                {
                    sLanguageXaml = "language/en-US.xaml";
                    _language = ELanguage.English;
                }

                rd = LoadComponent(new Uri(sLanguageXaml, System.UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
                rd = null;
            }

            if (rd != null)
            {
                // This removes the old language dictionary at _nDictionaryCount before appending
                // the new one. On the first load the count equals the number of merged
                // dictionaries, so nothing is removed.
                if (this.Resources.MergedDictionaries.Count > _nDictionaryCount)
                {
                    this.Resources.MergedDictionaries.RemoveAt(_nDictionaryCount);
                }

                this.Resources.MergedDictionaries.Add(rd);

                // This runs after the new dictionary is merged, so the resource lookups inside it
                // return strings in the new language.
                ResetLanguage();
            }
            else
            {
                ShareElement.ShowPromptMessage("Load Language Failed !!!");
            }
        }

        /// <summary>
        /// 有修改选中保存对话框，否则选中否
        /// </summary>
        internal void HandleFileModified()
        {
            // Pending undo steps, not ModifiedFlag, decide whether there are unsaved changes. With
            // an empty undo history no prompt appears.
            if (0 >= UndoOrRedo.vi_undoStep.Count)
            {
                return;
            }

            string sPromptMessage = CLanguageHelper.FromResourceDictionary("MessageBox.AppExitPrompt");
            IxremexMessageBoxResult res = ShareElement.ShowQuesitionMessage(sPromptMessage);

            // Only Cancel skips saving; any other answer leads on to the save dialog.
            if (res == IxremexMessageBoxResult.Result_Cancel)
            {
                return; // 结束保存处理函数
            }

            string sTitle = CLanguageHelper.FromResourceDictionary("FileDialog.SaveFile");
            string sFilter = CLanguageHelper.FromResourceDictionary("FileDialog.ResultFile.Filter");

            string strFilePath = FileDialogHelper.GetSaveFilePath(sTitle, sFilter, myAppFile.FileDir,myAppFile.FileName, "AQD");

            // An empty or null path from the dialog skips the save and leaves the file unchanged.
            if (!string.IsNullOrEmpty(strFilePath))
            {
                myAppFile.Save(strFilePath);
            }
        }
    }
}
