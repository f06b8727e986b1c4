/*
 * Delegate type for callbacks given a custom report menu item's name.
 */
namespace GarroRa.Control.Report
{
    public delegate void DeleteCustomReportMenuItemHandler(string strMenuItemName);
}
