/*
 * Two cell formats numbered from one, so zero matches no named member.
 */
namespace GarroRa
{
    public enum SmallCellFormat
    {
        format1=1,
        format2=2
    }
}
