/*
 * Declares application-wide enums and delegate types in the root namespace: display modes for
 * curve windows, the analysis-window view mode and the running language. It also declares callback
 * signatures for events such as a window's close button, a changed time range, a model name being
 * added, a changed test depth or an updated text item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Controls;

namespace GarroRa
{
    #region 相关枚举
    public delegate void DoWindowBaseClosedButtonHander();

    /// <summary>
    /// DisplayType，用于设置曲线窗口的显示方式
    /// </summary>
    public enum DisplayType
    {
        /// <summary>
        /// The explicit zero fixes the numbering (WindingDisk 0, Curve 1, Gray 2, MutliColor 3,
        /// CompassInfomation 4), so casts to and from int depend on this order.
        /// </summary>
        WindingDisk = 0,
        Curve,                   //普通边曲线
        Gray,                    //全灰度图
        MutliColor,              //多值化图
        CompassInfomation,       //声幅曲线+井径指南针
    }

    /// <summary>
    /// 选取分析窗口嘅显示模式
    /// </summary>
    public enum DeepWaveShowMode
    {
        /// <summary>
        /// Numbered from zero: GridMode 0, WaveMode 1.
        /// </summary>
        GridMode = 0,            //浏览格式
        WaveMode                 //波列图格式
    }

    public delegate void CloseThreadHandler(object paramer);//关闭线程时的委托事件（使用了参数嘅）

    public delegate void FitHoleLineChangedHandler();//拟合孔径之前嘅工具栏随意按钮更改事件

    public delegate void HoleTypeChangedHandler(int iCurSel);//曲线类型滞后工具栏按钮的Checked修改

    /// <summary>
    /// ELanguage，程序运行语言类型
    /// </summary>
    public enum ELanguage
    {
        /// <summary>
        /// Numbered from zero: Chinese 0, English 1.
        /// </summary>
        Chinese = 0,
        English
    }
    #endregion
    public delegate void ChangeTimeRangeHandler(double _start, double _end);        //改变读取时差的时间范围
    public delegate void ChangeModeNameHandler(string ModeName,bool bAdd);        //添加模型名称时，修改解释时显示的模型参数栏中的信息
    public delegate void ChangeTestDepthHandler(float fTestDepth);                //改变下井深度后修改显示的模型信息
    public delegate void ChangeTextHandler(string itemName, int itemIndex);             //下井深度初始化的时候更新相关的界面元素
}
