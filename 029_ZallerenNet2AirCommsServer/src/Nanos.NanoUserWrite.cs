using System;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
    public sealed partial class Nanos
    {
        private partial class Nano : INano
        {
            /// <summary>
            /// Writes a user with its access levels, PIN and cards inside the caller's session: an
            /// existing user entry is modified (ModifyUserEntry), a new one added; then each access
            /// level joins the user's chain and the PIN (when given) and each card are added under
            /// their hash keys, as DeletePin and DeleteCard look them up.
            /// </summary>
            public bool SetUserRecord(UserRecord uRec, PinRecord pin, AccessLevelAllocRecord[] aLevel, CardRecord[] cRec)
            {
                var result = SearchEntry(_userSearch, uRec.User & 255, uRec)
                    ? ModifyUserEntry(uRec, aLevel)
                    : AddEntry(_userSearch, uRec.User & 255, uRec);
                foreach (var accessLevel in aLevel ?? new AccessLevelAllocRecord[0])
                {
                    result &= AddEntry(_accessLevelAlloc, uRec.AllocTimeSlotRecord, accessLevel);
                }
                if (pin != null)
                {
                    result &= AddEntry(_pinSearch, Crc32.CalcCrc32_1024((long)pin.Pin), pin);
                }
                foreach (var card in cRec ?? new CardRecord[0])
                {
                    result &= AddEntry(_cardSearch, Crc32.CalcCrc32_1024(card.CardAsHex), card);
                }
                return result;
            }

            /// <summary>
            /// Removes one time slot, keyed by its zone as AddTimeSlot stores it.
            /// </summary>
            public bool DeleteTimeSlot(TimeSlotRecord tslot)
            {
                Nanos._logger.InfoFormat("Nano [???] deleting tslot: {0}, {1}, TZ:{2}", tslot.START, tslot.End, tslot.TimeZone);
                return DeleteEntry(_timeSlotSearch, tslot.TimeZone, tslot);
            }
        }
    }
}
