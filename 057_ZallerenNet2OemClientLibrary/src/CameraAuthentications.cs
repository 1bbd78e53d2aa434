/*
 * Wraps a typed CameraAuthenticationsSet dataset and presents its CameraAuthentication rows as
 * read-only views keyed by camera type. CameraAuthentications holds the dataset and returns it
 * both typed and as a plain DataSet. Each call to CameraAuthenticationsList builds a new
 * dictionary by copying every row into a CameraAuthenticationView.
 */
using System.Data;
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    class CameraAuthentications: ICameraAuthentications, IInternalSet
    {
        private CameraAuthenticationsSet _cameraAuthenticationsSet;

        public CameraAuthentications(CameraAuthenticationsSet newSet)
        {
            _cameraAuthenticationsSet = newSet;
        }

        public CameraAuthenticationsSet CameraAuthenticationsDataSource
        {
            get
            {
                return _cameraAuthenticationsSet;
            }
        }

        /// <summary>
        /// A dataset with no rows yields an empty dictionary.
        /// </summary>
        public Dictionary<int, ICameraAuthenticationView> CameraAuthenticationsList()
        {
            Dictionary<int, ICameraAuthenticationView> returnValue = new Dictionary<int, ICameraAuthenticationView>();
            CameraAuthenticationView newView = null;
            foreach (CameraAuthenticationsSet.CameraAuthenticationRow row in _cameraAuthenticationsSet.CameraAuthentication.Rows)
            {
                newView = new CameraAuthenticationView(row);
                // Add throws if two rows share a CameraType, so rows with types 1, 2, 1 fail on
                // the third row and no dictionary is returned.
                returnValue.Add(newView.CameraType, newView);
            }
            return returnValue;
        }

        #region IInternalSet Members

        /// <summary>
        /// Returns the same object as CameraAuthenticationsDataSource, typed as a plain DataSet.
        /// </summary>
        public DataSet InternalDataSource
        {
            get
			{
				return _cameraAuthenticationsSet;
			}
        }

        #endregion
    }

    class CameraAuthenticationView : ICameraAuthenticationView
    {
        private int _cameraType;
        private string _Username;
        private string _Password;
        private string _URL;

        /// <summary>
        /// Values are copied here, so later edits to the row do not show in this view.
        /// </summary>
        public CameraAuthenticationView(CameraAuthenticationsSet.CameraAuthenticationRow thisRow)
        {
            _cameraType = thisRow.CameraType;
            _Username = thisRow.Username;
            _Password = thisRow.Password;
            _URL = thisRow.URL;
        }

        public int CameraType
        {
            get
            {
                return _cameraType;
            }
        }

        public string Username
        {
            get
            {
                return _Username;
            }
        }

        public string Password
        {
            get
            {
                return _Password;
            }
        }

        public string URL
        {
            get
            {
                return _URL;
            }
        }
    }

}
