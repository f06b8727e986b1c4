/*
 * Callback receiving a new integer threshold and returning a boolean result.
 */
namespace GarroRa
{
    public delegate bool ThresholdChangedHandler(int newThreshold);
}
