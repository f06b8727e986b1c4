/*
 * SKELETON (lead): compile surface only; the views issue fills it.
 */
namespace GarroRa
{
    public class DeepDisplayStaff : MyBaseStaff
    {
    }
}
