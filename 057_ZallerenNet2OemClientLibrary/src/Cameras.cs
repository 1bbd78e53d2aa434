/*
 * Wraps a typed CamerasSet given at construction, exposes it both typed and as a plain DataSet,
 * and builds an ID-to-name lookup from the rows of its Camera table.
 */
using System.Collections.Generic;


namespace Zalleren.Net2.OemClientLibrary
{
    internal class Cameras : ICameras, IInternalSet
    {
        private CamerasSet _camerasSet;


        public Cameras(CamerasSet newSet)
        {
            _camerasSet = newSet;
        }

        public CamerasSet CamerasDataSource
        {
            get { return _camerasSet; }
        }

        /// <summary>
        /// Builds a new dictionary on each call, so later changes to the set show up.
        /// Dictionary.Add throws ArgumentException if two rows share an ID.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> CamerasDictionary()
        {
            var camerasDictionary = new Dictionary<int, string>();

            foreach (CamerasSet.CameraRow row in _camerasSet.Camera.Rows)
            {
                camerasDictionary.Add(row.ID, row.CameraName);
            }

            return camerasDictionary;
        }


        public System.Data.DataSet InternalDataSource
        {
            get
            {
                return _camerasSet;
            }
        }
    }
}
