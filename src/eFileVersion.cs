/*
 * Internal file version codes: source versions are 1 to 3, analyzed versions 100 to 105, and -1
 * means unknown.
 */
namespace GarroRa
{
    enum eFileVersion
    {
        FILE_UNKNOW = -1,
        FILE_SOURCE_ONE = 1,
        FILE_SOURCE_TWO = 2,
        FILE_SOURCE_THREE = 3,
        FILE_ANALIZED_ONE = 100,
        FILE_ANALIZED_TWO = 101,
        FILE_ANALIZED_THREE = 102,
        FILE_ANALIZED_FOUR = 103,
        FILE_ANALIZED_FIVE = 104,
        FILE_ANALIZED_SIX = 105,
    }
}
