/*
 * Turns rows of a typed users data set into read-only user objects. The UserView constructor
 * copies each column of one UsersSet.UserRow into a private field, skipping columns that hold
 * database nulls, and the properties return those fields unchanged. Users wraps a whole UsersSet
 * and, on each call to UsersList, builds a new UserView for every row of its User table, keyed by
 * user id. Nothing is written back to the data set.
 */
#region

using System;
using System.Drawing;
using System.IO;
using System.Linq;

#endregion

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    ///     Provides access to details about a single user.
    /// </summary>
    internal class UserView : IUserView
    {
        #region Private Fields

        /// <summary>
        /// A field whose column is null in the row keeps its default value: null for strings and
        /// the image, false for flags, zero for ids, DateTime.MinValue for dates and Guid.Empty for
        /// the GUID.
        /// </summary>
        private bool _active;
        private uint _accessLevelId;
        private string _accessLevel;
        private DateTime _activateDate;
        private bool _alarmUser;
        private bool _antiPassbackUser;
        private string _department;
        private uint _departmentId;
        private DateTime _expiryDate;
        private string _faxNo;
        private string _field1_100;
        private string _field2_100;
        private string _field3_50;
        private string _field4_50;
        private string _field5_50;
        private string _field6_50;
        private string _field7_50;
        private string _field8_50;
        private string _field9_50;
        private string _field10_50;
        private string _field11_50;
        private string _field12_50;
        private string _field13_Memo;
        private string _field14_50;
        private string _firstName;
        private string _surname;
        private string _middleName;
        private bool _global;
        private Image _image;
        private bool _isAccessLevelUser;
        private string _lastArea;
        private uint _lastAreaId;
        private DateTime _lastUpdated;
        private DateTime _lastAccessTime;
        private string _pictureFileName;
        private string _pinCode;
        private string _telephone;
        private string _telephoneExt;
        private uint _userId;
        private Guid _userGuid;

        #endregion

        #region Constructor

        public UserView(UsersSet.UserRow thisRow)
        {
            // The id is stored as uint and cast back to int by UserId, so a caller sees the same
            // number the row held.
            _userId = (uint) thisRow.UserID;

            if (!thisRow.IsFirstNameNull()) _firstName = thisRow.FirstName;
            if (!thisRow.IsSurnameNull()) _surname = thisRow.Surname;
            if (!thisRow.IsMiddleNameNull()) _middleName = thisRow.MiddleName;
            // A null activation or expiry date leaves DateTime.MinValue, so callers should treat
            // that value as "not set" rather than as a real date.
            if (!thisRow.IsActivateDateNull()) _activateDate = thisRow.ActivateDate;
            if (!thisRow.IsExpiryDateNull()) _expiryDate = thisRow.ExpiryDate;
            _accessLevelId = (uint) thisRow.AccessLevelID;
            _accessLevel = thisRow.AccessLevelName;
            // A null Active column counts as inactive.
            _active = !thisRow.IsActiveNull() && thisRow.Active;
            _departmentId = (uint) thisRow.DepartmentID;
            _department = thisRow.DepartmentName;
            if (!thisRow.IsLastAreaIDNull()) _lastAreaId = (uint)thisRow.LastAreaID;
            if (!thisRow.IsLastAreaNull()) _lastArea = thisRow.LastArea;
            _antiPassbackUser = thisRow.AntiPassbackUser;
            _alarmUser = thisRow.AlarmUser;
            if (!thisRow.IsPictureNull()) _pictureFileName = thisRow.Picture;
            if (!thisRow.IsPINNull()) _pinCode = thisRow.PIN;
            if (!thisRow.IsTelephoneNull()) _telephone = thisRow.Telephone;
            if (!thisRow.IsExtensionNull()) _telephoneExt = thisRow.Extension;
            if (!thisRow.IsFaxNull()) _faxNo = thisRow.Fax;
            if (!thisRow.IsField1_100Null()) _field1_100 = thisRow.Field1_100;
            if (!thisRow.IsField2_100Null()) _field2_100 = thisRow.Field2_100;
            if (!thisRow.IsField3_50Null()) _field3_50 = thisRow.Field3_50;
            if (!thisRow.IsField4_50Null()) _field4_50 = thisRow.Field4_50;
            if (!thisRow.IsField5_50Null()) _field5_50 = thisRow.Field5_50;
            if (!thisRow.IsField6_50Null()) _field6_50 = thisRow.Field6_50;
            if (!thisRow.IsField7_50Null()) _field7_50 = thisRow.Field7_50;
            if (!thisRow.IsField8_50Null()) _field8_50 = thisRow.Field8_50;
            if (!thisRow.IsField9_50Null()) _field9_50 = thisRow.Field9_50;
            if (!thisRow.IsField10_50Null()) _field10_50 = thisRow.Field10_50;
            if (!thisRow.IsField11_50Null()) _field11_50 = thisRow.Field11_50;
            if (!thisRow.IsField12_50Null()) _field12_50 = thisRow.Field12_50;
            if (!thisRow.IsField13_MemoNull()) _field13_Memo = thisRow.Field13_Memo;
            if (!thisRow.IsField14_50Null()) _field14_50 = thisRow.Field14_50;
            _isAccessLevelUser = thisRow.IsAccessLevelUser;
            // ImageData holds Base64 text; it is decoded to bytes, wrapped in a MemoryStream and
            // loaded as an Image. Text that is not valid Base64 throws FormatException out of the
            // constructor.
            if (!thisRow.IsImageDataNull())
                _image = Image.FromStream(new MemoryStream(Convert.FromBase64String(thisRow.ImageData)));
            if (!thisRow.IsLastAccessTimeNull()) _lastAccessTime = thisRow.LastAccessTime;
            if (!thisRow.IsUserGUIDNull()) _userGuid = thisRow.UserGUID;
            _lastUpdated = thisRow.LastUpdated;
            // A null Global column leaves the flag false.
            if (!thisRow.IsGlobalNull())
                _global = thisRow.Global;
        }

        #endregion

        #region Passive Properties

        public int UserId => (int) _userId;

        public string FirstName => _firstName;

        public string Surname => _surname;

        public string MiddleName => _middleName;

        public DateTime ActivationDate => _activateDate;

        public int AccessLevelId => (int) _accessLevelId;

        public string AccessLevel => _accessLevel;

        public bool Active => _active;

        public int DepartmentId => (int) _departmentId;

        public string Department => _department;

        /// <summary>
        /// Joins first name and surname with a single space; the middle name is never included. For
        /// "Ann" and "Lee" it returns "Ann Lee", for a null first name and "Lee" it returns "Lee",
        /// and with both names null it returns an empty string.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var displayName = "";
                if (_firstName != null)
                {
                    displayName += _firstName;
                }

                if (_surname != null)
                {
                    // The space is added only when something precedes the surname, so an empty
                    // first name gives "Lee" and not " Lee".
                    if (!string.IsNullOrEmpty(displayName))
                        displayName += " ";

                    displayName += _surname;
                }

                return displayName;
            }
        }

        public int LastAreaId => (int) _lastAreaId;

        public string LastArea => _lastArea;

        public bool AntiPassbackUser => _antiPassbackUser;

        public bool AlarmUser => _alarmUser;

        public string UserName { get; private set; }

        public string Picture => _pictureFileName;

        public string PIN => _pinCode;

        public string Telephone => _telephone;
        public string Extension => _telephoneExt;
        /// <summary>
        /// DateTime.MinValue here means the row had no expiry date.
        /// </summary>
        public DateTime ExpiryDate => _expiryDate;
        public string Fax => _faxNo;

        public string Field1_100 => _field1_100;

        public string Field2_100 => _field2_100;

        public string Field3_50 => _field3_50;

        public string Field4_50 => _field4_50;

        public string Field5_50 => _field5_50;

        public string Field6_50 => _field6_50;

        public string Field7_50 => _field7_50;

        public string Field8_50 => _field8_50;

        public string Field9_50 => _field9_50;

        public string Field10_50 => _field10_50;

        public string Field11_50 => _field11_50;

        public string Field12_50 => _field12_50;

        public string Field13_Memo => _field13_Memo;

        public string Field14_50 => _field14_50;

        public bool IsAccessLevelUser => _isAccessLevelUser;

        /// <summary>
        /// Null when the row had no image data.
        /// </summary>
        public Image UserImage => _image;

        public DateTime LastAccessTime => _lastAccessTime;

        /// <summary>
        /// Guid.Empty when the row had no GUID.
        /// </summary>
        public Guid UserGuid => _userGuid;

        public DateTime LastUpdated => _lastUpdated;

        public bool Global => _global;

        #endregion
    }

    /// <summary>
    ///     Provides access to a list of users.
    /// </summary>
    internal class Users : IUsers
    {
        #region Private Fields

        /// <summary>
        /// The same UsersSet instance that was passed to the constructor; UsersDataSource returns
        /// this reference.
        /// </summary>
        private readonly UsersSet _usersDataSet;

        #endregion

        #region Constructor

        public Users(UsersSet newSet)
        {
            _usersDataSet = newSet;
        }

        #endregion

        public UsersSet UsersDataSource => _usersDataSet;

        /// <summary>
        /// Builds a new dictionary on every call, so repeated calls decode every row again,
        /// including any images, and return separate UserView objects.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, IUserView> UsersList()
        {
            // Keys come from UserId. ToDictionary throws ArgumentException if two rows share a
            // user id, and an empty User table gives an empty dictionary.
            return _usersDataSet.User.Rows.Cast<UsersSet .UserRow>().Select(userItem => new UserView(userItem))
                .ToDictionary(nextUser => nextUser.UserId, nextUser => (IUserView) nextUser);
        }
    }
}
