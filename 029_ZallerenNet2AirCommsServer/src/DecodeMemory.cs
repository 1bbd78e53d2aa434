/*
 * Decodes two raw memory images, the eprom one and the flash one, into lookup collections: users
 * with their cards, PINs and access-level allocations, plus codes, public holidays, access levels,
 * time zones, alarm enable and device configuration. DecodeMemoryImages first empties the
 * collections. It then walks linked lists in the flash image, each starting from a head address in
 * a table and following NextRecord until an end marker, and finally reads fixed-offset tables from
 * the eprom image. Users are decoded before cards and PINs because those attach only to users
 * already in UserData, and IsExistingCard searches the cards decoded that way. A bad address stops
 * decoding with false after calling DebugDumpFile on the flash image, leaving the collections
 * partly filled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// One instance holds the results of the latest decode, and each DecodeMemoryImages call
    /// replaces them.
    /// </summary>
    public class DecodeMemory
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created on the first live code record, so it stays null after a decode that finds none;
        /// ClearCollections empties it but does not null it.
        /// </summary>
        private List<CodeRecord> _codes;
        /// <summary>
        /// Keyed by slot index 0 to 84 of the holiday table; only slots whose value is below 0x04EE
        /// are present.
        /// </summary>
        private readonly Dictionary<uint, ushort> _publicHoldays = new Dictionary<uint, ushort>();
        /// <summary>
        /// Keyed by table index 0 to 31; entries whose TimeZoneIn equals 0x04EE are left out.
        /// </summary>
        private readonly Dictionary<uint, AccessLevelRecord> _accessLevels = new Dictionary<uint, AccessLevelRecord>();
        /// <summary>
        /// Keyed by the head-table index the slots were reached from, not by each slot's own
        /// TimeZone field.
        /// </summary>
        private readonly Dictionary<uint, TimeZone> _timeZones = new Dictionary<uint, TimeZone>();
        /// <summary>
        /// Not cleared between decodes; this record and _alarmEnable are overwritten only when a
        /// decode runs to its end.
        /// </summary>
        private readonly DeviceConfigRecord _deviceConfig = new DeviceConfigRecord();
        private readonly AlarmEnableRecord _alarmEnable = new AlarmEnableRecord();

        /// <summary>
        /// Keyed by the User field of user records; cards and PINs are attached to entries here by
        /// their UserId.
        /// </summary>
        public Dictionary<uint, NanoUserData> UserData { get; private set; }

        //constructor initialises our hashtable instance for data accumulation
        public DecodeMemory()
        {
            UserData = new Dictionary<uint, NanoUserData>();
        }

        //decodes the (File based) memory images into named records
        public bool DecodeMemoryImages(ref Memory epromMemory, ref Memory flashMemory)
        {
            AccessLevelRecord aLRecord = default(AccessLevelRecord);

            _logger.InfoFormat("Decoding memory contents");

            // Clearing first means a second call does not mix old and new records; a call that
            // returns false keeps whatever it decoded before the failure.
            ClearCollections();

            uint lRecordAddr;
            // Sized for the 13-byte user record and also reused for 3-byte allocation, 4-byte
            // access level and 4-byte alarm reads; the other two buffers fit the 19-byte card, PIN
            // and code records and the 28-byte time slot.
            byte[] data = new byte[13];
            byte[] linkedRecordData = new byte[19];
            byte[] timeSlotData = new byte[28];

            //decode the Keyed Staff
            for (int i = 0; i < 0x0051; i++)
            {
                // User list heads sit at 4*i; the mask keeps the low 30 bits, so 0xC0001234
                // becomes 0x1234, and 0x3FFFFFFF marks an empty list whose loop body never runs.
                lRecordAddr = ConvertUtil.ToUInt32(flashMemory.MemImage, 4 * i) & 0x3FFFFFFF;
                // A head must point below the image heap pointer unless it is the empty-list
                // marker.
                if (lRecordAddr >= flashMemory.ImageHeapPointer && lRecordAddr != 0x3FFFFFFF)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid user record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }
                // Addresses below 79 are rejected, while the empty marker 0x3FFFFFFF still passes
                // this test.
                if (lRecordAddr < 79)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid user record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }

                uint lStaffID = 0;
                // A fresh set per list, so a chain that returns to an address it already read is
                // rejected instead of looping forever.
                var visitedRecords = new HashSet<uint>();
                // NextRecord values are not masked, so any link of 0x3FFFFFFF or more ends the
                // chain.
                while (lRecordAddr < 0x3FFFFFFF)
                {
                    if (lRecordAddr >= flashMemory.ImageHeapPointer)
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid user id: {1}", flashMemory.SerialNumber, lStaffID);
                        flashMemory.DebugDumpFile();
                        return false;
                    }

                    // Even below the heap pointer, IsRecordInImage also requires all 13 bytes to
                    // lie inside the array before the copy.
                    if (lRecordAddr < 79 || !IsRecordInImage(flashMemory.MemImage, lRecordAddr, 13) || !visitedRecords.Add(lRecordAddr))
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid user id: {1}", flashMemory.SerialNumber, lStaffID);
                        flashMemory.DebugDumpFile();
                        return false;
                    }

                    System.Array.Copy(flashMemory.MemImage, lRecordAddr, data, 0, 13);

                    var uRecord = new UserRecord();
                    uRecord.SetFromByteArray(data);

                    // Only records with zero Flags are decoded; the others are skipped, but their
                    // NextRecord is still followed.
                    if (uRecord.Flags == 0)
                    {
                        NanoUserData nUserData;
                        // Records sharing a User value merge into one entry; a later record's
                        // bytes overwrite UserRecord, while allocations keep accumulating.
                        if (!UserData.ContainsKey(uRecord.User))
                        {
                            nUserData = new NanoUserData();
                            UserData.Add(uRecord.User, nUserData);
                        }
                        else
                        {
                            nUserData = UserData[uRecord.User];
                        }
                        
                        nUserData.UserRecord.SetFromByteArray(data);

                        // Updated only for live records, so an error message names the last live
                        // user read.
                        lStaffID = uRecord.User;
                        // Each user has its own chain of 3-byte allocation records, checked like
                        // the outer chain but with a separate visited set.
                        var lTimeSlot = uRecord.AllocTimeSlotRecord;
                        var visitedSlots = new HashSet<uint>();
                        while (lTimeSlot < 0x3FFFFFFF)
                        {
                            if (lTimeSlot >= flashMemory.ImageHeapPointer)
                            {
                                _logger.ErrorFormat("Flash memory serial #{0} - Invalid user slot: {1}", flashMemory.SerialNumber, uRecord.User);
                                flashMemory.DebugDumpFile();
                                return false;
                            }
                            if (lTimeSlot < 79 || !IsRecordInImage(flashMemory.MemImage, lTimeSlot, 3) || !visitedSlots.Add(lTimeSlot))
                            {
                                _logger.ErrorFormat("Flash memory serial #{0} - Invalid user slot: {1}", flashMemory.SerialNumber, uRecord.User);
                                flashMemory.DebugDumpFile();
                                return false;
                            }

                            System.Array.Copy(flashMemory.MemImage, lTimeSlot, data, 0, 3);

                            var aRecord = new AccessLevelAllocRecord();
                            aRecord.SetFromByteArray(data);

                            // A record whose link has bit 0x40000000 set is not added, and because
                            // that link is then at least 0x40000000 the loop also ends; for
                            // example, NextRecord 0x40000200 skips the record and stops the chain.
                            if ((aRecord.NextRecord & 0x40000000) == 0)
                            {
                                // If the user's AccessLevel list is null, the allocation is
                                // dropped without an error.
                                if (UserData[uRecord.User].AccessLevel != null)
                                {
                                    UserData[uRecord.User].AccessLevel.Add(aRecord);
                                }
                            }

                            lTimeSlot = aRecord.NextRecord;
                        }
                    }

                    lRecordAddr = uRecord.NextRecord;
                }
            }

            //decode the Cards
            for (int i = 0; i < 0x0051; i++)
            {
                // Card list heads start at byte 32 and use the same checks and end marker as the
                // user heads.
                lRecordAddr = ConvertUtil.ToUInt32(flashMemory.MemImage, 32 + 4 * i) & 0x3FFFFFFF;
                if (lRecordAddr >= flashMemory.ImageHeapPointer && lRecordAddr != 0x3FFFFFFF)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid card record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }
                if (lRecordAddr < 79)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid card record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }

                // These hold values from the previous record for error messages, so they are 0
                // when the first record fails.
                uint lHexCard = 0;
                var visitedCards = new HashSet<uint>();
                uint lStaffID = 0;
                while (lRecordAddr < 0x3FFFFFFF)
                {
                    if (lRecordAddr >= flashMemory.ImageHeapPointer)
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid card id: {1}/{2}", flashMemory.SerialNumber, lHexCard, lStaffID);
                        flashMemory.DebugDumpFile();
                        return false;
                    }
                    if (lRecordAddr < 79 || !IsRecordInImage(flashMemory.MemImage, lRecordAddr, 19) || !visitedCards.Add(lRecordAddr))
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid card id: {1}/{2}", flashMemory.SerialNumber, lHexCard, lStaffID);
                        flashMemory.DebugDumpFile();
                        return false;
                    }

                    System.Array.Copy(flashMemory.MemImage, lRecordAddr, linkedRecordData, 0, 19);

                    var cRecord = new CardRecord();
                    cRecord.SetFromByteArray(linkedRecordData);

                    if (cRecord.Flags == 0)
                    {
                        // Cards whose UserId was not decoded as a live user are dropped, which is
                        // why users are decoded first.
                        if (UserData.ContainsKey(cRecord.UserId) && UserData[cRecord.UserId] != null)
                        {
                            UserData[cRecord.UserId].Cards.Add(cRecord);
                        }
                    }
                    lRecordAddr = cRecord.NextRecord;
                    lHexCard = cRecord.CardAsHex;
                    lStaffID = cRecord.UserId;
                }
            }

            for (int i = 0; i < 0x0051; i++)
            {
                // PIN list heads start at byte 82.
                lRecordAddr = ConvertUtil.ToUInt32(flashMemory.MemImage, 82 + 4 * i) & 0x3FFFFFFF;
                if (lRecordAddr >= flashMemory.ImageHeapPointer && lRecordAddr != 0x3FFFFFFF)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid pin record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }
                if (lRecordAddr < 79)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid pin record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }

                uint lPin = 0;
                var visitedPins = new HashSet<uint>();
                uint lStaffID = 0;
                while (lRecordAddr < 0x3FFFFFFF)
                {
                    if (lRecordAddr >= flashMemory.ImageHeapPointer)
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid pin id: {1}/{2}", flashMemory.SerialNumber, lPin, lStaffID);
                        flashMemory.DebugDumpFile();
                        return false;
                    }
                    if (lRecordAddr < 79 || !IsRecordInImage(flashMemory.MemImage, lRecordAddr, 19) || !visitedPins.Add(lRecordAddr))
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid pin id: {1}/{2}", flashMemory.SerialNumber, lPin, lStaffID);
                        flashMemory.DebugDumpFile();
                        return false;
                    }

                    System.Array.Copy(flashMemory.MemImage, lRecordAddr, linkedRecordData, 0, 19);

                    var pRecord = new PinRecord();
                    pRecord.SetFromByteArray(linkedRecordData);
                    // The link is read before the flags test, so flagged PIN records still lead on
                    // to the next one.
                    lRecordAddr = pRecord.NextRecord;

                    if (pRecord.Flags == 0)
                    {
                        if (UserData.ContainsKey(pRecord.UserId) && UserData[pRecord.UserId] != null)
                        {
                            UserData[pRecord.UserId].Pin.Add(pRecord);
                            // Updated only for PIN records attached to a known user, so error
                            // messages report the last such PIN.
                            lPin = pRecord.Pin;
                            lStaffID = pRecord.UserId;
                        }
                    }
                }
            }

            for (int i = 0; i < 0x0051; i++)
            {
                // Code list heads start at byte 83.
                lRecordAddr = ConvertUtil.ToUInt32(flashMemory.MemImage, 83 + 4 * i) & 0x3FFFFFFF;
                if (lRecordAddr >= flashMemory.ImageHeapPointer && lRecordAddr != 0x3FFFFFFF)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid code record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }
                if (lRecordAddr < 79)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid code record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }

                uint lCode = 0;
                var visitedCodes = new HashSet<uint>();
                while (lRecordAddr < 0x3FFFFFFF)
                {
                    if (lRecordAddr >= flashMemory.ImageHeapPointer)
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid code id: {1}", flashMemory.SerialNumber, lCode);
                        flashMemory.DebugDumpFile();
                        return false;
                    }
                    if (lRecordAddr < 79 || !IsRecordInImage(flashMemory.MemImage, lRecordAddr, 19) || !visitedCodes.Add(lRecordAddr))
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid code id: {1}", flashMemory.SerialNumber, lCode);
                        flashMemory.DebugDumpFile();
                        return false;
                    }

                    System.Array.Copy(flashMemory.MemImage, lRecordAddr, linkedRecordData, 0, 19);

                    var cRecord = new CodeRecord();
                    cRecord.SetFromByteArray(linkedRecordData);

                    // Live codes go into one flat list and are not tied to any user.
                    if (cRecord.Flags == 0)
                    {
                        if (_codes == null)
                            _codes = new List<CodeRecord>();

                        _codes.Add(cRecord);
                    }
                    lCode = cRecord.Code;
                    lRecordAddr = cRecord.NextRecord;
                }
            }

            // There are 85 two-byte slots from 0x54, low byte first; slot 0 uses bytes 0x54 and
            // 0x55, so bytes 0x10 and 0x02 give 0x0210, which is 528 and below 0x04EE, so it is
            // kept.
            for (uint i = 0; i < 0x0055; i++)
            {
                var arrayPosition = (0x0054 + i * 2);
                var todayValue = (ushort)(epromMemory.MemImage[arrayPosition] +
                                          (epromMemory.MemImage[arrayPosition + 1] * 0x0100));
                if (todayValue < 0x04EE)
                    _publicHoldays.Add(i, todayValue);
            }

            // There are 32 four-byte access level entries starting at 0x25; entry 1, for example,
            // is read from 0x29.
            for (uint i = 0; i < 0x0020; i++)
            {
                System.Array.Copy(epromMemory.MemImage, 0x0025 + i * 4, data, 0, 4);
                aLRecord = new AccessLevelRecord();
                aLRecord.SetFromByteArray(data);
                if (aLRecord.TimeZoneIn == 0x04EE)
                    continue;

                _accessLevels.Add(i, aLRecord);
            }

            for (uint i = 0; i < 0x0051; i++)
            {
                // Time zone list heads start at 0x56.
                lRecordAddr = ConvertUtil.ToUInt32(flashMemory.MemImage, 0x0056 + 4 * (int)i) & 0x3FFFFFFF;
                if (lRecordAddr >= flashMemory.ImageHeapPointer && lRecordAddr != 0x3FFFFFFF)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid time zone record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }
                if (lRecordAddr < 79)
                {
                    _logger.ErrorFormat("Flash memory serial #{0} - Invalid time zone record: {1}", flashMemory.SerialNumber, i);
                    flashMemory.DebugDumpFile();
                    return false;
                }

                uint lTimeZone = 0;
                uint lDay = 0;
                uint lStart = 0;
                uint lEnd = 0;
                var visitedTimeSlots = new HashSet<uint>();
                while (lRecordAddr < 0x3FFFFFFF)
                {
                    if (lRecordAddr >= flashMemory.ImageHeapPointer)
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid time zone slot: {1}/{2}/{3}/{4}", flashMemory.SerialNumber, lTimeZone, lDay, lStart, lEnd);
                        flashMemory.DebugDumpFile();
                        return false;
                    }
                    // Time slot records are 28 bytes, and the whole record must fit inside the
                    // image.
                    if (lRecordAddr < 79 || !IsRecordInImage(flashMemory.MemImage, lRecordAddr, 28) || !visitedTimeSlots.Add(lRecordAddr))
                    {
                        _logger.ErrorFormat("Flash memory serial #{0} - Invalid time zone slot: {1}/{2}/{3}/{4}", flashMemory.SerialNumber, lTimeZone, lDay, lStart, lEnd);
                        flashMemory.DebugDumpFile();
                        return false;
                    }

                    System.Array.Copy(flashMemory.MemImage, lRecordAddr, timeSlotData, 0, 28);

                    var tsRecord = new TimeSlotRecord();
                    tsRecord.SetFromByteArray(timeSlotData);

                    if (tsRecord.Flags == 0)
                    {
                        TimeZone lTimeZonHdr;
                        // The first live slot under head i creates the TimeZone entry, so a head
                        // whose slots are all flagged gets no entry at all.
                        if (!_timeZones.ContainsKey(i))
                        {
                            lTimeZonHdr = new TimeZone() { TimeSlots = new List<TimeSlotRecord>() };
                            _timeZones.Add(i, lTimeZonHdr);
                        }
                        else
                        {
                            lTimeZonHdr = _timeZones[i];
                        }
                        lTimeZonHdr.TimeSlots.Add(tsRecord);
                    }
                    // These fields are kept only to describe the previous slot in the next error
                    // message.
                    lTimeZone = tsRecord.TimeZone;
                    lDay = tsRecord.Day;
                    lStart = tsRecord.START;
                    lEnd = tsRecord.End;
                    lRecordAddr = tsRecord.NextRecord;
                }
            }

            // Four alarm-enable bytes are read from 0x0578.
            System.Array.Copy(epromMemory.MemImage, 0x0578, data, 0, 4);
            _alarmEnable.SetFromByteArray(data);

            // A new buffer is needed because the configuration block of 0x0B74 (2932) bytes,
            // copied from offset 51, exceeds the 13-byte one.
            data = new byte[0x0B74];
            System.Array.Copy(epromMemory.MemImage, 51, data, 0, 0x0B74);
            _deviceConfig.SetFromByteArray(data);

            _logger.InfoFormat("Eprom memory checksum failed.");
            return true;
        }

        public bool IsExistingCard(uint cardNo)
        {
            // The decimal digits of cardNo are later read as hex digits; cardNo 12345678 becomes
            // the text "12345678", which parses to 0x12345678, and that value is compared with
            // CardAsHex.
            string decValue = cardNo.ToString();

            if (UserData == null)
            {
                _logger.ErrorFormat("Card was not valid, Facility code missing from {0}", cardNo);
                return false;
            }

            // Decimal text with more than eight digits, for example 4294967295, does not fit in
            // 32 bits when read as hexadecimal, so no card can match it.
            uint hexCard;
            if (!uint.TryParse(decValue, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out hexCard))
                return false;
            // A linear search over every user's cards; it gives false when no users are decoded.
            return UserData.Values.Any(ud => ud.Cards.Any(uc => uc.CardAsHex == hexCard));
        }

        //removes all entries from our collections so we can load new data
        private void ClearCollections()
        {
            // Each user's lists are emptied before the dictionary is cleared, so NanoUserData
            // objects still referenced elsewhere become empty too.
            foreach (NanoUserData ud in UserData.Values)
            {
                ud.Pin.Clear();
                ud.Cards.Clear();
                ud.AccessLevel.Clear();
            }
            UserData.Clear();
            if (_codes != null)
            {
                _codes.Clear();
            }
            _publicHoldays.Clear();
            _accessLevels.Clear();
            _timeZones.Clear();
        }

        private static bool IsRecordInImage(byte[] image, uint address, int length)
        {
            // The sum is taken in ulong so it cannot wrap; in uint, address 0xFFFFFFF0 plus 28
            // would wrap to 12 and wrongly pass the check.
            return image != null && (ulong)address + (ulong)length <= (ulong)image.Length;
        }
    }
}
