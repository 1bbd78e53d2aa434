/*
 * Holds one camera's number, name and viewable flag as read-only strings, and exposes them to COM
 * only through the _CameraDetail interface.
 */
#region Using Statements
using System;
using System.Runtime.InteropServices;
#endregion
namespace Zalleren.DVR
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D1302CF0-DC2D-496c-B6DB-5F60BF31227A")]
    [ComVisible(true)]
    public class CameraDetail : _CameraDetail
    {
        #region Private Fields
        private string _number;
        private string _name;
        private string _viewable;
        #endregion
        #region Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CameraDetail()
        { }

        /// <summary>
        /// Only this constructor sets the fields; the default one leaves all three null, and
        /// nothing changes them later.
        /// </summary>
        public CameraDetail(string number, string name, string viewable)
        {
            _number = number;
            _name = name;
            _viewable = viewable;
        }
        #endregion
        #region Public Properties
        public string Number
        {
            get { return _number; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Kept as text: the discovery callback stores Convert.ToString of a bool here, so it reads
        /// "True" or "False".
        /// </summary>
        public string Viewable
        {
            get { return _viewable; }
        }
        #endregion
    }
}
