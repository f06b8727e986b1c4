/*
 * Holds one record of scalar values as WPF dependency properties, plus six plain string lists.
 * Bound controls read and write the scalars through the property system and are notified of
 * changes. Each scalar property is a wrapper that only forwards to GetValue or SetValue on its
 * registered field, so bindings and code see the same stored value. The lists are created once in
 * the constructor and exposed without setters. Callers fill or clear them in place, and those
 * edits raise no change notifications.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace GarroRa
{
    /// <summary>
    /// Deriving from DependencyObject ties each instance to the Dispatcher of the thread that
    /// created it. Calling GetValue or SetValue from another thread throws
    /// InvalidOperationException.
    /// </summary>
    class AnalyzeExportInfo:DependencyObject
    {
            /// <summary>
            /// Registered without metadata, so an unset value reads as false. The name string must
            /// match the wrapper property's name for XAML and bindings to resolve it.
            /// </summary>
            public static readonly DependencyProperty LockProInfoProperty = DependencyProperty.Register("LockProInfo", typeof(bool), typeof(AnalyzeExportInfo));

            /// <summary>
            /// Backing stores for the read-only list properties below. They are plain fields, not
            /// dependency properties, so adding or removing items updates no binding.
            /// </summary>
            private List<string> _pronamelist;
            private List<string> _testunitlist;
            private List<string> _testpersonlist;
            private List<string> _conuintlist;
            private List<string> _decuintlist;

            private List<string> _projectSite;

            /// <summary>
            /// With no metadata, PileNum reads as null until it is set, and so do the other
            /// string-typed properties, AffusionDate and TestDate.
            /// </summary>
            public static readonly DependencyProperty PileNumProperty = DependencyProperty.Register("PileNum", typeof(string), typeof(AnalyzeExportInfo));
            public static readonly DependencyProperty PileTypeProperty = DependencyProperty.Register("PileType", typeof(int), typeof(AnalyzeExportInfo), new PropertyMetadata(0));
            /// <summary>
            /// With no metadata, the float and int properties registered this way default to zero
            /// of their own type.
            /// </summary>
            public static readonly DependencyProperty PileLengthProperty = DependencyProperty.Register("PileLength", typeof(float), typeof(AnalyzeExportInfo));
          
            public static readonly DependencyProperty DesDiameterProperty = DependencyProperty.Register("DesDiameter", typeof(int), typeof(AnalyzeExportInfo));

            public static readonly DependencyProperty PileHeadHProperty = DependencyProperty.Register("PileHeadH", typeof(float), typeof(AnalyzeExportInfo));
            public static readonly DependencyProperty PileBottomHProperty = DependencyProperty.Register("PileBottomH", typeof(float), typeof(AnalyzeExportInfo));
            public static readonly DependencyProperty TestLengthProperty = DependencyProperty.Register("TestLength", typeof(float), typeof(AnalyzeExportInfo));

            public static readonly DependencyProperty SedimentthicknessProperty = DependencyProperty.Register("Sedimentthickness", typeof(float), typeof(AnalyzeExportInfo));

            public static readonly DependencyProperty DesStrengthProperty = DependencyProperty.Register("DesStrength", typeof(int), typeof(AnalyzeExportInfo));
          
            public static readonly DependencyProperty AffusionDateProperty = DependencyProperty.Register("AffusionDate", typeof(string), typeof(AnalyzeExportInfo));
            public static readonly DependencyProperty TestDateProperty = DependencyProperty.Register("TestDate", typeof(string), typeof(AnalyzeExportInfo));
            public static readonly DependencyProperty StandardIndexProperty = DependencyProperty.Register("StandardIndex", typeof(int), typeof(AnalyzeExportInfo));
         
            public static readonly DependencyProperty PileLevelIndexProperty = DependencyProperty.Register("PileLevelIndex", typeof(int), typeof(AnalyzeExportInfo));
            /// <summary>
            /// The default is written as 0f because WPF requires the default value's runtime type
            /// to match the registered type exactly. An int 0 here would make Register throw when
            /// the type is initialized.
            /// </summary>
            public static readonly DependencyProperty MudSurfeToPortHoleProperty = DependencyProperty.Register("MudSurfeToPortHole", typeof(float), typeof(AnalyzeExportInfo), new UIPropertyMetadata(0f));
      


            /// <summary>
            /// Creates every list up front, so the list properties never return null and callers
            /// can add items right away.
            /// </summary>
            public AnalyzeExportInfo()
            {
                _pronamelist = new List<string>();
                _testunitlist = new List<string>();
                _testpersonlist = new List<string>();
                _conuintlist = new List<string>();
                _decuintlist = new List<string>();
                _projectSite = new List<string>();


            }

            public bool LockProInfo
            {
                // GetValue returns object, and the cast unboxes it. This works only because the
                // property was registered with exactly the type bool.
                get { return (bool)GetValue(LockProInfoProperty); }
                set { SetValue(LockProInfoProperty, value); }
            }


            /// <summary>
            /// Returns the same instance on every call and has no setter, so callers change the
            /// list's contents rather than replacing it.
            /// </summary>
            public List<string> ProNameLst
            {
                get
                {
                    return _pronamelist;
                }
            }

            public List<string> TestUnitLst
            {
                get
                {
                    return _testunitlist;
                }
            }
            public List<string> TestPersonLst
            {
                get
                {
                    return _testpersonlist;
                }
            }
            public List<string> ConUintLst
            {
                get
                {
                    return _conuintlist;
                }
            }
            public List<string> DecUintLst
            {
                get
                {
                    return _decuintlist;
                }
            }
            /// <summary>
            /// Works like the other list properties, returning the instance made in the
            /// constructor, even though its name lacks the Lst suffix.
            /// </summary>
            public List<string> ProjectSite
            {
                get
                {
                    return _projectSite;
                }
            }

            public string PileNum
            {
                get { return (string)GetValue(PileNumProperty); }
                // SetValue stores a local value that takes precedence over the registered default.
                // It raises a change notification to bindings only when the new value differs from
                // the old one.
                set { SetValue(PileNumProperty, value); }
            }
            public int PileType
            {
                get { return (int)GetValue(PileTypeProperty); }
                set { SetValue(PileTypeProperty, value); }
            }


            public float PileLength
            {
                get { return (float)GetValue(PileLengthProperty); }
                set { SetValue(PileLengthProperty, value); }
            }
       
            /// <summary>
            /// Stored as int, while the lengths and heights around it are float. A value assigned
            /// here must therefore already be a whole number.
            /// </summary>
            public int DesDiameter
            {
                get { return (int)GetValue(DesDiameterProperty); }
                set { SetValue(DesDiameterProperty, value); }
            }


            public float PileHeadH
            {
                get { return (float)GetValue(PileHeadHProperty); }
                set { SetValue(PileHeadHProperty, value); }
            }

            public float PileBottomH
            {
                get { return (float)GetValue(PileBottomHProperty); }
                set { SetValue(PileBottomHProperty, value); }
            }

            public float TestLength
            {
                get { return (float)GetValue(TestLengthProperty); }
                set { SetValue(TestLengthProperty, value); }
            }

            public float Sedimentthickness
            {
                get { return (float)GetValue(SedimentthicknessProperty); }
                set { SetValue(SedimentthicknessProperty, value); }
            }

            public int DesStrength
            {
                get { return (int)GetValue(DesStrengthProperty); }
                set { SetValue(DesStrengthProperty, value); }
            }

            public string AffusionDate
            {
                get { return (string)GetValue(AffusionDateProperty); }
                set { SetValue(AffusionDateProperty, value); }
            }

            public string TestDate
            {
                get { return (string)GetValue(TestDateProperty); }
                set { SetValue(TestDateProperty, value); }
            }
            public int StandardIndex
            {
                get { return (int)GetValue(StandardIndexProperty); }
                set { SetValue(StandardIndexProperty, value); }
            }
         
            public int PileLevelIndex
            {
                get { return (int)GetValue(PileLevelIndexProperty); }
                set { SetValue(PileLevelIndexProperty, value); }
            }

            /// <summary>
            /// Bindings and XAML call GetValue and SetValue directly, not these wrappers. Any logic
            /// added to this getter or setter would be skipped for bound updates, so validation
            /// belongs in property metadata instead.
            /// </summary>
            public float MudSurfeToPortHole
            {
                get { return (float)GetValue(MudSurfeToPortHoleProperty); }
                set { SetValue(MudSurfeToPortHoleProperty, value); }
            }

         
    }
}
