/*
 * Declares a callback taking two strings: another name and a value.
 */
namespace GarroRa.Control.Report
{
    public delegate void UpdateExtendMarkItemValue (string strOtherName,string strValue);
}
