/*
 * Nano's methods read and write access-control records (users, PINs, cards, key codes, time slots,
 * public holidays and access levels) in the device's flash and eeprom memory objects. Each public
 * overload that takes createNewSession wraps a same-named worker: it may call StartSession first,
 * logs and swallows any exception, and always ends with EndOrInvalidateSession, which receives the
 * result by ref. The readers walk linked chains: they read 4-byte heads from a fixed table, then
 * follow each record's NextRecord until the masked address equals 59. Matches are appended one at
 * a time with Array.Resize and copied through ToByteArray/SetFromByteArray, so the single scratch
 * record can be reused for the next read.
 */
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    public sealed partial class Nanos : Dictionary<ulong, INano> , INanos
    {
        private partial class Nano: INano
        {
            /// <summary>
            /// All outputs are replaced before the try, so a false return still leaves empty card
            /// and access-level arrays, a fresh PinRecord and a UserRecord carrying nUser, unless
            /// an exception hits after partial filling. The user is found first, then the first
            /// matching PIN, then the access levels and finally every matching card.
            /// </summary>
            public bool GetUserRecord(uint nUser, ref UserRecord user, ref PinRecord pin, ref AccessLevelAllocRecord[] accessLevels, ref CardRecord[] card)
            {
                Nanos._logger.Info("getting user");
                accessLevels = new AccessLevelAllocRecord[0];
                pin = new PinRecord();
                card = new CardRecord[0];
                user = new UserRecord(nUser);
                user.User = nUser;
                try
                {
                    // The search key is only the low byte of the user number: user 300 gives 300 &
                    // 255 = 44, the same as user 44. The user record is passed along so
                    // SearchEntry can match the entry itself.
                    if (!this.SearchEntry(this._userSearch, (uint)(user.User & 255), user))
                    {
                        return false;
                    }
                    // DataRead holds the bytes of the entry SearchEntry just found, so this line
                    // must follow a successful search.
                    user.SetFromByteArray(this._userSearch.DataRead);
                    // There are 81 PIN chain heads of 4 bytes each, starting at 82: k = 0 reads
                    // 82..85 and k = 80 reads 402..405.
                    for (uint k = 0; k < 81U; k++)
                    {
                        byte[] head = this._flash.Read(82U + k * 4U, 4);
                        if (head.Length != 4)
                        {
                            Nanos._logger.ErrorFormat("Nano [{0}] provisionGetUserRecord failed on size of {1} expected 18", this.Eui64Mac.SerialNumber, head.Length, (byte)4);
                            return false;
                        }
                        uint address = ConvertUtil.ToUInt32(head, 0);
                        // After each record the next address comes from NextRecord of the PIN just
                        // loaded, so a chain ends when a record links to an address whose masked
                        // value is 59.
                        for (; (address & 59U) != 59U; address = pin.NextRecord)
                        {
                            byte[] data = this._flash.Read(address & 59U, 19);
                            if (data.Length != 19)
                            {
                                Nanos._logger.ErrorFormat("Nano [{0}] provisionGetUserRecord failed on size of {1} expected 19", this.Eui64Mac.SerialNumber, data.Length, (byte)4);
                                return false;
                            }
                            pin.SetFromByteArray(data);
                            // A record only counts when it belongs to this user and its Flags are
                            // nonzero; a zero-flag record for the same user is skipped.
                            if (pin.UserId == user.User && pin.Flags != 0)
                            {
                                // Setting k to 81 and breaking leaves both loops: the for step
                                // makes k 82, which fails k < 81, so pin keeps the matched record.
                                k = 81U;
                                break;
                            }
                            // A non-matching record has its Pin overwritten before the walk moves
                            // on. If no chain holds a match, the pin output ends as the last
                            // record read with Pin 59, or as the fresh PinRecord if every head was
                            // already at the end marker.
                            pin.Pin = 59U;
                        }
                    }

                    // Access levels come from the user's AllocTimeSlotRecord, which
                    // SetFromByteArray above filled in.
                    accessLevels = this.GetAccessLevels(user.AllocTimeSlotRecord);
                    CardRecord cardRecord = new CardRecord();
                    // Unlike the PIN scan, this loop never stops early: it walks all 81 card heads
                    // at 32 + j * 4 (32..355) and collects every matching card.
                    for (uint j = 0; j < 81U; j++)
                    {
                        byte[] head = this._flash.Read(32U + j * 4U, 4);
                        if (head.Length != 4)
                        {
                            Nanos._logger.ErrorFormat("Nano [{0}] provisionGetUserRecord failed on size of {1} expected 18", this.Eui64Mac.SerialNumber, head.Length, (byte)4);
                            return false;
                        }
                        // The head value is masked before the loop test, so the first read uses
                        // the masked address directly.
                        uint address = ConvertUtil.ToUInt32(head, 0) & 59U;
                        while ((address & 59U) != 59U)
                        {
                            byte[] data = this._flash.Read(address, 19);
                            if (data.Length != 19)
                            {
                                Nanos._logger.ErrorFormat("Nano [{0}] provisionGetUserRecord failed on size of {1} expected 19", this.Eui64Mac.SerialNumber, data.Length, (byte)19);
                                return false;
                            }
                            cardRecord.SetFromByteArray(data);
                            if (cardRecord.UserId == user.User && cardRecord.Flags != 0)
                            {
                                // The array grows by one slot per match. The byte round trip gives
                                // each entry its own copy instead of the scratch record reused on
                                // the next pass.
                                Array.Resize<CardRecord>(ref card, card.Length + 1);
                                card[card.Length - 1] = new CardRecord();
                                card[card.Length - 1].SetFromByteArray(cardRecord.ToByteArray());
                            }
                            address = cardRecord.NextRecord & 59U;
                        }
                    }
                } catch (Exception arg)
                {
                    Nanos._logger.Error(arg);
                    return false;
                }
                return true;
            }
            /// <summary>
            /// If createNewSession is false, the caller must already hold a session. The finally
            /// block runs on success and failure, so a session opened here is always closed or
            /// invalidated.
            /// </summary>
            public bool AddKeyCode(bool createNewSession, string code, ushort timezone, bool durress)
            {
                bool result = false;
                try
                {
                    if (createNewSession)
                    {
                        this.StartSession();
                    }
                    result = this.AddKeyCode(code, timezone, durress);
                } catch (Exception ex)
                {
                    // A thrown exception leaves result false, and that value is what
                    // EndOrInvalidateSession receives.
                    Nanos._logger.Error("Nano [???] Error AddKeyCode ", ex);
                } finally
                {
                    this.EndOrInvalidateSession(createNewSession, ref result);
                }
                return result;
            }
            /// <summary>
            /// The key is the 512-variant CRC32 of the code, and the same value is used for search
            /// and add so the entry lands where later searches look.
            /// </summary>
            public bool AddKeyCode(string code, ushort timezone, bool durress)
            {
                Nanos._logger.Info("Nano [???] adding code");
                CodeRecord codeRecord = new CodeRecord(code, timezone, durress);
                if (this.SearchEntry(this._codeSearch, Crc32.CalcCrc32_512((long)codeRecord.Code), codeRecord))
                {
                    // A duplicate is only deleted when UpdatePossible reports the found entry
                    // cannot be updated in place.
                    if (!UpdatePossible(this._codeSearch))
                    {
                        if (!this.DeleteCode(code))
                        {
                            Nanos._logger.Info("Nano [???] cannot delete code, try adding other one...");
                        }
                    }
                }
                // The add runs whether or not a duplicate was found and whether or not its
                // deletion succeeded.
                return this.AddEntry(this._codeSearch, Crc32.CalcCrc32_512((long)codeRecord.Code), codeRecord);
            }
            /// <summary>
            /// Every code record with nonzero Flags in all 180 chains is returned; the output is
            /// reset to empty first, so a false return after a bad read drops what was collected.
            /// </summary>
            public bool GetKeyCodes(ref CodeRecord[] codes)
            {
                CodeRecord codeRecord = new CodeRecord();
                uint headIndex = 0U;
                Nanos._logger.Info("getting codes");
                codes = new CodeRecord[0];
                // headIndex = 179 gives the last head at 83 + 179 * 4 = 799.
                for (; headIndex < 180U; headIndex++)
                {
                    byte[] head = this._flash.Read(83U + headIndex * 4U, 4);
                    if (head.Length != 4)
                    {
                        Nanos._logger.ErrorFormat("Nano [{0}] provisionCodes failed on size of {1} expected 18", this.Eui64Mac.SerialNumber, head.Length, (byte)4);
                        return false;
                    }
                    uint j = ConvertUtil.ToUInt32(head, 0) & 59U;
                    while (j != 59U)
                    {
                        byte[] data = this._flash.Read(j, 28);
                        if (data.Length != 28)
                        {
                            Nanos._logger.ErrorFormat("Nano [{0}] provisionCodes failed on size of {1} expected 28", this.Eui64Mac.SerialNumber, data.Length, (byte)28);
                            return false;
                        }
                        // The record is read from flash a second time here rather than parsed from
                        // data.
                        codeRecord.SetFromByteArray(this._flash.Read(j, 28));
                        if (codeRecord.Flags != 0)
                        {
                            Array.Resize<CodeRecord>(ref codes, codes.Length + 1);
                            codes[codes.Length - 1] = new CodeRecord();
                            codes[codes.Length - 1].SetFromByteArray(codeRecord.ToByteArray());
                        }
                        // Advancing through the masked NextRecord ends the chain when it reaches
                        // 59.
                        j = codeRecord.NextRecord & 59U;
                    }
                }
                return true;
            }
            /// <summary>
            /// Session wrapper for the record-based AddTimeSlot worker, same pattern as AddKeyCode.
            /// </summary>
            public bool AddTimeSlot(bool createNewSession, TimeSlotRecord tSlot)
            {
                bool result = false;
                try
                {
                    if (createNewSession)
                    {
                        this.StartSession();
                    }
                    result = this.AddTimeSlot(tSlot);
                } catch (Exception ex)
                {
                    Nanos._logger.Error("Nano [???] Error AddTimeSlot ", ex);
                } finally
                {
                    this.EndOrInvalidateSession(createNewSession, ref result);
                }
                return result;
            }
            /// <summary>
            /// Time slots are keyed by their TimeZone, so several slots for one zone share one
            /// search key.
            /// </summary>
            private bool AddTimeSlot(TimeSlotRecord tSlot)
            {
                Nanos._logger.InfoFormat("Nano [???] adding tslot: {0}, {1}, TZ:{2} fl:{3}", new object[]
                {
                    tSlot.START,
                    tSlot.End,
                    tSlot.TimeZone,
                    tSlot.Flags
                });
                return this.AddEntry(this._timeSlotSearch, tSlot.TimeZone, tSlot);
            }
            /// <summary>
            /// Session wrapper for the field-based AddTimeSlot worker.
            /// </summary>
            public bool AddTimeSlot(bool createNewSession, int zone, int day, int start, int end)
            {
                bool result = false;
                try
                {
                    if (createNewSession)
                    {
                        this.StartSession();
                    }
                    result = this.AddTimeSlot(zone, day, start, end);
                } catch (Exception ex)
                {
                    Nanos._logger.Error("Nano [???] Error AddTimeSlot ", ex);
                } finally
                {
                    this.EndOrInvalidateSession(createNewSession, ref result);
                }
                return result;
            }
            /// <summary>
            /// The one-element array only holds the record built from the four values; the entry is
            /// keyed by the TimeZone that constructor produces.
            /// </summary>
            public bool AddTimeSlot(int zone, int day, int start, int end)
            {
                TimeSlotRecord[] tslot = new TimeSlotRecord[1];
                tslot[0] = new TimeSlotRecord(zone, day, start, end);
                Nanos._logger.InfoFormat("Nano [???] adding tslot: {0}, {1}, TZ:{2} fl:{3}", new object[]
                {
                    tslot[0].START,
                    tslot[0].End,
                    tslot[0].TimeZone,
                    tslot[0].Flags
                });
                return this.AddEntry(this._timeSlotSearch, tslot[0].TimeZone, tslot[0]);
            }
            /// <summary>
            /// Results are appended to whatever array the caller passes instead of replacing it, so
            /// earlier entries are kept; Array.Resize on a null array creates a new one.
            /// </summary>
            public bool GetTimeSlots(ushort timeZone, ref TimeSlotRecord[] timeSlotValue)
            {
                uint address = 0U;
                TimeSlotRecord timeSlotRecord = new TimeSlotRecord();
                Nanos._logger.InfoFormat("Nano [???] Getting TimeSlots for Zone:{0}", timeZone);
                // Each zone has a 4-byte head at 86 + zone * 4, so zone 3 starts from 98 before
                // masking.
                address = (uint)(86 + timeZone * 4);
                address = this._flash.GetLong(address & 59U) & 59U;
                while (address != 59U)
                {
                    byte[] data = this._flash.Read(address, 28);
                    if (data.Length != 28)
                    {
                        Nanos._logger.ErrorFormat("Nano [{0}] getTimeSlots failed on size of {1} expected 28", this.Eui64Mac.SerialNumber, data.Length, (byte)28);
                        return false;
                    }
                    timeSlotRecord.SetFromByteArray(this._flash.Read(address, 28));
                    // The zone from the argument replaces whatever the bytes supplied, and it is
                    // set again on the copy because SetFromByteArray on the copy would otherwise
                    // take it from the bytes.
                    timeSlotRecord.TimeZone = timeZone;
                    if (timeSlotRecord.Flags != 0)
                    {
                        Array.Resize<TimeSlotRecord>(ref timeSlotValue, timeSlotValue.Length + 1);
                        timeSlotValue[timeSlotValue.Length - 1] = new TimeSlotRecord();
                        timeSlotValue[timeSlotValue.Length - 1].SetFromByteArray(timeSlotRecord.ToByteArray());
                        timeSlotValue[timeSlotValue.Length - 1].TimeZone = timeZone;
                    }
                    address = timeSlotRecord.NextRecord & 59U;
                }
                return true;
            }
            /// <summary>
            /// Forwards with customDay 0.
            /// </summary>
            public bool SetPublicHoliday(bool createNewSession, ushort strDay)
            {
                return this.SetPublicHoliday(createNewSession, strDay, 0);
            }
            /// <summary>
            /// Same as the above without session handling; customDay is 0.
            /// </summary>
            public bool SetPublicHoliday(ushort day)
            {
                return this.SetPublicHoliday(day, 0);
            }
            public bool SetPublicHoliday(bool createNewSession, ushort strDay, byte customDay)
            {
                bool result = false;
                try
                {
                    if (createNewSession)
                    {
                        this.StartSession();
                    }
                    result = this.SetPublicHoliday(strDay, customDay);
                } catch (Exception ex)
                {
                    Nanos._logger.Error("Nano [???] Error SetPublicHoliday ", ex);
                } finally
                {
                    this.EndOrInvalidateSession(createNewSession, ref result);
                }
                return result;
            }
            /// <summary>
            /// Scans 179 three-byte eeprom slots (count 2..180, addresses 84..618). The same date
            /// with the same customDay returns true without writing; the same date with another
            /// type is overwritten in place; otherwise the first reusable slot found is used; no
            /// slot gives false. For example, date 100 stored at 87 with type 1 and a request for
            /// type 0 writes the 3 bytes at 87.
            /// </summary>
            public bool SetPublicHoliday(ushort day, byte customDay)
            {
                PublicHolidayRecord holiday = new PublicHolidayRecord();
                Nanos._logger.Info("Nano [???] SetPublicHoliday");
                uint address = 84U;
                uint count = 2U;
                bool alreadySet = false;
                uint target = uint.MaxValue;
                for (; count < 181U; count++)
                {
                    holiday.SetFromByteArray(this._eeprom.Read(address, 3));
                    if (holiday.Date == day)
                    {
                        if (customDay != holiday.CustomDayType)
                        {
                            // A date match overrides any reusable slot remembered earlier, so a
                            // date never gets a second entry.
                            target = address;
                            break;
                        }
                        alreadySet = true;
                        break;
                    }
                    // A slot whose Date reads 78 is taken as reusable; only the first such slot is
                    // kept, and the scan continues in case the date exists further on.
                    if (holiday.Date == 78 && target == uint.MaxValue)
                    {
                        target = address;
                    }
                    address += 3U;
                }
                if (alreadySet)
                {
                    return true;
                }
                if (target == uint.MaxValue)
                {
                    return false;
                }
                holiday.Date = day;
                holiday.CustomDayType = customDay;
                // The outcome of the eeprom write becomes the result.
                return this._eeprom.Write(target, holiday.ToByteArray());
            }

            /// <summary>
            /// While Reinstating, no command is sent and result stays true, so only the local image
            /// is cleared. When the command fails the local image is left as it is.
            /// </summary>
            public bool DeleteAllPublicHolidays()
            {
                bool result = true;
                if (!this.Reinstating)
                {
                    result = this.SendCommand(Commands.CMD_DELETE_ALL_PUB_HOLIDAYS, new byte[0]);
                }
                if (!result)
                {
                    Nanos._logger.Debug("Nano [???] DELETE PUBLIC HOLIDAYS: FAILED");
                }
                else
                {
                    // The bytes go straight into MemImage rather than through Write, so only the
                    // in-memory copy changes here.
                    Memory eeprom = this._eeprom;
                    uint address = 84U;
                    int i = 2;
                    // The counter runs from 2 to 180 as in SetPublicHoliday, and each pass writes
                    // one 3-byte entry, so 537 bytes from 84 to 620 are set to 42.
                    while (i < 181)
                    {
                        eeprom.MemImage[(int)address++] = 42;
                        eeprom.MemImage[(int)address++] = 42;
                        eeprom.MemImage[(int)address++] = 42;
                        i += 1;
                    }
                }
                return result;
            }

            /// <summary>
            /// Session wrapper for SetAccessLevel.
            /// </summary>
            public bool SetAccessLevel(bool createNewSession, ushort accesslevel, ushort tzonein, ushort tzoneout)
            {
                bool result = false;
                try
                {
                    if (createNewSession)
                    {
                        this.StartSession();
                    }
                    result = this.SetAccessLevel(accesslevel, tzonein, tzoneout);
                } catch (Exception ex)
                {
                    Nanos._logger.Error("Nano [???] Error SetAccessLevel ", ex);
                } finally
                {
                    this.EndOrInvalidateSession(createNewSession, ref result);
                }
                return result;
            }
            /// <summary>
            /// Each access level has a 4-byte slot at 37 + level * 4, so level 5 is written at 57;
            /// GetAccessLevel uses the same formula and both must stay in step.
            /// </summary>
            public bool SetAccessLevel(ushort accesslevel, ushort tzonein, ushort tzoneout)
            {
                AccessLevelRecord accessLevelRecord = new AccessLevelRecord(tzonein, tzoneout);
                uint address = (uint)(37 + accesslevel * 4);
                bool written = this._eeprom.Write(address, accessLevelRecord.ToByteArray());
                Nanos._logger.InfoFormat("SetAccessLevels: {0} [{1} {2}, {3}]", new object[]
                {
                    this._eui64Mac.ToString(),
                    accesslevel,
                    accessLevelRecord.TimeZoneIn,
                    accessLevelRecord.TimeZoneOut,
                    written
                });
                return written;
            }
            /// <summary>
            /// aLevel is replaced first, so a false return leaves an empty record rather than the
            /// caller's old value.
            /// </summary>
            public bool GetAccessLevel(ushort accesslevel, ref AccessLevelRecord aLevel)
            {
                aLevel = new AccessLevelRecord();
                Nanos._logger.InfoFormat("Nano [???] Getting AccessLevel: {0}", accesslevel);
                uint address = (uint)(37 + accesslevel * 4);
                byte[] data = this._eeprom.Read(address, 4);
                if (data.Length != 4)
                {
                    Nanos._logger.ErrorFormat("Nano [{0}] provisionGetAccessLevel failed on size of {1} expected {2}", this.Eui64Mac.SerialNumber, data.Length, 4);
                    return false;
                }
                aLevel.SetFromByteArray(data);
                return true;
            }
            /// <summary>
            /// Session wrapper for the private DeletePin worker.
            /// </summary>
            public bool DeletePin(bool createNewSession, string pin)
            {
                bool result = false;
                try
                {
                    if (createNewSession)
                    {
                        this.StartSession();
                    }
                    result = this.DeletePin(pin);
                } catch (Exception ex)
                {
                    Nanos._logger.Error("Nano [???] Error DeletePin ", ex);
                } finally
                {
                    this.EndOrInvalidateSession(createNewSession, ref result);
                }
                return result;
            }
            private bool DeletePin(string pin)
            {
                Nanos._logger.Info("Nano [???] Deleting pin");
                PinRecord pinRecord = new PinRecord(pin);
                // PINs are keyed by the 1024-variant CRC32 of the Pin value, unlike codes, which
                // use the 512 variant.
                return this.DeleteEntry(this._pinSearch, Crc32.CalcCrc32_1024((long)pinRecord.Pin), pinRecord);
            }
            /// <summary>
            /// Session wrapper for DeleteCode; AddKeyCode calls the worker overload directly,
            /// inside whatever session is already open.
            /// </summary>
            public bool DeleteCode(bool createNewSession, string code)
            {
                bool result = false;
                try
                {
                    if (createNewSession)
                    {
                        this.StartSession();
                    }
                    result = this.DeleteCode(code);
                } catch (Exception ex)
                {
                    Nanos._logger.Error("Nano [???] Error Deleting Code ", ex);
                } finally
                {
                    this.EndOrInvalidateSession(createNewSession, ref result);
                }
                return result;
            }
        }
    }
}
