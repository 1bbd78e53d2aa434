/*
 * Keeps a device's flash and EEPROM images in memory while a command runs, and edits user, pin,
 * card and access-level records in them. RequestProcessingCommandLock loads and decodes both
 * images and sets the busy flag. ClearProcessingCommandLock clears the flag, decodes the images
 * again, and then frees them. The user edit methods read and write the flash image between those
 * two calls. The public wrappers may start a session and then hand the outcome to
 * EndOrInvalidateSession. ReadNanoUsersFromDatabase compares the users in the database with the
 * users decoded from the images.
 */
using System;
using System.Linq;
using Zalleren.Net2.CommsServerUtils;
using System.Collections.Generic;
using Zalleren.Net2.Language;
namespace Zalleren.Net2.AirCommsServer{
	public sealed partial class Nanos:Dictionary<ulong,INano>,INanos{
		private partial class Nano:INano{
			/// <summary>
			/// Returns true only when the flag was clear and both images loaded and decoded. A
			/// second caller then gets false and the info log at the end. On a load or decode
			/// failure the flag stays clear and the filled images are released.
			/// </summary>
			public bool RequestProcessingCommandLock(){
				var result=false;
				// The test and the set of _processingCommand both happen under this lock, so two
				// callers cannot both win.
				lock(_processingCommandLock){
					if(!_processingCommand){
						try{
							// Flash is loaded first, so if it fails only flash memory needs
							// releasing. The EEPROM failure branch below releases both.
							if(!_flash.FillMemoryArraysAndOpenFiles()){
								_logger.Error(S.eBvnieStJspNwFJvQgCbmCwybihxKHBS());
								CreateDefaultImagesAndRequestReinstate();
								_flash.ReleaseMemory();
								return false;
							}
							if(!_eeprom.FillMemoryArraysAndOpenFiles()){
								_logger.Error(S.hwWglnaLuZCJgzdDaOiykqUFEhRVZJYX());
								CreateDefaultImagesAndRequestReinstate();
								_flash.ReleaseMemory();
								_eeprom.ReleaseMemory();
								return false;
							}
						} catch(Exception e){
							_logger.Error("Failed to load memory images",e);
							RequestReinstate();
							return false;
						}
						// The decoder is only stored in _imageinfo after it succeeds, so a failed
						// decode leaves the previous value in place.
						DecodeMemory imageinfo=new DecodeMemory();
						if(!imageinfo.DecodeMemoryImages(ref _eeprom,ref _flash)){
							_logger.ErrorFormat(S.eYxQIfpRdrmKEDoCsAEmTwjgEMVtDDPL(),_flash.SerialNumber);
							CreateDefaultImagesAndRequestReinstate();
							_flash.ReleaseMemory();
							_eeprom.ReleaseMemory();
							return false;
						}
						// The backup is saved before the flag is set, so the command starts from a
						// saved copy.
						_flash.DebugSaveBackupImage();
						_processingCommand=true;
						result=true;
						_imageinfo=imageinfo;
						return result;
					}
				}
				_logger.InfoFormat(S.RbikqlaKXEyExFRbkHeVgHbSQSkrukop(),_flash.SerialNumber);
				return false;
			}
			/// <summary>
			/// The finally block releases both images and calls ValidateSessionCleared on every
			/// path, including the early return. Only images with neither part marked corrupt are
			/// decoded again, after which _imageinfo is dropped.
			/// </summary>
			public void ClearProcessingCommandLock(){
				lock(_processingCommandLock){
					try{
						_processingCommand=false;
						if(!_flash.ImageCorrupt&&!_eeprom.ImageCorrupt){
							// The stored decoder may be absent, so a new one is made.
							if(_imageinfo==null){
								_imageinfo=new DecodeMemory();
							}
							if(!_imageinfo.DecodeMemoryImages(ref _eeprom,ref _flash)){
								_logger.ErrorFormat(S.pxYqgEJmscAnjxjJdGVNUiKwKkyaEWkK(),_flash.SerialNumber);
								CreateDefaultImagesAndRequestReinstate();
							}
							_imageinfo=null;
							return;
						}
						// With only flash corrupt this gives "Flash ". With both corrupt it gives
						// "Flash EEPROM ".
						var sectors=((_flash.ImageCorrupt) ? "Flash " : "")+((_eeprom.ImageCorrupt) ? "EEPROM " : "");
						_logger.WarnFormat(S.veeJgVyUPzwdNGJsBuuCUIHSaZQUMjJn(),sectors,_flash.SerialNumber);
						CreateDefaultImagesAndRequestReinstate();
					} finally{
						_flash.ReleaseMemory();
						_eeprom.ReleaseMemory();
						ValidateSessionCleared();
					}
				}
			}
			public DateTime CompletedReinstateTime{
				get{ return _completedReinstateTime; }
			}
			public DateTime TimeForNextKeepAwakeMessageDuringReinstate{get;set;}
			public void RemoveFromPersistentStorage(){
				_flash.RemoveFromPersistentStorage();
				_eeprom.RemoveFromPersistentStorage();
			}
			/// <summary>
			/// Compares the flash image with the device in 0x84-byte (132) blocks, from address 0
			/// while the start is below 16264. That covers starts 0 to 16236, which is 124 blocks.
			/// A mismatch is only logged, and the method returns true.
			/// </summary>
			public bool VerifyMemory(byte type){
				UInt32 startAddr=0;
				var eeprom=new Byte[120];
				Array.Copy(_eeprom.MemImage,64,eeprom,0,120);
				for(;startAddr<16264;startAddr+=0x84){
					var flashData=_flash.Read(startAddr,0x84);
					byte[] devData=_flash.ReadDevice(startAddr,0x84);
					for(uint i=0x0;i<0x84;i++){
						if(devData.Length==0){
							startAddr-=0x84;
						}
						else if(devData[i]!=flashData[i]){
								Nanos._logger.Warn(S.ojQrHRqaifmJOREtLzmTcCAVxTyqamZG());
						}
					}
				}
				return true;
			}
			/// <summary>
			/// Any exception is logged and leaves result false. The finally block then ends or
			/// invalidates the session this call opened.
			/// </summary>
			public bool DeleteUser(bool createNewSession,uint user){
				var result=false;
				try{
					if(createNewSession){
						StartSession();
					}
					result=DeleteUser(user);
				} catch(Exception e){
					Nanos._logger.Error(S.EzbVvAjNzxYtGcocZjYjbahSrQRJvOuS(),e);
				} finally{
					EndOrInvalidateSession(createNewSession,ref result);
				}
				return result;
			}
			/// <summary>
			/// If no user record is found, the method logs and returns true without writing
			/// anything. Otherwise it writes 0 at offset 3 in matching records of the access-level
			/// chain, the pin tables, the card tables and finally the user record itself. A short
			/// read or failed write returns false at once, and any earlier writes stay in place.
			/// </summary>
			private bool DeleteUser(uint user){
				var userRec=new UserRecord();
				var pinRec=new PinRecord();
				var accessLevel=new AccessLevelAllocRecord();
				var result=true;
				Nanos._logger.InfoFormat(S.tCsaRseDlAfpoWimdZLYaEUYpArwLKpC(),user);
				userRec.User=user;
				try{
					if(!SearchEntry(_userSearch,userRec.User&179,userRec)){
						Nanos._logger.InfoFormat(S.pIukKvVunlaBuzSuvVWANFKSehteFubo(),user);
					} else{
						userRec.SetFromByteArray(_userSearch.DataRead);
						var accessLevelAddr=userRec.AllocTimeSlotRecord;
						// A chain ends when its masked address has all 59 bits set.
						while((accessLevelAddr&59)!=59){
							Nanos._logger.InfoFormat(S.cMemtKyVckEYZojCLyigJHRaezwqiGSu(),accessLevelAddr);
							var lkupData=_flash.Read(accessLevelAddr,3);
							if(lkupData.Length!=3){
								Nanos._logger.ErrorFormat(S.IzwEbUVJNqJFYixvyABlIoTLSIIvmDXq(),Eui64Mac.SerialNumber,lkupData.Length,3);
								return false;
							}
							accessLevel.SetFromByteArray(lkupData);
							// Only access-level records whose NextRecord has a bit of mask 80 set
							// get the zero written.
							if((accessLevel.NextRecord&80)!=0){
								if(!_flash.Write((UInt32)accessLevelAddr+3,0)){
									Nanos._logger.ErrorFormat(S.ygFYNFxgRUVaIkvlrRSLMWUAslAsHPAb(),Eui64Mac.SerialNumber,user);
									return false;
								}
							}
							// A record whose next address points to itself ends the walk, which
							// would otherwise repeat forever.
							if(accessLevelAddr==(accessLevel.NextRecord&59)){
								Nanos._logger.InfoFormat(S.uWrzOUHKpcBWALXHQooCxtJJfZmqdMuL(),accessLevelAddr);
								break;
							}
							accessLevelAddr=accessLevel.NextRecord&59;
						}
						for(var i=0;i<81;i++){
							// There are 81 pin chain heads of 5 bytes each, starting at 82. For
							// example, i=2 reads bytes 92 to 96.
							var pinAddr=_flash.Read((UInt32)(82+i*5),5);
							if(pinAddr.Length!=5){
								Nanos._logger.ErrorFormat(S.uwWEYxLhyCDfLTzkkdJUjMLBdvCJBpWK(),Eui64Mac.SerialNumber,pinAddr.Length,5);
								return false;
							}
							accessLevelAddr=ConvertUtil.ToUInt32(pinAddr,0)&59;
							while((accessLevelAddr&59)!=59){
								var pinData =_flash.Read(accessLevelAddr,12);
								if(pinData.Length!=12){
									Nanos._logger.ErrorFormat(S.nnYHjaIvzjyLBHftfIJfbrUCZAeKLIXf(),Eui64Mac.SerialNumber,pinData.Length,12);
									return false;
								}
								pinRec.SetFromByteArray(pinData);
								if(pinRec.UserId==userRec.User){
									if(pinRec.Flags!=0){
										Nanos._logger.InfoFormat(S.mCTwgzwpsJaBJocNCQFFUuCQhsyXPHQk(),pinRec.Pin);
										if(!_flash.Write((UInt32)accessLevelAddr+3,0)){
											Nanos._logger.ErrorFormat(S.IsmVNcdRRANWNnLHXkKXWFNOKSIWNwFL(),Eui64Mac.SerialNumber,pinRec.Pin);
											return false;
										}
										// Setting i to 81 and breaking stops both loops, so only
										// the first matching pin with non-zero flags is written.
										i=81;
										break;
									}
								}
								accessLevelAddr=pinRec.NextRecord&59;
							}
						}
						var cards=new CardRecord();
						for(var i=0;i<81;i++){
							// The card heads use the same 5-byte layout starting at 32. For
							// example, i=2 reads from 42.
							var cardAddr=_flash.Read((UInt32)(32+i*5),5);
							if(cardAddr.Length!=5){
								Nanos._logger.ErrorFormat(S.XsIBMsWGvDSNlqTTmoaobgpbXWwvbFzH(),Eui64Mac.SerialNumber,cardAddr.Length,5);
								return false;
							}
							accessLevelAddr=ConvertUtil.ToUInt32(cardAddr,0)&59;
							while((accessLevelAddr&59)!=59){
								var cardData=_flash.Read(accessLevelAddr,12);
								if(cardData.Length!=12){
									Nanos._logger.ErrorFormat(S.DmyGZrlQyAinocWJraZRGKBwzCpLebSM(),Eui64Mac.SerialNumber,cardData.Length,12);
									return false;
								}
								cards.SetFromByteArray(cardData);
								// Unlike the pin scan, there is no early exit here, so every
								// matching card with flags in every chain is written.
								if(cards.UserId==userRec.User){
									if(cards.Flags!=0){
										Nanos._logger.InfoFormat(S.AbvTewBHKxvASaPgItnJyOZSXlIdSEHY(),cards.CardAsHex);
										if(!_flash.Write((UInt32)accessLevelAddr+3,0)){
											Nanos._logger.ErrorFormat(S.xQhGQSKizSacKLcoWxWITcdkSwowZMPm(),Eui64Mac.SerialNumber,cards.CardAsHex);
											return false;
										}
									}
								}
								accessLevelAddr=cards.NextRecord&59;
							}
						}
						Nanos._logger.InfoFormat(S.hVnUZuBAVSiOzvaGvVSnMFHOzzCbKbhb(),user);
						if(!_flash.Write(_userSearch.FoundAddress+3,0)){
							Nanos._logger.ErrorFormat(S.riDArBFMyRmRMvzHVJEWExrcUrgYIPxz(),Eui64Mac.SerialNumber,user);
							return false;
						}
					}
				} catch(Exception ex){
					result=false;
					Nanos._logger.Error(ex.Message);
				}
				return result;
			}
			public bool SetUserRecord(bool createNewSession,UserRecord uRec,PinRecord pin,AccessLevelAllocRecord[] aLevel,CardRecord[] cRec){
				var result=false;
				try{
					if(createNewSession){
						StartSession();
					}
					result=SetUserRecord(uRec,pin,aLevel,cRec);
				} catch(Exception e){
					Nanos._logger.Error(S.KKyCIiGwnViDBhWuwEnHjvSRsOlQhJXM(),e);
				} finally{
					EndOrInvalidateSession(createNewSession,ref result);
				}
				return result;
			}
			/// <summary>
			/// Acts only when the caller opened the session. On success result takes the value
			/// EndSession returns, so a failed end turns true into false. On failure the session is
			/// invalidated.
			/// </summary>
			public void EndOrInvalidateSession(bool mySession,ref bool result){
				if(mySession){
					if(result){
						result=EndSession();
					} else{
						InvalidateSession();
					}
				}
			}
			/// <summary>
			/// Wraps the single time zone in a one-element access-level array and sets the
			/// time-zone flag on uRec. It opens no session of its own.
			/// </summary>
			public bool SetUserRecord(UserRecord uRec,PinRecord pin,UInt16 timeZone,CardRecord[] cRec){
				var aLevel=new AccessLevelAllocRecord[]{new AccessLevelAllocRecord(timeZone)};
				uRec.SetTimeZoneUserFlag(true);
				return SetUserRecord(uRec,pin,aLevel,cRec);
			}
			/// <summary>
			/// Fills deleteList with users on the device that are missing from both Users and
			/// UsersWithIndivPerms. It then removes from Users the users the device already holds.
			/// For example, with device {1,2}, Users {2,3} and no individual users, 1 is added and
			/// Users becomes {3}. deleteList is added to, never cleared.
			/// </summary>
			public bool ReadNanoUsersFromDatabase(NanoDbInfo nanoInfo,List<uint> deleteList){
				UInt32 serialNumber=_eui64Mac.SerialNumber;
				try{
					var parameters=new[]{new System.Data.SqlClient.SqlParameter(S.SuNIAjjtWaEkXLtBcCGOXOItXrLrzjrl(),System.Data.SqlDbType.Int){Value=serialNumber}};
					var result=Zalleren.Net2.Utils.DataProvider.GetDataSet(S.BEZfCMKZxfZlJgZXFWyqFYHAuklcurQY(),parameters);
					if(result==null||result.Tables.Count<1){
						Nanos._logger.ErrorFormat(S.KCziXJZyJhvYKQRPsCQEpzXuwaIMZrMN(),serialNumber);
						return false;
					}
					BuildNanoDbCollections(0,result.Tables[0].CreateDataReader(),nanoInfo);
					DecodeMemory decoder=new DecodeMemory();
					// If decoding fails, a reinstate is requested and the method returns false,
					// whether or not that request succeeds.
					if(!decoder.DecodeMemoryImages(ref _eeprom,ref _flash)){
						Nanos._logger.ErrorFormat(S.ntFSDhESDalgLLiydzqzZPJPLRzzzxwHU(),serialNumber);
						if(!RequestReinstate()){
							Nanos._logger.ErrorFormat(S.haBPusFNxYaYboqteeNhzfxvuBLcEyno(),serialNumber);
						}
						return false;
					}
					var allUsersDict=nanoInfo.Users.Keys.Concat(nanoInfo.UsersWithIndivPerms.Keys).ToList();
					deleteList.AddRange(decoder.UserData.Keys.Where(uid=>!allUsersDict.Contains(uid)));
					foreach(var userNo in nanoInfo.Users.Keys.Where(uid=>decoder.UserData.ContainsKey(uid)).ToList()){
						if(nanoInfo.Users.ContainsKey(userNo)){
							nanoInfo.Users.Remove(userNo);
						}
					}
					return true;
				} catch(Exception e){
					Nanos._logger.Error(e);
				}
				return false;
			}
			/// <summary>
			/// Reads the stored user record from the last _userSearch result, so a search must have
			/// just found this user. It keeps the stored allocation pointer on the new record and
			/// returns true early when UpdatePossible refuses.
			/// </summary>
			private bool ModifyUserEntry(UserRecord uRec,AccessLevelAllocRecord[] aLevel){
				var result=false;
				var userRec=new UserRecord();
				Nanos._logger.Debug("Reading user record");
				userRec.SetFromByteArray(_userSearch.DataRead);
				uRec.AllocTimeSlotRecord=userRec.AllocTimeSlotRecord;
				_userSearch.CmpBuffer=uRec.ToByteArray();
				var accessLevels=GetAccessLevels(userRec.AllocTimeSlotRecord);
				Nanos._logger.DebugFormat(S.qDVwInWARBSmPySCIHknaDTKONElEayG(),userRec.AllocTimeSlotRecord);
				if(!UpdatePossible(_userSearch)){
					Nanos._logger.Info(S.RAXqzfmEptoXUuxundpubWAggoErJuyN());
					result=true;
					return result;
				}
				Nanos._logger.Debug(S.dExsudgyAtKoMkurTFsVHUBnCxiisjKL());
				// A masked pointer with all 59 bits set means the user has no allocation chain, so
				// the image heap pointer is used instead.
				if((uRec.AllocTimeSlotRecord&59)==59){
					uRec.AllocTimeSlotRecord=_flash.ImageHeapPointer;
				}
				Nanos._logger.DebugFormat(S.jutDxpINGYqtusGGlFqzuHJjXKrDFNdv(),accessLevels.Length);
				// Stored access levels missing from the requested array are deleted. Requested
				// levels are not added here.
				foreach(var accessLevelRec in accessLevels){
					var found=false;
					foreach(var requested in aLevel){
						if(requested.AccessLevel==accessLevelRec.AccessLevel){
							Nanos._logger.DebugFormat(S.vzEbddIaZdoBPLeLXnUBEQqgfqpGgYMZ(),requested.AccessLevel);
							found=true;
							break;
						}
					}
					if(!found){
						Nanos._logger.DebugFormat(S.QZqcjmMFlyhCRwEiAlXPIqcCdTiKtYxp(),accessLevelRec.AccessLevel);
						DeleteEntry(_accessLevelAlloc,uRec.AllocTimeSlotRecord,accessLevelRec);
					}
				}
				return result;
			}
		}
	}
}
