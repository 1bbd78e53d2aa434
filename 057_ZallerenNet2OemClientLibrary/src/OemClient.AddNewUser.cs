using System.Drawing;
using System.IO;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.OemClientLibrary {
    using System;
    using System.Data;
    
    public partial class OemClient : IDisposable {

        /// <summary>
        /// This is a deprecated wrapper. It forwards to the full overload with lockdownExempt set
        /// to false, and it reports any exception through LastErrorMessage instead of throwing.
        /// </summary>
        [Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
        public bool AddUserRecord(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, Image userPicture) {
            
            var result = false;

            try {
                result = this.AddUserRecord(readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, userPicture, false);
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// This is a deprecated wrapper that sends no picture. Exceptions are reported through
        /// LastErrorMessage and the method returns false.
        /// </summary>
        [Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
        public bool AddUserRecord(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, bool lockdownExempt) {
            
            var result = false;

            try {
                result = this.AddUserRecord(readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, null, lockdownExempt);
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        [Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
        public bool AddUserRecord(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, Image userPicture, bool lockdownExempt) {
            var result = false;
            MemoryStream stream = null;
            try {
                // Card type id 11 is rejected by every overload that builds a user in this file,
                // before any data set is built or the server is called.
                if (cardTypeId == 11) {
                    this.LastErrorMessage = "Invalid card type";
                    return false;
                }

                string fileName = pictureFileName;
                // A name is generated only when a picture is given and no file name is. An empty
                // string counts as a given name and is kept as it is. Without a picture, a null
                // file name is passed through unchanged.
                if ((userPicture != null) && (pictureFileName == null)) {
                    // The ".jpg" extension matches the format the picture is saved in below, where
                    // it is always encoded as JPEG whatever its source format was.
                    fileName = this.MakePictureName(firstName, surname) + ".jpg";
                }

                UsersSet ds = this.BuildUserDataSet(departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, fileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, false, lockdownExempt);
                // The table is named "individualReaderAreas" here but "individualreaderareas" in
                // the newer overload. The element name in the XML therefore differs between the
                // two paths, and a server that matches names exactly would see them as different.
                ds.Tables.Add("individualReaderAreas");
                // The reader areas are streamed through a DataTableReader into a new, untyped
                // table. This gives a copy that belongs to this data set and leaves the caller's
                // table where it is. A null readerAreas throws here, and the surrounding catch
                // turns that into a false result.
                DataTableReader readerAreasReader = new DataTableReader(readerAreas.IndividualReaderAreasDataSource.IndividualReaderAreas);
                ds.Tables["individualReaderAreas"].Load(readerAreasReader);

                // GetXml writes the data only, with no schema. The server has to rely on the table
                // and column names alone to read it back.
                string xmlData = ds.GetXml();
                NewOemEntityResult createUserResult;

                //Save picture, if provided
                if (userPicture != null) {
                    //Save Picture to memory - if needed for remoting call
                    stream = new MemoryStream();
                    // The picture is encoded into memory because the remoting call takes a byte
                    // array, not an Image or a file path.
                    userPicture.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                    // ToArray copies the whole buffer, so the stream can be disposed in the
                    // finally block without affecting the bytes that were sent.
                    createUserResult = _remotingLayer.AddUserRecord(xmlData, stream.ToArray());
                }
                else {
                    createUserResult = _remotingLayer.AddUserRecord(xmlData);
                }

                result = createUserResult.EntityCreationResult;

                // The ids of the new user are only updated on success. After a failure they still
                // hold the values from the previous successful creation.
                if (result) {
                    this.LastErrorMessage = System.String.Empty;
                    //we need the new user id
                    this.LastCreatedUserGuid = createUserResult.NewOemMultiSiteId;
                    this.LastCreatedUserId = createUserResult.NewOemEntityKey;
                }
                else {
                    // On failure the server's message is copied across, so LastErrorMessage
                    // explains the rejection rather than being left empty.
                    this.LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }
            finally {
                // The stream exists only when a picture was given. The null check covers both the
                // no-picture path and an early return taken before the stream was created.
                if (stream != null) {
                    stream.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="accessLevelId">ID of the Access Level this user is to be assigned to.</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields) {

            // The id overloads without a picture or without lockdownExempt fill those in as null
            // and false. They catch only NoNullAllowedException, so any other exception from the
            // inner call reaches the caller.
            int result = -1;

            try {
                result = this.AddNewUser(accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, null, false);
            }
            catch (System.Data.NoNullAllowedException ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="accessLevelId">ID of the Access Level this user is to be assigned to.</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="userPicture">The image to be associated with the user.</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, Image userPicture) {
            int result = -1;

            try {
                result = this.AddNewUser(accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, userPicture, false);
            }
            catch (System.Data.NoNullAllowedException ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="accessLevelId">ID of the Access Level this user is to be assigned to.</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="lockdownExempt">True to make this user exempt from automated lockdown (PORTS if installed, otherwise internal lockdown).</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, bool lockdownExempt) {
            
            var result = -1;

            try {
                result = this.AddNewUser(accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, null, lockdownExempt);
            }
            catch (System.Data.NoNullAllowedException ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="accessLevelId">ID of the Access Level this user is to be assigned to.</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="userPicture">The image that will be associated with the new user.</param>
        /// <param name="lockdownExempt">True to make this user exempt from automated lockdown (PORTS if installed, otherwise internal lockdown).</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, Image userPicture, bool lockdownExempt) {
            
            MemoryStream stream = null;
            int result = -1;

            try {
                // This overload refuses to run when the client reports advanced permissions.
                // Callers on such databases have to use AddNewAdvancedPermissionsUser, which takes
                // tables of access levels and reader areas.
                if (this.AdvancedPermissionsEnabled) {
                    this.LastErrorMessage = "Please use one of the other AddNewUser overloads to add a new user. This overload only supports advanced permissions databases.";
                    return -1;
                }

                if (cardTypeId == 11) {
                    this.LastErrorMessage = "Invalid card type";
                    return -1;
                }

                // The card number is limited by its decimal digit count, so the largest value that
                // passes is 999999. For example, 1234567 has seven digits and is rejected. Only
                // this overload and no other in this file applies the limit.
                if (cardNumber.ToString().Length > 6) {
                    this.LastErrorMessage = "Maximum card number is 999999";
                    return -1;
                }

                string fileName = pictureFileName;
                if ((userPicture != null) && (pictureFileName == null)) {
                    fileName = this.MakePictureName(firstName, surname) + ".jpg";
                }

                // The fixed true tells BuildUserDataSet that this user is an access level only
                // user, which matches the single AccessLevel row added below.
                UsersSet usersDataSet = this.BuildUserDataSet(departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, fileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, true, lockdownExempt);

                //Add access result
                usersDataSet.Tables.Add(new AccessLevelsSet.AccessLevelDataTable());
                // The AccessLevel table is looked up by name. This relies on the typed
                // AccessLevelDataTable being named "AccessLevel", so renaming that table would
                // make this lookup return null.
                DataRow dataRow = usersDataSet.Tables["AccessLevel"].NewRow();
                dataRow.SetField("AccessLevelId", accessLevelId);
                // AccessLevelName is set to an empty string rather than left null. Only the id is
                // meant to identify the level, and the column may not accept null.
                dataRow.SetField("AccessLevelName", "");
                usersDataSet.Tables["AccessLevel"].Rows.Add(dataRow);

                string xmlData = usersDataSet.GetXml();

                NewOemEntityResult createUserResult;

                //Save picture, if provided
                if (userPicture != null) {
                    //Save Picture to memory - if needed for remoting call
                    stream = new MemoryStream();
                    userPicture.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                    createUserResult = _remotingLayer.AddUserRecord(xmlData, stream.ToArray());
                }
                else {
                    createUserResult = _remotingLayer.AddUserRecord(xmlData);
                }

                // A failed creation leaves the result at -1, so callers can tell success from
                // failure by the return value alone.
                if (createUserResult.EntityCreationResult) {
                    this.LastErrorMessage = System.String.Empty;
                    this.LastCreatedUserGuid = createUserResult.NewOemMultiSiteId;
                    // The returned id and LastCreatedUserId always come from the same server
                    // result, so they agree with each other after a success.
                    result = createUserResult.NewOemEntityKey;
                    this.LastCreatedUserId = createUserResult.NewOemEntityKey;
                }
                else {
                    this.LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Data.NoNullAllowedException ex) {
                this.LastErrorMessage = ex.Message;
            }
            finally {
                if (stream != null) {
                    stream.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="readerAreas">An IIndividualReaderAreas containing the list of numeric readerAreaIds and a Boolean value indicating whether the 
        /// reader area is from the user's department or is an additional permission
        /// that the user is also allowed to view</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields) {
            var result = -1;

            try {
                result = this.AddNewUser(readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, null, false);
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="readerAreas">An IIndividualReaderAreas containing the list of numeric readerAreaIds and a Boolean value indicating whether the 
        /// reader area is from the user's department or is an additional permission
        /// that the user is also allowed to view</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="userPicture">The image that will be associated with the new user.</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, Image userPicture) {
            var result = -1;

            try {
                result = this.AddNewUser(readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, userPicture, false);
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="readerAreas">An IIndividualReaderAreas containing the list of numeric readerAreaIds and a Boolean value indicating whether the 
        /// reader area is from the user's department or is an additional permission that the user is also allowed to view</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="lockdownExempt">True to make this user exempt from automated lockdown (PORTS if installed, otherwise internal lockdown).</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, bool lockdownExempt) {
            var result = -1;

            try {
                result = this.AddNewUser(readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, null, lockdownExempt);
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="readerAreas">An IIndividualReaderAreas containing the list of numeric readerAreaIds and a Boolean value indicating whether the 
        /// reader area is from the user's department or is an additional permission that the user is also allowed to view</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="userPicture">The image that will be associated with the new user.</param>
        /// <param name="lockdownExempt">True to make this user exempt from automated lockdown (PORTS if installed, otherwise internal lockdown).</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewUser(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, int cardNumber, int cardTypeId, bool active, string faxNo, System.DateTime expiryDate, string[] customFields, Image userPicture, bool lockdownExempt) {
            MemoryStream stream = null;
            var result = -1;

            try {
                // The reader area overload is refused in the same way on advanced permissions
                // databases, before any other validation runs.
                if (this.AdvancedPermissionsEnabled) {
                    this.LastErrorMessage = "Please use another AddNewUser overloading version which uses an AccessLevel and does not use an IReaderAreas reference. This overload doesn't support advanced permissions settings.";
                    return -1;
                }

                if (cardTypeId == 11) {
                    this.LastErrorMessage = "Invalid card type";
                    return result;
                }

                string fileName = pictureFileName;
                if ((userPicture != null) && (pictureFileName == null)) {
                    fileName = this.MakePictureName(firstName, surname) + ".jpg";
                }

                // The fixed false marks this user as not access level only, because its
                // permissions come from the reader areas table added next.
                UsersSet usersDataSet = this.BuildUserDataSet(departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, fileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, false, lockdownExempt);

                usersDataSet.Tables.Add("individualreaderareas");
                // A null readerAreas or a null data source throws here, and the catch below turns
                // that into -1 with the exception message.
                DataTableReader readerAreasReader = new DataTableReader(readerAreas.IndividualReaderAreasDataSource.IndividualReaderAreas);
                usersDataSet.Tables["individualreaderareas"].Load(readerAreasReader);

                string xmlData = usersDataSet.GetXml();

                NewOemEntityResult createUserResult;

                //Save picture, if provided
                if (userPicture != null) {
                    //Save Picture to memory - if needed for remoting call
                    stream = new MemoryStream();
                    userPicture.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                    createUserResult = _remotingLayer.AddUserRecord(xmlData, stream.ToArray());
                }
                else {
                    createUserResult = _remotingLayer.AddUserRecord(xmlData);
                }

                if (createUserResult.EntityCreationResult) {
                    this.LastErrorMessage = System.String.Empty;
                    this.LastCreatedUserGuid = createUserResult.NewOemMultiSiteId;
                    result = createUserResult.NewOemEntityKey;
                    this.LastCreatedUserId = createUserResult.NewOemEntityKey;
                }
                else {
                    this.LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }
            finally {
                if (stream != null) {
                    stream.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="accessLevels">An Access Level data table containing the list of Access Levels for the new user, since the release of advanced permissions this is now required</param>
        /// <param name="readerAreas">An Individual Reader Areas data table containing the list of reader areas for the new user, since the release of advanced permissions this is now required</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="lockdownExempt">True to make this user exempt from automated lockdown (PORTS if installed, otherwise internal lockdown).</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewAdvancedPermissionsUser(
            AccessLevelsSet.AccessLevelDataTable accessLevels,
            IndividualReaderAreasSet.IndividualReaderAreasDataTable readerAreas,
            int departmentId,
            bool antiPassbackInd,
            bool alarmUserInd,
            string firstName,
            string middleName,
            string surname,
            string telephoneNo,
            string telephoneExtension,
            string pinCode,
            string pictureFileName,
            System.DateTime activationDate,
            int cardNumber,
            int cardTypeId,
            bool active,
            string faxNo,
            System.DateTime expiryDate,
            System.String[] customFields,
            bool lockdownExempt
            ) {

            int result = -1;

            try {
                // This forwards with no picture. The inner method already catches every exception,
                // so this outer catch only gets one if the call itself fails before that point.
                result = AddNewAdvancedPermissionsUser(accessLevels, readerAreas, departmentId, antiPassbackInd, 
                    alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode,
                    pictureFileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields,
                    null, lockdownExempt);
            } 
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message; 
            }

            return result;
        }

        /// <summary>
        /// Adds a new User Record to the system
        /// </summary>
        /// <param name="accessLevels">An Access Level data table containing the list of Access Levels for the new user, since the release of advanced permissions this is now required</param>
        /// <param name="readerAreas">An Individual Reader Areas data table containing the list of reader areas for the new user, since the release of advanced permissions this is now required</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so. If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="cardNumber">User's card number. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="cardTypeId">User's card type id. Can be zero e.g. 0 if the client wants so.</param>
        /// <param name="active">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <param name="userPicture">The image to be associated with the user.</param>
        /// <param name="lockdownExempt">True to make this user exempt from automated lockdown (PORTS if installed, otherwise internal lockdown).</param>
        /// <returns>System generated ID of the new user if successful, -1 if failed.</returns>
        public int AddNewAdvancedPermissionsUser(
            AccessLevelsSet.AccessLevelDataTable accessLevels,
            IndividualReaderAreasSet.IndividualReaderAreasDataTable readerAreas,
            int departmentId,
            bool antiPassbackInd,
            bool alarmUserInd,
            string firstName,
            string middleName,
            string surname,
            string telephoneNo,
            string telephoneExtension,
            string pinCode,
            string pictureFileName,
            System.DateTime activationDate,
            int cardNumber,
            int cardTypeId,
            bool active,
            string faxNo,
            System.DateTime expiryDate,
            System.String[] customFields,
            Image userPicture,
            bool lockdownExempt) {

            MemoryStream stream = null;
            var result = -1;

            try {

                // The advanced permissions flag is read from the server through the remoting layer
                // on every call, not from the AdvancedPermissionsEnabled property that the other
                // overloads use. The checks below therefore follow the server's state at the time
                // of the call.
                bool advancedPermissionsDatabase = _remotingLayer.AdvancedPermissionsEnabled();
                // A user counts as access level only when no reader areas are given and the server
                // reports no advanced permissions. This flag is passed to BuildUserDataSet below
                // in the same position where the other overloads pass a fixed true or false.
                bool accessLevelOnlyUser = (readerAreas == null) && (advancedPermissionsDatabase == false);

                // An access level only user must arrive with exactly one access level row. Zero
                // rows or two rows both return -1. When accessLevels is null this check is
                // skipped.
                if (accessLevelOnlyUser && (accessLevels != null)) {
                    if (accessLevels.Rows.Count != 1) {
                        this.LastErrorMessage = "Failed to pass one Access Level to the database transaction, a new Onyx or Net2 user must be assigned to one Access Level only";
                        return result;
                    }
                }

                if (advancedPermissionsDatabase == true) {
                    bool isAccessLevelsNull = (accessLevels == null);
                    // Under an advanced permissions database the access levels and the reader
                    // areas must both be given or both be null, because Equals compares the two
                    // null checks. Giving only one of them stops here with -1 before any data set
                    // is built.
                    if (isAccessLevelsNull.Equals(readerAreas == null) == false) {
                        this.LastErrorMessage = "Access Level(s) or Reader Area(s) not specified, either both arguments are supplied or both null";
                        return result;
                    }
                }

                if (cardTypeId == 11) {
                    this.LastErrorMessage = "Invalid card type";
                    return result;
                }

                // This check only applies when more than one access level row is given. Select
                // keeps the rows whose AccessLevelName is not an empty string, so a single named
                // row is never caught here. The call goes on after the message is set, and a later
                // success clears the message again.
                if ((accessLevels != null) && (accessLevels.Rows.Count > 1)) {
                    if (accessLevels.Select("AccessLevelName <> ''").Length != 0) {
                        this.LastErrorMessage = "Please use a temporary access level for the new user only. Please assign the user to a standard access level via the Net2 client.";
                    }
                }

                string fileName = pictureFileName;
                if ((userPicture != null) && (pictureFileName == null)) {
                    fileName = this.MakePictureName(firstName, surname) + ".jpg";
                }

                UsersSet usersDataSet = this.BuildUserDataSet(departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, fileName, activationDate, cardNumber, cardTypeId, active, faxNo, expiryDate, customFields, accessLevelOnlyUser, lockdownExempt);

                if (accessLevels != null) {
                    //Don't let the client pass us an empty table
                    if (accessLevels.Rows.Count > 0) {
                        // The copy is added instead of the caller's own table because a DataTable
                        // can belong to only one DataSet. Copying also keeps later changes made
                        // here away from the caller.
                        usersDataSet.Tables.Add(accessLevels.Copy());
                    }
                    else {
                        usersDataSet.Tables.Add(new AccessLevelsSet.AccessLevelDataTable());
                        // The row added below has no values set, so every column must accept
                        // DBNull first. Without this, the typed table's non-null columns could
                        // throw when the blank row is added.
                        foreach (DataColumn dataColumn in usersDataSet.Tables["AccessLevel"].Columns) {
                            dataColumn.AllowDBNull = true;
                        }
                        DataRow dataRow = usersDataSet.Tables["AccessLevel"].NewRow();
                        usersDataSet.Tables["AccessLevel"].Rows.Add(dataRow);
                    }
                }

                if (readerAreas != null) {
                    if (readerAreas.Rows.Count > 0) {
                        // Copy keeps the caller's table unchanged and unowned by this data set. A
                        // DataTable that already belongs to another DataSet cannot be added to a
                        // second one, so adding the original table could fail.
                        usersDataSet.Tables.Add(readerAreas.Copy());
                    }
                    else {
                        // This mirrors the access level branch: an empty reader areas table is
                        // replaced by one all-null row, so the IndividualReaderAreas element is
                        // still present in the XML.
                        usersDataSet.Tables.Add(new IndividualReaderAreasSet.IndividualReaderAreasDataTable());
                        foreach (DataColumn dataColumn in usersDataSet.Tables["IndividualReaderAreas"].Columns) {
                            dataColumn.AllowDBNull = true;
                        }
                        DataRow dataRow = usersDataSet.Tables["IndividualReaderAreas"].NewRow();
                        usersDataSet.Tables["IndividualReaderAreas"].Rows.Add(dataRow);
                    }
                }

                string xmlData = usersDataSet.GetXml();

                NewOemEntityResult createUserResult;

                //Save picture, if provided
                if (userPicture != null) {
                    //Save Picture to memory - if needed for remoting call
                    stream = new MemoryStream();
                    userPicture.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

                    createUserResult = _remotingLayer.AddUserRecord(xmlData, stream.ToArray());
                }
                else {
                    createUserResult = _remotingLayer.AddUserRecord(xmlData);
                }

                // The result stays at -1 unless the server confirms the creation. The key is
                // assigned only inside this branch.
                if (createUserResult.EntityCreationResult) {
                    this.LastErrorMessage = System.String.Empty;
                    result = createUserResult.NewOemEntityKey;
                    this.LastCreatedUserGuid = createUserResult.NewOemMultiSiteId;
                    this.LastCreatedUserId = createUserResult.NewOemEntityKey;
                }
                else {
                    this.LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message; 
            }
            finally {
                if (stream != null) {
                    stream.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the details of the specified user. NOTE: This method updates all the fields of an existing User
        /// Record in the database - so assume the default values for all the arguments initialised by the user interface widgets.
        /// </summary>
        /// <param name="userId">ID of the user record that will be updated.</param>
        /// <param name="accessLevelId">ID of the Access Level this user is to be assigned to.</param>
        /// <param name="departmentId">ID of the department this user is to be assigned to.</param>
        /// <param name="antiPassbackInd">0/1 to indicate whether or not the user is subject to antipassback restrictions.</param>
        /// <param name="alarmUserInd">0/1 to indicate whether this user can be granted authorisation to control alarm areas.</param>
        /// <param name="firstName">User's firstname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="middleName">User's middlename - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="surname">User's surname - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneNo">User's phone contact details - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="telephoneExtension">User's phone contact extension - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="pinCode">User's pin code. Can be an empty string e.g. "" if the client wants so.</param>
        /// <param name="pictureFileName">Name of the picture file if one exists. Can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="activationDate">The date the user will become active.</param>
        /// <param name="activeInd">User's active indicator 0/1.</param>
        /// <param name="faxNo">User's fax number - can be an empty string e.g. "" if the client wants so.  If null, this is converted to an empty string.</param>
        /// <param name="expiryDate">The date the user will become inactive.</param>
        /// <param name="customFields">Array of length four that specifies values for the custom field values [a..d). If a specific field in the array has no value the user should pass an empty string for that array element e.g. "".</param>
        /// <returns>True if succesful else False.</returns>
        public bool UpdateUserRecord(int userId, int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, System.DateTime activationDate, bool activeInd, string faxNo, System.DateTime expiryDate, string[] customFields) {
            // The value stays false unless the full update call completes and returns true.
            var result = false;

            try {
                // This forwards with no picture and with false for both trailing flags. Any
                // exception is reported through LastErrorMessage, and the method then returns
                // false.
                result = this.UpdateUserRecord(userId, accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, activeInd, faxNo, expiryDate, customFields, null, false, false);
            }
            catch (System.Exception ex) {
                this.LastErrorMessage = ex.Message;
            }

            return result;
        }
    }
}
