/*
 * Manages one device's paired flash and EEPROM memory sessions, and the firmware, bank-erase and
 * tamper handling around them. A pending reinstatement blocks StartSession and makes EndSession
 * discard both sessions instead of sending them. CopyImageToNano clears that pending flag only
 * when the flash write, EEPROM write and swap all succeed. FirmwareUpdate writes a firmware file
 * to flash, sends a flip command and then starts ReInstate on a background task. EraseInactiveBank
 * and SetBankErasedFlag share _lastBankEraseReq, so a bank-erased event only counts if it is newer
 * than the last erase request.
 */
using log4net;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.Net2.AirCommsServer
{
  public sealed partial class Nanos : Dictionary<UInt64, INano>, INanos
  {
    private partial class Nano : INano
    {
      #region Memory session members

      /// <summary>
      /// Starts the flash and EEPROM sessions together. Both start calls run before either result
      /// is checked, so a failure of either one throws. Callers must catch the exception raised
      /// while a reinstatement is pending.
      /// </summary>
      public void StartSession()
      {
        if (this._reinstatePending)
        {
          throw new Exception("Cannot start memory session while a firmware image is awaiting reinstatement");
        }

        Boolean flashSessionStarted = this._flash.STARTSession();
        Boolean eepromSessionStarted = this._eeprom.STARTSession();

        if (!(flashSessionStarted && eepromSessionStarted))
        {
          throw new Exception("Failed to start both memory sessions");
        }

        Nanos._logger.InfoFormat("StartSession: Both memory sessions for Nano {0} started sucessfully", this._eui64Mac.FormattedValue, flashSessionStarted, eepromSessionStarted);
      }

      /// <summary>
      /// Drops both sessions unconditionally, without checking whether either one is active, and
      /// logs the drop.
      /// </summary>
      public void InvalidateSession()
      {
        Nanos._logger.InfoFormat("InvalidateSession: Invalidating memory session for Nano {0}", this._eui64Mac.FormattedValue);
        this._flash.InvalidateSession();
        this._eeprom.InvalidateSession();
      }

      /// <summary>
      /// Acts as a guard for sessions that should already have ended: if either memory still
      /// reports an active session, both are invalidated and an error is logged. Nothing happens
      /// when both are already inactive.
      /// </summary>
      public void ValidateSessionCleared()
      {
        if (this._flash.SessionActive || this._eeprom.SessionActive)
        {
          this._flash.InvalidateSession();
          this._eeprom.InvalidateSession();

          Nanos._logger.ErrorFormat("ValidateSessionCleared: Had to invalidate Nano {0}, memory sessions were left running", this._eui64Mac.FormattedValue);
        }
      }

      /// <summary>
      /// Runs three steps in a strict order: flash image, then EEPROM image, then the swap request.
      /// Each step runs only if the previous one returned true, so the result is true only when all
      /// three succeed. Any exception still passes through the finally block before it propagates.
      /// </summary>
      public Boolean CopyImageToNano()
      {
        Boolean copySucessful = false;
        try
        {
          Nanos._logger.InfoFormat("CopyImageToNano: Starting copy firmware into inactive bank of Nano {0}", this.Eui64Mac.SerialNumber);

          copySucessful = this._flash.WriteImageToNano();

          // Passes the current inactive-bank-erased state to the flash memory object once its
          // write has finished.
          this._flash.MemoryErased = this.InactiveBankErased;

          Nanos._logger.InfoFormat("CopyImageToNano: Finished copying firmware into inactive bank of Nano {0}, successful? {1}", this.Eui64Mac.SerialNumber, copySucessful);

          if (copySucessful)
          {
            Nanos._logger.InfoFormat("CopyImageToNano: Starting copy EEPROM image into inactive bank of Nano {0}", this.Eui64Mac.SerialNumber);

            copySucessful = this._eeprom.WriteImageToNano();

            // Does the same for the EEPROM memory object after its write.
            this._eeprom.MemoryErased = this.InactiveBankErased;

            Nanos._logger.InfoFormat("CopyImageToNano: Finished copying EEPROM image into inactive bank of Nano {0}, successful? {1}", this.Eui64Mac.SerialNumber, copySucessful);

            if (copySucessful)
            {
              copySucessful = SwapNanoImage();

              Nanos._logger.InfoFormat("CopyImageToNano: Image swap request sent to Nano {0}, successful? {1}", this.Eui64Mac.SerialNumber, copySucessful);
            }
          }
          else
          {
            Nanos._logger.ErrorFormat("CopyImageToNano: Failed to copy firmware into inactive bank of Nano {0}", this.Eui64Mac.SerialNumber);
          }
        }
        finally
        {
          // These resets run on success, failure and exception alike, so a finished attempt is
          // never left marked as requested or in progress. _reinstatePending stays set after a
          // failure, which keeps StartSession refusing and EndSession discarding until a later
          // copy succeeds. The completion time is recorded either way.
          this._requestedReinstate = false;

          this._reinstating = false;
          if (copySucessful)
          {
            this._reinstatePending = false;
          }
          this._completedReinstateTime = DateTime.Now;
          Nanos._logger.InfoFormat("CopyImageToNano: Updated flags for Nano {0} after completing swap, request successful? {1}", this.Eui64Mac.SerialNumber, copySucessful);
        }

        return copySucessful;
      }

      /// <summary>
      /// Sends both session images and returns true only if both sends succeed. The EEPROM send is
      /// attempted even when the flash send fails. Pending air-channel events are cleared only on
      /// this send path.
      /// </summary>
      public Boolean EndSession()
      {
        Boolean flashResult = false;
        Boolean eepromResult = false;
        if (!this._reinstatePending)
        {
          flashResult = this._flash.EndSessionAndSendToDevice();
          eepromResult = this._eeprom.EndSessionAndSendToDevice();
          Nanos._logger.InfoFormat("EndSession: Finished sending memory images to Nano {0}, flashResult: {1}, eepromResult: {2}, overall {3}", this._eui64Mac.FormattedValue, flashResult, eepromResult, flashResult && eepromResult);

          this._airChannel.ClearEvents();
        }
        else
        {
          // While a reinstatement is pending, both sessions are thrown away and the method returns
          // false.
          this._flash.InvalidateSession();
          this._eeprom.InvalidateSession();
          Nanos._logger.ErrorFormat("EndSession: Firmware reinstate is pending on Nano {0} so will not write memory sessions", this._eui64Mac.FormattedValue);
        }

        return flashResult && eepromResult;
      }

      /// <summary>
      /// Writes a firmware file to flash and asks the device to flip to it. An empty or null name
      /// is replaced by the default file for the device type. Types without a case here, such as
      /// PaxLockMk2DevIndoor or EnforcerEu, get no default, so they return false unless a file name
      /// is passed in.
      /// </summary>
      public Boolean FirmwareUpdate(String fileName)
      {
        Boolean res = false;

        Nanos._logger.InfoFormat("FirmwareUpdate: Received firmware update notification from {0}", this.Eui64Mac.FormattedValue);

        // if not specified get default nano firmware file
        if (String.IsNullOrEmpty(fileName))
        {
          switch (_type)
          {
            case DeviceType.Nano:
              fileName = Nanos.Instance.NanoFirmwareFile;
              break;
            case DeviceType.EasyProxNano:
              fileName = Nanos.Instance.EasyProxNanoFirmwareFile;
              break;
            case DeviceType.EasyProxNanoMifare:
              fileName = Nanos.Instance.EasyProxNanoMifareFirmwareFile;
              break;
            case DeviceType.EasyProxII:
              fileName = Nanos.Instance.Easyprox2FirmwareFile;
              break;
            case DeviceType.PaxLockDev:
              fileName = Nanos.Instance.PaxLocFirmwareFile;
              break;
            case DeviceType.PaxLockMifareDev:
              fileName = Nanos.Instance.PaxLocMifareFirmwareFile;
              break;
            case DeviceType.PaxLockUsDev:
              fileName = Nanos.Instance.PaxLocUsFirmwareFile;
              break;
            case DeviceType.PaxLockMk2Dev:
              fileName = Nanos.Instance.PaxLocMk2DevFirmwareFile;
              break;
            case DeviceType.PaxLockMk2EuDev:
              fileName = Nanos.Instance.PaxLocMk2EuFirmwareFile;
              break;
            case DeviceType.PaxLockMk2UsDev:
              fileName = Nanos.Instance.PaxLocMk2UsFirmwareFile;
              break;
            case DeviceType.PaxLockMk2EuXDev:
              fileName = Nanos.Instance.PaxLocMk2EuXFirmwareFile;
              break;
            case DeviceType.PaxLockMk2UsTDev:
              fileName = Nanos.Instance.PaxLocMk2UsTFirmwareFile;
              break;
            case DeviceType.EnforcerCombinedChannelDev:
              fileName = Nanos.Instance.PaxLocFirmwareFile;
              break;
            case DeviceType.UnifiedGen2:
              fileName = Nanos.Instance.PaxLocUnifiedGen2FirmwareFile;
              break;
            default:
              Nanos._logger.ErrorFormat("FirmwareUpdate: No default firmware file for device type {0}", this._type);
              break;
          }
        }

        if (!String.IsNullOrEmpty(fileName))
        {
          Firmware firmware;
          UInt32 flashOffset;

          // Selects the Firmware constructor and the base flash offset. Types not listed use the
          // type-less constructor and the Nano application start.
          switch (this.Type)
          {
            case DeviceType.EasyProxNano:
            case DeviceType.EasyProxNanoMifare:
            case DeviceType.EasyProxII:
              firmware = new Firmware(fileName, this.Type);
              flashOffset = (UInt32)BaseImageOffsets.NANO_FLASH_APPLICATION_START;
              break;
            case DeviceType.PaxLockDev:
            case DeviceType.PaxLockMifareDev:
            case DeviceType.PaxLockUsDev:
            case DeviceType.PaxLockMk2Dev:
            case DeviceType.PaxLockMk2DevIndoor:
            case DeviceType.PaxLockMk2EuDev:
            case DeviceType.PaxLockMk2UsDev:
            case DeviceType.PaxLockMk2EuXDev:
            case DeviceType.PaxLockMk2UsTDev:
            case DeviceType.EnforcerEu:
            case DeviceType.EnforcerUs:
            case DeviceType.EnforcerCombinedChannelDev:
            case DeviceType.UnifiedGen2:
              firmware = new Firmware(fileName, this.Type);
              flashOffset = (UInt32)BaseImageOffsets.PAXLOCK_FLASH_APPLICATION_START;
              break;
            default:
              firmware = new Firmware(fileName);
              flashOffset = (UInt32)BaseImageOffsets.NANO_FLASH_APPLICATION_START;
              break;
          }

          Byte[] fileBytes = firmware.FirmwareImage;

          // An empty image leaves res false, so nothing is written and ReInstate is not started.
          if (fileBytes.Length == 0)
          {
            Nanos._logger.ErrorFormat("FirmwareUpdate: Failed to open firmware file for device {0}", this.Eui64Mac.FormattedValue);
          }
          else
          {
            // The image must be at least PAYLOAD_SIZE bytes long, or these copies throw. For
            // example, if the payload size were 64 and the image 1000 bytes, bytes 0–63 would go
            // to flashOffset and the remaining 936 bytes to flashOffset + 64.
            Byte[] firmwareChunk = new Byte[FlashOffsets.PAYLOAD_SIZE];

            // firmware chunk is the bootloader part of the file
            Array.Copy(fileBytes, firmwareChunk, FlashOffsets.PAYLOAD_SIZE);

            // data is the rest, nothing clever here all data is just written into flash
            Byte[] data = new Byte[fileBytes.Length - FlashOffsets.PAYLOAD_SIZE];
            Array.Copy(fileBytes, FlashOffsets.PAYLOAD_SIZE, data, 0, data.Length);

            // The remainder is written first and the leading chunk last, so the leading chunk is
            // only written after the rest has been accepted. If the remainder fails, the leading
            // chunk is not touched.
            if (this._flash.WriteApplicationImageToDevice(flashOffset + FlashOffsets.PAYLOAD_SIZE, data, "firmware chunk"))
            {
              if (this._flash.WriteApplicationImageToDevice(flashOffset, firmwareChunk, "bootloader chunk"))
              {
                // The five older types listed get FLIP_AIRGEN. Every other type gets
                // FLIP_AIRGEN_BOTH.
                switch (_type)
                {
                  case DeviceType.EasyProxNano:
                  case DeviceType.EasyProxNanoMifare:
                  case DeviceType.EasyProxII:
                  case DeviceType.PaxLockDev:
                  case DeviceType.PaxLockMifareDev:
                    res = SendCommand(Commands.FLIP_AIRGEN, new Byte[0]);
                    break;
                  default:
                    res = SendCommand(Commands.FLIP_AIRGEN_BOTH, new Byte[0]);
                    break;
                }

                // Firmware progress history is deleted only when the flip command was accepted.
                if (res)
                {
                  _flash.DeleteFirmwareProgressHistory();
                }

                // give chance for respond events to appear
                App.SafeSleep(1000);
              }
              else
              {
                Nanos._logger.ErrorFormat("FirmwareUpdate: Failed to write bootloader data to Nano {0}", this.Eui64Mac.FormattedValue);
              }
            }
            else
            {
              Nanos._logger.ErrorFormat("FirmwareUpdate: Failed to write application data to Nano {0}", this.Eui64Mac.FormattedValue);
            }
          }

          if (res)
          {
            // ReInstate is started on the task pool and not awaited, so this method returns before
            // reinstatement finishes.
            Task.Factory.StartNew(ReInstate);
          }
        }
        return res;
      }

      /// <summary>
      /// Writes _checkedVersion under _checkVersionLock, so this write is serialised with any other
      /// code that takes the same lock.
      /// </summary>
      public void SetCheckedVersion(Boolean check)
      {
        lock (this._checkVersionLock)
        {
          this._checkedVersion = check;
        }
      }

      /// <summary>
      /// Checks both CRCs separately so that both mismatches are logged. The result is true only
      /// when flash and EEPROM both match their active blocks.
      /// </summary>
      public Boolean CheckChecksums(UInt32 crcFlash, UInt32 crcEeprom)
      {
        UInt32 serialNumber = this._eui64Mac.SerialNumber;

        Boolean validFlash = this._flash.IsThisCrcValid(crcFlash);
        if (!validFlash)
        {
          Nanos._logger.DebugFormat("CheckChecksums: Invalid flash CRC {0} vs {1} for {2}", crcFlash, this._flash.CrcActiveBlock, serialNumber);
        }

        Boolean validEeprom = this._eeprom.IsThisCrcValid(crcEeprom);
        if (!validEeprom)
        {
          Nanos._logger.DebugFormat("CheckChecksums: Invalid EEPROM CRC {0} vs {1} for {2}", crcEeprom, this._eeprom.CrcActiveBlock, serialNumber);
        }

        return validFlash && validEeprom;
      }

      /// <summary>
      /// Only TAMPER_OR_VIBRATION events are handled, and any other event ID is ignored. The top
      /// byte of cardNumber is the tamper type and the low 24 bits are shown as six hex digits. For
      /// example, 0xC5001234 gives tamperType 0xC5 and the text "001234". Any exception is caught
      /// and logged.
      /// </summary>
      public void ProcessEvent(Net2EventTypes eventId, UInt32 cardNumber, Boolean flash)
      {
        String facilityCode = null;
        try
        {
          if (eventId == Net2EventTypes.TAMPER_OR_VIBRATION)
          {
            // The shifted value is always between 0 and 255, so Convert.ToByte cannot overflow
            // here.
            Byte tamperType = Convert.ToByte(cardNumber >> 24);
            String memoryType = flash ? "flash" : "EEPROM";

            cardNumber &= 0x00FFFFFF;
            facilityCode = cardNumber.ToString("X6");

            switch (tamperType)
            {
              case 0xC0:
                Nanos._logger.ErrorFormat("ProcessEvent: {0} tamper (0xC0) on {1} memory [{2}], get user to replace firmware", memoryType, this._flash.SerialNumber, facilityCode);
                break;
              case 0xC5:
                Nanos._logger.ErrorFormat("ProcessEvent: {0} tamper (0xC5) on {1} memory [{2}], require virtual removal and insertion", memoryType, this._flash.SerialNumber, facilityCode);
                break;
              case 0xC7:
                Nanos._logger.ErrorFormat("ProcessEvent: {0} tamper (0xC7) on {1} memory [{2}], require virtual removal and insertion", memoryType, this._flash.SerialNumber, facilityCode);
                break;
              case 0xC8:
                Nanos._logger.ErrorFormat("ProcessEvent: {0} tamper (0xC8) on {1} memory [{2}], reinstate Nano", memoryType, this._flash.SerialNumber, facilityCode);
                break;
              default:
                // A value of all zeros is logged as a vibration alert. Every other unlisted type
                // is logged as a general tamper.
                if ((tamperType == 0) && (cardNumber == 0))
                {
                  Nanos._logger.ErrorFormat("ProcessEvent: {0} vibration alert on {1} memory [{2}]", memoryType, this._flash.SerialNumber, facilityCode);
                }
                else
                {
                  Nanos._logger.ErrorFormat("ProcessEvent: {0} tamper on {1} memory [{2}], trying to reinstate", memoryType, this._flash.SerialNumber, facilityCode);
                }
                break;
            }

            // Whatever the tamper type, including a vibration alert, a reinstatement is requested.
            // A false return is logged as an already-pending reinstatement.
            if (!this.RequestReinstate())
            {
              Nanos._logger.ErrorFormat("ProcessEvent: Reinstate pending for Nano {0}", this._flash.SerialNumber);
            }
          }
        }
        catch(Exception ex)
        {
          Nanos._logger.ErrorFormat("ProcessEvent: Failed to process event for Nano {0}, {1}", this._flash.SerialNumber, ex);
        }
      }

      /// <summary>
      /// Returns true only for a device that can sleep and whose last message is older than its
      /// sleep period, or less than 50 ms short of it. For example, with a 10 s period, 9.97 s
      /// since the last message gives 0.03 &lt; 0.05, which is true. At 9.9 s the gap is 0.1, which
      /// is false.
      /// </summary>
      public Boolean IsNowAsleep()
      {
        if (!this._canSleep)
        {
          return false;
        }
        TimeSpan lastMessageDiff = DateTime.Now - this._lastMessageIn;
        Double sleepSeconds = Convert.ToDouble(this._sleepSeconds);

        if (lastMessageDiff.TotalSeconds > sleepSeconds)
        {
          return true;
        }

        return (sleepSeconds - lastMessageDiff.TotalSeconds) < 0.05;
      }

      /// <summary>
      /// Stores the secondary channel index against the device's serial number. Any database
      /// exception is logged and turns into a false result.
      /// </summary>
      public Boolean ModifySecondaryChannel(Byte channelIndex)
      {
        try
        {
          SqlParameter[] nanoParameters = new[]
          {
            new SqlParameter("@strSerialNumber", SqlDbType.NVarChar){ Value = this.Eui64Mac.SerialNumber },
            new SqlParameter("@uiSecondaryChannelIndex", SqlDbType.Int){ Value = channelIndex }
          };

          Nanos.UpdateNanoInDb(nanoParameters);

          return true;
        }
        catch (Exception ex)
        {
          Nanos._logger.Error(ex);
        }
        return false;
      }

      /// <summary>
      /// Asks the device to erase its inactive bank and records the request in the database. When
      /// FirmwareVersionCheck returns true and sets flashSuccess true, the request is refused and
      /// the method returns false. ERASE_BANK is sent only to types in _bankEraseCompatible whose
      /// firmware version is at or above that type's threshold. If that send fails, the method
      /// returns false before any database write.
      /// </summary>
      public Boolean EraseInactiveBank()
      {
        Boolean result;
        try
        {
          Boolean flashSuccess;
          Boolean firmwareGetResult = this.FirmwareVersionCheck(out flashSuccess);
          if (firmwareGetResult && flashSuccess)
          {
            Nanos._logger.ErrorFormat("EraseInactiveBank: Cannot request inactive bank erase for Nano {0}", this.Eui64Mac.SerialNumber);
            result = false;
            return result;
          }

          Boolean eraseRequestSuccessful = false;

          if (firmwareGetResult)
          {
            if (Nanos._bankEraseCompatible.ContainsKey(this.Type) && (this._firmwareVersion >= Nanos._bankEraseCompatible[this.Type]))
            {
              if (this.SendCommand(Commands.ERASE_BANK, new Byte[0]))
              {
                eraseRequestSuccessful = true;

                this._lastBankEraseReq = DateTime.Now;
              }
              else
              {
                result = false;
                return result;
              }
            }
            else
            {
              // When no command is sent, the erase is assumed rather than requested, yet the
              // method still returns true.
              Nanos._logger.WarnFormat("EraseInactiveBank: Implicitly assuming Inactive bank is erased based on firmware main version (0x{0:x8}) for {1}", this._firmwareVersion, this.Eui64Mac.SerialNumber);
            }
          }
          else
          {
            Nanos._logger.WarnFormat("EraseInactiveBank: Could not read firmware version for {0}, implicitly assuming Inactive bank is erased", this.Eui64Mac.SerialNumber);
          }

          // just because a request has been made isn't an indication that it has been done
          // correctly, so assume it hasn't to avoid nasties on the next firmware update
          this.InactiveBankErased = false;

          // The stored erased bit is the inverse of the request result. With no request sent, the
          // database records the bank as erased, while the in-memory flag above stays false. After
          // a real request, the database records the bank as not erased until completion is
          // reported.
          List<SqlParameter> nanoParameters = new List<SqlParameter>()
          {
            new SqlParameter("@strSerialNumber", SqlDbType.NVarChar){ Value = this.Eui64Mac.SerialNumber },
            new SqlParameter("@bIsInactiveBankErased", SqlDbType.Bit){ Value = !eraseRequestSuccessful }
          };
          if (eraseRequestSuccessful)
          {
            // record the time of the erase request in case of power cycling
            // before the real bank erase has completed
            nanoParameters.Add(new SqlParameter("@lastBankEraseReq", SqlDbType.DateTime){ Value = this._lastBankEraseReq });
          }
          Nanos.UpdateNanoInDb(nanoParameters.ToArray());
        }
        catch (Exception e)
        {
          Nanos._logger.Error(e);
          return false;
        }

        result = true;
        return result;
      }

      /// <summary>
      /// Once the erased flag is true, later events leave it alone. Otherwise an event only sets it
      /// when its time is strictly after the last erase request. For example, a request at time t
      /// with an event stamped t − 2 s is ignored, while an event at t + 5 s sets the flag.
      /// </summary>
      public void SetBankErasedFlag(DateTime eventTime)
      {
        if (!this.InactiveBankErased)
        {
          this.InactiveBankErased = eventTime > this._lastBankEraseReq;
          if (this.InactiveBankErased)
          {
            Nanos._logger.InfoFormat("SetBankErasedFlag: Erase bank command completed event received for Nano {0}", this.Eui64Mac.SerialNumber);
          }
        }
      }
      #endregion

    }
  }
}
