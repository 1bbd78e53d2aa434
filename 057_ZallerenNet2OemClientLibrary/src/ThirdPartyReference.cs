namespace Zalleren.Net2.OemClientLibrary
{
    
    /// <summary>
    /// This contains User ID and ThirdPartyRef
    /// </summary>
    public class ThirdPartyReference
    {
        /// <summary>
        /// Constructor that takes UserId and ThirdPartyRef
        /// </summary>
        /// <param name="userId">Net2 UserId</param>
        /// <param name="fName">First Name of User</param>
        /// <param name="mName">Middle Name of User</param>
        /// <param name="sName">Surname of User</param>
        /// <param name="tpRef">The ThirdPartyRef of User</param>
        /// <param name="appId">Third party application ID</param>
        /// <param name="appName">Name of third party application</param>
        public ThirdPartyReference(int userId, string fName, string mName, string sName, string tpRef, int appId, string appName)
        {
            // Values are stored as given, with no null or range checks, so empty names or
            // references pass through unchanged.
            this.Net2UserId = userId;
            this.FirstName = fName;
            this.MiddleName = mName;
            this.Surname = sName;
            // The reference is only set here; the private setters make each instance fixed after
            // construction.
            this.ThirdPartyRef = tpRef;
            // The application name and ID are stored together, so both describe the same outside
            // application for this user.
            this.ThirdPartyAppName = appName;
            this.ThirdPartyAppId = appId;
        }

        /// <summary>
        /// The ID of the user
        /// </summary>
        public int Net2UserId { get; private set; }

        /// <summary>
        /// The first name of the person who has the reference
        /// </summary>
        public string FirstName { get; private set; }

        /// <summary>
        /// The middle name of the person who has the reference
        /// </summary>
        public string MiddleName { get; private set; }

        /// <summary>
        /// The surname of the person who has the reference
        /// </summary>
        public string Surname { get; private set; }

        /// <summary>
        /// The third party reference
        /// </summary>
        public string ThirdPartyRef { get; private set; }

        /// <summary>
        /// Gets the Third Party Application ID
        /// </summary>
        public int ThirdPartyAppId { get; private set; }

        /// <summary>
        /// Gets the name of the third party application
        /// </summary>
        public string ThirdPartyAppName { get; private set; }
    }
}
