using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Security;
using System.Security.Authentication;
using System.Xml.Linq;
using Zalleren.Net2.Language;
using Zalleren.Net2.OemClientLibrary;
using Zalleren.Net2.Utils;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer;
using ImageFunctions = Zalleren.Net2.CommsServerUtils.ImageFunctions;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Handles all methods associated with Net2 user licence requirements (e.g. doors or lifts) and request specific information 
    /// relating to users on the database using SQL stored procedures.
    /// </summary>
    public static partial class UserManager
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string scAllowTempAccess = "ALLOW_TEMP_ACCESS";
        private const string scRevokeTempAccess = "CANCEL_TEMP_ACCESS";
        private const string cXML = "<Net2><Command>{0}</Command><Parameters><AccessLevelID>{1}</AccessLevelID><Users>{2}</Users><Allow>{3}</Allow><Expiry>{4}</Expiry><OperatorId>{5}</OperatorId></Parameters></Net2>";
        private const string dXML = "<Net2><Command>{0}</Command><Parameters><AccessLevelID>{1}</AccessLevelID><DepartmentID>{2}</DepartmentID><Allow>{3}</Allow><Expiry>{4}</Expiry><OperatorId>{5}</OperatorId></Parameters></Net2>";

        #region OEM operations

        #region view record methods 

        /// <summary>
        /// Obtain all user records.
        /// </summary>
        /// <returns>String of schema containing return values from stored procedure.</returns>
        public static string ViewUserRecords()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            return DataProvider.ObtainXmlFromDatabase("usp_OEM_User_View_Mv");
        }

        /// <summary>
        /// Obtain all user records based on prescribed SQL where clause.
        /// </summary>
        /// <param name="sqlWhereClause">Text of SQL where clause to append to resolve desired set of user records.</param>
        /// <param name="sqlIncludeImages">lets the caller decide if they want images included in the returned dataset.</param>
        /// <returns>String of schema containing return values from stored procedure.</returns>
        public static string ViewUserRecords(string sqlWhereClause, bool sqlIncludeImages)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputparams = new SqlParameter[2]; //proc requires named paramater to the stored procedure
            inputparams[0] = new SqlParameter("@WhereClause", System.Data.SqlDbType.NVarChar, 4000) { Value = sqlWhereClause };
            inputparams[1] = new SqlParameter("@IncludeImages", System.Data.SqlDbType.Bit) { Value = sqlIncludeImages };

            return DataProvider.ObtainXmlFromDatabase("usp_OEM_User_View_withWhereClause_Mv", inputparams);
        }
        #endregion

        #region add record methods

        /// <summary>
        /// Method to add new user record to the Net2 database.
        /// </summary>
        /// <param name="userClassXml">XML containing key elements to the user class as returned via method <see cref="DataProvider.ProcessClassToXML">ProcessClassToXML in DataProvider</see>.
        /// <para> Example of element tags within usersxml are &lt;Net2&gt;&lt;Command&gt;COMMAND&lt;/Command&gt;&lt;Parameters&gt;parameters&lt;/Parameters&gt;&lt;/Net2&gt;. Parameters is described as below:</para>
        /// <para>
        /// Element Tags - &lt;Users&gt;&lt;User&gt;&lt;Token&gt;CARD_NUMBER&lt;/Token&gt;&lt;Surname&gt;SURNAME&lt;/Surname&gt;&lt;Firstname&gt;FORENAME&lt;/Firstname&gt;&lt;UserType&gt;USERTYPE&lt;/UserType&gt;&lt;Pin&gt;PIN&lt;/Pin&gt;&lt;Activate_Date&gt;ACTIVATE_DATE&lt;/Activate_Date&gt;&lt;Expiry_Date&gt;EXPIRY_DATE&lt;/Expiry_Date&gt;&lt;AccLvlUser&gt;ACCESS_LEVEL_GROUP/&gt;&lt;TemplateUser&gt;TEMPLATE_USER&lt;/TemplateUser&gt;&lt;IgnoreInAntipassback&gt;IGNORE_ANTIPASSBACK&lt;/IgnoreInAntipassback&gt;&lt;/User&gt;&lt;/Users&gt;
        /// </para>
        /// <para>
        /// Attributes associated with element tags:
        /// </para>
        /// <para>
        /// &lt;Usertype&gt; Accepted input(s) = VISITOR or EMPLOYEE
        /// </para>
        /// <para>
        /// &lt;AccLvlUser&gt; Accepted input(s) = True or False
        /// </para>
        /// <para>
        /// &lt;TemplateUser&gt; Accepted input(s) = True or False
        /// </para>
        /// <para>
        /// &lt;IgnoreInAntipassback&gt; Accepted input(s) = True or False
        /// </para>
        /// <para>
        /// Atributes Dependent on SiteProperty Settings:
        /// </para>
        /// <para>
        /// &lt;Pin&gt; If SiteProperty.PinCode = 0 (PIN codes off) then element attribute must be blank.
        /// If SiteProperty.PinCode = 1 (4-digit PIN codes) then element attribute must be a number 4 digits in length.
        /// If SiteProperty.PinCode = 2 (6-digit PIN codes) then element attribute must be a number 6 digits in length.
        /// If SiteProperty.PinCode = 3 (Variable PIN codes) then element attribute can be between one and eight digits.
        /// </para>
        /// <para>
        /// &lt;Access_Level_Grp&gt; Access Level Id, this is not required if an existing UserTemplate is used &lt;TemplateUser&gt; True.
        /// </para>
        /// </param>
        /// <param name="opId">Id of the operator (as returned via method <see cref="OperatorManager.VerifyPassword">VerifyPassword in OperatorManager</see>. Used to check license for maximum number of access level groups (e.g. doors or lifts).
        /// If using as administrator, either set as -1 (i.e. Net2AdminId), or find a valid Operator ID and include its integer representation.</param>
        /// <returns>Returns information relating to the attempt to create a new user record on Net2 server.</returns>
        public static NewOemEntityResult AddUserRecord(string userClassXml, int opId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            NewOemEntityResult neooer = new NewOemEntityResult();

            /*** The caller should check to see if a card number already exists in the system before adding it. This prevents duplicates... 
            Presume a user is already in the system, they have the same card number, but somehow the clients database has become offset ***/
            var user = ProcessNewUser(userClassXml);

            // usersxml is expected to have contain at least one user, if not then abort here
            if (user == null)
            {
                return neooer;
            }

            neooer.NewOemEntityKey = user.UserID;
            neooer.NewOemMultiSiteId = user.UserGUID;
            neooer.EntityCreationResult = true;

            return neooer;
        }

        /// <summary>
        /// Method to add new user record to the Net2 database.
        /// </summary>
        /// <param name="userClassXml">XML containing key elements to the user class as returned via method <see cref="DataProvider.ProcessClassToXML">ProcessClassToXML in DataProvider</see>, and String of schema containing return values from stored procedure.</param>
        /// <param name="imageData">The image to upload against user as returned from the User Get_Imageo data table in order to apply it</param>
        /// <param name="opId">Id of the operator (as returned via method <see cref="OperatorManager.VerifyPassword">VerifyPassword in OperatorManager</see>. Used to check license for maximum number of access level groups (e.g. doors or lifts).
        /// If using as administrator, either set as -1 (i.e. Net2AdminId), or find a valid Operator ID and include its integer representation.</param>
        /// <returns>Returns information relating to the attempt to create a new user record on Net2 server.</returns>
        public static NewOemEntityResult AddUserRecord(string userClassXml, byte[] imageData, int opId)
        {

            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            NewOemEntityResult neooer = new NewOemEntityResult();

            /*** The caller should check to see if a card number already exists in the system before adding it. This prevents duplicates... 
            Presume a user is already in the system, they have the same card number, but somehow the clients database has become offset ***/
            var user = ProcessNewUser(userClassXml);

            // usersxml is expected to have contain at least one user, if not then abort here
            if (user == null)
            {
                return neooer;
            }

            // upload the image and assign it to the new user
            string imageGuid = ImageFunctions.GetFileHash(imageData);

            SqlParameter[] inputparams = new SqlParameter[4]; //proc requires named paramater to the stored procedure
            inputparams[0] = new SqlParameter("@ObjectID", System.Data.SqlDbType.Int) { Value = user.UserID };
            inputparams[1] = new SqlParameter("@ImageHash", System.Data.SqlDbType.NVarChar, 32) { Value = imageGuid };
            inputparams[2] = new SqlParameter("@PictureHashtr", System.Data.SqlDbType.NVarChar, 32) { Value = user.Picture };
            inputparams[3] = new SqlParameter("@ImageData", System.Data.SqlDbType.VarBinary, imageData.Length) { Value = imageData };
            DataProvider.ExecuteNonQuery("usp_User_Images_Add_Mv", inputparams);

            //add oem results to result to return
            neooer.NewOemEntityKey = user.UserID;
            neooer.NewOemMultiSiteId = user.UserGUID;
            neooer.EntityCreationResult = true;

            return neooer;
        }

        /// <summary>
        /// Process upper level details the new user is to have: userid, surname, forename etc
        /// </summary>
        /// <param name="userClassXml"></param>
        /// <returns></returns>
        private static UsersSet.UserRow ProcessNewUser(string userClassXml)
        {
            //VERIFY PIN PERMITTED LENGTH IN THIS SITE DATABASE
            UsersSet userSet = new UsersSet();

            var elementList = new List<string>
            {
                UsersSet.T_USERNAME,
                UsersSet.T_USERTYPE,
                UsersSet.T_TOKEN,
                UsersSet.T_ACTIVATEDATE,
                UsersSet.T_EXPIRYDATE,
                UsersSet.T_PIN,
                UsersSet.T_SURNAME,
                UsersSet.T_FORENAME,
                UsersSet.T_MIDDLENAME,
                UsersSet.T_COMPANY,
                UsersSet.T_TELEPHONE,
                UsersSet.T_EXTENSION,
                UsersSet.T_MOBILE,
                UsersSet.T_FAX,
                UsersSet.T_EMAIL,
                UsersSet.T_POSITION,
                UsersSet.T_DESCRIPTION,
                UsersSet.T_ADDRESS1,
                UsersSet.T_ADDRESS2,
                UsersSet.T_ADDRESS3,
                UsersSet.T_STATE,
                UsersSet.T_COUNTY,
                UsersSet.T_POSTCODE,
                UsersSet.T_COUNTRY,
                UsersSet.T_EXTRAFIELD1,
                UsersSet.T_EXTRAFIELD2,
                UsersSet.T_EXTRAFIELD3,
                UsersSet.T_EXTRAFIELD4,
                UsersSet.T_EXTRAFIELD5,
                UsersSet.T_EXTRAFIELD6,
                UsersSet.T_EXTRAFIELD7,
                UsersSet.T_EXTRAFIELD8,
                UsersSet.T_EXTRAFIELD9,
                UsersSet.T_EXTRAFIELD10,
                UsersSet.T_EXTRAFIELD11,
                UsersSet.T_EXTRAFIELD12,
                UsersSet.T_EXTRAFIELD13,
                UsersSet.T_EXTRAFIELD14,
                UsersSet.T_ACCESSLEVELUSER,
                UsersSet.T_TEMPLATEUSER,
                UsersSet.T_ALERTANTIPASSBACK,
                UsersSet.T_CANBEESCORT,
                UsersSet.T_ESCORTREQUIRED,
                UsersSet.T_IGNOREINANTIPASSBACK,
                UsersSet.T_DISABLED,
                UsersSet.T_LANGUAGE,
                UsersSet.T_HOSTINGASELECTORNAME
            };

            var xmlParameters = DataProvider.ObtainSqlFromXmlParameters(elementList.ToArray(), userClassXml, userSet);
            var parameters = xmlParameters.ToList();

            // output values returned by the stored procedure
            parameters.Add(new SqlParameter("@UserID", SqlDbType.Int) { Direction = ParameterDirection.Output });
            parameters.Add(new SqlParameter("@UserGUID", SqlDbType.UniqueIdentifier) { Direction = ParameterDirection.Output });

            //START - ADDED FOR PIN RANGE
            byte[] pinVar = DataProvider.GetApplicationSetting("ApplicationSettings", "VariablePINLength", "0");

            int pinLength = pinVar != null ? Convert.ToInt32(pinVar[0]) : 4;

            var user = (UsersSet.UserRow)userSet.User.Rows[0];

            if (user.IsPINNull() == false)
            {
                if (user.PIN.ToString().Length != pinLength)
                {
                    if (user.PIN.ToString().Length != 0)
                        throw new Exception(string.Format("PIN must be {0} digits", pinLength));
                }
            }
            //END - PIN RANGE
            // join table requires that date is set to at least 1/1/1950 otherwise read fails
            if (user.IsActivateDateNull() == false)
            {
                if (user.ActivateDate < new DateTime(1950, 1, 1))
                {
                    throw new Exception("The activate date has to be greater than the 1/1/1950");
                }
            }


            // Removes the User Access Permissions from the XML before inserting User
            AccessLevelManager.ExtractAccessLevels(userClassXml, parameters);

            // If the User is an Access Level User but advanced permissions is not enabled then skip
            // processing the access level permissions
            if (user.IsAccessLevelUser == false || AccessLevelManager.AdvancedPermissionsEnabled())
            {
                // Removes the Individual User Access Permissions from the XML
                AccessLevelManager.ExtractIndividualAccessLevels(userClassXml, parameters);
            }


            // Call back-end - function call
            // user must be specified
            DataProvider.ExecuteNonQuery("usp_OEM_User_Add_Mv", parameters.ToArray());

            //obtain userid from output values
            user.UserID = (int)parameters[xmlParameters.Length].Value;
            user.UserGUID = (Guid)parameters[xmlParameters.Length + 1].Value;

            // trigger the background task to copy new users to the Ro-Gp and Alarm zones (doesn't copy to partition for new users)
            DbBackgroundTasks.Start();

            return user;
        }

        #endregion

        #region update record methods

        /// <summary>
        /// Method to update an existing user record to the Net2 database.
        /// </summary>
        /// <param name="userClassXml">XML containing key elements to the user class as returned via method <see cref="DataProvider.ProcessClassToXML">ProcessClassToXML in DataProvider</see>.
        /// <para> Example of element tags within usersxml are &lt;Net2&gt;&lt;Command&gt;COMMAND&lt;/Command&gt;&lt;Parameters&gt;parameters&lt;/Parameters&gt;&lt;/Net2&gt;. Parameters is described as below:</para>
        /// <para>
        /// Element Tags - &lt;Users&gt;&lt;User&gt;&lt;Token&gt;CARD_NUMBER&lt;/Token&gt;&lt;Surname&gt;SURNAME&lt;/Surname&gt;&lt;Firstname&gt;FORENAME&lt;/Firstname&gt;&lt;UserType&gt;USERTYPE&lt;/UserType&gt;&lt;Pin&gt;PIN&lt;/Pin&gt;&lt;Activate_Date&gt;ACTIVATE_DATE&lt;/Activate_Date&gt;&lt;Expiry_Date&gt;EXPIRY_DATE&lt;/Expiry_Date&gt;&lt;AccLvlUser&gt;ACCESS_LEVEL_GROUP/&gt;&lt;TemplateUser&gt;TEMPLATE_USER&lt;/TemplateUser&gt;&lt;IgnoreInAntipassback&gt;IGNORE_ANTIPASSBACK&lt;/IgnoreInAntipassback&gt;&lt;/User&gt;&lt;/Users&gt;
        /// </para>
        /// <para>
        /// Attributes associated with element tags:
        /// </para>
        /// <para>
        /// &lt;Usertype&gt; Accepted input(s) = VISITOR or EMPLOYEE
        /// </para>
        /// <para>
        /// &lt;AccLvlUser&gt; Accepted input(s) = True or False
        /// </para>
        /// <para>
        /// &lt;TemplateUser&gt; Accepted input(s) = True or False
        /// </para>
        /// <para>
        /// &lt;IgnoreInAntipassback&gt; Accepted input(s) = True or False
        /// </para>
        /// <para>
        /// Atributes Dependent on SiteProperty Settings:
        /// </para>
        /// <para>
        /// &lt;Pin&gt; If SiteProperty.PinCode = 0 (PIN codes off) then element attribute must be blank.
        /// If SiteProperty.PinCode = 1 (4-digit PIN codes) then element attribute must be a number 4 digits in length.
        /// If SiteProperty.PinCode = 2 (6-digit PIN codes) then element attribute must be a number 6 digits in length.
        /// If SiteProperty.PinCode = 3 (Variable PIN codes) then element attribute can be between one and eight digits.
        /// </para>
        /// <para>
        /// &lt;Access_Level_Grp&gt; Access Level Id, this is not required if an existing UserTemplate is used &lt;TemplateUser&gt; True.
        /// </para>
        /// </param>
        /// <returns>Returns boolean indicating update of user record on Net2 server. True indicates success. False indicates failure.</returns>
        public static bool UpdateUserRecord(string userClassXml)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            ProcessUserUpdate(userClassXml);

            return true;
        }

        /// <summary>
        /// Method to update an existing user record to the Net2 database.
        /// </summary>
        /// <param name="userClassXml">XML containing key elements to the user class as returned via method <see cref="DataProvider.ProcessClassToXML">ProcessClassToXML in DataProvider</see>, and String of schema containing return values from stored procedure.</param>
        /// <param name="imageData"> The updated image data as returned from the User Get_Images data table as a byte array</param>
        /// <param name="deleteImage">True to delete the user's existing image instead of uploading a new one</param>
        /// <returns>Returns boolean indicating update of user record on Net2 server. True indicates success. False indicates failure.</returns>
        public static bool UpdateUserRecord(string userClassXml, byte[] imageData, bool deleteImage)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }
            // update the user
            UsersSet.UserRow userRow = null;
            userRow = ProcessUserUpdate(userClassXml);

            if (userRow == null)
            {
                return false;
            }

            List<SqlParameter> pars = new List<SqlParameter>();

            //add the id to the params list
            pars.AddRange(new SqlParameter[]
            {
                new SqlParameter()
            {
                Direction = ParameterDirection.Input,
                ParameterName = "@ObjectID",
                SqlDbType = SqlDbType.Int,
                Value = userRow.UserID
            }
            });

            if (deleteImage)
            {
                //delete existing image
                DataProvider.ExecuteNonQuery("DELETE FROM [Image] WHERE ImageId IN(SELECT ImageId FROM Ims_Image WHERE ObjectID = @objectId)", pars.ToArray());
            }
            else
            {
                //add the image to the system..only one image in the table will ever be added
                string imageGuid = ImageFunctions.GetFileHash(imageData);

                pars.AddRange(new SqlParameter[]
                {
                    new SqlParameter()
                {
                    Direction =ParameterDirection.Input,
                    ParameterName = "@ImageHash",
                    SqlDbType = SqlDbType.NVarChar,
                    Size = 32,
                    Value = imageGuid
                },
                    new SqlParameter()
                {
                    Direction = ParameterDirection.Input,
                    ParameterName = "@PictureHashtr",
                    SqlDbType = SqlDbType.NVarChar,
                    Size = 32,
                    Value=userRow.Picture
                },
                    new SqlParameter()
                {
                    Direction = ParameterDirection.Input,
                    ParameterName = "@ImageData",
                    SqlDbType = SqlDbType.VarBinary,
                    Size=imageData.Length,
                    Value=imageData
                }
                });

                //add image to IMS
                DataProvider.ExecuteNonQuery("usp_User_Images_Add_Mv", pars.ToArray());
            }

            pars.Clear();
            return true;
        }

        /// <summary>
        /// Process the incoming change...update the necessary user's details in the Net2 DB
        /// </summary>
        /// <param name="userClassXml"></param>
        private static UsersSet.UserRow ProcessUserUpdate(string userClassXml)
        {
            UsersSet userSet = new UsersSet();

            var elementList = new List<string>
            {
                UsersSet.T_USERID,
                UsersSet.T_USERNAME,
                UsersSet.T_USERTYPE,
                UsersSet.T_TOKEN,
                UsersSet.T_ACTIVATEDATE,
                UsersSet.T_EXPIRYDATE,
                UsersSet.T_PIN,
                UsersSet.T_SURNAME,
                UsersSet.T_FORENAME,
                UsersSet.T_MIDDLENAME,
                UsersSet.T_COMPANY,
                UsersSet.T_TELEPHONE,
                UsersSet.T_EXTENSION,
                UsersSet.T_MOBILE,
                UsersSet.T_FAX,
                UsersSet.T_EMAIL,
                UsersSet.T_POSITION,
                UsersSet.T_DESCRIPTION,
                UsersSet.T_ADDRESS1,
                UsersSet.T_ADDRESS2,
                UsersSet.T_ADDRESS3,
                UsersSet.T_STATE,
                UsersSet.T_COUNTY,
                UsersSet.T_POSTCODE,
                UsersSet.T_COUNTRY,
                UsersSet.T_EXTRAFIELD1,
                UsersSet.T_EXTRAFIELD2,
                UsersSet.T_EXTRAFIELD3,
                UsersSet.T_EXTRAFIELD4,
                UsersSet.T_EXTRAFIELD5,
                UsersSet.T_EXTRAFIELD6,
                UsersSet.T_EXTRAFIELD7,
                UsersSet.T_EXTRAFIELD8,
                UsersSet.T_EXTRAFIELD9,
                UsersSet.T_EXTRAFIELD10,
                UsersSet.T_EXTRAFIELD11,
                UsersSet.T_EXTRAFIELD12,
                UsersSet.T_EXTRAFIELD13,
                UsersSet.T_EXTRAFIELD14,
                UsersSet.T_ACCESSLEVELUSER,
                UsersSet.T_TEMPLATEUSER,
                UsersSet.T_ALERTANTIPASSBACK,
                UsersSet.T_CANBEESCORT,
                UsersSet.T_ESCORTREQUIRED,
                UsersSet.T_IGNOREINANTIPASSBACK,
                UsersSet.T_DISABLED,
                UsersSet.T_LANGUAGE,
                UsersSet.T_HOSTINGASELECTORNAME
            };

            var parameters = DataProvider.ObtainSqlFromXmlParameters(elementList.ToArray(), userClassXml, userSet).ToList();

            //START - ADDED FOR PIN RANGE
            byte[] pinVar = DataProvider.GetApplicationSetting("ApplicationSettings", "VariablePINLength", "0");

            int pinLength = pinVar != null ? Convert.ToInt32(pinVar[0]) : 4;

            var user = (UsersSet.UserRow)userSet.User.Rows[0];

            if (user.IsPINNull() == false)
            {
                if (user.PIN.ToString().Length != pinLength)
                {
                    if (user.PIN.ToString().Length != 0)
                        throw new Exception(string.Format("PIN must be {0} digits", pinLength));
                }
            }
            //END - ADDED FOR PIN RANGE

            // join table requires that date is set to at least 1/1/1950 otherwise read fails
            if (user.IsActivateDateNull() == false)
            {
                if (user.ActivateDate < new DateTime(1950, 1, 1))
                {
                    throw new Exception("The activate date has to be greater than the 1/1/1950");
                }
            }

            // Removes the User Access Permissions from the XML before updating User
            AccessLevelManager.ExtractAccessLevels(userClassXml, parameters);

            // If the User is an Access Level User but advanced permissions is not enabled then skip
            // processing the access level permissions
            if (user.IsAccessLevelUser == false || AccessLevelManager.AdvancedPermissionsEnabled())
            {
                // Removes the Individual User Access Permissions from the XML
                AccessLevelManager.ExtractIndividualAccessLevels(userClassXml, parameters);
            }

            // a user currently holding temporary access cannot be updated
            if (new TemporaryAccessProcessor().UserHasTemporaryAccess((uint)user.UserID, DateTime.Now))
            {
                throw new Exception("The user cannot be updated while temporary access is assigned");
            }

            // Call back-end - function call
            // user must be specified
            if (user.UserID > 0)
            {

                DataProvider.ExecuteNonQuery("usp_OEM_User_Update_Mv", parameters.ToArray());

                CheckpointControlSingleton.Instance.UpdateUserAccessRights((uint)user.UserID, true);

                return user;
            }
            else
            {
                throw new Exception("A UserID greater than zero is required to update user details");
            }
        }

        #endregion

        #endregion

        #region Card Functions
        /// <summary>
        /// Assigns a card to a user. 
        /// </summary>
        /// <param name="cardNo">The card number, this must be unique</param>
        /// <param name="cardTypeId">The type of card, the OEM only supports one card type template at present, so this value will be 0.</param>
        /// <param name="userId">The Net2 User Id of the user that the card should be assigned to.</param>
        /// <returns></returns>
        public static bool AddCard(uint cardNo, uint cardTypeId, uint userId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[3];
            inputParams[0] = new SqlParameter("@cardNo", SqlDbType.Int) { Value = cardNo };
            inputParams[1] = new SqlParameter("@cardTypeId", SqlDbType.Int) { Value = cardTypeId };
            inputParams[2] = new SqlParameter("@userId", SqlDbType.Int) { Value = userId };

            DataProvider.ExecuteNonQuery("usp_OEM_Card_Add", inputParams);
            return true;
        }

        /// <summary>
        /// Unassigns a card so it not longer has any data associated with it.
        /// </summary>
        /// <param name="cardNo">The card number</param>
        /// <returns>True if successful. False on faults.</returns>
        public static bool DeleteCard(uint cardNo)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[1];
            inputParams[0] = new SqlParameter("@number", SqlDbType.Int) { Value = cardNo };
            DataProvider.ExecuteNonQuery("sp_Tl_Card_Delete", inputParams);
            return true;
        }

        /// <summary>
        /// Gathers all card templates from the OEMCardTemplate table
        /// </summary>
        /// <returns></returns>
        public static String ViewCardTemplates()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            return DataProvider.ObtainXmlFromDatabase("usp_OEM_CardTemplate_ViewAll");
        }

        /// <summary>
        /// Gets all cards from the OEMCard table, that are assigned to the specified user.
        /// </summary>
        /// <param name="userId">Net2 User Id of the user.</param>
        /// <returns></returns>
        public static String ViewCards(uint userId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[1];
            inputParams[0] = new SqlParameter("@userId", SqlDbType.Int) { Value = userId };

            return DataProvider.ObtainXmlFromDatabase("usp_OEM_Card_ViewByUser", inputParams);
        }

        /// <summary>
        /// Gets cards filtered and ordered by the supplied clauses.
        /// </summary>
        public static String ViewCards(string sqlWhereClause, string sqlOrderByClause)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            List<SqlParameter> inputParams = new List<SqlParameter>();

            if (!string.IsNullOrEmpty(sqlWhereClause))
            {
                inputParams.Add(new SqlParameter("@WhereClause", SqlDbType.NVarChar, 4000)
                {
                    Value = sqlWhereClause
                });
            }

            if (!string.IsNullOrEmpty(sqlOrderByClause))
            {
                inputParams.Add(new SqlParameter("@OrderByClause", SqlDbType.NVarChar, 4000)
                {
                    Value = sqlOrderByClause
                });
            }

            string result = DataProvider.ObtainXmlFromDatabase("usp_OEM_Card_View_withWhereClause", inputParams.ToArray());
            inputParams.Clear();

            return result;
        }

        /// <summary>
        /// Gets all card templates from the OEMCardTemplate table.
        /// </summary>
        /// <returns></returns>
        public static String ViewCardTypes()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }
            return DataProvider.ObtainXmlFromDatabase("usp_slCardTypes");
        }

        /// <summary>
        /// Updates cards with the specified xml.
        /// </summary>
        /// <param name="cardClassXml"></param>
        /// <returns></returns>
        public static bool UpdateCard(string cardClassXml)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            string[] elementList = new string[]
            {
                CardsSet.T_CARDID,
                CardsSet.T_USERID,
                CardsSet.T_NUMBER,
                CardsSet.T_ACTIVATE,
                CardsSet.T_EXPIRY,
                CardsSet.T_PIN
            };

            CardsSet cardsSet = new CardsSet();

            List<SqlParameter> ouput_param = new List<SqlParameter>();
            ouput_param.AddRange(DataProvider.ObtainSqlFromXmlParameters(elementList, cardClassXml, cardsSet));


            DataProvider.ExecuteNonQuery("usp_OEM_Card_Update", ouput_param.ToArray());
            ouput_param.Clear();

            return true;
        }
        #endregion Card Functions

        #region Vehicle Registration Functions

        /// <summary>
        /// Add Registration Mark for Vehicle
        /// </summary>        
        /// <returns></returns>
        public static bool AddVehicleRegistration(int userId, string regMark, int vehicleId, int wiegandVehicleId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            var inputParams = new[]{
            new SqlParameter("@userID", SqlDbType.Int) { Value = userId },
            new SqlParameter("@regMark", SqlDbType.NVarChar, 20) { Value = regMark },
            new SqlParameter("@regMarkKey", SqlDbType.NVarChar, 20) { Value = regMark.Replace(" ", string.Empty).ToUpperInvariant() },
            new SqlParameter("@vehiclekey", SqlDbType.Int) { Value = vehicleId },
            new SqlParameter("@wiegvehiclekey", SqlDbType.Int) { Value = wiegandVehicleId }
            };

            DataProvider.ExecuteNonQuery("dbo.usp_OEM_Vehicle_Add", inputParams);
            return true;
        }

        /// <summary>
        /// Delete Registration Mark for Vehicle - if no registration IDs remain against a wiegand vehicle ID then it too will be removed
        /// </summary>        
        /// <returns></returns>
        public static bool DeleteVehicleRegistration(int userId, string regMarkKey)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            var inputParams = new[]{
            new SqlParameter("@UserID", SqlDbType.Int) { Value = userId },
            new SqlParameter("@regMarkKey", SqlDbType.NVarChar,20) { Value = regMarkKey }
            };

            DataProvider.ExecuteNonQuery("dbo.usp_OEM_Vehicle_Delete", inputParams);
            return true;
        }

        #endregion Vehicle Registration Functions

        #region user purge funcions
        /// <summary>
        /// Purge User tool. Releases all the tokens and partition data associated with a user ID. 
        /// </summary>
        /// <param name="userId">The UserID to perform the function on .</param>
        /// 
        public static void PurgeUser(uint userId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            if (userId > 0)
            {
                SqlParameter[] inputparams = new SqlParameter[1]; //proc requires named paramater to the stored procedure
                inputparams[0] = new SqlParameter("@User_ID", System.Data.SqlDbType.Int) { Value = userId };

                DataProvider.ExecuteNonQuery("usp_OEM_User_purge", inputparams);

                return;
            }
            else
            {
                throw new Exception("The userId must be greater than zero");
            }

        }
        #endregion

        #region Third Party Application Registration

        /// <summary>
        /// Registers the Third Party Applications with Net2. Note that the name must be unique
        /// </summary>
        /// <param name="newName"></param>
        /// <returns>The AppId as referenced by the third party application table</returns>
        public static int AddThirdPartyApplication(string newName)
        {

            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[2];
            inputParams[0] = new SqlParameter("@AppName", SqlDbType.NVarChar, 50) { Value = newName };
            inputParams[1] = new SqlParameter("@AppId", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = 0 };

            DataProvider.ExecuteNonQuery("dbo.usp_Ims_ThirdPartyApp__Add", inputParams);

            return Convert.ToInt32(inputParams[1].Value);
        }

        /// <summary>
        /// Updates the third party application record
        /// </summary>
        /// <param name="appId"></param> 
        /// <param name="newName"></param>
        public static void UpdateThirdPartyApplication(int appId, string newName)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[2];
            inputParams[0] = new SqlParameter("@AppId", SqlDbType.Int) { Value = appId };
            inputParams[1] = new SqlParameter("@AppName", SqlDbType.NVarChar, 50) { Value = newName };

            DataProvider.ExecuteNonQuery("dbo.usp_Ims_ThirdPartyApp__Update", inputParams);
        }

        /// <summary>
        /// Delete a 3rd party application record from Net2
        /// </summary>
        /// <param name="appId"></param> 
        public static void DeleteThirdPartyApplication(int appId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[1];
            inputParams[0] = new SqlParameter("@AppId", SqlDbType.Int) { Value = appId };

            DataProvider.ExecuteNonQuery("dbo.usp_Ims_ThirdPartyApp__Delete", inputParams);
        }

        /// <summary>
        /// View all the 3rd party records held by Net2
        /// </summary>
        /// <returns></returns>
        public static DataSet ViewThirdPartyApplications()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            DataSet dataSet = DataProvider.GetDataSet("usp_Net2_ReadAllThirdPartyApplications");
            dataSet.RemotingFormat = SerializationFormat.Binary;

            return dataSet;
        }

        #endregion

        #region Third Party User Refs Registration

        /// <summary>
        /// Associates a 3rd party registration record with a Net2 user record
        /// </summary>
        /// <param name="net2UserId"></param> 
        /// <param name="tpRef"> This string reference must be unique with respect to the appId passed - no other 3rd party application will be allowed this reference
        /// One 3rd party user cannot inhabit two differrent Net2 user ids i.e. be referenced across two separate Net2 user records</param>
        /// <param name="applicationId"></param> 
        public static void AttachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId)
        {

            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[3];
            inputParams[0] = new SqlParameter("@UserId", SqlDbType.Int) { Value = net2UserId };
            inputParams[1] = new SqlParameter("@TPRefId", SqlDbType.NVarChar, 50) { Value = tpRef };
            inputParams[2] = new SqlParameter("@AppId", SqlDbType.Int) { Value = applicationId };

            DataProvider.ExecuteNonQuery("dbo.usp_Net2_WriteNewThirdPartyUserRef", inputParams);
        }

        /// <summary>
        /// De-registers the TP autogenerated identifier reference from the specified application with the Net2 system.
        /// </summary>
        public static void DetachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[3];
            inputParams[0] = new SqlParameter("@UserId", SqlDbType.Int) { Value = net2UserId };
            inputParams[1] = new SqlParameter("@TPRefId", SqlDbType.NVarChar, 50) { Value = tpRef };
            inputParams[2] = new SqlParameter("@AppId", SqlDbType.Int) { Value = applicationId };

            DataProvider.ExecuteNonQuery("dbo.usp_Net2_RemoveThirdPartyRef", inputParams);
        }

        /// <summary>
        /// View all the 3rd party user reg records that Net2 holds for the supplied net2UserId and/or tpRef
        /// o return all the records for an application pass NULLValues
        /// o return all the applications for a user inhabiting multiple (is this scenario viable/useful?) applications pass tpRef = NULLValues
        /// </summary>
        public static DataSet ViewThirdPartyUserRefs(int? net2UserId, string tpRef)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new SqlParameter[2];
            inputParams[0] = new SqlParameter("@UserId", SqlDbType.Int) { Value = net2UserId };
            inputParams[1] = new SqlParameter("@TPRefId", SqlDbType.NVarChar, 50) { Value = tpRef };

            DataSet dataSet = DataProvider.GetDataSet("usp_Net2_GetRegTPUserRecordsByIdAndRef", inputParams);
            dataSet.RemotingFormat = SerializationFormat.Binary;

            return dataSet;
        }
        #endregion

        #region Import

        private static Dictionary<int, string> fieldnames;

        /// <summary>
        /// Delete existing import batch and begin a new one
        /// </summary>
        /// <returns>True if batch successfully started, false if not</returns>
        public static bool ImportStartBatch()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            //clear out any existing import data
            ImportEndBatch();

            return true;
        }

        private static bool batchstarted;

        /// <summary>
        /// Add users xml to Import staging table
        /// </summary>
        /// <param name="usersXml">Users to import</param>
        public static void ImportAddUsersToBatch(string usersXml)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            //get the current batch number
            int batchnum = DataProvider.ExecuteScalar("usp_HR_Import_BatchNumGet", -1);

            //note any users elements now have the sequence id
            usersXml = string.Format(usersXml, batchnum);

            SqlParameter[] inputparams = new SqlParameter[1];
            inputparams[0] = new SqlParameter()
            {
                ParameterName = "@UsersXml",
                SqlDbType = SqlDbType.Xml,
                Value = usersXml
            };

            DataProvider.ExecuteNonQuery("usp_HR_Import_AddUsers", inputparams);
        }

        /// <summary>
        /// Adds all valid users to the live database
        /// </summary>
        /// <param name="opId"></param>
        /// <returns></returns>
        public static bool ImportAddValidUsersToDatabase(int opId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            if (!ImportValidUsers(opId))
            {
                throw new Exception("No users added");
            }

            return true;
        }

        /// <summary>
        /// Validates user data in the batch, marking invalid
        /// </summary>
        /// <returns>True if validation successful, false if not</returns>
        public static bool ImportValidateUserData()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            //validate core importable functions
            if (!ImportValidateNumberOfTokens())
            {
                throw new Exception("Failed validate number of tokens");
            }

            //validate user details
            if (!ImportValidateUserDetails())
            {
                throw new Exception("Failed validate user details");
            }

            return true;
        }

        /// <summary>
        /// Gets the xml list of new users and whether they are valid or not and the invalid details if so
        /// </summary>
        /// <param name="invalidOnly"></param>
        /// <returns>Resultant xml data</returns>
        public static string ImportGetBatchResults(bool invalidOnly)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputParams = new[] {
            new SqlParameter()
            {
                ParameterName="@InvalidOnly",
                SqlDbType = SqlDbType.Bit,
                Value = invalidOnly?1:0
            }
            };

            XElement results = new XElement("Net2", new XElement("Results"));
            XDocument xdr = new XDocument(results);
            XElement ele = xdr.Element("Net2").Element("Results");

            using (DataSet ds = DataProvider.GetDataSet("usp_OEM_Import_GetBatchResults", inputParams))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    string username = string.Concat(row["PASurname"].ToString(), "/", row["PAFirstname"].ToString()).Trim();

                    if (Convert.ToBoolean(Convert.ToInt32(row["fn_valid"].ToString())))
                    { //success item                      
                        int UserID = Convert.ToInt32(row["user_id"].ToString());
                        string invalidMessages = row["Message"].ToString();

                        ele.Add(new XElement("User",
                          new XElement("UserName", username),
                          new XElement("UserId", UserID),
                          new XElement("Message", invalidMessages),
                          new XElement("Valid", true)
                          )
                        ); //add success entry to the list
                    }
                    else
                    { //failed item
                        Int64 inv_fld_flg = Convert.ToInt64(row["inv_fld_flg"].ToString());
                        Int64 inv_fld_len_flg = Convert.ToInt64(row["inv_fld_len_flg"].ToString());

                        string messages = ImportGetFailedMessages(inv_fld_flg, inv_fld_len_flg);

                        ele.Add(new XElement("User",
                            new XElement("UserName", username),
                            new XElement("Valid", false),
                            new XElement("Message", messages)
                            )
                        ); //add failure entry to the list
                    }
                }
            }

            if (invalidOnly)
            {
                if (!ImportValidateNumberOfTokens())//check for duplicated badges with other users (not matches with other users in the batch, i.e. within the xml we've just produced)
                    xdr.Element("Net2").Add(new XElement("Error", "There are users that have badges that are possibly associated with a different user"));
            }

            return xdr.ToString();
        }

        //valid users created
        private static bool ImportValidUsers(int opId)
        {
            _logger.Info("Adding Valid Users to Net2 database");

            string reason = Lang.LoadString(610242486) + " " + Lang.LoadString(49386321);
            bool addimages = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey("SOFTWARE\\ZALLEREN\\NET2"), "HR_Import_Images");//whether or not the option to import images was selected

            using (SqlConnection m_conn = new SqlConnection(DataProvider.ConnectionString))
            {
                m_conn.Open();

                using (SqlCommand cmd = new SqlCommand("usp_OEM_Import_AddValidUsers", m_conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    SqlParameter[] inputParams = new[] {
                    new SqlParameter()
                    {
                        ParameterName = "@ret_flg",
                        SqlDbType=SqlDbType.Bit,
                        Value = 0
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@add_images",
                        SqlDbType=SqlDbType.Bit,
                        Value = addimages?1:0
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@op_id",
                        SqlDbType=SqlDbType.Int,
                        Value = opId
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@reason",
                        SqlDbType=SqlDbType.VarChar,
                        Size = 128,
                        Value = reason
                    },
                    new SqlParameter()
                    {
                        Direction = ParameterDirection.Output,
                        ParameterName="@users_added",
                        SqlDbType = SqlDbType.Int,
                        Value = 0
                    }
                    };

                    cmd.Parameters.AddRange(inputParams);

                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
        }

        #region Private methods

        private static string ImportGetFailedMessages(Int64 inv_fld_flg, Int64 inv_fld_len_flg)
        {
            _logger.Info("Getting Message for Failed Imports");

            fieldnames = GetFieldNames();

            StringBuilder fvalue = new StringBuilder();

            if ((inv_fld_flg & 0x01) == 0x01)
            { //Invalid token
                fvalue.AppendLine(Lang.LoadString(610242574));
            }

            if ((inv_fld_flg & 0x02) == 0x02)
            { //InvalidPin
                fvalue.AppendLine(Lang.LoadString(610242575) + " " + Lang.LoadString(610242576));
            }

            if ((inv_fld_flg & 0x04) == 0x04)
            { //Invalid Activate Date
                fvalue.AppendLine(Lang.LoadString(610242577));
            }

            if ((inv_fld_flg & 0x08) == 0x08)
            { //Invalid Activate Date Format
                fvalue.AppendLine(Lang.LoadString(610242578));
            }

            if ((inv_fld_flg & 0x20) == 0x20)
            { //Invalid expirydate
                fvalue.AppendLine(Lang.LoadString(610242579));
            }

            if ((inv_fld_flg & 0x40) == 0x40)
            { //Invalid expirydate format
                fvalue.AppendLine(Lang.LoadString(610242578));
            }

            if ((inv_fld_flg & 0x10) == 0x10)
            { //Empty Forename And Surname
                fvalue.AppendLine(Lang.LoadString(610242580));
            }

            if ((inv_fld_flg & 0x200) == 0x200)
            { //Access Levels Cannot Be Assigned To User
                fvalue.AppendLine(Lang.LoadString(610242578));
            }

            if (inv_fld_len_flg != 0)
            {

                if ((inv_fld_len_flg & 0x2000) == 0x2000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, Lang.LoadString(610242309)));
                }
                if ((inv_fld_len_flg & 0x4000) == 0x4000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, Lang.LoadString(610231207)));
                }
                if ((inv_fld_len_flg & 0x8000) == 0x8000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, Lang.LoadString(610231208)));
                }
                if ((inv_fld_len_flg & 0x10000) == 0x10000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, Lang.LoadString(610231209)));
                }
                if ((inv_fld_len_flg & 0x20000) == 0x20000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, Lang.LoadString(610235494)));
                }
                if ((inv_fld_len_flg & 0x40000) == 0x40000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, Lang.LoadString(610242582)));
                }
                if ((inv_fld_len_flg & 0x01) == 0x01)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[1]));
                }
                if ((inv_fld_len_flg & 0x02) == 0x02)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[2]));
                }
                if ((inv_fld_len_flg & 0x04) == 0x04)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[3]));
                }
                if ((inv_fld_len_flg & 0x08) == 0x08)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[4]));
                }
                if ((inv_fld_len_flg & 0x10) == 0x10)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[5]));
                }
                if ((inv_fld_len_flg & 0x20) == 0x20)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[6]));
                }
                if ((inv_fld_len_flg & 0x40) == 0x40)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[7]));
                }
                if ((inv_fld_len_flg & 0x80) == 0x80)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[8]));
                }
                if ((inv_fld_len_flg & 0x100) == 0x100)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[9]));
                }
                if ((inv_fld_len_flg & 0x200) == 0x200)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[10]));
                }
                if ((inv_fld_len_flg & 0x400) == 0x400)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[11]));
                }
                if ((inv_fld_len_flg & 0x800) == 0x800)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[12]));
                }
                if ((inv_fld_len_flg & 0x1000) == 0x1000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, fieldnames[14]));
                }
                if ((inv_fld_len_flg & 0x80000) == 0x80000)
                {
                    fvalue.AppendLine(Lang.LoadStringParam(610242581, Lang.LoadString(610239633)));
                }
            }
            //cleanup last line
            if (fvalue.Length >= Environment.NewLine.Length)
            {
                fvalue.Remove(fvalue.Length - Environment.NewLine.Length, Environment.NewLine.Length);
            }

            return fvalue.ToString();
        }
        #endregion

        /// <summary>
        /// Deletes existing import batch data
        /// </summary>
        /// <returns>True if batch successfully deleted, false if not</returns>
        public static bool ImportEndBatch()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            //delete any import data userdata plus the batch
            DataProvider.ExecuteNonQuery("usp_OEM_Import_DeleteBatch");

            return true;
        }

        /// <summary>
        /// Gets the import field names configured for the current site
        /// </summary>
        /// <returns>Good old dictionary</returns>
        public static Dictionary<int, string> GetFieldNames()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            Dictionary<int, string> customfields = new Dictionary<int, string>();

            //get the current field name
            using (DataSet ds = DataProvider.GetDataSet("usp_HR_Import_GetFieldNames"))
            {
                for (int i = 1; i <= 14; i++)
                {//looped 14 because that is the id value of the last possible renamable field in this set

                    ds.Tables[0].PrimaryKey = new DataColumn[] { ds.Tables[0].Columns["Field_Id"] };
                    DataRow row = ds.Tables[0].Rows.Find(i);

                    customfields.Add(i, row != null ? row["Description"].ToString() : Lang.LoadString(362300258 + i));
                }
            }

            return customfields;
        }

        /// <summary>
        /// This method will set a user's temporary access level
        /// </summary>
        /// <param name="userId">The Net2 userId</param>
        /// <param name="accessLevelId">The net2 access level id</param>
        /// <param name="expiryDateTime">The date and time at which the access uld expire</param>
        /// <param name="OpId">The user id of the operator performing the action</param>
        /// <returns>True if successful</returns>
        public static bool SetUserTemporaryAccess(int userId, int accessLevelId, DateTime expiryDateTime, int OpId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            string users = string.Format("<Users><User Userkey=\"{0}\"/></Users>", userId);

            return AddAction(string.Format(cXML, scAllowTempAccess, accessLevelId, users, 1, expiryDateTime.ToString("yyyy-MM-dd HH:mm:ss"), OpId));
        }

        /// <summary>
        /// This method will revoke any temporary access for the specified user
        /// </summary>
        /// <param name="userId">The Net2 userId</param>
        /// <param name="OpId">The user id of the operator performing the action</param>
        /// <returns>True if successful</returns>
        public static bool RevokeUserTemporaryAccess(int userId, int OpId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            string users = string.Format("<Users><User Userkey=\"{0}\"/></Users>", userId);

            return AddAction(string.Format(cXML, scRevokeTempAccess, 0, users, 0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), OpId));
        }

        /// <summary>
        /// This method will set a users temporary access by assigning all users of the specified user list.
        /// </summary>
        /// <param name="userIds">The Net2 userids</param>
        /// <param name="accessLevelId">The net2 access level id</param>
        /// <param name="expiryDateTime">The date and time at which the access uld expire</param>
        /// <param name="OpId">The user id of the operator performing the action</param>
        /// <returns>True if successful</returns>
        public static bool SetUserTemporaryAccess(List<int> userIds, int accessLevelId, DateTime expiryDateTime, int OpId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            string Users = userIds.Aggregate(string.Empty, (current, userid) => current + string.Format("<User Userkey=\"{0}\" />", userid));

            return AddAction(string.Format(cXML, scAllowTempAccess, accessLevelId, Users, 1, expiryDateTime.ToString("yyyy-MM-dd HH:mm:ss"), OpId));
        }

        /// <summary>
        /// This method will revoke any temporary access for the specified users
        /// </summary>
        /// <param name="userIds">The Net2 userids</param>
        /// <param name="OpId">The user id of the operator performing the action</param>
        /// <returns>True if successful</returns>
        public static bool RevokeUserTemporaryAccess(List<int> userIds, int OpId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            string userXml = userIds.Aggregate(string.Empty, (current, userid) => current + string.Format("<User Userkey=\"{0}\" />", userid));

            return AddAction(string.Format(cXML, scRevokeTempAccess, 0, userXml, 0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), OpId));
        }

        /// <summary>
        /// This method will set a user's temporary access level
        /// </summary>
        /// <param name="departmentId">The Net2 department id</param>
        /// <param name="accessLevelId">The net2 access level id</param>
        /// <param name="expiryDateTime">The date and time at which the access uld expire</param>
        /// <param name="OpId">The user id of the operator performing the action</param>
        /// <returns>True if successful</returns>
        public static bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, DateTime expiryDateTime, int OpId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            return AddAction(string.Format(dXML, scAllowTempAccess, accessLevelId, departmentId, 1, expiryDateTime.ToString("yyyy-MM-dd HH:mm:ss"), OpId));
        }

        /// <summary>
        /// This method will reovke any temporary access for the specified user
        /// </summary>
        /// <param name="departmentId">The Net2 department id</param>
        /// <param name="OpId">The user id of the operator performing the action</param>
        /// <returns>True if successful</returns>
        public static bool RevokeDepartmentTemporaryAccess(int departmentId, int OpId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            return AddAction(string.Format(dXML, scRevokeTempAccess, 0, departmentId, 0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), OpId));
        }

        /// <summary>
        /// This method will reovke all temporary access for all users
        /// </summary>
        /// <param name="OpId">The user id of the operator performing the action</param>
        /// <returns>True if successful</returns>
        public static bool RevokeAllTemporaryAccessAssignments(int OpId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            using (DataSet ds = DataProvider.GetDataSet("select userid from users where temporaryaccess=1"))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string userIds = ds.Tables[0].Rows.Cast<DataRow>().Aggregate(string.Empty, (current, dr) => current + string.Format("<User Userkey=\"{0}\" />", dr["userid"]));

                    return AddAction(string.Format(cXML, scRevokeTempAccess, 0, userIds, 0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), OpId));
                }

                return false;
            }
        }

        /// <summary>
        /// This method will determine whether a given user is already assigned temporary access. 
        /// </summary>
        /// <param name="userId">The Net2 userId</param>
        /// <returns>True if the user currently has temporary access.</returns>
        public static bool UserHasTemporaryAccess(int userId)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            SqlParameter[] inputparams = new SqlParameter[2];
            inputparams[0] = new SqlParameter("@UserId", System.Data.SqlDbType.Int) { Value = userId };
            inputparams[1] = new SqlParameter("@now", System.Data.SqlDbType.DateTime) { Value = DateTime.Now };

            using (DataSet ds = DataProvider.GetDataSet("usp_GetTemporaryAccessRecord", inputparams))
            {
                return ds.Tables[0].Rows.Count > 0;
            }
        }

        #region Temporary Access Utility Methods

        private static bool AddAction(string xml)
        {
            SqlParameter[] inputParams = new SqlParameter[6];
            inputParams[0] = new SqlParameter("@ActionType", System.Data.SqlDbType.SmallInt) { Value = 50 }; //This seems to be the value for adding a temporary access action
            inputParams[1] = new SqlParameter("@ActionPriority", System.Data.SqlDbType.Int) { Value = 15 }; //default value for action priority
            inputParams[2] = new SqlParameter("@ProcessAfter", System.Data.SqlDbType.DateTime) { Value = DateTime.Now };
            inputParams[3] = new SqlParameter("@DeleteCurrent", System.Data.SqlDbType.Int) { Value = 0 }; //value for whether or not to delete any pending partitions
            inputParams[4] = new SqlParameter("@DenyRetention", System.Data.SqlDbType.Int) { Value = 0 }; //value indicating whether or not to keep the action on failure to communicate
            inputParams[5] = new SqlParameter("@DataText", System.Data.SqlDbType.NVarChar, 19 * 4000) { Value = xml }; //ample space for users lookup table all at one

            return DataProvider.ExecuteNonQuery("usp_Net2Actions_InsertAction", inputParams) != 0;
        }

        #endregion

        #region Anti-Passback Utility Methods

        /// <summary>
        /// This utility method is being provided to clear away the anti-passback status of a user irrespective 
        /// of door.
        /// </summary>
        /// <param name="commsServer">Comms server the clear commands are sent through</param>
        /// <param name="userID">Net2 User ID</param>
        /// <returns>True if successful method call</returns>
        public static bool ResetAntiPassback(ICommsServer commsServer, int userID)
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            try
            {
                var cards = new List<string>();
                var doors = new List<string>();

                SqlParameter[] inputparams = new SqlParameter[1];
                inputparams[0] = new SqlParameter("@userID", System.Data.SqlDbType.Int) { Value = userID };

                using (DataSet ds = DataProvider.GetDataSet("usp_UserCardsGet", inputparams))
                {
                    if (ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                    {
                        cards.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dr => dr["Number"].ToString()));
                        doors.AddRange(ds.Tables[1].Rows.Cast<DataRow>().Select(dr => dr["Token"].ToString()));
                    }
                }

                var messages = doors.SelectMany(door => cards, (door, card) => new { door, card })
                    .Select(
                        k =>
                            new
                            {
                                k,
                                messagedata = string.Format("<Net2><Command>APPEND_EVENT</Command><Parameters><Events><Event><Event>{0}</Event><Typeof>UCARD</Typeof><Outtype>0</Outtype><Data>{1}</Data></Event></Events></Parameters></Net2>",
                                    "Clear_User_Antipassback", "<{0} Serial=\"{1}\" Address=\"{2}\" Rdrcard=\"{3}\" />")
                            })
                    .Select(k => string.Format(k.messagedata, k.k.door, 0, 9, k.k.card));

                foreach (string message in messages)
                {
                    commsServer.DoCommand(message);
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat(ex.Message);
                return false;
            }
        }

        public static bool ResetAntiPassback()
        {
            //auth
            string callingassembly = Assembly.GetCallingAssembly().FullName;
            int lastindex = callingassembly.LastIndexOf("Version=", StringComparison.Ordinal);
            string assemblyversion = callingassembly.Substring(lastindex + ("Version=").Length);
            if ("7.0.0.0".Equals(assemblyversion) == false)
            {
                _logger.Error("Not a recognised caller of this method");
                throw new AuthenticationException();
            }

            var action = new Net2Action
            {
                ActionType = ActionTypeEnum.ANTIPASSBACK_CLEAR,
                ActionPriority = ActionPriorityEnum.NORMAL,
                DeleteCurrent = true
            };

            var actionManager = new ActionsManager();
            actionManager.AddAction(action);

            return true;
        }
        #endregion

        #endregion

        //flags for failed fields
        [Flags]
        private enum invalidFieldFlags : int
        {
            Token = 0x01,	//invalid token found for user
            PIN = 0x02,		//invalid pin for user
            ActivateDate = 0x04,	//invalid activate date
            ActivateDateFormat = 0x08,	//invalid activate date format
            UserName = 0x10, //empty username firstname or surname provided for user
            ExpiryDate = 0x20, //invalid expiry date
            ExpiryDateFormat = 0x40, //invalid expiry date format
            FieldLength = 0x80, //field outside of specified parameters
            AccessLevel = 0x100, //Access Level Doesn't Exist
            AccessLevelConflict = 0x200 //Access Levels Cannot Be Assigned To User
        }

        //flag descriptions
        [Flags]
        private enum invalidFieldLengthFlags : int
        {
            None = 0,		//no invalid field lengths
            Column1 = 0x01,	//field ID1 outside specified length
            Column2 = 0x02,	//same for field 2
            Column3 = 0x04,	//same for field 3
            Column4 = 0x08,	//same for field 4
            Column5 = 0x10,  //same for field 5
            Column6 = 0x20,	//same for field 6
            Column7 = 0x40,	//same for field 7
            Column8 = 0x80,	//same for field 8
            Column9 = 0x100,	//same for field 9
            Column10 = 0x200,	//same for field 10
            Column11 = 0x400,	//same for field 11
            Column12 = 0x800,	//same for field 12
            Column14 = 0x1000,	//same for field 14
            surname = 0x2000,	//same for surname
            firstname = 0x4000,	//same for firstname
            middlename = 0x8000,	//same for middle name
            phone = 0x10000,		//same for phone
            extension = 0x20000,	//same for extension
            fax = 0x40000,		//same for fax
            AccessLevelName = 0x80000
        }
    }
}
