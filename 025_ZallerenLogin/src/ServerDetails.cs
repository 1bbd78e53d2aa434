/*
 * Parses a pipe-separated server reply into display details and checks the server's version
 * against the local one.
 */
using System;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.Login
{
    internal class ServerDetails
    {
        private bool _valid;
        private string _name;
        private Version _version;
        private string _siteName;
        private string _details;

        public ServerDetails()
        {
        }

        /// <summary>
        /// Needs at least six fields: 1 is the site name, 2 the version, 3 the validity flag and 5
        /// the name, each with angle brackets stripped. A major or minor mismatch sets Valid false
        /// and Details to a version message, e.g. server 4.5 gives "(v 4.05)"; otherwise Valid is
        /// field 3 and Details is the site name.
        /// </summary>
        public ServerDetails(string serverResponse, Version localVersion)
        {
            char[] sep = {'|'};
            var cols = serverResponse.Split(sep);
            _siteName = cols[1].Replace("<", "").Replace(">", "");
            _version = new Version(cols[2].Replace("<", "").Replace(">", ""));
            _valid = Convert.ToBoolean(cols[3]);
            _name = (StringFunctions.ProperCase(cols[5])).Replace("<", "").Replace(">", "");
            if (_version.Major != localVersion.Major)
            {
                _details = Lang.LoadString("You are not using the correct version of Net2 for the server") + string.Format(" (v {0}.{1})", _version.Major, _version.Minor.ToString("00"));
                _valid = false;
                return;
            }
            if (_version.Minor != localVersion.Minor)
            {
                _details = Lang.LoadString("You are not using the correct version of Net2 for the server") + string.Format(" (v {0}.{1})", _version.Major, _version.Minor.ToString("00"));
                _valid = false;
                return;
            }
            _details = _siteName;
            
        }

        public bool Valid
        {
            get { return _valid; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Details
        {
            get { return _details; }
        }

        /// <summary>
        /// Returns the parsed name, or null when the object was built with the empty constructor.
        /// </summary>
        public override string ToString()
        {
            return _name;
        }
    }
}
