/*
 * Updates existing user records through `_remotingLayer` and also adds and deletes smart cards and
 * vehicle registration plates. Each full update overload picks a picture name, validates the input
 * and builds a fresh `UsersSet` holding one user row plus permission data. It serialises that set
 * to XML and sends it either alone or with JPEG picture bytes and a delete flag. The overloads
 * differ in how permissions are given: a single access level id, an `IIndividualReaderAreas`
 * source, or caller-supplied access level and reader area tables. Shorter overloads forward to the
 * fullest overload of their group with a null picture, `deleteImage` false and/or `lockdownExempt`
 * false. Failures are reported by returning false and setting `LastErrorMessage`.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;

namespace Zalleren.Net2.OemClientLibrary
{
    public partial class OemClient : IDisposable
    {
        /// <summary>
        /// Forwards to the twenty-parameter access-level overload with `lockdownExempt` false; that
        /// overload catches its own exceptions, so this catch only sees exceptions that escape it.
        /// </summary>
        public bool UpdateUserRecord(int userId, int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
            string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, Image userPicture, bool deleteImage)
        {
            // Starting at false means any exception before the forwarded call returns leaves false
            // as the answer.
            var result = false;
            try
            {
                result = UpdateUserRecord(userId, accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo,
                                          telephoneExtension, pinCode, pictureFileName, activationDate, activeInd, faxNo, expiryDate, customFields, userPicture, deleteImage, false);
            }
            catch (Exception exception)
            {
                LastErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Passes a null picture and `deleteImage` false, so the full overload always takes the
        /// XML-only remoting call for this entry point.
        /// </summary>
        public bool UpdateUserRecord(int userId, int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
                                     string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, bool lockdownExempt)
        {
            var result = false;
            try
            {
                result = UpdateUserRecord(userId, accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo,
                                          telephoneExtension, pinCode, pictureFileName, activationDate, activeInd, faxNo, expiryDate, customFields, null, false, lockdownExempt);
            }
            catch (Exception exception)
            {
                LastErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Single-access-level form: the user row and one `AccessLevel` row holding `accessLevelId`
        /// are serialised together and sent in one remoting call.
        /// </summary>
        public bool UpdateUserRecord(int userId, int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
                             string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, Image userPicture, bool deleteImage, bool lockdownExempt)
        {
            // The stream is declared outside the try so the finally block can dispose it whichever
            // path is taken.
            byte[] byteImage = null;
            var result = false;
            // Stays null unless a picture is JPEG-encoded, which is what the finally block checks.
            MemoryStream memoryStream = null;
            try
            {
                // The caller's file name is kept unless a picture object is supplied, in which
                // case a name is generated instead.
                var newPictureName = pictureFileName;

                if (userPicture != null)
                {
                    // The name comes from first name and surname if either is non-null; otherwise
                    // from "usr" and the id, e.g. userId 42 gives `MakePictureName("usr", "42")`.
                    if (firstName != null || surname != null)
                    {
                        newPictureName = MakePictureName(firstName, surname);
                    }
                    else
                    {
                        newPictureName = MakePictureName("usr", userId.ToString());
                    }
                }

                // On failed validation the method returns false at the else branch below, skipping
                // the `LastErrorMessage` assignment after the remoting call, so this method sets
                // no message on that path.
                if (ValidateUpdateUserParameters(userId, pinCode, activationDate, expiryDate))
                {
                    // A new set per call, so the XML carries only this one user and the permission
                    // rows added below; `PackageUserVariables` receives true for its flag before
                    // `lockdownExempt` here, where the other full overloads pass false.
                    UsersSet usersDataSet = new UsersSet();

                    // Create a new row
                    UsersSet.UserRow newUserRow = usersDataSet.User.NewUserRow();

                    // Package the variables together ready for passing to PopulateNewDataRow
                    var parameters = PackageUserVariables(userId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName,
                                                          surname, telephoneNo, telephoneExtension, pinCode, newPictureName, activationDate, activeInd,
                                                          faxNo, expiryDate, customFields, true, lockdownExempt);

                    // Populate new user row
                    PopulateNewDataRow(newUserRow, parameters);

                    // Add new user row to typed data set
                    usersDataSet.User.AddUserRow(newUserRow);

                    // Create a new access level data table
                    AccessLevelsSet.AccessLevelDataTable thisAccessLevelDataTable = new AccessLevelsSet.AccessLevelDataTable();
                    // Adding the access level table to the same set puts its row in the same XML
                    // document as the user row.
                    usersDataSet.Tables.Add(thisAccessLevelDataTable);

                    // The table is looked up by the literal name "AccessLevel", so this relies on
                    // `AccessLevelDataTable` using that name once added.
                    DataRow newAccessLevelRow = usersDataSet.Tables[@"AccessLevel"].NewRow();
                    // Fields are set by position: column 0 receives the access level id and column
                    // 1 an empty string, so a change in the table's column order changes what is
                    // sent.
                    newAccessLevelRow.SetField(0, accessLevelId);
                    newAccessLevelRow.SetField(1, "");
                    usersDataSet.Tables[@"AccessLevel"].Rows.Add(newAccessLevelRow);

                    // Get the XML
                    string packagedData = usersDataSet.GetXml();

                    // Three cases: no picture and no delete sends XML only; a picture without
                    // delete sends JPEG bytes; `deleteImage` true sends an empty array with the
                    // delete flag, and it wins even when a picture is also passed.
                    if (deleteImage == false && userPicture == null)
                    {
                        result = _remotingLayer.UpdateUserRecord(packagedData);
                    }
                    else
                    {
                        if (deleteImage == false)
                        {
                            memoryStream = new MemoryStream();
                            // The picture is always re-encoded as JPEG, whatever format the
                            // `Image` was loaded from.
                            userPicture.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            byteImage = memoryStream.ToArray();
                        }
                        else
                        {
                            // An empty array, not null, is sent when deleting the picture.
                            byteImage = new byte[0];
                        }

                        result = _remotingLayer.UpdateUserRecord(packagedData, byteImage, deleteImage);
                    }
                }
                else
                {
                    // Returning inside the try still runs the finally block; the stream is still
                    // null here, so nothing is disposed.
                    return false;
                }

                // get error message if applicable
                LastErrorMessage = (result) ? string.Empty : _remotingLayer.LastErrorMessage;
            }
            catch (Exception exception)
            {
                // Exceptions from building the set, encoding the image or the remoting call end up
                // here; result is still false if the throw came before the remoting call returned.
                LastErrorMessage = exception.Message;
            }
            finally
            {
                // Only the JPEG path creates the stream, so disposal is conditional.
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Forwards to the twenty-parameter reader-area overload with no picture, no delete and
        /// `lockdownExempt` false.
        /// </summary>
        public bool UpdateUserRecord(int userId, IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
                             string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields)
        {
            var result = false;
            try
            {
                result = UpdateUserRecord(userId, readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo,
                                          telephoneExtension, pinCode, pictureFileName, activationDate, activeInd, faxNo, expiryDate, customFields, null, false, false);
            }
            catch (Exception exception)
            {
                LastErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Same forwarding as above but keeps the caller's picture and delete flag;
        /// `lockdownExempt` is false.
        /// </summary>
        public bool UpdateUserRecord(int userId, IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
                                     string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, Image userPicture, bool deleteImage)
        {
            var result = false;
            try
            {
                result = UpdateUserRecord(userId, readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo,
                                          telephoneExtension, pinCode, pictureFileName, activationDate, activeInd, faxNo, expiryDate, customFields, userPicture, deleteImage, false);
            }
            catch (Exception exception)
            {
                LastErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Forwards with no picture and no delete, keeping the caller's `lockdownExempt`.
        /// </summary>
        public bool UpdateUserRecord(int userId, IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
                                     string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, bool lockdownExempt)
        {
            var result = false;
            try
            {
                result = UpdateUserRecord(userId, readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo,
                                          telephoneExtension, pinCode, pictureFileName, activationDate, activeInd, faxNo, expiryDate, customFields, null, false, lockdownExempt);
            }
            catch (Exception exception)
            {
                LastErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Reader-area form: instead of a single access level row, the rows of the caller's
        /// reader-area data source are loaded into the set and sent with the user row.
        /// </summary>
        public bool UpdateUserRecord(int userId, IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
                                           string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, Image userPicture, bool deleteImage, bool lockdownExempt)
        {
            byte[] byteImage = null;
            var result = false;
            MemoryStream memoryStream = null;
            try
            {
                // Picture naming follows the same rules as the access-level overload: caller's
                // name unless a picture object is given.
                var newPictureName = pictureFileName;

                if (userPicture != null)
                {
                    if (firstName != null || surname != null)
                    {
                        newPictureName = MakePictureName(firstName, surname);
                    }
                    else
                    {
                        newPictureName = MakePictureName("usr", userId.ToString());
                    }
                }

                // As in the access-level overload, a failed validation returns false without this
                // method setting `LastErrorMessage`.
                if (ValidateUpdateUserParameters(userId, pinCode, activationDate, expiryDate))
                {
                    UsersSet usersDataSet = new UsersSet();

                    // Create a new row
                    UsersSet.UserRow newUserRow = usersDataSet.User.NewUserRow();

                    // Package the variables together ready for passing to PopulateNewDataRow
                    var parameters = PackageUserVariables(userId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName,
                                                          surname, telephoneNo, telephoneExtension, pinCode, newPictureName, activationDate, activeInd,
                                                          faxNo, expiryDate, customFields, false, lockdownExempt);

                    // Populate new user row
                    PopulateNewDataRow(newUserRow, parameters);

                    // Add new user row to typed data set
                    usersDataSet.User.AddUserRow(newUserRow);

                    // add readerAreas to dataset
                    usersDataSet.Tables.Add(IndividualReaderAreasSet.IndividualReaderAreasDataTable.TableName);
                    // The reader is opened over the `IndividualReaderAreas` table of the caller's
                    // data source; a null `readerAreas` or data source throws here and is caught
                    // below, which sets `LastErrorMessage` and returns false.
                    DataTableReader readerAreasReader = new DataTableReader(readerAreas.IndividualReaderAreasDataSource.IndividualReaderAreas);
                    // The table added by name has no columns, so `DataTable.Load` takes its
                    // columns from the reader's schema before copying the rows.
                    usersDataSet.Tables[IndividualReaderAreasSet.IndividualReaderAreasDataTable.TableName].Load(readerAreasReader);

                    // Get the XML
                    string packagedData = usersDataSet.GetXml();

                    // Same three-way choice between an XML-only call, JPEG bytes, or an empty
                    // array with the delete flag.
                    if (deleteImage == false && userPicture == null)
                    {
                        result = _remotingLayer.UpdateUserRecord(packagedData);
                    }
                    else
                    {
                        if (deleteImage == false)
                        {
                            memoryStream = new MemoryStream();
                            // JPEG encoding, as in the access-level overload.
                            userPicture.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            byteImage = memoryStream.ToArray();
                        }
                        else
                        {
                            // Empty array sent when deleting, never null.
                            byteImage = new byte[0];
                        }

                        result = _remotingLayer.UpdateUserRecord(packagedData, byteImage, deleteImage);
                    }
                }
                else
                {
                    // The finally block still runs here, with the stream null.
                    return false;
                }

                // get error message if applicable
                LastErrorMessage = (result) ? string.Empty : _remotingLayer.LastErrorMessage;
            }
            catch (Exception exception)
            {
                // Any exception from building, loading, encoding or the remote call is stored as
                // the message; result stays false if it came before the call returned.
                LastErrorMessage = exception.Message;
            }
            finally
            {
                // Disposed only when the JPEG branch created it.
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Forwards to the table-based full overload with no picture and `deleteImage` false.
        /// </summary>
        public bool UpdateUserRecord(int userId, AccessLevelsSet.AccessLevelDataTable accessLevels, IndividualReaderAreasSet.IndividualReaderAreasDataTable readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
            string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, bool lockdownExempt)
        {
            var result = false;
            try
            {
                result = UpdateUserRecord(userId, accessLevels, readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo,
                    telephoneExtension, pinCode, pictureFileName, activationDate, activeInd, faxNo, expiryDate, customFields, null, false, lockdownExempt);
            }
            catch (Exception exception)
            {
                LastErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Table form: permissions come from caller-supplied access level and/or reader area
        /// tables, and checks against the server's advanced-permissions setting decide whether the
        /// combination is accepted.
        /// </summary>
        public bool UpdateUserRecord(int userId, AccessLevelsSet.AccessLevelDataTable accessLevels, IndividualReaderAreasSet.IndividualReaderAreasDataTable readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo,
            string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, bool activeInd, string faxNo, DateTime expiryDate, string[] customFields, Image userPicture, bool deleteImage, bool lockdownExempt)
        {
            var result = false;
            MemoryStream memoryStream = null;
            try
            {
                // This remote query runs before any local validation, so it is made on every call,
                // including calls that later fail validation.
                var advancedPermissions = _remotingLayer.AdvancedPermissionsEnabled();
                // True only when `readerAreas` is null and advanced permissions are off, which
                // makes the condition below equal to this value.
                var useNewMethodCall = (readerAreas == null) && advancedPermissions == false;

                if (advancedPermissions == false && useNewMethodCall)
                {
                    // In that case a supplied table must hold exactly one row: 0 or 2 rows return
                    // false, while a null table passes.
                    if (accessLevels != null && accessLevels.Rows.Count != 1)
                    {
                        LastErrorMessage = $"Ignoring access levels in call to {nameof(UpdateUserRecord)} after Reader Based Advanced Access Permissions enabled.";
                        return false;
                    }
                }
                else if (advancedPermissions && accessLevels == null && readerAreas == null)
                {
                    // Reached only when advanced permissions are on and both tables are null; the
                    // call is refused before any data is built.
                    LastErrorMessage = $"If not using Reader Based Advanced Access Permissions than you must provide one of either {nameof(accessLevels)} or {nameof(readerAreas)} to use this method.";
                    return false;
                }

                // With two or more rows of which at least one has `MasterAccessLevelInd` true,
                // only a message is set and the update continues; it is overwritten after the
                // remote call.
                if (accessLevels != null && accessLevels.Rows.Count > 1 && accessLevels.Select(nameof(AccessLevelsSet.AccessLevelRow.MasterAccessLevelInd) + "=true").Length != 0)
                {
                    LastErrorMessage = $"More than one master {nameof(AccessLevelsSet.AccessLevelDataTable)} access level could be interpreted as a valid argument, to supress this warning provide no more than one master {nameof(AccessLevelsSet.AccessLevelDataTable)} access level.";
                }

                // Make the UserPicture name
                var newPictureName = pictureFileName;

                // Picture name chosen by the same rules as the other full overloads.
                if (userPicture != null)
                {
                    if (firstName != null || surname != null)
                    {
                        newPictureName = MakePictureName(firstName, surname);
                    }
                    else
                    {
                        newPictureName = MakePictureName("usr", userId.ToString());
                    }
                }

                // Validation comes after the permission checks, so permission errors are reported
                // first.
                if (ValidateUpdateUserParameters(userId, pinCode, activationDate, expiryDate) == false)
                {
                    return false;
                }

                // A fresh set holding just this user and the permission tables added below.
                UsersSet usersDataSet = new UsersSet();

                // Create a new user row
                UsersSet.UserRow newUserRow = usersDataSet.User.NewUserRow();

                // Package the variables together ready for passing to PopulateNewDataRow
                var parameters = PackageUserVariables(userId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName,
                                                      surname, telephoneNo, telephoneExtension, pinCode, newPictureName, activationDate, activeInd,
                                                      faxNo, expiryDate, customFields, false, lockdownExempt);

                // Populate new user row
                PopulateNewDataRow(newUserRow, parameters);

                // Add new user row to typed data set
                usersDataSet.User.AddUserRow(newUserRow);

                // A null table adds nothing to the XML; a non-empty one is copied; an empty one
                // becomes a single placeholder row.
                if (accessLevels != null)
                {
                    if (accessLevels.Rows.Count > 0)
                    {
                        // A copy is added because a `DataTable` can belong to only one `DataSet`,
                        // and this keeps the caller's table detached.
                        usersDataSet.Tables.Add(accessLevels.Copy());
                    }
                    else
                    {
                        // Create a new access level data table
                        usersDataSet.Tables.Add(new AccessLevelsSet.AccessLevelDataTable());
                        // Every column is made nullable so that a row with no values can be added
                        // without a null-constraint exception.
                        foreach (DataColumn column in usersDataSet.Tables[AccessLevelsSet.AccessLevelDataTable.TableName].Columns)
                        {
                            column.AllowDBNull = true;
                        }
                        // The row stays all-null, so the XML carries one empty access level entry
                        // rather than no table.
                        var newAccessLevelRow = usersDataSet.Tables[AccessLevelsSet.AccessLevelDataTable.TableName].NewRow();
                        usersDataSet.Tables[AccessLevelsSet.AccessLevelDataTable.TableName].Rows.Add(newAccessLevelRow);
                    }
                }

                // Same handling for reader areas: null adds nothing, rows are copied, an empty
                // table becomes one all-null row.
                if (readerAreas != null)
                {
                    if (readerAreas.Rows.Count > 0)
                    {
                        // Copied for the same reason as the access level table: the caller's table
                        // stays in its own set.
                        usersDataSet.Tables.Add(readerAreas.Copy());
                    }
                    else
                    {
                        // Create a new Reader Area in data table
                        usersDataSet.Tables.Add(new IndividualReaderAreasSet.IndividualReaderAreasDataTable());
                        // Columns relaxed to allow nulls before the placeholder row is added.
                        foreach (DataColumn column in usersDataSet.Tables[IndividualReaderAreasSet.IndividualReaderAreasDataTable.TableName].Columns)
                        {
                            column.AllowDBNull = true;
                        }
                        // An all-null reader area row, marking the table as present but empty in
                        // the XML.
                        var newIndividualReaderAreaRow = usersDataSet.Tables[IndividualReaderAreasSet.IndividualReaderAreasDataTable.TableName].NewRow();
                        usersDataSet.Tables[IndividualReaderAreasSet.IndividualReaderAreasDataTable.TableName].Rows.Add(newIndividualReaderAreaRow);
                    }
                }

                // The XML holds the user row plus whichever permission tables were added above.
                var packagedData = usersDataSet.GetXml();

                // The same three-way choice between an XML-only call, JPEG bytes, or an empty
                // array with the delete flag.
                if (deleteImage == false && userPicture == null)
                {
                    result = _remotingLayer.UpdateUserRecord(packagedData);
                }
                else
                {
                    // Declared only in this branch, since the XML-only call needs no bytes.
                    byte[] byteImage;
                    if (deleteImage == false)
                    {
                        memoryStream = new MemoryStream();
                        userPicture.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                        byteImage = memoryStream.ToArray();
                    }
                    else
                    {
                        byteImage = new byte[0];
                    }

                    result = _remotingLayer.UpdateUserRecord(packagedData, byteImage, deleteImage);
                }

                // get error message if applicable
                LastErrorMessage = result ? string.Empty : _remotingLayer.LastErrorMessage;
            }
            catch (Exception exception)
            {
                // Exceptions from the remote queries, data building or image encoding are stored
                // here; result is false unless the update call had already returned true.
                LastErrorMessage = exception.Message;
            }
            finally
            {
                // Disposed only when the JPEG branch created the stream.
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
            }

            return result;
        }


        #region Smart Cards
        /// <summary>
        /// Add a card to the Net2 database.
        /// </summary>
        /// <remarks>Card type must be valid for the land.  Card number must be 0-16777216</remarks>
        public bool AddCard(int cardNo, int cardTypeId, int userId)
        {
            // Only `InvalidOperationException` is caught here; any other exception from the checks
            // or the remote call reaches the caller.
            try
            {
                // Ids of zero or below are refused before anything is sent.
                if (cardTypeId < 1)
                {
                    LastErrorMessage = "You must supply card type Id.";
                    return false;
                }

                // Counts characters of the decimal form: 12345678 passes and 123456789 is refused.
                if (cardNo.ToString().Length > 8)
                {
                    LastErrorMessage = "Card ID " + cardNo + " is invalid.  Card ID should have 8 or fewer digits.";
                    return false;
                }

                // All three values are cast to `uint` for the remote call.
                bool result = _remotingLayer.AddCard((uint)cardNo, (uint)cardTypeId, (uint)userId);
                // Cleared on success, so a stale message from an earlier call is not left behind.
                LastErrorMessage = (result) ? string.Empty : _remotingLayer.LastErrorMessage;
                return result;
            }
            catch (InvalidOperationException exception)
            {
                LastErrorMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Delete a card with card number from card table
        /// </summary>
        public bool DeleteCard(int cardNo)
        {
            var result = false;
            try
            {
                // The card number is cast to `uint` for the remote call.
                result = _remotingLayer.DeleteCard((uint)cardNo);
                // The message is only written on failure, so after a success `LastErrorMessage`
                // keeps whatever an earlier call left.
                if (result == false)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception exception)
            {
                LastErrorMessage = exception.Message;
            }

            return result;
        }
        #endregion

        #region Vehicle Registration Plates
        /// <summary>
        /// Add a vehicle registration plate to the system
        /// </summary>
        /// <param name="userId">The registered resident' user ID</param>
        /// <param name="vehicleIndexMark">The new plate number/mark</param>
        /// <returns>True if successful</returns>
        public bool AddVehicleRegistration(int userId, string vehicleIndexMark)
        {
            // Stays false if normalising or hashing throws, e.g. for a null plate string.
            bool result = false;
            try
            {
                // Normalises the plate to upper case with spaces removed, e.g. "ab 12 cde" becomes
                // "AB12CDE"; hash ids are derived from this form.
                string vehicleIndexMarkUpper = vehicleIndexMark.ToUpperInvariant().Replace(" ", string.Empty);
                //Calculate HashIds for 7 to 10 characters.
                int hashId7 = DeriveHashId(vehicleIndexMarkUpper, 7, 7);
                // A second hash id from the same normalised plate, with 7 and 10 as the bounds
                // instead of 7 and 7.
                int hashId7To10 = DeriveHashId(vehicleIndexMarkUpper, 7, 10);
                // The plate goes to the server as the caller passed it, alongside hash ids
                // computed from the normalised form.
                result = _remotingLayer.AddVehicleRegistration(userId, vehicleIndexMark, hashId7, hashId7To10);
                if (result == false)
                {
                    // As with card deletion, the message is only set on failure and not cleared on
                    // success.
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception exception)
            {
                // A null plate throws on `ToUpperInvariant` and lands here, returning false.
                LastErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Deletes a vehicle's registration plate from the system
        /// </summary>
        /// <param name="userId">The registered resident' user ID</param>
        /// <param name="vehicleIndexMark">The new plate number/mark</param>
        /// <returns>True if successful</returns>
        public bool DeleteVehicleRegistration(int userId, string vehicleIndexMark)
        {
            bool result = false;
            try
            {
                // Same normalisation as when adding; here the normalised plate itself is what gets
                // sent.
                string vehicleIndexMarkUpper = vehicleIndexMark.ToUpperInvariant().Replace(" ", string.Empty);

                // The delete is keyed on the user id plus the normalised plate.
                result = _remotingLayer.DeleteVehicleRegistration(userId, vehicleIndexMarkUpper);
                if (result == false)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception exception)
            {
                // Exceptions, including one from a null plate, are stored as the message and false
                // is returned.
                LastErrorMessage = exception.Message;
            }

            return result;
        }
        #endregion

        /// <summary>Sends a request to print a card at PC: ComputerName</summary>
        /// <remarks> Special Notes:
        /// Printing cards on remote computers has one extra limitation, the computer hosting NETtool and the printing client computer must be able to communicate with each other over the network.
        /// Ideally, this would mean that they are part of the same domain.
        /// If you are no longer using a card template you have assigned to a computer using this function, please ensure you remove the entry for the computer name otherwise the card template will be blocked from other users.
        /// Typically this problem arises as a result of the client computer becoming unavailable either because it's name has changed or because it has been removed from the network.</remarks>
        /// <param name="userId">The primary key of the user in table User</param>
        /// <param name="cardId">The primary key of the card in table Card</param>
        /// <returns>true if print job successfully requested *note does not mean it has printed</returns>
        public bool PrintCardTemplate(int userId, int cardId)
        {
            // Forwards to the three-argument overload with `string.Empty` as the third argument.
            return PrintCardTemplate(userId, cardId, string.Empty);
        }
    }
}
