/*
 * Credential token kinds numbered implicitly from 0, so Unspecified is 0 and MiniHandsFreeKeyfob
 * is 9.
 */
namespace Zalleren.Net2.Utils
{
    public enum TokenTypes
    {
        Unspecified,
        ProximityCard,
        ProximityISOCard,
        Keyfob,
        HandsFreeToken,
        Watchprox,
        ProximityISOCardNoMagstripe,
        VehicleNumberPlate,
        HandsFreeKeycard,
        MiniHandsFreeKeyfob
    }
}
